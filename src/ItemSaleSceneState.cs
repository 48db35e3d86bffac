/*
 * Runs the item sale screen: it copies the player's items into local lists, splits each stack into
 * selectable pieces and shows them in a scrollable grid. The player can pick a count for each
 * piece, sort, filter and sell. Selections live in saleItemDic, keyed by "uniqueId-index".
 * Confirming a sale moves them into compSaleItemDic and the pending request, lowers the local
 * counts and adds the sale price to gold at once. The server call is handed to
 * SceneControl.callback as ConnectSellItems, which rolls gold back to the value read in Awake if
 * the server refuses or the call fails. The isBtn flag blocks other buttons while a dialog or
 * transition is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ItemSaleSceneState : MonoBehaviour {

	/// <summary>ソートのタイプ名.</summary>
	string[] sortName = new string[] {
		"No",
		"アイテム名",
		"レアリティ"
	};

	/// <summary>売却の送信リクエスト.</summary>
	ReqSallItem reqSaleData = new ReqSallItem();

	/// <summary>選択されいるアイテム.</summary>
	Dictionary<string, SaleItemData> saleItemDic = new Dictionary<string, SaleItemData>();
	/// <summary>
	/// Counts already sold in this visit, keyed like saleItemDic; each further sale of the same
	/// piece adds to the stored count rather than adding a new entry.
	/// </summary>
	Dictionary<string, SaleItemData> compSaleItemDic = new Dictionary<string, SaleItemData>();

	/// <summary>売却対象のアイテム.</summary>
	List<ItemData> saleItemData = new List<ItemData>();

	/// <summary>リスト.</summary>
	List<ItemListData> itemList = new List<ItemListData>();

	/// <summary>もっているアイテムのリスト.</summary>
	List<ItemData> originalList = new List<ItemData>();

	/// <summary>ViewListと選択数同期を行うリスト.</summary>
	List<ItemData> viewList = new List<ItemData>();

	/// <summary>
	/// Input lock: the button handlers set it before opening a dialog or transition, and that
	/// dialog's callbacks clear it, so a second tap is ignored while one is open.
	/// </summary>
	bool isBtn;

	public GameObject resetButton;

	public UILabel lblCnt;

	public UILabel lblSelectCnt;

	public UILabel lblTotalZeny;

	public GameObject saleWindow;

	/// <summary>スクロールビュー.</summary>
	public FreeScrollGrid grid;

	[Header("----- ソート関連 -----")]

	/// <summary>ソート用プレハブ.</summary>
	public GameObject prefabDialogSortItem;

	/// <summary>属性ソートテキスト.</summary>
	public UILabel lblSort;

	/// <summary>属性ソート/昇順＞降順.</summary>
	public UISprite imgOrderType;

	[Header("----- フィルター関連 -----")]

	/// <summary>フィルター用プレハブ.</summary>
	public GameObject prefabDialogFilterItem;

	/// <summary>フィルターボタン.</summary>
	public UISprite btnFilter;

	/// <summary>ゲームデータマネージャー.</summary>
	GameDataManager gdm;

	/// <summary>売却額.</summary>
	int totalZeny = 0;

	/// <summary>
	/// Gold as read in Awake; ConnectSellItems writes it back when the server refuses the sale or
	/// the request fails, undoing the local credit from CreateReqSaleData.
	/// </summary>
	long nowZeny = 0;

	public Fade fade;

	public UIWidget widgetViewGroup;

	public TweenAlpha taWidgetView;

	public Transform listGroup;

	public TweenPosition tpListGroup;

	void Awake()
	{
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(
			BackButton
		);

		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// Read once, so a rollback returns gold to its amount at scene entry and drops every sale
		// made in this visit, matching the single accumulated request.
		nowZeny = gdm.user.data.gold;
	}

	void Start()
	{
		// Cell taps go to ClickItemInfo, which opens the count window for that piece.
		grid.SetupItemCallback (ClickItemInfo);

		grid.InitData (null);

		// viewList must be built before InitNormalType, because IE_CreateAllList fills the grid
		// from it.
		CreateViewList();

		InitNormalType();

		// Nothing is selected yet, so the clear button starts disabled.
		SetClearButton(0);

		StartCoroutine (IE_WaitToShowStartAnimAlpha ());
	}

	void Update()
	{

	}

	IEnumerator IE_WaitToShowStartAnimAlpha()
	{
		// Starts fully covered, waits 0.05 s, then fades in over 0.35 s.
		fade.SetFadeAlpha (1f);
		yield return new WaitForSeconds (0.05f);
		fade.FadeIn (0.35f);
	}

	/// <summary>
	/// クリアボタンの制御.
	/// </summary>
	/// <param name="num">Number.</param>
	void SetClearButton(int num)
	{
		// Callers pass the number of selected entries; any positive number enables the button at
		// full opacity, while zero or less disables it and dims it to half opacity.
		if (num > 0) {
			resetButton.GetComponent<UIButton> ().enabled = true;
			resetButton.GetComponent<UISprite> ().alpha = 1;
		} else {

			resetButton.GetComponent<UIButton> ().enabled = false;
			resetButton.GetComponent<UISprite> ().alpha = 0.5f;
		}
	}

	/// <summary>
	/// viewListの作成 // アイテム個別選択対応.
	/// </summary>
	void CreateViewList()
	{
		var sortType = gdm.sortFilter.SortTypeItemSale;

		// Each item type is fetched and sorted on its own, then joined in the fixed order Item,
		// Cost, RareCost, LimitCost, so the chosen sort only orders items within a type.
		List<ItemData> itemList = gdm.itemBox.GetItemList ((byte)ItemData.ItemType.Item);
		itemList = gdm.itemBox.GetItemList (itemList, sortType.sortType, sortType.orderType);

		List<ItemData> costList = gdm.itemBox.GetItemList ((byte)ItemData.ItemType.Cost);
		costList = gdm.itemBox.GetItemList (costList, sortType.sortType, sortType.orderType);

		List<ItemData> rareCostList = gdm.itemBox.GetItemList ((byte)ItemData.ItemType.RareCost);
		rareCostList = gdm.itemBox.GetItemList (rareCostList, sortType.sortType, sortType.orderType);

		List<ItemData> limitCostList = gdm.itemBox.GetItemList ((byte)ItemData.ItemType.LimitCost);
		limitCostList = gdm.itemBox.GetItemList (limitCostList, sortType.sortType, sortType.orderType);


		List<ItemData> allList = new List<ItemData> ();
		allList.AddRange(itemList);
		allList.AddRange(costList);
		allList.AddRange(rareCostList);
		allList.AddRange(limitCostList);

		// After a sale, counts are lowered on these DataCopy copies; the entries returned by the
		// item box are not changed here.
		foreach (var item in allList) {
			ItemData originalData = new ItemData ();
			originalData.DataCopy (item);
			originalList.Add (originalData);
		}


		// Each owned entry becomes one or more pieces numbered index 1..n, using the counts from
		// SplitItemCnt. Example: if it returns [99, 99, 20], the copy already added ends with
		// index 3 and count 20, and copies with index 1 and 2 and count 99 are appended after it.
		// If it returns an empty list, the copy keeps its full count and its index.
		viewList = new List<ItemData> ();
		foreach (var item in originalList) {
			ItemData data = new ItemData ();
			data.DataCopy (item);
			viewList.Add (data);

			List<int> spCntList = gdm.itemBox.SplitItemCnt (item.count);
			int index = 0;
			foreach (var cnt in spCntList) {
				index++;
				data.index = index;

				// The last piece reuses data itself, which is why the loop breaks here instead of
				// adding another copy.
				if (index == spCntList.Count) {
					data.count = cnt;
					break;
				} else {
					ItemData spData = new ItemData ();
					spData.DataCopy (data);
					spData.count = cnt;
					viewList.Add(spData);
				}
			}

		}
	}

	void UpdateViewList()
	{
		// Rebuilds from originalList, whose counts already reflect sales made here, instead of
		// from the item box; it then splits the stacks the same way CreateViewList does.
		List<ItemData> giftList2 = GetHaveItemList(
			gdm.sortFilter.SortTypeItemSale.sortType,
			gdm.sortFilter.SortTypeItemSale.orderType
		);

		viewList = new List<ItemData> ();
		foreach (var item in giftList2) {
			ItemData data = new ItemData ();
			data.DataCopy (item);
			viewList.Add (data);

			List<int> spCntList = gdm.itemBox.SplitItemCnt (item.count);
			int index = 0;
			foreach (var cnt in spCntList) {
				index++;
				data.index = index;

				if (index == spCntList.Count) {
					data.count = cnt;
					break;
				} else {
					ItemData spData = new ItemData ();
					spData.DataCopy (data);
					spData.count = cnt;
					viewList.Add(spData);
				}
			}

		}
	}

	/// <summary>
	/// もっているアイテムの情報を取得
	/// </summary>
	/// <returns>The have item list.</returns>
	/// <param name="_sort">Sort.</param>
	/// <param name="_order">Order.</param>
	List<ItemData> GetHaveItemList(SortType _sort, SortOrderType _order = SortOrderType.Ascending)
	{
		// Uses the same per-type grouping and join order as CreateViewList, but runs over the
		// local copies so that sold counts are kept.
		List<ItemData> itemList = originalList.FindAll (p => p.itemType == (byte)ItemData.ItemType.Item);
		itemList = gdm.itemBox.GetItemList (itemList, _sort, _order);

		List<ItemData> costList = originalList.FindAll (p => p.itemType == (byte)ItemData.ItemType.Cost);
		costList = gdm.itemBox.GetItemList (costList, _sort, _order);

		List<ItemData> rareCostList = originalList.FindAll (p => p.itemType == (byte)ItemData.ItemType.RareCost);
		rareCostList = gdm.itemBox.GetItemList (rareCostList, _sort, _order);

		List<ItemData> limitCostList = originalList.FindAll (p => p.itemType == (byte)ItemData.ItemType.LimitCost);
		limitCostList = gdm.itemBox.GetItemList (limitCostList, _sort, _order);


		List<ItemData> rsList = new List<ItemData> ();
		rsList.AddRange (itemList);
		rsList.AddRange (costList);
		rsList.AddRange (rareCostList);
		rsList.AddRange (limitCostList);

		return rsList;
	}

	/// <summary>
	/// 通常時（初回呼び出し）.
	/// </summary>
	void InitNormalType () 
	{
		// The sort and filter are read from the shared GameDataManager rather than reset for this
		// screen.
		StartCoroutine (IE_CreateAllList (gdm.sortFilter.SortTypeItemSale));
	}

	/// <summary>
	/// 新規作成.
	/// </summary>
	/// <returns>The create all list.</returns>
	/// <param name="_sortData">Sort data.</param>
	IEnumerator IE_CreateAllList(ListSortData _sortData)
	{
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		// The filter button shows its active sprite when any filter flag is on.
		btnFilter.spriteName = !gdm.sortFilter.FilterItemSale.CheckFlagOn() ? "filter_base" : "filter_base_active";
		// The parent UIButton's normal sprite is set as well, otherwise the button would put its
		// old normal sprite back on its next state change.
		btnFilter.GetComponentInParent<UIButton> ().normalSprite = btnFilter.spriteName;

		List<ItemData> filterList = gdm.itemBox.GetItemListWithFilter (viewList, gdm.sortFilter.FilterItemSale);

		// Shows the number of pieces left after filtering, not the number of distinct items.
		lblCnt.text = filterList.Count.ToString ();

		itemList.Clear ();

		int listIndex = 0;
		foreach (var item in filterList) 
		{
			ItemListData data = new ItemListData ();
			data.itemData = item;
			// listIndex is the position in the filtered list; it is written on the ItemData object
			// shared with viewList.
			data.itemData.listIndex = listIndex;
			data.listType = ItemListData.ItemListType.ItemSale;
			data.price = item.GetSalePrice();

			itemList.Add (data);
			listIndex++;
		}

		foreach (var iData in itemList)
		{
			grid.AddItem (iData, false);
		}

		grid.UpdateAllCellData ();

		// The grid is filled before the short wait; the alpha and position tweens then reveal it.
		yield return new WaitForSeconds (0.05f);

		taWidgetView.PlayForward ();
		tpListGroup.PlayForward ();
	}

	/// <summary>
	/// ソートまたはフィルター更新時
	/// </summary>
	/// <returns>The update all list.</returns>
	/// <param name="_sortData">Sort data.</param>
	IEnumerator IE_UpdateAllList(ListSortData _sortData)
	{
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		btnFilter.spriteName = !gdm.sortFilter.FilterItemSale.CheckFlagOn() ? "filter_base" : "filter_base_active";

		btnFilter.GetComponentInParent<UIButton> ().normalSprite = btnFilter.spriteName;

		// viewList is rebuilt first, so the new sort and the lowered counts apply before the
		// filter runs.
		UpdateViewList ();

		List<ItemData> filterList = gdm.itemBox.GetItemListWithFilter (viewList, gdm.sortFilter.FilterItemSale);

		lblCnt.text = filterList.Count.ToString ();

		itemList.Clear ();

		int listIndex = 0;
		foreach (var item in filterList)
		{
			string key = item.uniqueId + "-" + item.index;
			int selectCnt = compSaleItemDic.ContainsKey (key) ? compSaleItemDic [key].cnt : 0;

			int diffCnt = item.count - selectCnt;

			// Pieces with no count left are dropped, and listIndex advances only for pieces that
			// are kept, so it stays contiguous.
			if (item.count > 0) {
				ItemListData data = new ItemListData ();
				data.itemData = item;
				data.itemData.listIndex = listIndex;
				data.listType = ItemListData.ItemListType.ItemSale;
				data.price = item.GetSalePrice();

				itemList.Add (data);
				listIndex++;
			}
		}

		// アイテムの個数を設定
		foreach (var key in saleItemDic.Keys)
		{
			int uniqueId = saleItemDic [key].item.uniqueId;
			int cnt = saleItemDic [key].cnt;
			int index = saleItemDic [key].index;

			// Selections survive a sort or filter change because each saleItemDic entry is matched
			// back by uniqueId and piece index; entries whose piece is filtered out stay selected
			// but are not shown.
			ItemListData listData = itemList.Find (p => p.itemData.uniqueId == uniqueId && p.itemData.index == index);

			if (listData != null) {
				listData.selectIndex = cnt;
			}
		}

		// The grid is cleared before the rebuilt list is added, since this runs again and again on
		// an already filled grid.
		grid.ClearItem (false);
		foreach (var iData in itemList)
		{
			grid.AddItem (iData, false);
		}

		grid.UpdateAllCellData ();

		// Everything above runs in the first frame when the coroutine starts; the single yield
		// only makes this a coroutine.
		yield return null;
	}

	/// <summary>
	/// アイテムソート.
	/// </summary>
	public void CreateItemSortDialog () 
	{
		var uiObj = GameObject.Instantiate (prefabDialogSortItem, Vector3.zero, Quaternion.identity) as GameObject;

		uiObj.transform.localScale = Vector3.one;

		ListSortData sortData = gdm.sortFilter.SortTypeItemSale;

		AllSortDialog state = uiObj.GetComponent<AllSortDialog>();

		state.Set(sortData, AllSortDialog.AllSortType.SortItem);

		// Both callbacks release the input lock. The new sort is stored and the list rebuilt only
		// when CheckChangeData returns true; otherwise the grid is left as it is.
		state.callback = delegate (ListSortData _sortData) {

			isBtn = false;

			if(gdm.sortFilter.SortTypeItemSale.CheckChangeData(_sortData))
			{
				gdm.sortFilter.SortTypeItemSale = _sortData;
				StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeItemSale));
			}

		};

		state.callbackCancel = delegate () {
			isBtn = false;
		};

		uiObj.SetActive (true);
	}

	/// <summary>
	/// アイテムフィルター.
	/// </summary>
	void CreateItemFilterDialog () 
	{
		var uiObj = GameObject.Instantiate (prefabDialogFilterItem, Vector3.zero, Quaternion.identity) as GameObject;

		uiObj.transform.localScale = Vector3.one;

		ListFilterData filter = gdm.sortFilter.FilterItemSale;

		AllFilterDialog state = uiObj.GetComponent<AllFilterDialog>();

		state.Set(filter, AllFilterDialog.FilterType.FilterItem);

		// Same flow as the sort dialog: the new filter is stored, and the list is rebuilt with the
		// current sort, only when CheckChangeFlags returns true.
		state.callback = delegate (ListFilterData _filter) {

			isBtn = false;

			if(gdm.sortFilter.FilterItemSale.CheckChangeFlags(_filter))
			{
				gdm.sortFilter.FilterItemSale = _filter;
				StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeItemSale));
			}

		};

		state.callbackCancel = delegate () {
			isBtn = false;
		};

		uiObj.SetActive (true);
	}

	/// <summary>
	/// 送信リストの更新.（key = uniqueId + index） 個別選択対応
	/// </summary>
	/// <param name="_data">Data.</param>
	/// <param name="_cnt">Count.</param>
	void UpdateSaleList(ItemData _data, int _cnt)
	{
		// The key joins uniqueId and piece index, so uniqueId 12 with index 2 gives "12-2", and
		// two pieces of one stack are selected separately. _cnt replaces any earlier count instead
		// of adding to it.
		string key = _data.uniqueId + "-" + _data.index;

		// 選択数が０より大きい場合
		if (_cnt > 0) 
		{
			// とりあえず新規生成しなくちゃならない仮定を作っておく
			// 今までにKeyが存在していた場合 新規なわけじゃないのは知っている
			// 新規生成を行う必要がないと判断した時に新規生成フラグをfalseにする
			bool isCreate = true;

			// 今まで選択されていたかどうか
			if (saleItemDic.ContainsKey (key)) {
				// 個数の更新だけして終了
				saleItemDic [key].cnt = _cnt;
				isCreate = false;
			}

			// 新規生成が必要だったら
			if (isCreate)
			{
				// A new entry keeps a reference to the piece's ItemData and caches its sale price
				// at selection time; UpdateSaleInfo totals from this cached price.
				SaleItemData saleDetail = new SaleItemData ();
				saleDetail.item = _data;
				saleDetail.index = _data.index;
				saleDetail.cnt = _cnt;
				saleDetail.price = _data.GetSalePrice ();

				saleItemDic.Add (key, saleDetail);
			}
		} 
		else
		{
			// 選択数が０個以下の場合（個数入力画面でマイナスボタンを押して０個になったとき）

			// もし選択状態だったら
			if (saleItemDic.ContainsKey(key))
			{
				saleItemDic.Remove(key);
			}
		}
	}

	void UpdateSaleInfo()
	{
		// Shows the number of selected pieces (dictionary entries), not the total item count.
		lblSelectCnt.text = saleItemDic.Count.ToString ();

		int total = 0;
		// 売却額の合計
		foreach (var key in saleItemDic.Keys)
		{
			int uniqueId = saleItemDic [key].item.uniqueId;
			int cnt = saleItemDic [key].cnt;
			int index = saleItemDic [key].index;
			int price = saleItemDic [key].price;

			// Adds cached price times count for each piece; for example, one piece at 50 x 3 plus
			// another at 100 x 1 gives 250.
			total += price * cnt;
		}

		// Kept for CreateReqSaleData, which adds it to gold; it matches the selection only once
		// this method has run after the latest change.
		totalZeny = total;
		lblTotalZeny.text = total.ToString ();
	}

	/// <summary>
	/// 選択した状態の個数の表示.
	/// </summary>
	void SetSaleNumber()
	{
		// Every cell is reset first, so pieces dropped from saleItemDic show zero; the selected
		// counts are then reapplied by uniqueId and index.
		foreach (var item in itemList) {
			item.selectIndex = 0;
		}

		foreach (var key in saleItemDic.Keys)
		{
			int uniqueId = saleItemDic [key].item.uniqueId;
			int cnt = saleItemDic [key].cnt;
			int index = saleItemDic [key].index;

			ItemListData listData = itemList.Find (p => p.itemData.uniqueId == uniqueId && p.itemData.index == index);

			if (listData != null) {
				listData.selectIndex = cnt;
			}
		}

		grid.UpdateAllCellData ();

		SetClearButton (saleItemDic.Keys.Count);
	}

	/// <summary>
	/// Commits the current selection: merges it into the pending request, records it as sold,
	/// lowers the local counts, credits gold locally, clears the selection and hands the request to
	/// SceneControl.
	/// </summary>
	void CreateReqSaleData()
	{
		// リクエスト用にデータの作成
		foreach (var key in saleItemDic.Keys)
		{
			int uniqueId = saleItemDic [key].item.uniqueId;
			int cnt = saleItemDic [key].cnt;
			int index = saleItemDic [key].index;

			// reqSaleData is not reset here, so selling the same piece twice in one visit adds to
			// its existing request line; ConnectSellItems later posts the whole accumulated
			// request.
			ReqSallItem.SellItem item = reqSaleData.items.Find (p => p.unique_item_id == uniqueId && p.index == index);

			if (item != null) {
				item.count += cnt;
			} else {
				ReqSallItem.SellItem addItem = new ReqSallItem.SellItem ();
				addItem.index = index;
				addItem.unique_item_id = uniqueId;
				addItem.count = cnt;

				reqSaleData.items.Add (addItem);
			}
		}


		// 売却済みの情報をローカルで記録
		foreach (var key in saleItemDic.Keys)
		{
			int uniqueId = saleItemDic [key].item.uniqueId;
			int cnt = saleItemDic [key].cnt;
			int index = saleItemDic [key].index;
			int price = saleItemDic [key].price;

			if (!compSaleItemDic.ContainsKey (key))
			{
				SaleItemData saleDetail = new SaleItemData ();
				saleDetail.item = saleItemDic [key].item;
				saleDetail.index = index;
				saleDetail.cnt = cnt;
				saleDetail.price = price;
				compSaleItemDic.Add (key, saleDetail);
			}
			else
			{
				int nowCnt = compSaleItemDic [key].cnt;
				compSaleItemDic [key].cnt = nowCnt + cnt;
			}

			ItemListData listData = itemList.Find (p => p.itemData.uniqueId == uniqueId && p.itemData.index == index);

			if (listData != null) {
				// Lowers the shown piece's count; a piece that reaches zero leaves the grid at
				// once.
				listData.itemData.count -= cnt;

				if (listData.itemData.count <= 0) {
					grid.RemoveItem (listData, false);
				}
			}

			// originalList holds whole stacks from before splitting, so every entry with this
			// uniqueId is lowered; the next UpdateViewList splits these reduced counts again.
			foreach (var item in originalList) {
				if (item.uniqueId == uniqueId) {
					item.count -= cnt;
				}
			}
		}

		grid.UpdateAllCellData ();

		// Gold is credited before the server has answered; ConnectSellItems puts nowZeny back on a
		// refusal or a failure.
		gdm.user.data.gold += totalZeny;
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny ();

		// These are cleared before SetSaleNumber and UpdateSaleInfo run, so the labels, cell
		// counts and clear button all show an empty selection.
		totalZeny = 0;
		saleItemDic.Clear ();

		SetSaleNumber ();
		UpdateSaleInfo ();

		StartCoroutine (IE_UpdateAllList (gdm.sortFilter.SortTypeItemSale));

		// The request is not posted here. SceneControl gets ConnectSellItems as its callback while
		// any sold line is pending, and null otherwise.
		if (reqSaleData.items.Count > 0) {
			SceneControl.callback = ConnectSellItems;
		} else {
			SceneControl.callback = null;
		}

	}

	/// <summary>
	/// Posts the accumulated request as JSON; the success and failure handlers both call _callback
	/// when they finish.
	/// </summary>
	void ConnectSellItems(System.Action _callback)
	{
		reqSaleData.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResSaleItem>(
			"sell_item/sell/",
			delegate() { return JsonUtility.ToJson( reqSaleData ); },
			delegate (ResSaleItem _res) {

				NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;

				// The status is read as bit flags. When the ItemSaleStint bit is set, the sale is
				// refused: a notice is shown, gold returns to the Awake value and the item box is
				// left unchanged.
				if((statusCode & NetworkErrorCheck.StatusCode.ItemSaleStint) != 0)
				{
					// アイテム売却制限
					Debug.Log("statusCode = アイテム売却制限");

					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle (
						"アイテム売却制限",
						delegate {}
					);

					gdm.user.data.gold = nowZeny;
					SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();
				}
				else
				{
					// On an accepted sale, the item box is updated with the item data the server
					// returns.
					SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.UpdateItemData (_res.item_box, false);
				}

				_callback ();
			},

			//失敗
			delegate(ResStatus _error) {

				// A failed request rolls gold back in the same way.
				gdm.user.data.gold = nowZeny;
				SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();

				_callback ();
			},
			delegate() {

				// This handler posts the same request again with the same callback.
				ConnectSellItems (_callback);
			}
		);
	}

	public void ClickItemInfo(FreeCellData _data)
	{
		if (isBtn)
			return;

		isBtn = true;

		// Taps on cells that are not ItemListData are ignored.
		ItemListData data = _data as ItemListData;

		if (data == null)
			return;

		var uiObj = GameObject.Instantiate (saleWindow, Vector3.zero, Quaternion.identity) as GameObject;

		uiObj.transform.localScale = Vector3.one;

		ItemSaleDetailWindow giftWindow = uiObj.GetComponent<ItemSaleDetailWindow>();

		giftWindow.Set( data.itemData);

		// OK applies the chosen count to the selection, then refreshes the cell counts, the clear
		// button and the totals; a count of zero or less removes the piece.
		giftWindow.okCallback = delegate(ItemData item,int _cnt) {

			isBtn = false;

			UpdateSaleList(item, _cnt);

			SetSaleNumber();

			UpdateSaleInfo();

		};

		giftWindow.cancelCallback = delegate() {
			isBtn = false;
		};

		uiObj.SetActive (true);
	}

	public void BackButton()
	{
		if (isBtn)
			return;

		// isBtn stays set, so no other button reacts during the 0.35 s fade before ItemList loads.
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_back");

		fade.FadeOut (0.35f,delegate {
			SceneControl.Load (SceneType.ItemList, true);
		});
	}

	public void OnSaleButton()
	{
		if (isBtn)
			return;

		isBtn = true;

		// With nothing selected, only a notice is shown, and the lock is released when it closes.
		if (saleItemDic.Count <= 0) {
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle (
				"売却するアイテムが選択されていません。",
				delegate {
					isBtn = false;
				}
			);
			return;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");

		string str = "売却してよろしいですか?";

		// A stronger warning is used when any selected item has rarity 3 or more.
		if(CheckSellItemRank())
			str = "星3以上のアイテムが\n選択されています。\n売却してもよろしいですか?";

		SingletonMonoBehaviour<DialogManager>.Instance.Open(
			str,
			delegate {
				// Confirming commits the sale locally at once; the lock is released only after the
				// completion dialog is closed.
				CreateReqSaleData();

				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle (
					"売却しました。",
					delegate {
						isBtn = false;
					}
				);
			},
			delegate {
				isBtn = false;
			}
		);
	}

	bool CheckSellItemRank()
	{
		foreach (var key in saleItemDic.Keys)
		{
			ItemData item = saleItemDic [key].item;
			// Returns on the first selected item with rarity 3 or higher; an empty selection
			// returns false.
			if (item.rarity >= 3) {
				return true;
			}
		}

		return false;

	}

	public void OnClearButton()
	{
		// Checked before the lock, so with nothing selected the tap is ignored without touching
		// isBtn.
		if (saleItemDic.Count <= 0)
			return;

		if (isBtn)
			return;

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("dialog_ng");

		// Only the pending selection is cleared; items already sold in this visit stay in
		// compSaleItemDic and in the request.
		saleItemDic.Clear ();

		SetSaleNumber ();
		UpdateSaleInfo ();

		SetClearButton (0);

		// The lock is released right away, since no dialog is opened.
		isBtn = false;
	}

	public void OnSortButton()
	{
		if (isBtn)
			return;

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");

		// The lock stays set until the sort dialog's callback or cancel clears it.
		CreateItemSortDialog ();
	}

	public void OnFilterButton()
	{
		if (isBtn)
			return;

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");

		// The lock stays set until the filter dialog's callback or cancel clears it.
		CreateItemFilterDialog ();
	}
}
