/*
 * Builds cells for the unit library list in a free scroll view. LibraryUnitListData carries one
 * guide entry and the current sort data. UpdateData binds that data to a reused cell, and Set
 * shows a lock for hidden entries. Otherwise Set shows the face, number, element and rarity stars,
 * with a mask over units not held, and then SetSortValue may replace the stars with the sorted
 * stat. OnButton reports the cell only for held units.
 */
using UnityEngine;
using System;

public class LibraryUnitListData : FreeCellData
{
	public int _index;
    public GuideData guideData;
    public int selectIndex;
    public ListSortData sortData;

	public int Index
    {
        get { return  _index; }
        set { _index = value; }
    }
}

public class LibraryUnitListItem : FreeScrollViewCell
{
	public UILabel lblNo;

	public UISprite imgFase;
	public UISprite imgType;
	public GameObject unitGroup;

	public GameObject lockGroup;
	
	public UIGrid rankGrid;
	public GameObject[] imgRankStars;
	
	public UILabel lblSortValue;

	public GameObject imgMask;

	// ダブり表示修正の為追加
    public LibraryUnitListData listData;
    private MasterUnit.Param data;
    private Action<MasterUnit.Param> callback;
    private int is_taking;

	public UIButton mainButton;

	void Start()
	{
	}
	
    /// <summary>
    /// Skips rebinding when the cell already shows this data object. listData is assigned before
    /// Set because Set reads listData.sortData.
    /// </summary>
    public override void UpdateData(FreeCellData CellData)
    {
        var uiData = CellData as LibraryUnitListData;
        if (uiData == null) return;

        if (listData == uiData) return;
        listData = uiData;

		Set (listData.guideData, SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas, null);
    }

	/// <summary>
	/// For NonDisp entries only the lock is shown and the method returns early, so data and
	/// callback keep their values from any earlier binding.
	/// </summary>
	public void Set(GuideData _data, UIAtlas _atlas, Action<MasterUnit.Param> _callback)
	{
        is_taking = _data.is_taking;
        if (is_taking == (int)GuideData.TakingState.NonDisp)
        {
            lockGroup.SetActive(true);
            unitGroup.SetActive(false);
            return;
        }
        else
        {
            lockGroup.SetActive(false);
            unitGroup.SetActive(true);
        }

		data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(_data.item_id);

		lblNo.text = "No." + _data.no.ToString().PadLeft(3, '0');
    	
		imgFase.atlas = _atlas;
		imgFase.spriteName = data.unit_id.ToString();
		imgType.spriteName = "element_" + data.elements;
		
		foreach(var obj in imgRankStars)
		{
			obj.SetActive(false);
		}

		for(int i = 0; i < data.rarity; i++)
		{
    		var obj = imgRankStars[i];
    		obj.SetActive(true);
		}

		rankGrid.repositionNow = true;

        // Any state other than Have keeps the mask on.
        if (is_taking == (int)GuideData.TakingState.Have)
        { 
            imgMask.SetActive(false);
        }
        else
        {
            imgMask.SetActive(true);
        }

		this.SetSortValue(listData.sortData.sortType);
		
		callback = _callback;
	}
	
	/// <summary>
	/// Stars are hidden and the label is shown by default. No, Lv, Rare and Get switch back to the
	/// stars, stat sorts show the unit's min_ value, and Name uses a smaller font.
	/// </summary>
	private void SetSortValue(SortType _sortType)
	{
		rankGrid.gameObject.SetActive(false);
		lblSortValue.gameObject.SetActive(true);
		lblSortValue.fontSize = 18;

		switch(_sortType)
		{
			case SortType.No:
			case SortType.Lv:
			case SortType.Rare:
			case SortType.Get:
				rankGrid.gameObject.SetActive(true);
				lblSortValue.gameObject.SetActive(false);
				break;
				
			case SortType.Hp:
				lblSortValue.text = data.min_hp.ToString();
				break;

			case SortType.Sp:
				lblSortValue.text = data.min_sp.ToString();
				break;
				
			case SortType.Atk:
				lblSortValue.text = data.min_power.ToString();
				break;
				
			case SortType.Def:
				lblSortValue.text = data.min_defence.ToString();
				break;
				
			case SortType.Int:
				lblSortValue.text = data.min_intelligence.ToString();
				break;
				
			case SortType.Spd:
				lblSortValue.text = data.min_speed.ToString();
				break;
				
			case SortType.Name:
				lblSortValue.text = data.name;
				lblSortValue.fontSize = 16;
				break;
		}
	}
	
	public void OnButton()
	{
        // 未所持の場合は何もしない
        if (is_taking != (int)GuideData.TakingState.Have) return;

        // m_callback receives the list data and callback receives the master record. Cells bound
        // through UpdateData pass a null callback, so only m_callback fires for them.
        if (m_callback != null) m_callback(listData);
        if (callback != null) callback(data);
	}
}
