/*
 * Shows the item entries of the player's guide in a scroll grid, sorted by number, name or rarity
 * and optionally filtered by rarity, using the item settings in GameDataManager.sortFilter.
 * CreateListView caches the manager, registers the click handler and builds the list. The sort and
 * filter dialogs store a changed setting and start the update coroutine, which clears and refills
 * the grid. GetItemGuideList sorts the guide's itemGuide list in place and GetItemListWithFilter
 * narrows it. A clicked cell opens the library popup for its item type and id through
 * DialogManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LibraryListItemView : MonoBehaviour
{

    public FreeScrollGrid grid;

    [Header("----- ソート関連 -----")]
    public GameObject prefabDialogSortItem;
    public UILabel lblSort;
    public UISprite imgOrderType;

    [Header("----- フィルター関連 -----")]
    public GameObject prefabDialogFilterItem;
    public UISprite btnFilter;

    private GameDataManager gdm;
    private Action<int, int> callback;

    // ソート名
    private string[] sortName = { "No", "アイテム名", "レアリティ" };

    // アイテムリスト
    private List<LibraryUnitListData> itemList = new List<LibraryUnitListData>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }



    /// <summary>
    /// Must run before any other member: it caches gdm, wires ClickListInfo, empties the grid,
    /// stores the callback and starts the build from the stored item sort.
    /// </summary>
    public void CreateListView(Action<int, int> _callback)
    {
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        grid.SetupItemCallback(ClickListInfo);
        grid.InitData(null);

        callback = _callback;

        StartCoroutine(IE_CreateAllList(gdm.sortFilter.SortTypeGuideItem));
    }



    // リストを作成する
    private IEnumerator IE_CreateAllList(ListSortData _sortData)
    {
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();

        // Without an item guide the grid stays empty; the sort header above has still been
        // updated.
        if (gdm.userGuide.itemGuide == null) { yield break; }

        List<GuideData> templist = GetItemGuideList(_sortData.sortType, _sortData.orderType);
        // The filter keeps the sorted order, so the grid shows entries in sort order.
        templist = GetItemListWithFilter(templist, gdm.sortFilter.FilterFlagGuideItem);

        itemList.Clear();
        foreach (GuideData tempData in templist)
        {
            LibraryUnitListData tempInfo = new LibraryUnitListData();
            tempInfo.guideData = tempData;
            itemList.Add(tempInfo);
        }

        // アイテムをグリッドに登録する
        foreach (LibraryUnitListData tempInfo in itemList)
        {
            grid.AddItem(tempInfo, false);
        }

        // グリッドに反映する
        grid.UpdateAllCellData();
        yield return null;
    }

    // リストを更新する
    private IEnumerator IE_UpdateAllList(ListSortData _sortData)
    {
        // Rebuild after a sort or filter change: the same steps as IE_CreateAllList, except that
        // the grid is cleared before the entries are added again.
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();

        if (gdm.userGuide == null) { yield break; }

        List<GuideData> templist = GetItemGuideList(_sortData.sortType, _sortData.orderType);
        templist = GetItemListWithFilter(templist, gdm.sortFilter.FilterFlagGuideItem);

        itemList.Clear();
        foreach (GuideData tempData in templist)
        {
            LibraryUnitListData tempInfo = new LibraryUnitListData();
            tempInfo.guideData = tempData;
            itemList.Add(tempInfo);
        }

        // アイテムをグリッドに登録する
        grid.ClearItem(false);
        foreach (LibraryUnitListData tempInfo in itemList)
        {
            grid.AddItem(tempInfo, false);
        }

        // グリッドに反映する
        grid.UpdateAllCellData();
        yield return null;
    }



    // ソートダイアログ作成
    public void CreateItemSortDialog()
    {
        // ソートダイアログ作成
        GameObject obj = Instantiate(prefabDialogSortItem, Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;

        AllSortDialog dialog = obj.GetComponent<AllSortDialog>();
        ListSortData data = gdm.sortFilter.SortTypeGuideItem;
        // The dialog opens in the item sort mode, preloaded with the stored item sort.
        dialog.Set(data, AllSortDialog.AllSortType.SortItem);
        dialog.callback = (ListSortData _sortData) =>
        {
            // The list is rebuilt only when CheckChangeData reports a change; the new sort is
            // stored first because the rebuild reads it from sortFilter.
            if (gdm.sortFilter.SortTypeGuideItem.CheckChangeData(_sortData))
            {
                gdm.sortFilter.SortTypeGuideItem = _sortData;
                StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeGuideItem));
            }
        };

        obj.SetActive(true);
    }

    // フィルターダイアログ作成
    public void CreateItemFilterDialog()
    {
        // フィルターダイアログ作成
        GameObject obj = Instantiate(prefabDialogFilterItem, Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;

        ListFilterData data = gdm.sortFilter.FilterFlagGuideItem;
        AllFilterDialog dialog = obj.GetComponent<AllFilterDialog>();
        dialog.Set(data, AllFilterDialog.FilterType.FilterItem);
        dialog.callback = (ListFilterData _filter) =>
        {
            // A changed filter is stored and the list is rebuilt with the current stored sort.
            if (gdm.sortFilter.FilterFlagGuideItem.CheckChangeFlags(_filter))
            {
                gdm.sortFilter.FilterFlagGuideItem = _filter;
                StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeGuideItem));
            }
        };

        obj.SetActive(true);
    }



    // リスト情報をクリック
    public void ClickListInfo(FreeCellData _data)
    {
        LibraryUnitListData info = _data as LibraryUnitListData;
        // Cells of other data types are ignored; the rest open the library popup for their
        // item_type and item_id.
        if (info == null) { return; }

        // アイテム詳細へ
        SingletonMonoBehaviour<DialogManager>.Instance.OpenLibraryPopup(info.guideData.item_type, info.guideData.item_id, null, 0);
    }



    //
    // アイテムガイドデータをItemIDでソートして受け取る
    //
    public List<GuideData> GetItemGuideList(SortType _type, SortOrderType _order = SortOrderType.Ascending)
    {
        // Sort reorders the guide's own itemGuide list in place and returns it. giftDataA and
        // giftDataB are shared by every comparison, and each call overwrites them with the pair
        // being compared before name or rare is read.
        List<GuideData> sortList = gdm.userGuide.itemGuide;
        RewardItemData giftDataA = new RewardItemData();
        RewardItemData giftDataB = new RewardItemData();

        switch (_type)
        {
            // No順にソートする
            case SortType.No:
                sortList.Sort(delegate(GuideData a, GuideData b)
                {
                    if (_order == SortOrderType.Ascending)
                    {
                        // The key ranks item_type above item_id: type 2 with id 15 gives 20015 and
                        // type 1 with id 9999 gives 19999, so type decides first while ids stay
                        // below 10000. Equal keys fall back to the guide no.
                        int tempA = (a.item_type) * 10000 + a.item_id;
                        int tempB = (b.item_type) * 10000 + b.item_id;

                        int resultA = tempA - tempB;
                        return (resultA != 0) ? resultA : (a.no) - (b.no);
                    }
                    else
                    {
                        int tempA = (a.item_type) * 10000 + a.item_id;
                        int tempB = (b.item_type) * 10000 + b.item_id;

                        int resultA = tempB - tempA;
                        return (resultA != 0) ? resultA : (b.no) - (a.no);
                    }
                });
                break;

            // アイテム名順にソートする
            case SortType.Name:
                sortList.Sort(delegate(GuideData a, GuideData b)
                {
                    giftDataA.Set(a.item_type, a.item_id, 0);
                    giftDataB.Set(b.item_type, b.item_id, 0);

                    if (_order == SortOrderType.Ascending)
                    {
                        // string.Compare uses the current culture. Descending order swaps both the
                        // name comparison and the no tie-break.
                        int resultA = string.Compare(giftDataA.name, giftDataB.name);
                        return (resultA != 0) ? resultA : (a.no) - (b.no);
                    }
                    else
                    {
                        int resultA = string.Compare(giftDataB.name, giftDataA.name);
                        return (resultA != 0) ? resultA : (b.no) - (a.no);
                    }
                });
                break;

            // レアリティ順にソートする
            case SortType.Rare:
                sortList.Sort(delegate(GuideData a, GuideData b)
                {
                    giftDataA.Set(a.item_type, a.item_id, 0);
                    giftDataB.Set(b.item_type, b.item_id, 0);

                    if (_order == SortOrderType.Ascending)
                    {
                        // Rarity comes from the RewardItemData just loaded for each entry; ties
                        // fall back to the guide no as in the other cases.
                        int resultA = (giftDataA.rare) - (giftDataB.rare);
                        return (resultA != 0) ? resultA : (a.no) - (b.no);
                    }
                    else
                    {
                        int resultA = (giftDataB.rare) - (giftDataA.rare);
                        return (resultA != 0) ? resultA : (b.no) - (a.no);
                    }
                });
                break;
        }

        return sortList;
    }

    public List<GuideData> GetItemListWithFilter(List<GuideData> _list, ListFilterData _filter)
    {
        List<GuideData> newList = new List<GuideData>();

        // 全表示ならフィルター不要
        if (!_filter.set_flag) { return _list; }

        // アイテム取得
        RewardItemData giftData = new RewardItemData();
        foreach (GuideData tempList in _list)
        {
            // One RewardItemData is reused, and Set reloads it for each entry before rare is read.
            giftData.Set(tempList.item_type, tempList.item_id, 0);

            bool isAdd = true;

            // レアリティ
            if (_filter.IsSetRarity())
            {
                // Rarity r is tested against flag r - 1, so rarity 1 maps to (ListFilter)0. When
                // no rarity filter is set, every entry is kept.
                int tempInt = giftData.rare - 1;
                if (!_filter.IsFlag((ListFilter)tempInt))
                {
                    isAdd = false;
                    continue;
                }
            }

            if (isAdd) { newList.Add(tempList); }
        }

        return newList;
    }
}
