/*
 * Runs the unit list screen. Awake sets up the header and footer and refreshes game data, and
 * Start registers ClickUnitInfo on the grid and builds the list from the stored sort. Each build
 * sorts, then filters, then wraps units into UnitListData with their position. The sort and filter
 * dialogs write their result back to the shared sortFilter and rebuild the list. The isBtn flag
 * blocks overlapping actions. Each button handler sets it, and only the dialog callbacks and the
 * info window's back action clear it, so it stays set across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UnitListSceneState : MonoBehaviour {

    public GameObject uiRoot;
    /// <summary>
    /// The GameDataManager singleton, cached in Awake for every later step.
    /// </summary>
    private GameDataManager gdm;
    public FreeScrollGrid grid;
    public UILabel lblUnitCnt;

    [Header("----- ソート関連 -----")]
    public GameObject prefabUnitSortDialog;
    public UILabel lblSort;
    public UISprite imgOrderType;
    [Header("----- フィルター関連 -----")]
    public GameObject prefabUnitFilterDialog;
    public UISprite btnFilter;

    public GameObject unitInfoWindow;

    private string[] sortName = new string[] { "No", "LV", "レアリティ", "コスト", "HP", "SP", "攻撃力", "防御力", "魔力", "速さ", "運", "入手" };
    /// <summary>
    /// The current list in display order. It is passed whole to the info window along with the
    /// tapped entry's position.
    /// </summary>
    private List<UnitListData> unitList = new List<UnitListData>();
    private UIAtlas atlas;
    public Fade fade;
    public UIWidget widgetViewGroup;
    public TweenAlpha taWidgetView;
    public Transform listGroup;
    public TweenPosition tpListGroup;

    /// <summary>
    /// Shared guard against overlapping actions. Each handler returns at once while it is true.
    /// </summary>
    bool isBtn = false;
    GameObject infoWindow = null;

    // Use this for initialization
	void Awake () {
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(OnBackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.UnitList);

		SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false, false);

		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		// Refreshes game data before Start builds the list from it.
		gdm.SetUpdateData();
    }
	void Start () {
        // The callback must be registered before the items exist so that taps reach ClickUnitInfo.
        grid.SetupItemCallback(ClickUnitInfo );
        grid.InitData();
        InitNormalType();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    private void InitNormalType()
    {
        StartCoroutine(IE_CreateAllUnitList(gdm.sortFilter.SortTypeUnit));
    }

    /// <summary>
    /// The first build. Unlike IE_UpdateAllUnitList, it does not clear the grid, and it plays the
    /// intro tweens afterwards.
    /// </summary>
    IEnumerator IE_CreateAllUnitList(ListSortData _sortData)
    {
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();
        btnFilter.spriteName = gdm.sortFilter.FilterFlagUnit.CheckFlagOn() ? "filter_base_active" : "filter_base";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

        List<UnitData> dataList = gdm.userUnit.GetUnitList(_sortData.sortType,_sortData.orderType);
        dataList = gdm.userUnit.GetUnitListWithFilter(dataList, gdm.sortFilter.FilterFlagUnit);
        // Shows the filtered count against the unit cap, for example "42/100".
        lblUnitCnt.text = dataList.Count + "/" + gdm.user.data.max_unit_count;

        unitList.Clear();
        foreach (UnitData data in dataList)
        {
            UnitListData ulData = new UnitListData();
            ulData.unitData = data;
            // unitListIndex is the entry's 0-based position in unitList, since it is read before
            // the Add.
            ulData.unitListIndex = unitList.Count;
            ulData.sortData = _sortData;
            unitList.Add(ulData);
        }

        foreach (UnitListData data in unitList)
        {
            grid.AddItem(data);
        }
        grid.UpdateAllCellData();
        // A short pause before the fade-in and slide tweens start.
        yield return new WaitForSeconds(0.05f);

        taWidgetView.PlayForward();
        tpListGroup.PlayForward();
    }
    /// <summary>
    /// Rebuilds after a sort or filter change, in the same steps as the first build but without the
    /// intro tweens.
    /// </summary>
    IEnumerator IE_UpdateAllUnitList(ListSortData _sortData)
    {
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();
        btnFilter.spriteName = gdm.sortFilter.FilterFlagUnit.CheckFlagOn() ? "filter_base_active" : "filter_base";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

        List<UnitData> dataList = gdm.userUnit.GetUnitList(_sortData.sortType, _sortData.orderType);
        dataList = gdm.userUnit.GetUnitListWithFilter(dataList, gdm.sortFilter.FilterFlagUnit);
        lblUnitCnt.text = dataList.Count + "/" + gdm.user.data.max_unit_count;

        unitList.Clear();
        foreach (UnitData data in dataList)
        {
            UnitListData ulData = new UnitListData();
            ulData.unitData = data;
            ulData.unitListIndex = unitList.Count;
            ulData.sortData = _sortData;
            unitList.Add(ulData);
        }

        // The grid is emptied first so the old entries are not kept alongside the new ones.
        grid.ClearItem();

        foreach (UnitListData data in unitList)
        {
            grid.AddItem(data);
        }
        grid.UpdateAllCellData();
        yield return null;
    }



    private void CreateUnitSortDialog()
    {
        GameObject dialog = Instantiate(prefabUnitSortDialog, Vector3.zero, Quaternion.identity) as GameObject;
        dialog.transform.localScale = Vector3.one;
        ListSortData _sortData = gdm.sortFilter.SortTypeUnit;

        AllSortDialog sortDialog = dialog.GetComponent<AllSortDialog>();
        sortDialog.Set(_sortData, AllSortDialog.AllSortType.SortUnit);
        sortDialog.callback = (
            (ListSortData _data) =>
            {
                isBtn = false;
                // The list is rebuilt only when the chosen sort differs from the stored one;
                // otherwise closing the dialog just releases the guard.
                if (gdm.sortFilter.SortTypeUnit.CheckChangeData(_data))
                {
                    gdm.sortFilter.SortTypeUnit = _data;
                    StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnit));
                }
            }
        );
        sortDialog.callbackCancel = (
            () =>
            {
                isBtn = false;
            }
        );

        dialog.SetActive(true);
    }
    void CreateUnitFilterDialog()
    {
        GameObject dialog = Instantiate(prefabUnitFilterDialog, Vector3.zero, Quaternion.identity) as GameObject;
        dialog.transform.localScale = Vector3.one;
        ListFilterData _filter = gdm.sortFilter.FilterFlagUnit;

        AllFilterDialog filterDialog = dialog.GetComponent<AllFilterDialog>();
        filterDialog.Set(_filter, AllFilterDialog.FilterType.FilterUnit);

        filterDialog.callback = (
            (ListFilterData _data) =>
            {
                isBtn = false;
                if (gdm.sortFilter.FilterFlagUnit.CheckChangeFlags(_data))
                {
                    gdm.sortFilter.FilterFlagUnit = _data;
                    // The rebuild uses the stored sort with the newly stored filter.
                    StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnit));
                }
            }
        );

        filterDialog.callbackCancel = (
            () =>
            {
                isBtn = false;
            }
        );

        dialog.SetActive(true);
    }

    public void ClickUnitInfo(FreeCellData _data)
    {
        // isBtn is set before the data check, so non-unit data leaves the guard set.
        if (isBtn) return;

        isBtn = true;

        UnitListData data = _data as UnitListData;
        if (data == null)
        {
            return;
        }

        // The list is hidden and the window created at the fade's midpoint, so the swap is not
        // seen.
        fade.FadeOutIn(0.35f, () => {

            widgetViewGroup.alpha = 0;
            // The list is parked off-screen at x 700 and made transparent so IE_WaitToShowAnim can
            // slide and fade it back in.
            listGroup.transform.localPosition = new Vector3(700.0f, 0, 0);

            GameObject dialog = Instantiate(unitInfoWindow, Vector3.zero, Quaternion.identity) as GameObject;
            dialog.transform.localScale = Vector3.one;

            UnitInfoWindow window = dialog.GetComponent<UnitInfoWindow>();
            window.Set(data.unitData, unitList, data.unitListIndex);
            // 再生成しないように
            window.isNonDestroy = true;

            window.backBtnCallback = () => {
                isBtn = false;
                gdm.SetUpdateData();
                // Every entry is marked isUpdate so the refresh below redraws each cell instead of
                // hitting UnitListItem's same-data skip, showing any changes made in the window.
                foreach (UnitListData listData in unitList)
                {
                    listData.isUpdate = true;
                }
                grid.UpdateAllCellData();
                // The window is destroyed at the fade's midpoint, and the show animation starts
                // once the fade has finished.
                fade.FadeOutIn(0.35f, () => {
                    Destroy(window.gameObject);
                }, () => {
                    StartCoroutine(IE_WaitToShowAnim());

                });
            };
        }, null);
    }

    /// <summary>
    /// Rewinds both tweens so they replay from their start, and sets their durations to 0.3 seconds
    /// for the slide and 0.6 seconds for the fade.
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


    public void OnBackButton()
    {
        // The guard stays set while the Unit scene loads, so repeated presses are ignored. No
        // sound plays on this path.
        if (isBtn) return;
        isBtn = true;
        SceneControl.Load(SceneType.Unit, true);
    }
    public void OnBottomBtn()
    {
        if (isBtn) return;
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        SceneControl.Load(SceneType.UnitStrengthening, true);
    }
    public void OnSortButton()
    {
        if (isBtn) return;
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        CreateUnitSortDialog();
    }

    public void OnFilterButton()
    {
        if (isBtn) return;
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        CreateUnitFilterDialog();
    }

    public void OnSellButton()
    {
        if (isBtn) return;
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        // This flag is set before the fade, so it is in place when the sell scene loads.
        GameDataManager.Instance.IsDirectUnitList = true;

        fade.FadeOut(0.35f
            , () => {
                SceneControl.Load(SceneType.UnitSell, true);
            });
    }
}
