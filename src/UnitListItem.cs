/*
 * Draws one unit cell in a scrolling unit list, covering its face, rarity stars, level, element,
 * lock, selection badge, party tag and an optional stat value in place of the stars. UpdateData is
 * the grid's entry point. It stores the data and resets the visuals through SetView, then applies
 * per-list-mode rules that can grey the cell out (SetDisable) or show an evolution or trust label.
 * isDisable, written by SetView and SetDisable, gates both tap handlers. A tap forwards
 * unitListData to m_callback and unitData to callback, then redraws the selection badge from the
 * possibly changed selectIndex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitListItem : FreeScrollViewCell
{

    /// <summary>
    /// Optional long-press source; Start points its OnLongTap at this cell's OnLongTap.
    /// </summary>
    public UIButtonLongTapComponent longTap;
    /// <summary>
    /// Assigned only through Set. It receives the UnitData after m_callback has run, on both tap
    /// and long tap.
    /// </summary>
    System.Action<UnitData> callback = null;
    /// <summary>
    /// The data last applied. UpdateData compares this reference to skip redrawing the same entry.
    /// </summary>
    public UnitListData unitListData;
    public UnitData unitData;
    public int unitId;
    public int unitUniqueId;

    [Header("----- 表示要素 -----")]
    public UISprite imgFase;
    public UILabel lblParty;
    public UISprite imgLock;
    public UISprite imgType;
    public GameObject imgNew;
    public UILabel lblEvolution;
    public UISprite[] imgLevels;
    public UILabel lblLv;
    public GameObject lvGroup;
    public GameObject lvMax;
    public UIGrid rankGrid;
    public GameObject[] imgRankStars;
    public UILabel lblSortValue;

    [Header("----- 選択表示要素 -----")]
    public UIWidget selectGroup;
    public UILabel lblNum;
    public UISprite imgMask;

    public GameObject ItemGroup;
    public GameObject RemoveGroup;

    public UIButton mainButton;
    /// <summary>
    /// Set by SetDisable and reset to false by every SetView. While true, OnButton and OnLongTap
    /// return immediately.
    /// </summary>
    public bool isDisable = false;
    bool isLongTap = true;

    private void Start()
    {
        if (longTap != null)
        {
            longTap.OnLongTap = OnLongTap;
        }
    }

    public override void UpdateData(FreeCellData CellData)
    {
        // Cell data of any other type is ignored, leaving the cell as it was.
        UnitListData data = CellData as UnitListData;
        if (data == null) return;
        // A remove entry only records the data and swaps to the remove layout. It skips SetView,
        // so the unit fields keep their previous values.
        if (data.isRemove)
        {
            unitListData = data;
            // ItemGroup is toggled only when a RemoveGroup is assigned; cells without one keep
            // their item layout.
            if (RemoveGroup != null)
            {
                ItemGroup.SetActive(false);
                RemoveGroup.SetActive(true);
            }
            return;
        }

        GetComponent<SynchroSpriteColor>().OnRelease();
        // The same data object is redrawn only when its isUpdate flag has been raised. The colour
        // release above still runs in every case.
        if (unitListData != null && unitListData == data && !data.isUpdate) return;

        data.isUpdate = false;
        // SetView clears the mask, the party and evolution labels and isDisable, so each mode
        // check below must come after it or its effect would be wiped.
        SetView(data ,GameDataManager.Instance.unitListAtlas);

        if (data.listType == UnitListData.UnitListType.UnitList)
        {
            isLongTap = false;
        }
        if (data.listType == UnitListData.UnitListType.UnitStrengthSelect)
        {
            // In strength selection, a unit at max level with trust at 100 or more has nothing
            // left to raise, so it is greyed out.
            if (unitData.lv == unitData.maxLv && unitData.trust >= 100)
            {
                SetDisable();
            }
        }
        if (data.listType == UnitListData.UnitListType.UnitSell)
        {
            // Locked units and units in any formation cannot be picked for sale.
            if (unitData.isLock ||
                GameDataManager.Instance.unitFormation.CheckFormationUnit(data.unitData.uniqueId))
            {
                SetDisable();
            }
        }

        if (data.listType == UnitListData.UnitListType.UnitExpMaterialSelect)
        {
            if (unitData.isLock ||
                GameDataManager.Instance.unitFormation.CheckFormationUnit(data.unitData.uniqueId))
            {
                SetDisable();
            }
            // The data's own isDisable flag can also grey out a material, on top of the lock and
            // formation rules above.
            if (data.isDisable) SetDisable();
            // The label appears only when the material shares the selected unit's groupId and both
            // trusts are below 100.
            if (unitData.groupId == GameDataManager.Instance.SelectUnit.groupId
                            && unitData.trust < 100 && GameDataManager.Instance.SelectUnit.trust < 100)
            {
                DrawTrustUpImg();
            }
        }
        if (data.listType == UnitListData.UnitListType.UnitEvolutionSelect)
        {
            // unitType 3 is always disabled for evolution. Other units get the evolution label
            // only when IsEvoCheck passes.
            if (data.unitData.unitType == 3)
            {
                SetDisable();
            }
            else
            {
                bool evoFlag = IsEvoCheck(data.unitData);
                if (evoFlag)
                {
                    DrawEvolutionImg();
                }
            }
        }


        // When a unit is in both a normal and an arena formation, the normal check wins and the
        // tag reads PARTY.
        if (GameDataManager.Instance.unitFormation.CheckNormalFormationUnit(data.unitData.uniqueId))
        {
            DrawPartyImg();
            lblParty.text = "PARTY";
            lblParty.color = new Color(0.8235294f, 1f, 0.30588236f, 1f);
        }
        else if (GameDataManager.Instance.unitFormation.CheckArenaFormationUnit(data.unitData.uniqueId))
        {
            DrawPartyImg();
            lblParty.text = "ARENA";
            lblParty.color = new Color(1f, 0.30588236f, 0.30588236f, 1f);
        }

        // GetInt returns 0 for a missing key, so the arena rule below applies unless this
        // preference is set to a non-zero value.
        int debugArenaPartyLogicFlag = PlayerPrefs.GetInt("DebugArenaPartyLogicFlag");
        if (GameDataManager.Instance.isArenaScene && debugArenaPartyLogicFlag == 0)
        {
            List<FormationData> dataList = GameDataManager.Instance.unitFormation.GetArenaFormation();

            for (int i = 0; i < dataList.Count; i++)
            {
                // The match is by unitId, not uniqueId, so every copy of an arena unit is greyed
                // out unless it has the same unitId as SelectUnit.
                if (data.unitData.unitId == dataList[i].unit_id)
                {
                    if(GameDataManager.Instance.SelectUnit == null || GameDataManager.Instance.SelectUnit.unitId != data.unitData.unitId)
                    {
                        SetDisable();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the unit is at max level and every evolution material is held in the
    /// required count. With an empty material list, max level alone decides.
    /// </summary>
    bool IsEvoCheck(UnitData _data)
    {
        bool evoFlag = true;
        if (_data.lv != _data.maxLv)
        {
            evoFlag = false;
        }
        List<MasterEvolutionUnitMaterialMap.Param> nowMaterial = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvolutionUnitMaterialMapList(_data.unitId);
        foreach (MasterEvolutionUnitMaterialMap.Param EvolutionCheckData in nowMaterial)
        {
            int nowCount = 0;
            // Type 1 materials are counted from owned units. Every other type comes from the item
            // box, and a missing item counts as 0.
            if (EvolutionCheckData.item_type == 1)
            {
                nowCount = GameDataManager.Instance.userUnit.GetCountNoSet(EvolutionCheckData.item_id);
            }
            else
            {
                ItemData counter = GameDataManager.Instance.itemBox.GetEvoMaterial(EvolutionCheckData.item_type, EvolutionCheckData.item_id);
                if (counter != null)
                {
                    nowCount = counter.count;
                }
            }

            // For example, item_count 3 with 2 owned fails, and the loop stops at the first short
            // material.
            if (EvolutionCheckData.item_count > nowCount)
            {
                evoFlag = false;
                break;
            }
        }
        return evoFlag;
    }

    /// <summary>
    /// Stores the data and unit fields, then redraws every element from scratch. It ends with the
    /// cell enabled and unmasked, which is what lets UpdateData and Set reuse a cell safely.
    /// </summary>
    void SetView(UnitListData _data, UIAtlas _atlas)
    {
        unitListData = _data;
        unitData = _data.unitData;
        unitId = unitData.unitId;
        unitUniqueId = unitData.uniqueId;
        if (RemoveGroup != null)
        {
            ItemGroup.SetActive(true);
            RemoveGroup.SetActive(false);
        }

        imgFase.atlas = _atlas;
        imgFase.spriteName = unitId.ToString();

        // Each star up to max_rarity is shown, filled for the earned ones. With max_rarity 5 and
        // rare 3, stars 0–2 are filled and 3–4 show the empty back.
        for (int i = 0; i < unitData.max_rarity; i++)
        {
            GameObject obj = imgRankStars[i];
            obj.SetActive(true);
            if (i < unitData.rare)
            {
                obj.GetComponent<UISprite>().spriteName = "chr_rarity_star";
            }
            else
            {
                obj.GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
            }
        }

        // Stars beyond max_rarity are hidden so that a reused cell drops stars left over from a
        // higher-rarity unit.
        for (int i = unitData.max_rarity; i < imgRankStars.Length; i++)
        {
            GameObject obj = imgRankStars[i];
            obj.SetActive(false);
        }

        // Asks the grid to re-lay the stars, since the count of active stars may have changed.
        rankGrid.repositionNow = true;

        if (unitData.lv == unitData.maxLv)
        {
            lvGroup.SetActive(false);
            lvMax.SetActive(true);
        }
        else
        {
            lvGroup.SetActive(true);
            lvMax.SetActive(false);
            if (imgLevels.Length > 0)
            {
                // The level is padded to three digits and mapped to digit sprites one per image.
                // For example, level 7 becomes "007", giving chr_txt_0, chr_txt_0, chr_txt_7.
                string lvStr = unitData.lv.ToString().PadLeft(3, '0');
                for (int i = 0; i < imgLevels.Length; i++)
                {
                    string char1 = lvStr.Substring(i, 1);
                    string imgStr = "chr_txt_" + char1;
                    imgLevels[i].spriteName = imgStr;
                }
            }
            if (lblLv != null)
            {
                lblLv.text = unitData.lv.ToString();
            }
        }
        imgType.spriteName = "element_" + unitData.element;

        if (imgNew != null)
        {
            imgNew.SetActive(unitData.isNewGet);
        }

        imgLock.alpha = unitData.isLock ? 1 : 0;
        lblParty.alpha = 0;
        // A selectIndex above 0 is shown as the badge number; 0 or below hides the badge.
        if (_data.selectIndex > 0)
        {
            selectGroup.alpha = 1;
            lblNum.text = _data.selectIndex.ToString();
        }
        else
        {
            selectGroup.alpha = 0;
            lblNum.text = string.Empty;
        }
        lblEvolution.alpha = 0;

        if (_data.sortData != null)
        {
            SetSortValue(_data.sortData.sortType);
        }

        // Every redraw starts enabled; disabling is applied afterwards by the caller.
        isDisable = false;
        imgMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// Repeats the badge part of SetView so a tap can refresh only the badge.
    /// </summary>
    void SelectGoupBadge(UnitListData _data)
    {
        if (_data.selectIndex > 0)
        {
            selectGroup.alpha = 1;
            lblNum.text = _data.selectIndex.ToString();
        }
        else
        {
            selectGroup.alpha = 0;
            lblNum.text = string.Empty;
        }
    }

    /// <summary>
    /// Draws the cell directly and stores the callback. Unlike UpdateData, it applies no list-mode
    /// rules and has no redraw-skip check.
    /// </summary>
    public void Set(UnitListData _data, UIAtlas _atlas, System.Action<UnitData> _callback = null)
    {
        SetView(_data, _atlas);
        callback = _callback;
    }

    public void DrawPartyImg()
    {
        lblParty.alpha = 1;
    }

    public void DrawEvolutionImg()
    {
        lblEvolution.alpha = 1;
        lblEvolution.text = "進化可能";
    }
    public void DrawTrustUpImg()
    {
        lblEvolution.alpha = 1;
        lblEvolution.text = "覚醒上昇";
    }

    /// <summary>
    /// Greys the cell out and makes both tap handlers ignore input until the next SetView.
    /// </summary>
    public void SetDisable()
    {
        isDisable = true;
        imgMask.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts by showing the value label instead of the stars and resetting the font size, which
    /// the Name case shrinks. Stat sorts then fill the label, while No, Lv, Rare, Get and MaxRare
    /// switch back to the stars.
    /// </summary>
    void SetSortValue(SortType _sortType)
    {
        rankGrid.gameObject.SetActive(false);
        lblSortValue.gameObject.SetActive(true);
        lblSortValue.fontSize = 18;
        switch (_sortType)
        {
            case SortType.No:
            case SortType.Lv:
            case SortType.Rare:
            case SortType.Get:
            case SortType.MaxRare:
                rankGrid.gameObject.SetActive(true);
                lblSortValue.gameObject.SetActive(false);
                break;
            case SortType.Hp:
                lblSortValue.text = unitData.Hp.ToString();
                break;
            case SortType.Sp:
                lblSortValue.text = unitData.Sp.ToString();
                break;
            case SortType.Atk:
                lblSortValue.text = unitData.Power.ToString();
                break;
            case SortType.Def:
                lblSortValue.text = unitData.Defence.ToString();
                break;
            case SortType.Int:
                lblSortValue.text = unitData.Intelligence.ToString();
                break;
            case SortType.Spd:
                lblSortValue.text = unitData.Speed.ToString();
                break;
            case SortType.Trust:
                // Trust is shown with one decimal, so 87.5 becomes "87.5%".
                lblSortValue.text = unitData.trust.ToString("F1") + "%";
                break;
            case SortType.Name:
                lblSortValue.text = unitData.name;
                lblSortValue.fontSize = 16;
                break;

        }
    }

    /// <summary>
    /// Virtual so that subclasses can replace the tap behaviour.
    /// </summary>
    public virtual void OnButton()
    {
        if (isDisable) return;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        if (GetComponent<SynchroSpriteColor>() != null)
        {
            GetComponent<SynchroSpriteColor>().OnRelease();
        }

        // m_callback gets the list entry, then callback gets the unit. Either can change
        // selectIndex before the badge is redrawn below.
        if (m_callback != null) m_callback(unitListData);

        
        if (callback != null) callback(unitData);

        SelectGoupBadge(unitListData);
    }
    /// <summary>
    /// Unlike OnButton, this calls the colour release without a null check.
    /// </summary>
    public void OnLongTap()
    {

        if (isDisable) return;
        Debug.Log("LongTap  unitUniqueId : " + unitUniqueId);

        GetComponent<SynchroSpriteColor>().OnRelease();
        // The sound plays only when a long-tap handler exists. callback still fires either way.
        if (m_callback_long_tap != null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
            m_callback_long_tap(unitListData);
        }
        if (callback != null) callback(unitData);
    }
}
