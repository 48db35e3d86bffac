/*
 * Lists the monster entries of the player's guide in a scroll grid and reports a clicked entry as
 * its master unit together with its guide entry. CreateListView caches the data manager, wires
 * ClickUnitInfo, empties the grid and fills it. Changes made in the sort and filter dialogs are
 * stored in sortFilter and trigger a rebuild that clears and refills the grid. The grid receives
 * entries in the order monsterGuide currently holds them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LibraryListMonsterView : MonoBehaviour
{

    public FreeScrollGrid grid;

    [Header("----- ソート関連 -----")]
    public GameObject prefabUnitSortDialog;
    public UILabel lblSort;
    public UISprite imgOrderType;

    [Header("----- フィルター関連 -----")]
    public GameObject prefabUnitFilterDialog;
    public UISprite btnFilter;

    private GameDataManager gdm;
    /// <summary>
    /// Receives the master unit and the guide entry of a clicked cell; set by CreateListView.
    /// </summary>
    private Action<MasterUnit.Param, GuideData> callback;

    // ソート名
    private string[] sortName = { "No", "LV", "レアリティ", "コスト", "HP", "SP", "攻撃力", "防御力", "魔力", "速さ", "運", "入手" };

    // ユニットリスト
    private List<LibraryUnitListData> unitList = new List<LibraryUnitListData>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }



    /// <summary>
    /// Call this first: every other member reads the gdm or callback fields it sets.
    /// </summary>
    public void CreateListView(Action<MasterUnit.Param, GuideData> _callback)
    {
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        grid.SetupItemCallback(ClickUnitInfo);
        grid.InitData(null);

        callback = _callback;

        StartCoroutine(IE_CreateAllUnitList(gdm.sortFilter.SortTypeGuideMonster));
    }



    // リストを作成する
    private IEnumerator IE_CreateAllUnitList(ListSortData _sortData)
    {
        // Returns before touching the grid when there is no user guide.
        if (gdm.userGuide == null) { yield break; }

        List<GuideData> templist = gdm.userGuide.monsterGuide;

        unitList.Clear();
        foreach (GuideData tempData in templist)
        {
            LibraryUnitListData tempInfo = new LibraryUnitListData();
            tempInfo.guideData = tempData;
            unitList.Add(tempInfo);
        }

        // アイテムをグリッドに登録する
        foreach (LibraryUnitListData tempInfo in unitList)
        {
            // Entries are added in monsterGuide order, and the grid is refreshed once after the
            // loop.
            grid.AddItem(tempInfo, false);
        }

        // グリッドに反映する
        grid.UpdateAllCellData();
        yield return null;
    }

    // リストを更新する
    private IEnumerator IE_UpdateAllUnitList(ListSortData _sortData)
    {
        // Rebuild after a dialog change; the grid is cleared before entries are added again, so
        // only the current entries remain.
        if (gdm.userGuide == null) { yield break; }

        List<GuideData> templist = gdm.userGuide.monsterGuide;

        unitList.Clear();
        foreach (GuideData tempData in templist)
        {
            LibraryUnitListData tempInfo = new LibraryUnitListData();
            tempInfo.guideData = tempData;
            unitList.Add(tempInfo);
        }

        // アイテムをグリッドに登録する
        grid.ClearItem(false);
        foreach (LibraryUnitListData tempInfo in unitList)
        {
            grid.AddItem(tempInfo, false);
        }

        // グリッドに反映する
        grid.UpdateAllCellData();
        yield return null;
    }



    // ソートダイアログ作成
    public void CreateUnitSortDialog()
    {
        // ソートダイアログ作成
        GameObject obj = Instantiate(prefabUnitSortDialog, Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;

        AllSortDialog dialog = obj.GetComponent<AllSortDialog>();
        ListSortData data = gdm.sortFilter.SortTypeGuideMonster;
        dialog.Set(data, AllSortDialog.AllSortType.SortLibraryAcce);
        dialog.callback = (ListSortData _sortData) =>
        {
            // The list is rebuilt only when CheckChangeData returns true; the stored sort is
            // replaced before the rebuild starts.
            if (gdm.sortFilter.SortTypeGuideMonster.CheckChangeData(_sortData))
            {
                gdm.sortFilter.SortTypeGuideMonster = _sortData;
                StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeGuideMonster));
            }
        };

        obj.SetActive(true);
    }

    // フィルターダイアログ作成
    public void CreateUnitFilterDialog()
    {
        // フィルターダイアログ作成
        GameObject obj = Instantiate(prefabUnitFilterDialog, Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;

        ListFilterData data = gdm.sortFilter.FilterFlagGuideMonster;
        AllFilterDialog dialog = obj.GetComponent<AllFilterDialog>();
        dialog.Set(data, AllFilterDialog.FilterType.FilterLibraryUnit);
        dialog.callback = (ListFilterData _filter) =>
        {
            // A changed filter is stored in sortFilter and the list is rebuilt.
            if (gdm.sortFilter.FilterFlagGuideMonster.CheckChangeFlags(_filter))
            {
                gdm.sortFilter.FilterFlagGuideMonster = _filter;
                StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeGuideMonster));
            }
        };

        obj.SetActive(true);
    }



    // リスト情報をクリック
    public void ClickUnitInfo(FreeCellData _data)
    {
        LibraryUnitListData info = _data as LibraryUnitListData;
        // Cells that are not LibraryUnitListData are ignored; otherwise the unit is looked up by
        // the guide's item_id and passed to the callback together with the guide entry.
        if (info == null) { return; }

        // ユニット取得
        MasterUnit.Param unit = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(info.guideData.item_id);

        callback(unit, info.guideData);
    }
}
