/*
 * Lets the player pick up to five enhancement materials for the currently selected unit, from a
 * unit list and an item list shown in two swappable grids. Every pick or unpick edits the shared
 * gdm.upgradeMaterials list. UpdateSelectNum then renumbers the grid cells in list order, and
 * UpdateExpDisp recomputes the experience, trust and gold totals and disables cells once the
 * selection reaches the experience needed for max level or a trust of 100. Start builds both
 * lists, and the sort and filter dialogs rebuild the unit list through IE_UpdateAllUnitList. The
 * isBtn flag serializes taps across the handlers, and leaving the screen keeps the selections in
 * the GameDataManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitExpMaterialSelectSceneState : MonoBehaviour
{
	/// <summary>
	/// Which of the two grids is visible; OnChangeTab toggles it and ChangeView applies it.
	/// </summary>
	enum ViewType
	{
		Unit,
		Item,
	}

    /// <summary>
    /// item_type codes shared by UpgradeMaterial and ItemData: 1 marks a unit material, 5 an
    /// experience item, 18 a trust item.
    /// </summary>
    private const int UnitItemType = 1;
    private const int ExpItemType = 5;
    private const int TrustItemType = 18;
    /// <summary>
    /// Cap on the combined count of selected units and items, compared against
    /// gdm.upgradeMaterials.Count before any add.
    /// </summary>
    private const int MaterialMax = 5;

	/// <summary>
	/// Cached in Awake so every later step reads the same GameDataManager, including SelectUnit,
	/// the unit being enhanced.
	/// </summary>
	GameDataManager gdm;

	string[] sortName = new string[]{"No", "LV", "レアリティ", "コスト", "HP", "SP", "攻撃力", "防御力", "魔力", "速さ", "運", "入手" };

	public GameObject uiRoot;
	public GameObject resetButton;

	[SerializeField] ViewType view = ViewType.Unit;
	/// <summary>
	/// Cell data for the unit grid, rebuilt by the unit list coroutines; each entry's unitListIndex
	/// is its position here.
	/// </summary>
	List<UnitListData> unitList = new List<UnitListData>();
	/// <summary>
	/// One entry per owned copy of each experience or trust item, so itemIndex identifies a single
	/// copy.
	/// </summary>
	List<UnitExpMaterialItemData> itemList = new List<UnitExpMaterialItemData>();
	public UILabel lblView;
	public UILabel lblExp;
	public UILabel lblGold;

	[Header("----- ユニットリスト -----")]
	public GameObject unitListGroup;
	public FreeScrollGrid grid;

	[Header("----- アイテムリスト -----")]
	public GameObject itemListGroup;
	public FreeScrollGrid itemGrid;
    [Header("----- ソート関連 -----")]
    public GameObject prefabUnitSortDialog;
    public UILabel lblSort;
    public UISprite imgOrderType;
    [Header("----- フィルター関連 -----")]
    public GameObject prefabUnitFilterDialog;
    public UISprite btnFilter;

    public GameObject sortGroup;
    public GameObject unitInfoWindow;

	/// <summary>
	/// Set once each list coroutine has filled its grid; IE_UpdateView checks them.
	/// </summary>
	bool isCreatedUnitList = false;
	bool isCreatedItemList = false;

	/// <summary>
	/// When true, UpdateSelectNum renumbers cells without redrawing either grid.
	/// </summary>
	public bool isNoUpdateCell = false;
	/// <summary>
	/// Lets ChangeView redraw the item grid only the first time the item view is shown.
	/// </summary>
	bool isInitUpdateItemList = false;

	/// <summary>
	/// Totals from the last UpdateExpDisp; ItemListCallback and IE_UpdateAllUnitList read getExp to
	/// test the max-level cap.
	/// </summary>
	int getExp = 0;
	float addTrust = 0;

    public Fade fade;
    public UIWidget widgetViewGroup;
    public TweenAlpha taWidgetView;
    public Transform listGroup;
    public TweenPosition tpListGroup;

    /// <summary>
    /// One-shot hook run by OnInitShowEnd.
    /// </summary>
    public System.Action inCallback;

	/// <summary>
	/// Remembers that the last UpdateExpDisp hit the experience cap, so the next call under the cap
	/// knows to re-enable the unit cells.
	/// </summary>
	bool isUpdateNoSelect = false;

    /// <summary>
    /// Reentrancy guard shared by the tap handlers: set on entry, cleared when the handler or its
    /// dialog or window callback finishes.
    /// </summary>
    bool isBtn = false;

	void Awake()
	{
        // Routes the header's back button to OnBackButton, which shares the isBtn guard.
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetBackButton(OnBackButton);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false, false);
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
	}

	void Start ()
	{

		// Both list groups are active while their grids get callbacks and empty data; the item
		// group is hidden again right after.
		unitListGroup.SetActive(true);
		itemListGroup.SetActive(true);

		grid.SetupItemCallback(UnitListCallback);
		grid.SetupItemCallbackLongTap(OnListItemLongTap);
		// Starts the grid empty; the list coroutines add cells with AddItem.
		grid.InitData(null);
		itemGrid.SetupItemCallback(ItemListCallback);
		itemGrid.InitData(null);

		itemListGroup.SetActive(false);

		// Opens on the unit view whatever the serialized value is.
		view = ViewType.Unit;
		isCreatedUnitList = false;
		isCreatedItemList = false;
		InitNormalType();
		CreateItemList();
		// StartCoroutine runs each builder up to its first yield, so both lists are already filled
		// here; IE_UpdateView still skips a frame before numbering them.
		StartCoroutine(IE_UpdateView());
		// Materials kept in gdm from an earlier visit enable the clear button right away.
		SetClearButton(gdm.upgradeMaterials.Count);

	    StartCoroutine(IE_WaitToShowStartAnimAlpha());
	}

	void Update ()
	{

	}

    IEnumerator IE_WaitToShowStartAnimAlpha()
    {
        // Starts fully faded, then fades in over 0.35 seconds after a 0.05-second pause.
        fade.SetFadeAlpha(1.0f);
        yield return new WaitForSeconds(0.05f);
        fade.FadeIn(0.35f, null);
    }

    public void OnInitShowEnd()
    {
        // Clearing the hook after the call makes a second call do nothing.
        if (inCallback != null)
        {
            inCallback();
            inCallback = null;
        }
    }

	void SetClearButton (int num)
	{
		// With no materials the clear button is disabled and dimmed to half alpha.
		if (num > 0)
		{
			resetButton.GetComponent<UIButton>().enabled = true;
			resetButton.GetComponent<UISprite>().alpha = 1.0f;
		}
		else
		{
			resetButton.GetComponent<UIButton>().enabled = false;
			resetButton.GetComponent<UISprite>().alpha = 0.5f;
		}
	}


	IEnumerator IE_UpdateView ()
	{
		// Yields one frame, and one more if either list flag is still unset, before numbering
		// cells, computing totals and applying the view.
		yield return null;
		if (!isCreatedItemList || !isCreatedUnitList)
		{
			yield return null;
		}

		UpdateSelectNum();
		UpdateExpDisp();
		ChangeView();
	}




	/// <summary>
	/// Stable partition: units in the selected unit's group come first, and each part keeps the
	/// incoming sort order. For example [A1, B2, C1] with the selected unit in group 1 becomes [A1,
	/// C1, B2].
	/// </summary>
	List<UnitData> GetUnitList (List<UnitData> _list)
	{
		List<UnitData> sortList = new List<UnitData>();
		List<UnitData> upperList = new List<UnitData>();
		List<UnitData> downList = new List<UnitData>();

		foreach (var unit in _list)
		{
			if (unit.groupId == gdm.SelectUnit.groupId)
			{
				upperList.Add(unit);
			}
			else
			{
				downList.Add(unit);
			}
		}

		sortList.AddRange(upperList);
		sortList.AddRange(downList);

		return sortList;
	}

	void InitNormalType ()
    {
        // Uses the saved sort setting for this screen; the filter is read inside the coroutine.
        StartCoroutine( IE_CreateAllUnitList(gdm.sortFilter.SortTypeUnitExpMaterial));
	}

    /// <summary>
    /// Builds the initial unit grid: sort, filter, group-first ordering, then one cell per unit
    /// except the selected unit itself. Unlike IE_UpdateAllUnitList it neither clears the grid nor
    /// restores selection numbers, and it ends by playing the entry tweens after 0.05 seconds.
    /// </summary>
    IEnumerator IE_CreateAllUnitList(ListSortData _sortData)
    {
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();

        // The filter button shows its active sprite while any filter flag is on, and the button's
        // normalSprite is kept in step.
        btnFilter.spriteName = gdm.sortFilter.FilterUnitExpMaterial.CheckFlagOn() ? "filter_base_active" : "filter_base";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

        List<UnitData> list = gdm.userUnit.GetUnitList(_sortData.sortType, _sortData.orderType);
        list = gdm.userUnit.GetUnitListWithFilter(list, gdm.sortFilter.FilterUnitExpMaterial);
        list = GetUnitList(list);
        unitList.Clear();

        foreach (UnitData data in list)
        {
            bool isSelectable = true;
            bool isDisable = false;

            // The unit being enhanced never appears as its own material.
            if (data.uniqueId == gdm.SelectUnit.uniqueId)
            {
                isSelectable = false;
            }

            // At max level with trust under 100, only same-group units stay selectable, since only
            // they add trust in UpdateExpDisp.
            if (gdm.SelectUnit.lv >= gdm.SelectUnit.maxLv && gdm.SelectUnit.trust < 100)
            {
                if (data.groupId != gdm.SelectUnit.groupId)
                {
                    isDisable = true;
                }
            }

            if (isSelectable)
            {
                UnitListData unitData = new UnitListData();
                unitData.unitData = data;
                unitData.isDisable = isDisable;
                unitData.listType = UnitListData.UnitListType.UnitExpMaterialSelect;
                // Index in unitList, passed to UnitInfoWindow on long tap.
                unitData.unitListIndex = unitList.Count;
                unitData.sortData = _sortData;
                unitData.isUpdate = true;
                unitList.Add(unitData);
            }
        }

        foreach (UnitListData data in unitList)
        {
            grid.AddItem(data, false);
        }

        // UpdateAllCellData redraws every cell after the batch of AddItem calls made with false.
        grid.UpdateAllCellData();

        isCreatedUnitList = true;

		yield return new WaitForSeconds(0.05f);
		taWidgetView.PlayForward();
		tpListGroup.PlayForward();
	}

    /// <summary>
    /// Rebuilds the unit grid after a sort or filter change. Besides the build steps, it restores
    /// selection numbers from gdm.upgradeMaterials and, if the experience cap is already met,
    /// disables unpicked units of other groups, then replaces every grid cell.
    /// </summary>
    IEnumerator IE_UpdateAllUnitList(ListSortData _sortData)
    {
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();

        btnFilter.spriteName = gdm.sortFilter.FilterUnitExpMaterial.CheckFlagOn() ? "filter_base_active" : "filter_base";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

        List<UnitData> list = gdm.userUnit.GetUnitList(_sortData.sortType, _sortData.orderType);
        list = gdm.userUnit.GetUnitListWithFilter(list, gdm.sortFilter.FilterUnitExpMaterial);
        list = GetUnitList(list);
        unitList.Clear();

        foreach (UnitData data in list)
        {
            bool isSelectable = true;
            bool isDisable = false;

            if (data.uniqueId == gdm.SelectUnit.uniqueId)
            {
                isSelectable = false;
            }

            if (gdm.SelectUnit.lv >= gdm.SelectUnit.maxLv && gdm.SelectUnit.trust < 100)
            {
                if (data.groupId != gdm.SelectUnit.groupId)
                {
                    isDisable = true;
                }
            }

            if (isSelectable)
            {
                UnitListData unitData = new UnitListData();
                unitData.unitData = data;
                unitData.isDisable = isDisable;
                unitData.listType = UnitListData.UnitListType.UnitExpMaterialSelect;
                unitData.unitListIndex = unitList.Count;
                unitData.sortData = _sortData;
                unitData.isUpdate = true;
                unitList.Add(unitData);
            }
        }

        {
            // Numbers follow positions across all materials, items included, so a unit picked
            // after two items shows 3.
            int index = 1;
            foreach (UpgradeMaterial item in gdm.upgradeMaterials)
            {
                if (item.item_type == UnitItemType)
                {
                    int id = item.unique_item_id;
                    SetUnitListDataIndex(id, index);
                }

                index++;
            }
        }

        // maxLvに満たないか
        {
            // Uses getExp from the last UpdateExpDisp. Example: 1000 exp needed for max level, 900
            // owned and 150 selected gives 1050, so the cap is met.
            int total = gdm.SelectUnit.MathTotalExp(gdm.SelectUnit.maxLv);

            int totalExp = (int)gdm.SelectUnit.exp + getExp;
            if (totalExp >= total)
            {
                foreach (var data in unitList)
                {
                    if (data.unitData.groupId != gdm.SelectUnit.groupId)
                    {
                        // Units already picked stay enabled so they can still be unpicked.
                        var picked = gdm.upgradeMaterials.Find(p => p.item_type == UnitItemType && p.unique_item_id == data.unitData.uniqueId);
                        if (picked == null)
                        {
                            data.isDisable = true;
                            data.isUpdate = true;
                        }
                    }
                }
            }
        }

        // Old cells are dropped because unitList holds new objects after the rebuild.
        grid.ClearItem(false);
        foreach (UnitListData data in unitList)
        {
            grid.AddItem(data, false);
        }

        grid.UpdateAllCellData();

        yield return null;
    }













	void CreateItemList ()
	{
        StartCoroutine( IE_CreateItemList());
	}

	/// <summary>
	/// Expands each stack of experience or trust items into one entry per copy; a stack of 3 adds
	/// three entries with consecutive itemIndex values. Other item types are skipped. Experience
	/// items start disabled at max level, and trust items at a trust of 100 or more.
	/// </summary>
	IEnumerator IE_CreateItemList ()
	{
		itemList.Clear();

        foreach (var data in gdm.itemBox.items)
		{
            if (data.itemType == ExpItemType)
			{
				bool isDisable = false;
				if (gdm.SelectUnit.lv >= gdm.SelectUnit.maxLv)
				{
					isDisable = true;
				}

                for (int i = 0; i < data.count; ++i)
                {
                    UnitExpMaterialItemData item = new UnitExpMaterialItemData();
                    item.itemData = data;
                    item.itemIndex = itemList.Count;
                    item.isDisable = isDisable;
                    itemList.Add(item);
                }
			}
            else if (data.itemType ==TrustItemType)
            {
                bool isDisable = false;
                if (gdm.SelectUnit.trust >= 100)
                {
                    isDisable = true;
                }

                for (int i = 0; i < data.count; ++i)
                {
                    UnitExpMaterialItemData item = new UnitExpMaterialItemData();
                    item.itemData = data;
                    item.itemIndex = itemList.Count;
                    item.isDisable = isDisable;
                    itemList.Add(item);
                }
            }
		}

		foreach (UnitExpMaterialItemData data in itemList)
		{
			itemGrid.AddItem(data, false);
		}

		itemGrid.UpdateAllCellData();
		isCreatedItemList = true;
		yield return null;
	}

	/// <summary>
	/// Sets the displayed selection number of the unit cell whose uniqueId matches; 0 clears it.
	/// Ids with no cell, such as units filtered out of the list, are ignored.
	/// </summary>
	void SetUnitListDataIndex (int unique_item_id, int _index)
	{
		UnitListData unitListData = unitList.Find(p => p.unitData.uniqueId == unique_item_id);
		if (unitListData != null)
		{
			unitListData.selectIndex = _index;
            unitListData.isUpdate = true;
		}
    }

	/// <summary>
	/// Matches the argument against itemIndex; callers pass select_item_index. Unlike the unit
	/// version it sets no update flag.
	/// </summary>
	void SetItemListDataIndex (int unique_item_id, int _index)
	{
		UnitExpMaterialItemData unitListData = itemList.Find(p => p.itemIndex == unique_item_id);
		if (unitListData != null)
		{
			unitListData.selectIndex = _index;
		}
	}




	/// <summary>
	/// Toggles a unit as a material: a unit already in gdm.upgradeMaterials is removed and
	/// renumbered, otherwise it is appended if the five-material cap allows. The unit's level,
	/// group and trust are copied into the material for UpdateExpDisp.
	/// </summary>
	public void UnitListCallback (FreeCellData _data)
	{
		if (isBtn)
		{
			return;
		}
		isBtn = true;

        UnitListData unitListData = _data as UnitListData;

		if (unitListData == null)
		{
			return;
		}

        UnitData data = unitListData.unitData;
		bool isAdd = true;

		foreach (UpgradeMaterial it in gdm.upgradeMaterials)
		{
			if (it.item_type == UnitItemType)
			{
				if (it.unique_item_id == data.uniqueId)
				{
					// The break is required, because removing from the list being enumerated
					// invalidates the foreach enumerator.
					isAdd = false;
					SetUnitListDataIndex(data.uniqueId, 0);
					gdm.upgradeMaterials.Remove(it);
					UpdateSelectNum();
					UpdateExpDisp();
					break;
				}
			}
		}

		// After a removal the count is below the cap and isAdd is already false, so this check
		// only stops new adds at five.
		if (gdm.upgradeMaterials.Count >= MaterialMax)
		{
			isBtn = false;
			isAdd = false;
			return;
		}

		if (isAdd)
		{
			UpgradeMaterial up = new UpgradeMaterial();
			up.item_type = UnitItemType;
			up.item_id = data.unitId;
			up.unique_item_id = data.uniqueId;
			up.lv = data.lv;
            up.groupId = data.groupId;
            up.trust = data.trust;
			gdm.upgradeMaterials.Add(up);
			UpdateSelectNum();
			UpdateExpDisp();
		}

		isBtn = false;
	}
    /// <summary>
    /// Toggles one copy of an experience or trust item, identified by its itemIndex. Adds are
    /// refused at five materials, for experience items once the max-level experience is reached,
    /// and for trust items once the projected trust reaches 100.
    /// </summary>
    public void ItemListCallback(FreeCellData _data)
    {
		if (isBtn)
		{
			return;
		}
		isBtn = true;

        UnitExpMaterialItemData unitListData = _data as UnitExpMaterialItemData;

		if (unitListData == null)
		{
			return;
		}

        ItemData data = unitListData.itemData;
		bool isAdd = true;

		foreach (UpgradeMaterial it in gdm.upgradeMaterials)
		{
			if (it.item_type == ExpItemType || it.item_type == TrustItemType)
			{
				// select_item_index ties the material to one copy, so two copies of the same item
				// are selected separately.
				if (it.select_item_index == unitListData.itemIndex)
				{
					isAdd = false;
					SetItemListDataIndex(unitListData.itemIndex, 0);
					gdm.upgradeMaterials.Remove(it);
					UpdateSelectNum();
					UpdateExpDisp();
					break;
				}
			}
		}

		if (gdm.upgradeMaterials.Count >= MaterialMax)
		{
			isBtn = false;
			isAdd = false;
			return;
		}

		if (data.itemType == ExpItemType)
		{
			// Example: 1000 needed, 900 owned and 100 already selected gives 1000, so another
			// experience item is refused.
			int total = gdm.SelectUnit.MathTotalExp(gdm.SelectUnit.maxLv);
			int totalExp = (int)gdm.SelectUnit.exp + getExp;
			if (totalExp >= total)
			{
				isBtn = false;
				isAdd = false;
				return;
			}
		}
        else if (data.itemType == TrustItemType)
        {
            // Projects trust from scratch: each picked same-group unit adds its own trust plus 5,
            // and each picked trust item with range_type 1 adds its value. Example: trust 80 and
            // one same-group unit at 10 give 95, so one more trust item is still allowed.
            float tr = 0.0f;
            tr += gdm.SelectUnit.trust;
            foreach (var it in gdm.upgradeMaterials)
            {
                if (it.item_type == UnitItemType)
                {
                    UnitData upData = gdm.userUnit.GetUnitData(it.unique_item_id);
                    // A picked unit that GetUnitData no longer returns adds nothing.
                    if (upData != null)
                    {
                        if (gdm.SelectUnit.groupId == upData.groupId)
                        {
                            tr += upData.trust;
                            tr += 5;
                        }
                    }
                }
                else if (it.item_type == TrustItemType)
                {
                    // Only trust items with range_type 1 count, as in UpdateExpDisp.
                    var itemData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUpgradedTrustItemForUnit(it.item_id);

                    if (itemData != null && itemData.range_type == 1)
                    {
                        tr += itemData.value;
                    }
                }
            }
            if (tr >= 100.0f)
            {
                isBtn = false;
                isAdd = false;
                return;
            }
        }


        if (isAdd)
		{
			UpgradeMaterial up = new UpgradeMaterial();
			up.item_type = data.itemType;
			up.item_id = data.itemId;
			up.unique_item_id = data.uniqueId;
			// Stored so this copy is found again on unpick and renumbered by UpdateSelectNum.
			up.select_item_index = unitListData.itemIndex;
			gdm.upgradeMaterials.Add(up);
			UpdateSelectNum();
			UpdateExpDisp();
		}

		isBtn = false;
    }


    /// <summary>
    /// Opens a UnitInfoWindow for the long-tapped unit behind a fade; isBtn stays set until the
    /// window's back button runs.
    /// </summary>
    public void OnListItemLongTap(FreeCellData _data)
    {
        if (isBtn)
        {
            return;
        }
        isBtn = true;


        UnitListData data = _data as UnitListData;

        if (data == null)
        {
            return;
        }

        fade.FadeOutIn(0.35f, () =>
        {
            //---- トップ画面オブジェクト調整 ----//
            widgetViewGroup.alpha = 0.0f;
            // Hides the list screen and moves the list aside while the window is open;
            // IE_WaitToShowAnim tweens them back.
            listGroup.transform.localPosition = new Vector3(700, 0, 0);

            //---- ユニット情報パネル作成 ----//
            GameObject pop = GameObject.Instantiate(unitInfoWindow, Vector3.zero, Quaternion.identity) as GameObject;
            pop.transform.localScale = Vector3.one;
            UnitInfoWindow window = pop.GetComponent<UnitInfoWindow>();
            window.Set(data.unitData, unitList, data.unitListIndex);
            window.isNonDestroy = true;

            // On return, any unit whose isLock is now set is removed from the materials, and every
            // unit cell is flagged for redraw.
            window.backBtnCallback = () =>
            {
                isBtn = false;
                gdm.SetUpdateData();

                foreach (var unit in unitList)
                {
                    if (unit.unitData.isLock)
                    {
                        foreach (var upgrade in gdm.upgradeMaterials)
                        {
                            if (upgrade.item_type == UnitItemType)
                            {
                                if (upgrade.unique_item_id == unit.unitData.uniqueId)
                                {
                                    SetUnitListDataIndex(upgrade.unique_item_id, 0);
                                    // The break after Remove keeps the inner enumeration valid;
                                    // the outer loop walks unitList, which is not modified.
                                    gdm.upgradeMaterials.Remove(upgrade);
                                    UpdateSelectNum();
                                    UpdateExpDisp();
                                    break;
                                }
                            }
                        }
                    }
                    unit.isUpdate = true;
                }


                grid.UpdateAllCellData();

                // Destroys the window in the first fade callback and replays the list animation in
                // the second.
                fade.FadeOutIn(0.35f, () =>
                {
                    //---- ユニット情報パネル削除 ----//
                    Destroy(window.gameObject);
                },
                       () =>
                {
                    //---- トップ画面のアニメーションを再生 ----//
                    StartCoroutine(IE_WaitToShowAnim());
                });
            };
        }, null);
    }

    /// <summary>
    /// Replays the list slide over 0.3 seconds and the alpha fade over 0.6 seconds from their start
    /// values.
    /// </summary>
    IEnumerator IE_WaitToShowAnim()
    {
        yield return new WaitForSeconds(0.05f);
        tpListGroup.ResetToBeginning();
        tpListGroup.duration = 0.3f;
        tpListGroup.PlayForward();
        taWidgetView.ResetToBeginning();
        taWidgetView.duration = 0.6f;
        taWidgetView.PlayForward();
    }



	/// <summary>
	/// Shows only the grid for the current view.
	/// </summary>
	void ChangeView ()
	{
		if (view == ViewType.Item)
		{
			unitListGroup.SetActive(false);
			itemListGroup.SetActive(true);
			if (!isInitUpdateItemList)
			{
				itemGrid.UpdateAllCellData();
				isInitUpdateItemList = true;
			}
		}
		else
		{
			unitListGroup.SetActive(true);
			itemListGroup.SetActive(false);
		}
    }

	/// <summary>
	/// Renumbers every selected cell 1, 2, 3 in gdm.upgradeMaterials order, so removing the second
	/// of three materials turns the third into 2. Cells no longer selected must already have been
	/// reset to 0 by the caller.
	/// </summary>
	void UpdateSelectNum ()
	{
		int index = 1;
		foreach (UpgradeMaterial it in gdm.upgradeMaterials)
		{
			if (it.item_type == UnitItemType)
			{
				int id = it.unique_item_id;
				SetUnitListDataIndex(id, index);
			}
			else
			{
				int itemId = it.select_item_index;
				SetItemListDataIndex(itemId, index);
			}

			index++;
		}

		if (!isNoUpdateCell)
		{
			grid.UpdateAllCellData();
			itemGrid.UpdateAllCellData();
		}

		SetClearButton(gdm.upgradeMaterials.Count);
	}

	/// <summary>
	/// Zeroes all selection numbers before clearing the list, because afterwards the cells to reset
	/// could not be found.
	/// </summary>
	void ResetAllSelectNum ()
	{
		foreach (UpgradeMaterial it in gdm.upgradeMaterials)
		{
			if (it.item_type == UnitItemType)
			{
				int id = it.unique_item_id;
				SetUnitListDataIndex(id, 0);
			}
			else
			{
				int itemId = it.select_item_index;
				SetItemListDataIndex(itemId, 0);
			}
		}
		grid.UpdateAllCellData();
		itemGrid.UpdateAllCellData();

		gdm.upgradeMaterials.Clear();
	}

	/// <summary>
	/// Recomputes getExp, addTrust and the gold cost from gdm.upgradeMaterials, writes the labels,
	/// then updates which cells are disabled depending on whether the experience cap is met.
	/// </summary>
	void UpdateExpDisp ()
	{
		getExp = 0;
		addTrust = 0;
		int getGold = 0;
		UnitData unit = gdm.SelectUnit;
		MasterUnit.Param masterUnit = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(unit.unitId);

		foreach (UpgradeMaterial it in gdm.upgradeMaterials)
		{
			//---- ユニット素材の場合獲得EXP計算 ----//
			if (it.item_type == UnitItemType)
			{
				MasterUnit.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(it.item_id);
				if (param != null)
				{
					// Experience from a unit material depends on the target's and the material's
					// master data and on the material's level.
					getExp += SingletonMonoBehaviour<MasterDataManager>.Instance.GetStrengthExpUnit(masterUnit, param, it.lv);
				}

				// 素材に割合が存在すれば割合を加算
				if (it.groupId == gdm.SelectUnit.groupId && it.trust < 100)
				{
					// Same-group materials below trust 100 add their trust plus 5: trust 0 gives
					// 5, trust 20 gives 25.
					if (it.trust == 0)
					{
						addTrust += 5;
					}
					else
					{
						addTrust += it.trust + 5;
					}
				}
			}
			else if (it.item_type == ExpItemType)
			{

				MasterExperienceMaterial.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetExpMaterial(it.item_id);
				if (param != null)
				{
					getExp += param.value;
				}
			}
            else if (it.item_type == TrustItemType)
            {
                var itemData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUpgradedTrustItemForUnit(it.item_id);

                if (itemData != null && itemData.range_type == 1)
                {
                    addTrust += itemData.value;
                }
            }
		}

		//---- 売却価格からゴールド計算 ----//
		int sellPrice = SingletonMonoBehaviour<MasterDataManager>.Instance.GetCompSaleBasePrice(1);

		// Gold cost scales with the target's level and the material count: level 10, base price 50
		// and 3 materials cost 1500.
		getGold = unit.lv * sellPrice * gdm.upgradeMaterials.Count;

		//---- ゴールド計算結果をラベルに挿入 ----//
		lblExp.text = getExp.ToString();
		lblGold.text = getGold.ToString();

		int total = gdm.SelectUnit.MathTotalExp(gdm.SelectUnit.maxLv);

		int totalExp = (int)gdm.SelectUnit.exp + getExp;
		if (totalExp >= total)
		{
			// 更新フラグの立てる
			isUpdateNoSelect = true;

            // ユニット強化素材は自身以外はdisableにする
            foreach (UnitListData ut in unitList)
            {
                // Each unit cell is re-evaluated from enabled. Picked units are never disabled, so
                // they can be unpicked; unpicked units of other groups are disabled, and unpicked
                // same-group units are disabled when the projected trust would reach 100 or their
                // own trust is 100 or more.
                ut.isDisable = false;
                ut.isUpdate = true;
                // 自身以外は素材として選択できないようにする
                if (ut.unitData.groupId != gdm.SelectUnit.groupId)
                {
					// The literal 1 is the same value as UnitItemType.
					var data = gdm.upgradeMaterials.Find(p => p.item_type == 1 && p.unique_item_id == ut.unitData.uniqueId);
					if (data == null)
					{
						ut.isDisable = true;
					}
				}
                else
                {
					float tr = gdm.SelectUnit.trust + addTrust;

					// 加えて100%になる場合も選択できないようにする
					if (tr >= 100f)
					{
						var data = gdm.upgradeMaterials.Find(p => p.item_type == 1 && p.unique_item_id == ut.unitData.uniqueId);
						if (data == null)
						{
							ut.isDisable = true;
						}
					}
                    
					// 自身の相性が100%だった場合も選択できないようにする
					if (ut.unitData.trust >= 100f)
					{
                        var data = gdm.upgradeMaterials.Find(p => p.item_type == 1 && p.unique_item_id == ut.unitData.uniqueId);
                        if (data == null)
                        {
                            ut.isDisable = true;
                        }
                    }
				}
			}

			grid.UpdateAllCellData();

            // 経験値アイテムはすべてdisableにする
            foreach (UnitExpMaterialItemData it in itemList)
            {
                it.isDisable = false;
                // 相性を上げるアイテムのみ選択可能かチェックする
                if (it.itemData.itemType == TrustItemType)
                {
                    // Example: trust 70 plus addTrust 30 gives 100, which disables the trust
                    // items.
                    float tr = gdm.SelectUnit.trust + addTrust;
					// 相性を上げるアイテム、かつ100%未満だった場合選択できる
                    if (tr >= 100.0f)
                    {
                        it.isDisable = true;
                    }
                }
                else
                {
                    it.isDisable = true;
                }
            }
			itemGrid.UpdateAllCellData();
		}
		else
		{
			// 強化回数がMAXを戻すとき
            if (isUpdateNoSelect)
            {
                // 更新フラグの折る
                isUpdateNoSelect = false;

                // Re-enables every unit cell once, when the selection drops back under the cap.
                foreach (UnitListData ut in unitList)
                {
                    ut.isDisable = false;
                    ut.isUpdate = true;
                }

                grid.UpdateAllCellData();
            }

            foreach (UnitExpMaterialItemData it in itemList)
            {
                it.isDisable = false;
                // 更新で何か変更が入ったので、アイテムを更新する為に処理を行っている
                // 相性が100%になるまで経験値アイテム以外は選択disableになるのでそれをdisableを解除している
                if (it.itemData.itemType == TrustItemType)
                {
                    float tr = gdm.SelectUnit.trust + addTrust;
                    if (tr >= 100.0f)
                    {
                        it.isDisable = true;
                    }
                }
            }
            itemGrid.UpdateAllCellData();
		}
	}

    /// <summary>
    /// Opens the sort dialog on the saved setting; a confirmed change is stored in gdm.sortFilter
    /// and the unit list is rebuilt, while cancel or an unchanged choice only clears isBtn.
    /// </summary>
    public void CreateUnitSortDialog()
    {
        GameObject pop = GameObject.Instantiate(prefabUnitSortDialog, Vector3.zero, Quaternion.identity) as GameObject;
        pop.transform.localScale = Vector3.one;
        ListSortData sortData = gdm.sortFilter.SortTypeUnitExpMaterial;
        AllSortDialog dialog = pop.GetComponent<AllSortDialog>();
        dialog.Set(sortData, AllSortDialog.AllSortType.SortUnit);
        dialog.callback = (_sortData) =>
        {
            isBtn = false;
            if (gdm.sortFilter.SortTypeUnitExpMaterial.CheckChangeData(_sortData))
            {
                gdm.sortFilter.SortTypeUnitExpMaterial = _sortData;
                StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnitExpMaterial));
            }
        };
        dialog.callbackCancel = () =>
        {
            isBtn = false;
        };
        pop.SetActive(true);
    }

    /// <summary>
    /// Same flow as the sort dialog, for the unit filter; the rebuild keeps the saved sort.
    /// </summary>
    private void CreateUnitFilterDialog()
    {
        GameObject pop = GameObject.Instantiate(prefabUnitFilterDialog, Vector3.zero, Quaternion.identity) as GameObject;
        pop.transform.localScale = Vector3.one;
        ListFilterData filter = gdm.sortFilter.FilterUnitExpMaterial;
        AllFilterDialog dialog = pop.GetComponent<AllFilterDialog>();
        dialog.Set(filter, AllFilterDialog.FilterType.FilterUnit);
        dialog.callback = (_filter) =>
        {
            isBtn = false;
            if (gdm.sortFilter.FilterUnitExpMaterial.CheckChangeFlags(_filter))
            {
                gdm.sortFilter.FilterUnitExpMaterial = _filter;
                StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnitExpMaterial));
            }
        };
        dialog.callbackCancel = () =>
        {
            isBtn = false;
        };
        pop.SetActive(true);
    }


	/// <summary>
	/// Selections stay in gdm.upgradeMaterials when returning to the strengthening scene.
	/// </summary>
	public void OnBackButton()
	{
        if (isBtn)
        {
            return;
        }
        isBtn = true;

        fade.FadeOut(0.35f, () =>
        {
            SceneControl.Load(SceneType.UnitStrengthening, true);
        });
	}

	/// <summary>
	/// Switches between grids; the label names the tab the button leads to, and the sort controls
	/// show only for units.
	/// </summary>
	public void OnChangeTab ()
	{
        if (isBtn)
        {
            return;
        }
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		if (view == ViewType.Unit)
		{
			view = ViewType.Item;
			lblView.text = "ユニット";
			sortGroup.SetActive(false);
		}
		else
		{
			view = ViewType.Unit;
			lblView.text = "アイテム";
			sortGroup.SetActive(true);
		}

		ChangeView();
        isBtn = false;
	}

	/// <summary>
	/// Same scene change as the back button, with a click sound; the chosen materials are already
	/// stored in gdm.upgradeMaterials.
	/// </summary>
	public void OnSelectOk ()
	{
        if (isBtn)
        {
            return;
        }
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        fade.FadeOut(0.35f, () =>
        {
            SceneControl.Load(SceneType.UnitStrengthening, true);
        });		
	}

	/// <summary>
	/// Unselects everything, then recomputes totals with an empty selection so disables tied to the
	/// cap are lifted.
	/// </summary>
	public void OnSelectClear ()
	{
        if (isBtn)
        {
            return;
        }
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ng");
		ResetAllSelectNum();
		UpdateExpDisp();
        isBtn = false;
		SetClearButton(0);
	}

    /// <summary>
    /// Sort and filter buttons set isBtn here, and the dialog callbacks clear it.
    /// </summary>
    public void OnSortButton()
    {
        if (isBtn)
        {
            return;
        }
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        CreateUnitSortDialog();
    }

    public void OnFilterButton()
    {
        if (isBtn)
        {
            return;
        }
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        CreateUnitFilterDialog();
    }
}
