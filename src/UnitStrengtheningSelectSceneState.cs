/*
 * Lists the user's units for choosing one to strengthen. The list is sorted and filtered by the
 * settings stored in gdm.sortFilter and shown in a scroll grid. A tap stores the unit and loads
 * the strengthening scene, and a long tap opens a detail window over the hidden list. The sort and
 * filter dialogs save any changed setting and rebuild the list. isBtn blocks further input: each
 * handler sets it, and only dialog callbacks or the detail window's back button clear it, while a
 * scene load leaves it set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitStrengtheningSelectSceneState : MonoBehaviour
{
	public GameObject			uiRoot;
	public FreeScrollGrid		grid;

	public UILabel		lblUnitCnt;

	// ソート関連
	[HeaderAttribute("----- ソート関連 -----")]
	public GameObject		prefabUnitSortDialog;
	public UILabel		lblSort;
	public UISprite		imgOrderType;

	// フィルター関連
	[HeaderAttribute("----- フィルター関連 -----")]
	public GameObject		prefabUnitFilterDialog;
	public UISprite		btnFilter;

	// ユニット詳細
	public GameObject		unitInfoWindow;

	/// <summary>
	/// Cached in Awake, which runs before Start builds the list from it.
	/// </summary>
	private GameDataManager gdm;

	// ----- アトラス関連 -----
	private UIAtlas							atlas;

	// ----- Fadeクラス -----
	public Fade fade;

	// ----- 演出関連 -----
	public UIWidget widgetViewGroup;
	public TweenAlpha taWidgetView;
	public Transform		listGroup = null;
	public TweenPosition	tpListGroup = null;

	/// <summary>
	/// Invoked at most once, by OnInitShowEnd, and then cleared.
	/// </summary>
	[System.NonSerialized] public System.Action inCallback = null;

	// ソート関連
	private		string[]		sortName = {
		"No",
		"LV",
		"レアリティ",
		"コスト",
		"HP",
		"SP",
		"攻撃力",
		"防御力",
		"魔力",
		"速さ",
		"運",
		"入手",
	};

	/// <summary>
	/// Rebuilt by both list coroutines. Each entry's unitListIndex is its position here, and this
	/// whole list is handed to the detail window.
	/// </summary>
	private		List<UnitListData>		unitList = new List<UnitListData>();

	/// <summary>
	/// Input lock. While true, taps, long taps and the back, sort and filter buttons return at
	/// once.
	/// </summary>
	private		bool		isBtn;


	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		gdm = GameDataManager.Instance;

		// Registers BackButton as the header's back action, so it is guarded by isBtn like the
		// other buttons.
		HeaderFooterManager.Instance.SetBackButton( BackButton );

		// フッターの所持金情報を更新
		HeaderFooterManager.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.UnitStrength);
		// スタミナUI表示
		HeaderFooterManager.Instance.ChangeHeader(false, false);
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// フッター表示
		HeaderFooterManager.Instance.DisplayHf(true);

		grid.SetupItemCallback(OnListItem);
		grid.SetupItemCallbackLongTap(OnListItemLongTap);
		// The grid starts empty, and IE_CreateAllUnitList only appends to it, so that coroutine is
		// meant for the first build.
		grid.InitData(null);

		InitNormalType();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{

	}

	/// <summary>
	/// オープン演出終了時
	/// </summary>
	public void OnInitShowEnd()
	{
		if(inCallback != null){
			inCallback();
			inCallback = null;
		}
	}

	/// <summary>
	/// 一覧初期化
	/// </summary>
	private void InitNormalType()
	{
		// Builds the list with the stored sort and filter and plays the intro tweens.
		StartCoroutine(IE_CreateAllUnitList(gdm.sortFilter.SortTypeUnitStrength));
	}

	/// <summary>
	/// すべてのユニット一覧を作成(初期化)
	/// </summary>
	/// <returns>The "create all unit list".</returns>
	/// <param name="_sortData">Sort data.</param>
	private IEnumerator IE_CreateAllUnitList(ListSortData _sortData)
	{
		// ソート情報の表示を変更
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();

		// フィルター情報の表示を変更
		btnFilter.spriteName = (gdm.sortFilter.FilterUnitStrength.CheckFlagOn()) ? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

		// ユニット一覧取得
		List<UnitData> unitList = gdm.userUnit.GetUnitList(_sortData.sortType, _sortData.orderType);
		// The local unitList hides the field, so the field is reached through this. The count
		// label then shows the filtered count over the user's maximum, for example 35/100.
		unitList = gdm.userUnit.GetUnitListWithFilter(unitList, gdm.sortFilter.FilterUnitStrength);

		// 表示をリストを元に変更
		lblUnitCnt.text = unitList.Count + "/" + gdm.user.data.max_unit_count;

		// 一旦初期化
		this.unitList.Clear();
		foreach(UnitData unitData in unitList) {
			UnitListData listData = new UnitListData();
			listData.listType = UnitListData.UnitListType.UnitStrengthSelect;
			listData.unitData = unitData;
			// The index is read before Add, so entries get 0, 1, 2 and so on, matching their
			// positions in the field list.
			listData.unitListIndex = this.unitList.Count;
			listData.sortData = _sortData;
			this.unitList.Add(listData);
		}

		// 一覧に追加
		foreach(UnitListData listData in this.unitList) {
			grid.AddItem(listData, false);
		}
		grid.UpdateAllCellData();

		// ちょっと待機
		yield return new WaitForSeconds(0.05f);

		// Only the first build plays the intro fade and slide. A rebuild after sorting or
		// filtering does not.
		taWidgetView.PlayForward();
		tpListGroup.PlayForward();
	}

	/// <summary>
	/// すべてのユニット一覧を更新
	/// </summary>
	/// <returns>The "all item list".</returns>
	/// <param name="_sortData">Sort data.</param>
	private IEnumerator IE_UpdateAllUnitList(ListSortData _sortData)
	{
		// ソート情報の表示を変更
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();

		// フィルター情報の表示を変更
		btnFilter.spriteName = (gdm.sortFilter.FilterUnitStrength.CheckFlagOn()) ? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

		// ユニット一覧取得
		List<UnitData> unitList = gdm.userUnit.GetUnitList(_sortData.sortType, _sortData.orderType);
		unitList = gdm.userUnit.GetUnitListWithFilter(unitList, gdm.sortFilter.FilterUnitStrength);

		// 表示をリストを元に変更
		lblUnitCnt.text = unitList.Count + "/" + gdm.user.data.max_unit_count;

		// 一旦初期化
		this.unitList.Clear();
		foreach(UnitData unitData in unitList) {
			UnitListData listData = new UnitListData();
			listData.listType = UnitListData.UnitListType.UnitStrengthSelect;
			listData.unitData = unitData;
			listData.unitListIndex = this.unitList.Count;
			listData.sortData = _sortData;
			this.unitList.Add(listData);
		}

		// 一覧に追加
		grid.ClearItem(false);
		// The grid was cleared just above, so these entries replace the old cells instead of being
		// added after them.
		foreach(UnitListData listData in this.unitList) {
			grid.AddItem(listData, false);
		}
		grid.UpdateAllCellData();

		// ちょっと待機
		yield return null;
	}

	/// <summary>
	/// ユニット一覧ソートダイアログを生成
	/// </summary>
	public void CreateUnitSortDialog() 
	{
		// ダイアログを生成
		GameObject go = GameObject.Instantiate(prefabUnitSortDialog, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.localScale = Vector3.one;

		ListSortData sortData = gdm.sortFilter.SortTypeUnitStrength;

		// ダイアログを初期化
		AllSortDialog allSortDialog = go.GetComponent<AllSortDialog>();
		allSortDialog.Set(sortData, AllSortDialog.AllSortType.SortUnit);
		// Any close clears the lock. The list is saved and rebuilt only when CheckChangeData
		// reports a difference from the stored sort.
		allSortDialog.callback = (ListSortData _sortData) => {
			this.isBtn = false;
			// ソートが変更されていれば再度リストを表示
			if(gdm.sortFilter.SortTypeUnitStrength.CheckChangeData(_sortData)) {
				gdm.sortFilter.SortTypeUnitStrength = _sortData;
				StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnitStrength));
			}
		};
		allSortDialog.callbackCancel = () => {
			this.isBtn = false;
		};


		go.SetActive(true);
	}

	/// <summary>
	/// フィルターダイアログを生成
	/// </summary>
	private void CreateUnitFilterDialog() 
	{
		// ダイアログを生成
		GameObject go = GameObject.Instantiate(prefabUnitFilterDialog, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.localScale = Vector3.one;

		ListFilterData filterData = gdm.sortFilter.FilterUnitStrength;

		// ダイアログを初期化
		AllFilterDialog allFilterDialog = go.GetComponent<AllFilterDialog>();
		allFilterDialog.Set(filterData, AllFilterDialog.FilterType.FilterUnit);
		// A changed filter is saved and the list rebuilt with the sort already stored, so the
		// order is kept.
		allFilterDialog.callback = (ListFilterData _filter) => {
			this.isBtn = false;
			// フィルタが変更されていれば再度リストを表示
			if(gdm.sortFilter.FilterUnitStrength.CheckChangeFlags(_filter)) {
				gdm.sortFilter.FilterUnitStrength = _filter;
				StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnitStrength));
			}
		};
		allFilterDialog.callbackCancel = () => {
			this.isBtn = false;
		};

		go.SetActive(true);
	}
	/// <summary>
	/// キャラ一覧アイテムをタップ
	/// </summary>
	public void OnListItem(FreeCellData _data)
	{
		if(this.isBtn) return;
		isBtn = true;

		UnitListData listData = _data as UnitListData;
		// The lock was already set above, so a cell that is not a UnitListData still leaves isBtn
		// true.
		if(listData == null) return;

		// The unit is stored only once the fade-out completes, just before the scene load.
		fade.FadeOut(0.35f, () => {
			gdm.SelectUnit = listData.unitData;
			SceneControl.Load(SceneType.UnitStrengthening, true);
		});
	}

	/// <summary>
	/// キャラ一覧アイテムを長押し
	/// </summary>
	public void OnListItemLongTap(FreeCellData _data)
	{
		if(this.isBtn) return;
		isBtn = true;

		UnitListData listData = _data as UnitListData;
		if(listData == null) return;

		// Runs while the screen is faded. It hides the list by making it transparent and moving it
		// to x 700, so IE_WaitToShowAnim can slide and fade it back.
		fade.FadeOutIn(0.35f, () => {
			// 非表示
			widgetViewGroup.alpha = 0;
			listGroup.transform.localPosition = new Vector3(700, 0, 0);

			// ユニット詳細生成
			GameObject go = GameObject.Instantiate(this.unitInfoWindow, Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.localScale = Vector3.one;

			UnitInfoWindow window = go.GetComponent<UnitInfoWindow>();
			// Passes the list and this unit's index along with the unit itself.
			window.Set(listData.unitData, this.unitList, listData.unitListIndex);
			window.isNonDestroy = true;
			// On back, the lock is cleared and every entry is marked updated so all cells redraw
			// with the refreshed data. A second fade then destroys the window while the screen is
			// dark and replays the show tweens afterwards.
			window.backBtnCallback = () => {
				this.isBtn = false;
				// 編集情報を取得
				gdm.SetUpdateData();

				// 更新情報をすべて枠に持たせる
				foreach(UnitListData unitListData in unitList) {
					unitListData.isUpdate = true;
				}
				grid.UpdateAllCellData();

				// 元の画面にフェードイン
				fade.FadeOutIn(0.35f, () => {
					// ユニット詳細削除
					GameObject.Destroy(window.gameObject);
				}, () => {
					StartCoroutine(IE_WaitToShowAnim());
				});
			};

		}, null);
	}

	/// <summary>
	/// 表示演出をちょっと待機して始める
	/// </summary>
	/// <returns>The "show anim".</returns>
	private IEnumerator IE_WaitToShowAnim()
	{
		// ちょっと待機
		yield return new WaitForSeconds(0.05f);

		// Resetting first lets the same tweens replay from the hidden state. Here the slide takes
		// 0.3 s and the fade 0.6 s.
		tpListGroup.ResetToBeginning();
		tpListGroup.duration = 0.3f;
		tpListGroup.PlayForward();

		taWidgetView.ResetToBeginning();
		taWidgetView.duration = 0.6f;
		taWidgetView.PlayForward();
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void BackButton()
	{
		if(this.isBtn) return;
		// The lock is left set because the scene is being replaced.
		this.isBtn = true;

		SoundManager.Instance.PlaySE("button_back");

		// ユニットメインへ
		SceneControl.Load(SceneType.Unit, true);
	}

	/// <summary>
	/// ソートボタン
	/// </summary>
	public void OnSortButton()
	{
		if(this.isBtn) return;
		this.isBtn = true;

		SoundManager.Instance.PlaySE("button_nomal");
		CreateUnitSortDialog();
	}

	/// <summary>
	/// フィルターボタン
	/// </summary>
	public void OnFilterButton()
	{
		if(this.isBtn) return;
		this.isBtn = true;

		SoundManager.Instance.PlaySE("button_nomal");
		CreateUnitFilterDialog();
	}
}
