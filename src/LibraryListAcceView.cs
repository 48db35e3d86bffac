/*
 * Shows the accessory entries of the player's guide in a scroll grid, sorted and filtered by the
 * accessory settings kept in GameDataManager.sortFilter. CreateListView has to run first: it
 * caches the data manager, wires cell clicks and the callback, then starts the build coroutine.
 * The sort and filter dialogs store a changed setting back into sortFilter and start the update
 * coroutine, which rebuilds acceList and refills the grid. Both coroutines sort the guide's
 * accessory list in place with GetAcceGuideList, narrow it with GetAcceListWithFilter and wrap
 * each entry with the active sort data. A clicked cell is resolved to its master accessory and
 * handed to the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LibraryListAcceView : MonoBehaviour
{

    /// <summary>
    /// Holds one LibraryUnitListData cell per shown accessory; CreateListView registers
    /// ClickListInfo as its cell handler.
    /// </summary>
    public FreeScrollGrid grid;

    [Header("----- ソート関連 -----")]
    public GameObject prefabAcceSortDialog;
    /// <summary>
    /// Sort header label and order sprite, rewritten from the sort data at the start of every build
    /// and every update.
    /// </summary>
    public UILabel lblSort;
    public UISprite imgOrderType;

    [Header("----- フィルター関連 -----")]
    public GameObject prefabAcceFilterDialog;
    /// <summary>
    /// Its sprite becomes filter_base_active while CheckFlagOn reports a filter flag on, and
    /// filter_base otherwise.
    /// </summary>
    public UISprite btnFilter;

    /// <summary>
    /// Cached in CreateListView; every other method reads it, so CreateListView must be called
    /// before any of them.
    /// </summary>
    private GameDataManager gdm;
    /// <summary>
    /// Receives the master accessory of a clicked cell; it is set in CreateListView and must be set
    /// before any cell can be clicked.
    /// </summary>
    private Action<MasterAccessory.Param> callback;

    // ソート名
    private string[] sortName = { "No", "LV", "レアリティ", "HP", "SP", "攻撃力", "防御力", "魔力", "速さ", "入手" };

    // アクセサリーリスト
    private List<LibraryUnitListData> acceList = new List<LibraryUnitListData>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }



    /// <summary>
    /// Caches the data manager, registers ClickListInfo, empties the grid with InitData(null),
    /// stores the click callback and then builds the list from the stored accessory sort. The
    /// coroutine body has no yield before its end, so the grid is already filled when this call
    /// returns.
    /// </summary>
    public void CreateListView(Action<MasterAccessory.Param> _callback)
    {
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        grid.SetupItemCallback(ClickListInfo);
        grid.InitData(null);

        callback = _callback;

        StartCoroutine(IE_CreateAllList(gdm.sortFilter.SortTypeGuideAcce));
    }



    // リストを作成する
    private IEnumerator IE_CreateAllList(ListSortData _sortData)
    {
        // Header and filter button are refreshed before the guide check, so they show the current
        // settings even when there is no accessory guide yet.
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();
        btnFilter.spriteName = (gdm.sortFilter.FilterFlagGuideAcce.CheckFlagOn()) ? "filter_base_active" : "filter_base";
        // Copying the sprite into the parent UIButton's normalSprite keeps the button on this
        // sprite when it goes back to its normal state.
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

        // With no accessory guide the grid stays as empty as InitData left it.
        if (gdm.userGuide.accessoryGuide == null) { yield break; }

        // Sorting runs before filtering: the filter either returns the sorted list itself or
        // copies passing entries in their input order, so the sort order reaches the grid intact.
        List<GuideData> templist = GetAcceGuideList(_sortData.sortType, _sortData.orderType);
        templist = GetAcceListWithFilter(templist, gdm.sortFilter.FilterFlagGuideAcce);

        acceList.Clear();
        foreach (GuideData tempData in templist)
        {
            LibraryUnitListData tempInfo = new LibraryUnitListData();
            tempInfo.guideData = tempData;
            // Each entry keeps the sort data that was active when it was built, alongside its
            // guide entry.
            tempInfo.sortData = _sortData;
            acceList.Add(tempInfo);
        }

        // アイテムをグリッドに登録する
        foreach (LibraryUnitListData tempInfo in acceList)
        {
            // Entries are added one at a time and the grid is refreshed once, after the loop, with
            // UpdateAllCellData.
            grid.AddItem(tempInfo, false);
        }

        // グリッドに反映する
        grid.UpdateAllCellData();
        yield return null;
    }

    // リストを更新する
    private IEnumerator IE_UpdateAllList(ListSortData _sortData)
    {
        // Same steps as IE_CreateAllList, started after a sort or filter change; the other
        // difference is that the grid is cleared before the entries are added again.
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();
        btnFilter.spriteName = (gdm.sortFilter.FilterFlagGuideAcce.CheckFlagOn()) ? "filter_base_active" : "filter_base";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

        // This checks userGuide itself as well as accessoryGuide, which the first build also
        // checks, so the sort below never runs on a null list.
        if (gdm.userGuide == null || gdm.userGuide.accessoryGuide == null) { yield break; }

        List<GuideData> templist = GetAcceGuideList(_sortData.sortType, _sortData.orderType);
        templist = GetAcceListWithFilter(templist, gdm.sortFilter.FilterFlagGuideAcce);

        acceList.Clear();
        foreach (GuideData tempData in templist)
        {
            LibraryUnitListData tempInfo = new LibraryUnitListData();
            tempInfo.guideData = tempData;
            tempInfo.sortData = _sortData;
            acceList.Add(tempInfo);
        }

        // アイテムをグリッドに登録する
        grid.ClearItem(false);
        // The old cells were removed just above, so the grid ends up holding exactly the rebuilt
        // acceList rather than the old cells plus the new ones.
        foreach (LibraryUnitListData tempInfo in acceList)
        {
            grid.AddItem(tempInfo, false);
        }

        // グリッドに反映する
        grid.UpdateAllCellData();
        yield return null;
    }



    // ソートダイアログ作成
    public void CreateAcceSortDialog()
    {
        // ソートダイアログ作成
        GameObject obj = Instantiate(prefabAcceSortDialog, Vector3.zero, Quaternion.identity) as GameObject;
        // The copy is made at the origin with unit scale and only shown by SetActive(true) at the
        // end, once Set and the callback are in place.
        obj.transform.localScale = Vector3.one;

        AllSortDialog dialog = obj.GetComponent<AllSortDialog>();
        ListSortData data = gdm.sortFilter.SortTypeGuideAcce;
        // The dialog starts from the stored accessory sort, in the library-accessory sort mode.
        dialog.Set(data, AllSortDialog.AllSortType.SortLibraryAcce);
        dialog.callback = (ListSortData _sortData) =>
        {
            // The list is rebuilt only when CheckChangeData returns true for the picked sort. The
            // new sort is stored before the coroutine starts because the rebuild reads it back
            // from sortFilter.
            if (gdm.sortFilter.SortTypeGuideAcce.CheckChangeData(_sortData))
            {
                gdm.sortFilter.SortTypeGuideAcce = _sortData;
                StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeGuideAcce));
            }
        };

        obj.SetActive(true);
    }

    // フィルターダイアログ作成
    public void CreateAcceFilterDialog()
    {
        // フィルターダイアログ作成
        GameObject obj = Instantiate(prefabAcceFilterDialog, Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;

        ListFilterData data = gdm.sortFilter.FilterFlagGuideAcce;
        AllFilterDialog dialog = obj.GetComponent<AllFilterDialog>();
        dialog.Set(data, AllFilterDialog.FilterType.FilterLibraryAcce);
        dialog.callback = (ListFilterData _filter) =>
        {
            // A changed filter replaces the stored one and the list is rebuilt with the stored
            // sort, so every rebuild combines the current sort with the current filter.
            if (gdm.sortFilter.FilterFlagGuideAcce.CheckChangeFlags(_filter))
            {
                gdm.sortFilter.FilterFlagGuideAcce = _filter;
                StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeGuideAcce));
            }
        };

        obj.SetActive(true);
    }



    // リスト情報をクリック
    public void ClickListInfo(FreeCellData _data)
    {
        // Cells holding any other data type are ignored.
        LibraryUnitListData info = _data as LibraryUnitListData;
        if (info == null) { return; }

        // アクセサリー詳細へ
        MasterAccessory.Param acce = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(info.guideData.item_id);

        // Passes the master accessory looked up by the entry's item_id to the caller's callback;
        // this view does not open any details itself.
        callback(acce);
    }



    //
    // アクセサリーガイドデータをAccessoryのidでソートして受け取る
    //
    public List<GuideData> GetAcceGuideList(SortType _type, SortOrderType _order = SortOrderType.Ascending)
    {
        // This is the guide's own list, not a copy, so Sort reorders gdm.userGuide.accessoryGuide
        // itself and the same object is returned. A SortType with no case here leaves the list in
        // its current order.
        List<GuideData> sortList = gdm.userGuide.accessoryGuide;

        switch (_type)
        {
            case SortType.No:
                // Both master accessories are looked up on every comparison, so a sort of n
                // entries makes roughly n log n pairs of lookups.
                sortList.Sort(delegate(GuideData a, GuideData b)
                    {
                        MasterAccessory.Param acceA = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(a.item_id);
                        MasterAccessory.Param acceB = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(b.item_id);
                        // Each comparer subtracts the keys. Descending order swaps the operands of
                        // both the key and the tie-break, so accessory_id 5 against 3 gives 2 when
                        // ascending (5 after 3) and -2 when descending (5 first). Equal keys fall
                        // back to the guide no, which gives tied entries one fixed order even
                        // though List.Sort is not stable.
                        if (_order == SortOrderType.Ascending)
                        {
                            int resultA = (acceA.accessory_id) - (acceB.accessory_id);
                            return (resultA != 0) ? resultA : (a.no) - (b.no);
                        }
                        else
                        {
                            int resultA = (acceB.accessory_id) - (acceA.accessory_id);
                            return (resultA != 0) ? resultA : (b.no) - (a.no);
                        }
                    });
                break;

            // レアリティ順にソートする
            case SortType.Rare:
                // The cases from here on repeat the same pattern with a different key: rarity,
                // min_hp, min_sp, min_power, min_defence, min_intelligence and min_speed.
                sortList.Sort(delegate(GuideData a, GuideData b)
                {
                    MasterAccessory.Param acceA = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(a.item_id);
                    MasterAccessory.Param acceB = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(b.item_id);
                    if (_order == SortOrderType.Ascending)
                    {
                        int resultA = (acceA.rarity) - (acceB.rarity);
                        return (resultA != 0) ? resultA : (a.no) - (b.no);
                    }
                    else
                    {
                        int resultA = (acceB.rarity) - (acceA.rarity);
                        return (resultA != 0) ? resultA : (b.no) - (a.no);
                    }
                });
                break;

            // HP順にソートする
            case SortType.Hp:
                sortList.Sort(delegate(GuideData a, GuideData b)
                {
                    MasterAccessory.Param acceA = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(a.item_id);
                    MasterAccessory.Param acceB = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(b.item_id);
                    if (_order == SortOrderType.Ascending)
                    {
                        int resultA = (acceA.min_hp) - (acceB.min_hp);
                        return (resultA != 0) ? resultA : (a.no) - (b.no);
                    }
                    else
                    {
                        int resultA = (acceB.min_hp) - (acceA.min_hp);
                        return (resultA != 0) ? resultA : (b.no) - (a.no);
                    }
                });
                break;

            // SP順にソートする
            case SortType.Sp:
                sortList.Sort(delegate(GuideData a, GuideData b)
                {
                    MasterAccessory.Param acceA = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(a.item_id);
                    MasterAccessory.Param acceB = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(b.item_id);
                    if (_order == SortOrderType.Ascending)
                    {
                        int resultA = (acceA.min_sp) - (acceB.min_sp);
                        return (resultA != 0) ? resultA : (a.no) - (b.no);
                    }
                    else
                    {
                        int resultA = (acceB.min_sp) - (acceA.min_sp);
                        return (resultA != 0) ? resultA : (b.no) - (a.no);
                    }
                });
                break;

            // 攻撃力順にソートする
            case SortType.Atk:
                sortList.Sort(delegate(GuideData a, GuideData b)
                {
                    MasterAccessory.Param acceA = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(a.item_id);
                    MasterAccessory.Param acceB = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(b.item_id);
                    if (_order == SortOrderType.Ascending)
                    {
                        int resultA = (acceA.min_power) - (acceB.min_power);
                        return (resultA != 0) ? resultA : (a.no) - (b.no);
                    }
                    else
                    {
                        int resultA = (acceB.min_power) - (acceA.min_power);
                        return (resultA != 0) ? resultA : (b.no) - (a.no);
                    }
                });
                break;

            // 防御力順にソートする
            case SortType.Def:
                sortList.Sort(delegate(GuideData a, GuideData b)
                {
                    MasterAccessory.Param acceA = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(a.item_id);
                    MasterAccessory.Param acceB = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(b.item_id);
                    if (_order == SortOrderType.Ascending)
                    {
                        int resultA = (acceA.min_defence) - (acceB.min_defence);
                        return (resultA != 0) ? resultA : (a.no) - (b.no);
                    }
                    else
                    {
                        int resultA = (acceB.min_defence) - (acceA.min_defence);
                        return (resultA != 0) ? resultA : (b.no) - (a.no);
                    }
                });
                break;

            // 魔力順にソートする
            case SortType.Int:
                sortList.Sort(delegate(GuideData a, GuideData b)
                {
                    MasterAccessory.Param acceA = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(a.item_id);
                    MasterAccessory.Param acceB = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(b.item_id);
                    if (_order == SortOrderType.Ascending)
                    {
                        int resultA = (acceA.min_intelligence) - (acceB.min_intelligence);
                        return (resultA != 0) ? resultA : (a.no) - (b.no);
                    }
                    else
                    {
                        int resultA = (acceB.min_intelligence) - (acceA.min_intelligence);
                        return (resultA != 0) ? resultA : (b.no) - (a.no);
                    }
                });
                break;

            // 速さ順にソートする
            case SortType.Spd:
                sortList.Sort(delegate(GuideData a, GuideData b)
                {
                    MasterAccessory.Param acceA = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(a.item_id);
                    MasterAccessory.Param acceB = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(b.item_id);
                    if (_order == SortOrderType.Ascending)
                    {
                        int resultA = (acceA.min_speed) - (acceB.min_speed);
                        return (resultA != 0) ? resultA : (a.no) - (b.no);
                    }
                    else
                    {
                        int resultA = (acceB.min_speed) - (acceA.min_speed);
                        return (resultA != 0) ? resultA : (b.no) - (a.no);
                    }
                });
                break;
        }

        return sortList;
    }

    /// <summary>
    /// Returns _list itself when set_flag is false. Otherwise it returns a new list of the entries
    /// that pass every enabled group (rarity, element resistance, status resistance) in input
    /// order, and each group is checked only when its IsSet test is true.
    /// </summary>
    public List<GuideData> GetAcceListWithFilter(List<GuideData> _list, ListFilterData _filter)
    {
        List<GuideData> newList = new List<GuideData>();

        // 全表示ならフィルター不要
        if (!_filter.set_flag) { return _list; }

        // アクセサリー取得
        foreach (GuideData tempList in _list)
        {
            // マスターデータからアクセサリー情報を取得
            MasterAccessory.Param actor = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(tempList.item_id);

            bool isAdd = true;

            // レアリティ
            if (_filter.IsSetRarity())
            {
                // Rarity maps to the flag at rarity - 1, so an accessory of rarity 3 is kept only
                // if (ListFilter)2 is on.
                int tempInt = actor.rarity - 1;
                if (!_filter.IsFlag((ListFilter)tempInt))
                {
                    isAdd = false;
                    continue;
                }
            }

            List<int> tempRatioList;

            // 属性耐性
            if (_filter.IsSetResistEle())
            {
                // The six element resistances are listed in a fixed order, and index i is tested
                // against flag ResiFire + i. The ListFilter values from ResiFire onward therefore
                // line up with fire, water, wind, earth, light and dark in that order.
                tempRatioList = new List<int>();
                tempRatioList.Add((int)actor.fire_resistant);
                tempRatioList.Add((int)actor.water_resistant);
                tempRatioList.Add((int)actor.wind_resistant);
                tempRatioList.Add((int)actor.earth_resistant);
                tempRatioList.Add((int)actor.light_resistant);
                tempRatioList.Add((int)actor.dark_resistant);

                int tempInt = 0;
                // An entry passes the group if any enabled element has a resistance above 0, and
                // the loop stops at the first such element. Example: with fire and dark enabled
                // and resistances fire 0, dark 20, fire sets isAdd to false, then dark sets it to
                // true and breaks, so the entry is kept. If no element flag is on, isAdd keeps its
                // earlier value.
                foreach (int ratio in tempRatioList)
                {
                    int tempFlag = tempInt + (int)ListFilter.ResiFire;
                    if (_filter.IsFlag((ListFilter)tempFlag))
                    {
                        if (ratio > 0) { isAdd = true; break; }
                        else { isAdd = false; }
                    }
                    tempInt += 1;
                }

                // An entry that fails this group is dropped before the status group is checked.
                if (!isAdd) { continue; }
            }

            // 状態異常耐性
            if (_filter.IsSetResist())
            {
                // Same any-of rule for status resistances, with flags counted from ResiPoison in
                // the order poison, darkness, silence, sleep, fog, paralyze.
                tempRatioList = new List<int>();
                tempRatioList.Add((int)actor.poison_resistant);
                tempRatioList.Add((int)actor.darkness_resistant);
                tempRatioList.Add((int)actor.silence_resistant);
                tempRatioList.Add((int)actor.sleep_resistant);
                tempRatioList.Add((int)actor.fog_resistant);
                tempRatioList.Add((int)actor.paralyze_resistant);

                int tempInt = 0;
                foreach (int ratio in tempRatioList)
                {
                    int tempFlag = tempInt + (int)ListFilter.ResiPoison;
                    if (_filter.IsFlag((ListFilter)tempFlag))
                    {
                        if (ratio > 0) { isAdd = true; break; }
                        else { isAdd = false; }
                    }
                    tempInt += 1;
                }

                if (!isAdd) { continue; }
            }

            // Reached only when every enabled group has passed.
            if (isAdd) { newList.Add(tempList); }
        }

        return newList;
    }
}
