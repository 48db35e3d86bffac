/*
 * Lists the player's accessories so one can be chosen for evolution, using the sort and filter
 * settings stored in gdm.sortFilter. Start wires the grid's tap and long-tap callbacks and runs
 * IE_CreateAllAcceList, which sorts, filters and fills the FreeScrollGrid and then plays the
 * entrance tweens. The sort and filter dialogs write a changed setting back to gdm.sortFilter and
 * rebuild the grid through IE_UpdateAllAcceList. A tap stores the accessory in gdm.SelectAcce and
 * loads the evolution scene, while a long tap opens a detail window over the list. The isBtn flag
 * stops the footer buttons from acting twice until a dialog callback releases it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AccessoryEvolutionSelectSceneState : MonoBehaviour
{

    /////////////////////////////////


    // INSPECTOR

    /////////////////////////////////

    // 魔具リスト
    public GameObject uiRoot;
    /// <summary>
    /// Shows the filtered count over max_accessory_count, for example 42/200.
    /// </summary>
    public UILabel lblCnt;
    public FreeScrollGrid grid;

    //----- ソート関連 -----
    [Header("----- ソート関連 -----")]

    // ソートウィンドウ
    public GameObject prefabAcceSortDialog;

    // ソート
    public UILabel lblSort;
    public UISprite imgOrderType;

    //----- フィルター関連 -----
    [Header("----- フィルター関連 -----")]

    // フィルターウィンドウ
    public GameObject prefabAcceFilterDialog;
    /// <summary>
    /// Switches between filter_base and filter_base_active depending on whether any filter flag is
    /// on.
    /// </summary>
    public UISprite btnFilter;

    // 個体情報ウィンドウ
    public GameObject accessoryInfoWindow;


    /////////////////////////////////


    // PRIVATE VARIABLE

    /////////////////////////////////

    // データマネージャ
    GameDataManager gdm;

    // 画面フェード
    public Fade fade;

    // アニメーション
    public UIWidget widgetViewGroup;
    public TweenAlpha taWidgetView;
    public Transform listGroup;
    /// <summary>
    /// The entrance animation fades widgetViewGroup and slides listGroup; IE_WaitToShowAnim replays
    /// both after the detail window closes.
    /// </summary>
    public TweenPosition tpListGroup;


    /////////////////////////////////


    // INITIALIZE

    /////////////////////////////////

    void Awake()
    {
        // 共通枠・戻るボタン
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(OnBackButton);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.AcceEvolution);
        // UI一時欠損
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false, false);

        // 要素取得
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
    }

    void Start()
    {
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(true);

        grid.SetupItemCallback(ClickAcceInfo);
        grid.SetupItemCallbackLongTap(OnListItemLongTap);

        // The grid starts empty, and IE_CreateAllAcceList adds every item afterwards.
        grid.InitData(null);

        InitNormalType();
    }
    void Update()
    {
    }




    /////////////////////////////////


    // PRIVATE FUNCTION

    /////////////////////////////////


    //-------------------
    // 初期在庫リスト作成
    //-------------------
    void InitNormalType()
    {
        // The saved sort setting is reused, so the list opens in the same order as the last visit.
        StartCoroutine(IE_CreateAllAcceList(gdm.sortFilter.SortTypeAcceEvolution));
    }

    // 魔具リスト 生成
    List<AcceListData> acceList = new List<AcceListData>();
    IEnumerator IE_CreateAllAcceList(ListSortData _sortData)
    {
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();

        // The same sprite name is written to the parent button's normalSprite, so the button shows
        // the filter state in its normal state as well.
        btnFilter.spriteName = !gdm.sortFilter.FilterAcceEvoSelect.CheckFlagOn() ? "filter_base" : "filter_base_active";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

		// 在庫魔具取得
		List<AccessoryData> _acceDataList = gdm.userAccessory.GetAcceList (_sortData.sortType, _sortData.orderType);

        //フィルタリング
        _acceDataList = gdm.userAccessory.GetListWithFilter(_acceDataList, gdm.sortFilter.FilterAcceEvoSelect);

        // 魔具所持数
		lblCnt.text = _acceDataList.Count+"/"+gdm.user.data.max_accessory_count;

        acceList.Clear();
        foreach (AccessoryData _acce in _acceDataList)
        {

            AcceListData data = new AcceListData();
            data.acceData = _acce;
			data.listType = AcceListData.AcceListType.AcceEvoSelect;
            // listIndex is the item's position in acceList, so the third item gets 2; the detail
            // window receives it together with acceList.
            data.listIndex = acceList.Count;
            data.sortData = _sortData;

            acceList.Add(data);
        }
		foreach (AcceListData d in acceList)
		{
			// Items are added without a refresh each time, and UpdateAllCellData then redraws the
			// grid once.
			grid.AddItem (d, false);
		}
		grid.UpdateAllCellData ();
        yield return new WaitForSeconds (0.05f);
        // After a 0.05 second wait the list fades and slides in; the update path plays no such
        // animation.
        taWidgetView.PlayForward ();
		tpListGroup.PlayForward ();
	}

    // 魔具リスト 更新
    IEnumerator IE_UpdateAllAcceList(ListSortData _sortData)
    {
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();

        btnFilter.spriteName = !gdm.sortFilter.FilterAcceEvoSelect.CheckFlagOn() ? "filter_base" : "filter_base_active";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

        // 在庫魔具取得
        List<AccessoryData> _acceDataList = gdm.userAccessory.GetAcceList(_sortData.sortType, _sortData.orderType);

        //フィルタリング
        _acceDataList = gdm.userAccessory.GetListWithFilter(_acceDataList, gdm.sortFilter.FilterAcceEvoSelect);

        // 魔具所持数
        lblCnt.text = _acceDataList.Count + "/" + gdm.user.data.max_accessory_count;

        acceList.Clear();
        foreach (AccessoryData _acce in _acceDataList)
        {
            AcceListData data = new AcceListData();
            data.acceData = _acce;
            data.listType = AcceListData.AcceListType.AcceEvoSelect;
            data.listIndex = acceList.Count;
            data.sortData = _sortData;

            acceList.Add(data);
        }
        // Unlike the create path, the grid is cleared first so that cells from the previous order
        // do not remain.
        grid.ClearItem(false);
        foreach (AcceListData item in acceList)
        {
            grid.AddItem(item, false);
        }
        grid.UpdateAllCellData();
        yield return null;
    }


    // ソートダイアログ生成
    public void CreateAcceSortDialog()
    {
        GameObject sort = Object.Instantiate(prefabAcceSortDialog, Vector3.zero, Quaternion.identity);
        sort.transform.localScale = Vector3.one;

        ListSortData listSortData = gdm.sortFilter.SortTypeAcceEvolution;

        AllSortDialog sortDialog = sort.GetComponent<AllSortDialog>();
        sortDialog.Set(listSortData, AllSortDialog.AllSortType.SortAcce);
        // Confirming releases isBtn, and the grid is rebuilt only when CheckChangeData reports a
        // different setting.
        sortDialog.callback = delegate (ListSortData _sortData)
        {
            isBtn = false;

            if (gdm.sortFilter.SortTypeAcceEvolution.CheckChangeData(_sortData))
            {
                gdm.sortFilter.SortTypeAcceEvolution = _sortData;
                StartCoroutine(IE_UpdateAllAcceList(gdm.sortFilter.SortTypeAcceEvolution));
            }
        };
        // Cancelling only releases isBtn and leaves the list unchanged.
        sortDialog.callbackCancel = delegate
        {
            isBtn = false;
        };
        sort.SetActive(true);
    }


    // フィルターダイアログ生成
    void CreateAcceFilterDialog()
    {
        GameObject filter = Object.Instantiate(prefabAcceFilterDialog, Vector3.zero, Quaternion.identity);
        filter.transform.localScale = Vector3.one;

        ListFilterData filterData = gdm.sortFilter.FilterAcceEvoSelect;

        AllFilterDialog filterDialog = filter.GetComponent<AllFilterDialog>();
        filterDialog.Set(filterData, AllFilterDialog.FilterType.FilterAcce);
        filterDialog.callback = delegate (ListFilterData _filter)
        {
            isBtn = false;

            if (gdm.sortFilter.FilterAcceEvoSelect.CheckChangeFlags(_filter))
            {
                gdm.sortFilter.FilterAcceEvoSelect = _filter;
                // A filter change rebuilds the list with the current saved sort.
                StartCoroutine(IE_UpdateAllAcceList(gdm.sortFilter.SortTypeAcceEvolution));
            }
        };
        filterDialog.callbackCancel = delegate
        {
            isBtn = false;
        };
		filter.SetActive(true);
    }





    /////////////////////////////////



    // 魔具情報を開く
    public void ClickAcceInfo(FreeCellData _data)
    {

        AcceListData data = _data as AcceListData;
        if (data == null) return;

        fade.FadeOut(0.35f, () =>
        {

			// The evolution scene reads SelectAcce in its Awake, so it is set inside the fade
			// callback just before the load.
			gdm.SelectAcce = data.acceData;

			SceneControl.Load(SceneType.AccessoryEvolution, true);

        });
    }


	// 長押しで魔具詳細情報ウィンドウを開く
	public void OnListItemLongTap(FreeCellData _data)
	{

		AcceListData data = _data as AcceListData;
		if (data == null) return;

		fade.FadeOutIn(0.35f, () =>
		{
            // While the screen is covered, the list is hidden (alpha 0) and moved 700 units to the
            // right, so IE_WaitToShowAnim can slide it back in later.
            widgetViewGroup.alpha = 0;
            listGroup.transform.localPosition = new Vector3 (700, 0, 0);
			GameObject obj = Object.Instantiate(accessoryInfoWindow, Vector3.zero, Quaternion.identity);
			obj.transform.localScale = Vector3.one;
			AccessoryInfo window = obj.GetComponent<AccessoryInfo>();
			// The window gets the whole acceList together with the tapped index.
			window.Set(data.acceData, acceList, data.listIndex);

			window.isNonDestroy = true;

			window.backBtnCallback = delegate
			{
				// On return, every cell is flagged isUpdate and redrawn, the window is destroyed
				// while the screen is covered, and the entrance tweens replay once the fade ends.
				gdm.SetUpdateDataWithTown();
				foreach(AcceListData l in acceList)
				{
					l.isUpdate = true;
				}
				grid.UpdateAllCellData();

				fade.FadeOutIn(0.35f, () =>
				{
					Destroy(window.gameObject);
				}, () =>
				{
					StartCoroutine (IE_WaitToShowAnim());
				});
			};

		}, null);
	}


    IEnumerator IE_WaitToShowAnim()
    {
        yield return new WaitForSeconds (0.05f);

		// Both tweens restart from their starting values, with a 0.3 second slide and a 0.6 second
		// fade.
		tpListGroup.ResetToBeginning ();
		tpListGroup.duration = 0.3f;
		tpListGroup.PlayForward ();

		taWidgetView.ResetToBeginning ();
		taWidgetView.duration = 0.6f;
		taWidgetView.PlayForward ();
    }

    // フッターボタンイベント---
    public void OnBackButton()
    {
		// The back path never resets isBtn because the scene changes; the sort and filter paths
		// release it in their dialog callbacks.
		if (isBtn)
			return;
		isBtn = true;
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		SceneControl.Load(SceneType.ItemMenu, true);
    }
    public void OnSortButton()
    {
		if (isBtn)
			return;
		isBtn = true;
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        CreateAcceSortDialog();
    }
    public void OnFilterButton()
    {
		if (isBtn)
			return;
		isBtn = true;
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        CreateAcceFilterDialog();
    }
    // --------

    bool isBtn = false;

}
