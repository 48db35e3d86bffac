/*
 * Lists a player's skills in a FreeScrollGrid and keeps a working SP budget for the selection.
 * CreateSkillList must run first: it saves the player's SP, builds one cell per distinct skill_id
 * and stores the selection callback. Grid taps reach OnSelectSkillItem, which passes only enabled
 * cells to that callback. ShowChangeWSpell, UpdateShowWSpell, ResetShowWSpell and ResetSelectLight
 * change per-cell flags, mark each cell with isUpdate, and then call UpdateAllCellData to redraw.
 */
using UnityEngine;
using System;

using System.Collections.Generic;

public class BtlUiSkillSelectView : MonoBehaviour
{
    /// <summary>
    /// スキルの並び
    /// </summary>
    public FreeScrollGrid grid;
    
    /// <summary>
    /// Set at the end of CreateSkillList; while it is null, taps on cells do nothing.
    /// </summary>
    private System.Action<BtlUiSkillSelectViewCell> callback;

    /// <summary>
    /// 現在のSPの最大値
    /// </summary>
    private int nowSpOrigin;

    /// <summary>
    /// 現在のSP
    /// </summary>
    private int nowSp;






    /// <summary>
    /// SP足りるかチェック
    /// </summary>
    public bool IsSpCheck(int _needSp)
    {
        // Equality passes: with nowSp 10, a cost of 10 is allowed.
        return nowSp >= _needSp;
    }

    /// <summary>
    /// SPを更新
    /// </summary>
    public void UpdateSp(int _needSp)
    {
        // Subtracts with no lower bound. Only ResetShowWSpell or a new CreateSkillList puts nowSp
        // back to the saved value.
        nowSp -= _needSp;
    }



    void Start()
    {
        // The tap handler is registered on Start, and InitData(null) leaves the grid empty until
        // CreateSkillList fills it.
        grid.SetupItemCallback(OnSelectSkillItem);
        grid.InitData(null);
    }

    void Update()
    {
    }

    public void CreateSkillList(BtlUnitControl _player, Action<BtlUiSkillSelectViewCell> _callback = null)
    {
        Debug.Log("++++ CreateSkillList");
        // The SP at list-build time becomes the value that ResetShowWSpell later restores.
        nowSpOrigin = _player.status.now.sp;
        nowSp = nowSpOrigin;
        gameObject.SetActive(true);

        var entryList = new List<BtlUiSkillSelectViewCell>();

        foreach (var skill in _player.status.now.skills)
        {
            // リストにダブりがないかを検索
            bool check = true;
            var sd = new BtlSelectSkillData(skill.id);

            // A skill whose id yields no skill data gets no cell.
            if (sd.skill == null) continue;

            // Linear scan over cells already built, so the first skill with a given skill_id wins
            // and later duplicates are dropped.
            foreach (var e in entryList)
            {
                if (e.skill.skill.skill_id == sd.skill.skill_id)
                {
                    check = false;
                }
            }

            if (check)
            {
                // セルデータを生成
                var sc = new BtlUiSkillSelectViewCell();
                sc.skill = sd;
                sc.player = _player;
                sc.view = this;
                sc.isDisable = false;
                entryList.Add(sc);
            }
        }

        Debug.Log("++ skills.count : " + entryList.Count);

        // 追加
        grid.ClearItem(false);
        foreach (var e in entryList)
        {
            grid.AddItem(e, false);
        }

        grid.UpdateAllCellData();

        callback = _callback;
    }



    public void ShowChangeWSpell(BtlSelectSkillData _selectSkill)
    {
        Debug.Log("++ ShowChangeWSpell base_magic_type : " + _selectSkill.skill.base_magic_type);

        for (int i = 0; i < grid.MaxCellData; i++)
        {
            var cell = grid.GetCellData(i);
            var sc = cell as BtlUiSkillSelectViewCell;

            // A cell with the same skill type and magic type as the chosen skill is enabled. Other
            // cells can only be disabled here, never re-enabled. Example: chosen type 0, magic 3;
            // a cell with type 0, magic 2 is disabled.
            if (sc.skill.skill.base_skill_type == _selectSkill.skill.base_skill_type
                && sc.skill.skill.base_magic_type == _selectSkill.skill.base_magic_type)
            {
                sc.isDisable = false;
            }
            else if (_selectSkill.skill.base_magic_type == 4)
            {
                // && binds tighter than ||, so a cell stays as it was only when its skill type is
                // 0 and its magic type is 1 or 2.
                if (sc.skill.skill.base_skill_type != 0 || sc.skill.skill.base_magic_type != 1 && sc.skill.skill.base_magic_type != 2)
                {
                    sc.isDisable = true;
                }
            }
            else
            {
                if (sc.skill.skill.base_skill_type != 0 || _selectSkill.skill.base_magic_type != sc.skill.skill.base_magic_type)
                {
                    sc.isDisable = true;
                }
            }

            sc.isUpdate = true;
        }

        grid.UpdateAllCellData();
    }



    public void ResetSelectLight(BtlUiSkillSelectViewCell _data = null)
    {
        Debug.Log("<color=lime>ResetSelectLight</color>");

        // ハイライト切る
        for (int i = 0; i < grid.MaxCellData; i++)
        {
            // The cast is not null-checked; it relies on every cell being a
            // BtlUiSkillSelectViewCell, which is the only type CreateSkillList adds.
            var cell = grid.GetCellData(i);
            var sc = cell as BtlUiSkillSelectViewCell;
            sc.isSelect = false;
            sc.isUpdate = true;
        }

        grid.UpdateAllCellData();
    }

    /// <summary>
    /// ワーリングスペルの表示処理をクリア
    /// </summary>
    public void ResetShowWSpell()
    {
        // Restores the SP budget spent through UpdateSp back to the value saved by
        // CreateSkillList.
        nowSp = nowSpOrigin;
        
        for (int i = 0; i < grid.MaxCellData; i++)
        {
            var cell = grid.GetCellData(i);
            var sc = cell as BtlUiSkillSelectViewCell;
            sc.isDisable = false;   // 選択不能を解除
            sc.selectIndex = 0;     // 選択番号
            sc.isUpdate = true;
        }

        grid.UpdateAllCellData();
    }


    /// <summary>
    /// ワーリングスペルの表示処理を更新
    /// </summary>
    public void UpdateShowWSpell(int _skillId=0, int _cnt=0)
    {
        for (int i = 0; i < grid.MaxCellData; i++)
        {
            var cell = grid.GetCellData(i);
            var sc = cell as BtlUiSkillSelectViewCell;

            // 入って来たスキルIDと一致を調べる
            if (_skillId != 0)
            {
                if (sc.skill.skill.skill_id == _skillId)
                {
                    sc.selectIndex = _cnt;
                }
            }



            sc.isUpdate = true;
        }

        grid.UpdateAllCellData();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnSelectSkillItem(FreeCellData _data)
    {
        var target = _data as BtlUiSkillSelectViewCell;
        // Cell data of any other type is ignored.
        if (target == null) return;

        // 押せない時は反応しない
        if (target.isDisable) return;

        // Disabled cells never get this far, because they return just above.
        if (callback != null)
        {
            callback(target);
        }
    }
}
