/*
 * Runs the accessory list screen. Awake sets up the header with the back handler and reloads user
 * data. Start routes cell taps to ClickAcceInfo and builds the rows from the saved sort and filter
 * settings. The sort and filter dialogs save new settings and rebuild the grid when something
 * changed. Tapping a row fades to an AccessoryInfo window, and when that window is closed every
 * row is flagged isUpdate and redrawn. The isBtn flag is shared by all handlers as an input lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AccessoryListSceneState : MonoBehaviour
{
    public GameObject uiRoot;

    public UILabel lblCnt;

    public FreeScrollGrid grid;
    /// <summary>
    /// Rows currently in the grid, in display order; each row's listIndex equals its position, and
    /// the same list is passed to AccessoryInfo.
    /// </summary>
    private List<AcceListData> acceList = new List<AcceListData>();

    [Header("----- ソート関連 -----")]
    public GameObject prefabAcceSortDialog;
    public UILabel lblSort;
    public UISprite imgOrderType;

    [Header("----- フィルター関連 -----")]
    public GameObject prefabAcceFilterDialog;
    public UISprite btnFilter;

    public GameObject accessoryInfoWindow;

    private GameDataManager gdm;

    public Fade fade;
    public UIWidget widgetViewGroup;
    public TweenAlpha taWidgetView;

    public Transform listGroup;
    public TweenPosition tpListGroup;

    /// <summary>
    /// Input lock: every button handler and cell tap sets it; dialog callbacks and the info
    /// window's back handler clear it; the back and sale buttons leave it set while their scenes
    /// load.
    /// </summary>
    bool isBtn = false;

    void Awake()
    {
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(OnBackButton);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.AccessoryList);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false, false);

        this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        this.gdm.SetUpdateDataWithTown();
    }

    // Use this for initialization
    void Start()
    {
        // Taps are routed to ClickAcceInfo before InitNormalType builds the first list.
        grid.SetupItemCallback(ClickAcceInfo);
		grid.InitData();
        InitNormalType();
    }

    void Update()
    {
    }

    private void InitNormalType()
    {
		StartCoroutine(IE_CreateAllAcceList (this.gdm.sortFilter.SortTypeAcce));
    }

	private IEnumerator IE_CreateAllAcceList (ListSortData _sortData)
	{
		this.lblSort.text = _sortData.GetSortName();
		this.imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		// The filter button uses the active sprite whenever CheckFlagOn returns true, and its
		// normal sprite is set to match.
		this.btnFilter.spriteName = this.gdm.sortFilter.FilterAcceList.CheckFlagOn() ? "filter_base_active" : "filter_base";
		this.btnFilter.GetComponentInParent<UIButton>().normalSprite = this.btnFilter.spriteName;

		// Sorting comes first and filtering second, so the filtered rows keep the sorted order.
		List<AccessoryData> listData = this.gdm.userAccessory.GetAcceList(_sortData.sortType, _sortData.orderType);
		listData = this.gdm.userAccessory.GetListWithFilter(listData, this.gdm.sortFilter.FilterAcceList);

		// Shows filtered rows over the user's capacity, e.g. "12/300".
		this.lblCnt.text = listData.Count + "/" + this.gdm.user.data.max_accessory_count;

		this.acceList.Clear();

		foreach(AccessoryData data in listData)
		{
			AcceListData acceData = new AcceListData();
			acceData.acceData = data;
			acceData.listType = AcceListData.AcceListType.AcceList;
			// Set before Add, so it equals the row's position: the first row gets 0.
			acceData.listIndex = this.acceList.Count;

			acceData.sortData = _sortData;

			this.acceList.Add(acceData);
		}

		foreach(AcceListData ald in this.acceList)
		{
			this.grid.AddItem(ald, false);
		}

		this.grid.UpdateAllCellData();
		// A short wait after filling the grid, then the fade and slide tweens play.
		yield return new WaitForSeconds (0.05f);

		// アニメーション開始
		this.taWidgetView.PlayForward();
		this.tpListGroup.PlayForward();
	}

	/// <summary>
	/// Builds the rows the same way as IE_CreateAllAcceList, but clears the grid first and plays no
	/// entry animation; used after a sort or filter change.
	/// </summary>
	private IEnumerator IE_UpdateAllAcceList (ListSortData _sortData)
	{
		this.lblSort.text = _sortData.GetSortName();
		this.imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		this.btnFilter.spriteName = this.gdm.sortFilter.FilterAcceList.CheckFlagOn() ? "filter_base_active" : "filter_base";
		this.btnFilter.GetComponentInParent<UIButton>().normalSprite = this.btnFilter.spriteName;

		List<AccessoryData> listData = this.gdm.userAccessory.GetAcceList(_sortData.sortType, _sortData.orderType);
		listData = this.gdm.userAccessory.GetListWithFilter(listData, this.gdm.sortFilter.FilterAcceList);

		this.lblCnt.text = listData.Count + "/" + this.gdm.user.data.max_accessory_count;

		this.acceList.Clear();

		foreach(AccessoryData data in listData)
		{
			AcceListData acceData = new AcceListData();
			acceData.acceData = data;
			acceData.listType = AcceListData.AcceListType.AcceList;
			acceData.listIndex = this.acceList.Count;

			acceData.sortData = _sortData;

			this.acceList.Add(acceData);
		}

		this.grid.ClearItem (false);

		foreach(AcceListData ald in this.acceList)
		{
			this.grid.AddItem(ald, false);
		}

		this.grid.UpdateAllCellData();
		yield return null;
	}

    public void CreateAcceSortDialog()
    {
        GameObject dObj = Instantiate(prefabAcceSortDialog, Vector3.zero, Quaternion.identity) as GameObject;
        dObj.transform.localScale = Vector3.one;

        ListSortData sortData = this.gdm.sortFilter.SortTypeAcce;

        AllSortDialog window = dObj.GetComponent<AllSortDialog>();
        window.Set(sortData, AllSortDialog.AllSortType.SortAcce);
        // The lock is released either way; settings are replaced and the grid rebuilt only when
        // CheckChangeData returns true.
        window.callback = (ListSortData _sortData) =>
        {
            isBtn = false;

            if (this.gdm.sortFilter.SortTypeAcce.CheckChangeData(_sortData))
            {
                this.gdm.sortFilter.SortTypeAcce = _sortData;
                StartCoroutine(IE_UpdateAllAcceList(this.gdm.sortFilter.SortTypeAcce));
            }
            else
            {
                return;
            }
        };

        window.callbackCancel = () =>
        {
            isBtn = false;
        };

        dObj.SetActive(true);
    }

    private void CreateAcceFilterDialog()
    {
        GameObject dObj = Instantiate(prefabAcceFilterDialog, Vector3.zero, Quaternion.identity) as GameObject;
        dObj.transform.localScale = Vector3.one;

        ListFilterData filterData = this.gdm.sortFilter.FilterAcceList;

        AllFilterDialog window = dObj.GetComponent<AllFilterDialog>();
        window.Set(filterData, AllFilterDialog.FilterType.FilterAcce);
        // Replaces only the filter settings; the rebuild keeps the saved sort.
        window.callback = (ListFilterData _filter) =>
        {
            isBtn = false;

            if (this.gdm.sortFilter.FilterAcceList.CheckChangeFlags(_filter))
            {
                this.gdm.sortFilter.FilterAcceList = _filter;
                StartCoroutine(IE_UpdateAllAcceList(this.gdm.sortFilter.SortTypeAcce));
            }
            else
            {
                return;
            }
        };

        window.callbackCancel = () =>
        {
            isBtn = false;
        };

        dObj.SetActive(true);
    }

    /// <summary>
    /// The lock is set before the cast, so a second tap during the fade is ignored.
    /// </summary>
    public void ClickAcceInfo(FreeCellData _data)
    {
        if (isBtn) { return; }

        isBtn = true;

        AcceListData data = _data as AcceListData;
        if (data == null) { return; }

        // In the fade callback the list is hidden, listGroup is moved to x 700, and the info
        // window receives the whole list and this row's index.
        fade.FadeOutIn(0.35f, () =>
        {
            // 一覧の表示を消して遷移する
            this.widgetViewGroup.alpha = 0f;

            // 中身表示するOBJ作成
            this.listGroup.transform.localPosition = new Vector3(700f, 0f, 0f);

            GameObject aObj = Instantiate(this.accessoryInfoWindow, Vector3.zero, Quaternion.identity) as GameObject;
            aObj.transform.localScale = Vector3.one;
            AccessoryInfo window = aObj.GetComponent<AccessoryInfo>();
            window.Set(data.acceData, acceList, data.listIndex);
            window.isNonDestroy = true;
            // On back, the data is reloaded and every row is flagged isUpdate so
            // AccessoryListItem.UpdateData redraws it instead of returning early. The window is
            // then destroyed during a second fade, and the entry animation is replayed afterwards.
            window.backBtnCallback = () =>
            {
                isBtn = false;

                // データ取り直し
                this.gdm.SetUpdateDataWithTown();

                foreach(AcceListData ald in this.acceList)
                {
                    ald.isUpdate = true;
                }

                this.grid.UpdateAllCellData();

                fade.FadeOutIn(0.35f,() =>
                               {
                    Destroy(window.gameObject);
                               }, () => 
                               {
                    StartCoroutine(IE_WaitToShowAnim());
                               });
            };
        }, null);
    }

	/// <summary>
	/// Waits 0.05 s, then rewinds both tweens and plays them again, sliding over 0.3 s and fading
	/// in over 0.6 s.
	/// </summary>
	private IEnumerator IE_WaitToShowAnim ()
	{
		yield return new WaitForSeconds (0.05f);
		this.tpListGroup.ResetToBeginning();
		this.tpListGroup.duration = 0.3f;
		this.tpListGroup.PlayForward();

		this.taWidgetView.ResetToBeginning();
		this.taWidgetView.duration = 0.6f;
		this.taWidgetView.PlayForward();
	}

    // 前の画面へ戻るボタン
    public void OnBackButton()
    {
        if (isBtn) { return; }

        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

        SceneControl.Load(SceneType.ItemMenu, true);
    }

    // アクセサリー売却画面へ
    public void OnSaleButton()
    {
        if (isBtn) { return; }

        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        // The scene loads in the fade-out callback; isBtn stays set.
        fade.FadeOut(0.35f, () =>
        {
            SceneControl.Load(SceneType.AccessorySale, true);
        });
    }

    //ソートダイアログ出現
    public void OnSortButton()
    {
        if (isBtn) { return; }

        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        CreateAcceSortDialog();
    }

    //フィルターダイアログ出現
    public void OnFilterButton()
    {
        if (isBtn) { return; }

        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        CreateAcceFilterDialog();
    }
}
