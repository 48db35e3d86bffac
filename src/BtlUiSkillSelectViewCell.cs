/*
 * Data for one skill-list row, read by BtlUiSkillSelectItem.UpdateData; setting isUpdate forces
 * the same cell to redraw.
 */
using System;

/// <summary>
/// 特技画面表示セル
/// </summary>
public class BtlUiSkillSelectViewCell : FreeCellData
{

	public int _index;

	public BtlSelectSkillData skill;
    public BtlUnitControl player;
    public BtlUiSkillSelectView view;
    public bool isDisable;
    public int selectIndex;
    public bool isSelect;

    public bool isUpdate;

    public int Index
    {
        get
        {
            return _index;
        }
        set
        {
            _index = value;
        }
    }
}
