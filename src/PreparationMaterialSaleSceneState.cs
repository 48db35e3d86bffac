/*
 * Runs the screen for selling material items. Start copies the item box's material items into
 * originalList and splits each item's count into rows in viewList, with SplitItemCnt choosing the
 * chunks. It then filters those rows and fills the grid. Tapping a row opens a detail window whose
 * chosen count goes into saleItemDic, and the totals are recomputed. Confirming a sale merges the
 * selection into reqSaleData, records it in compSaleItemDic and subtracts the counts from the
 * lists. It also adds gold locally and registers ConnectSellItems on SceneControl.callback instead
 * of posting at once. The shared isBtn flag blocks other buttons while a dialog or action is open.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;


public class PreparationMaterialSaleSceneState : MonoBehaviour
{
	private string[] sortName = new string[]{ "No", "アイテム名", "レアリティ"};

	/// <summary>
	/// Set true when a handler starts or a dialog opens, and set false again by the dialog
	/// callbacks. Each handler returns early while it is true, so only one dialog or action runs at
	/// a time.
	/// </summary>
	private bool isBtn = false;
	public GameObject resetButton;
	public UILabel lblCnt;
	public UILabel lblSelectCnt;
	public UILabel lblTotalZeny;
	public GameObject saleWindow;
	public FreeScrollGrid grid;

	[Header("----- ソート関連 -----")]
	public GameObject prefabDialogSortItem;
	public UILabel lblSort;
	public UISprite imgOrderType;

	[Header("----- フィルター関連 -----")]
	public GameObject prefabDialogFilterItem;
	public UISprite btnFilter;

	/// <summary>
	/// Accumulates across every sale made in this scene. An entry with the same unique_item_id and
	/// index has its count increased rather than being added again.
	/// </summary>
	private ReqSallItem reqSaleData = new ReqSallItem();

	/// <summary>
	/// Current, unsent selection. The key is "uniqueId-index": for example, item 1200 on split row
	/// 2 gives "1200-2". Each value holds the chosen count and the unit price.
	/// </summary>
	private Dictionary<string,SaleItemData> saleItemDic = new Dictionary<string, SaleItemData>();
	/// <summary>
	/// Counts already sold in this scene, under the same keys as saleItemDic. A key sold twice has
	/// its counts summed: 2 and then 3 gives 5.
	/// </summary>
	private Dictionary<string,SaleItemData> compSaleItemDic = new Dictionary<string, SaleItemData>();
	private List<ItemData> saleItemData = new List<ItemData>();

	private GameDataManager gdm;

	/// <summary>
	/// Recomputed by UpdateSaleInfo. It is added to the user's gold when a sale is confirmed and
	/// then reset to 0.
	/// </summary>
	private int totalZeny = 0;
	/// <summary>
	/// Gold at Awake. ConnectSellItems restores it when the server rejects the sale or the request
	/// fails.
	/// </summary>
	private long nowZeny;

	/// <summary>
	/// Rows currently given to the grid. Each row's itemData.listIndex is its position in this
	/// list.
	/// </summary>
	private List<ItemListData> itemList = new List<ItemListData>();

	/// <summary>
	/// One entry per material item, with counts that are not split. CreateReqSaleData lowers these
	/// counts, so later rebuilds reflect what was sold.
	/// </summary>
	private List<ItemData> originalList = new List<ItemData>();
	/// <summary>
	/// Rows after splitting, which may hold several rows per uniqueId, told apart by index.
	/// </summary>
	private List<ItemData> viewList = new List<ItemData>();

	public Fade fade;

	public UIWidget widgetViewGroup;
	public TweenAlpha taWidgetView;
	public Transform listGroup;
	public TweenPosition tpListGroup;


	void Awake()
	{
		// Registers BackButton with the shared header, so its back control follows the same isBtn
		// guard.
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(BackButton);
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		// Snapshot of gold taken before any sale in this scene.
		nowZeny = gdm.user.data.gold;
	}

	// Use this for initialization
	void Start ()
	{
		// The click callback is set before InitData so that cells created by the grid can report
		// taps.
		grid.SetupItemCallback(ClickItemInfo);
		grid.InitData();
		// Must run before InitNormalType, because IE_CreateAllList reads viewList.
		CreateViewList();
		InitNormalType();
		// Nothing is selected yet, so the clear button starts disabled and half transparent.
		SetClearButton(0);
		StartCoroutine(IE_WaitToShowStartAnimAlpha());
	}


	// Update is called once per frame
	void Update ()
	{

	}

	IEnumerator IE_WaitToShowStartAnimAlpha()
	{
		// Starts fully covered, waits briefly, then fades in over 0.35 seconds.
		fade.SetFadeAlpha(1.0f);
		yield return new WaitForSeconds(0.05f);
		fade.FadeIn(0.35f);
	}


	/// <summary>
	/// num is the number of selected entries. Any value above 0 enables the button, and 0 or less
	/// disables it at half alpha.
	/// </summary>
	void SetClearButton(int num)
	{
		if(num > 0)
		{
			resetButton.GetComponent <UIButton>().enabled = true;
			resetButton.GetComponent <UISprite>().alpha = 1.0f;
		}
		else
		{
			resetButton.GetComponent <UIButton>().enabled = false;
			resetButton.GetComponent <UISprite>().alpha = 0.5f;
		}
	}

	/// <summary>
	/// アイテムボックスから OriginalList と ViewList を生成
	/// </summary>
	void CreateViewList()
	{
		// Material items from the item box, sorted by the saved sort type and order.
		List<ItemData> allList = gdm.itemBox.GetMaterialItemList(gdm.sortFilter.SortTypeItemMatSale.sortType,
			gdm.sortFilter.SortTypeItemMatSale.orderType);

		foreach(ItemData item in allList)
		{
			// New objects are created, so assigning count later changes these copies rather than
			// the objects in allList.
			ItemData nItem = new ItemData();
			nItem.DataCopy(item);
			originalList.Add(nItem);
		}

		viewList = new List<ItemData>();

		foreach(ItemData item in originalList)
		{
			ItemData nItem = new ItemData();
			nItem.DataCopy(item);
			viewList.Add(nItem);

			// Every chunk except the last becomes a copy added after nItem, with index 1..n-1, and
			// nItem keeps the last chunk with index n. For chunks [a,b,c] this gives rows (index
			// 3, c), (1, a), (2, b). An empty list leaves nItem's count and index unchanged.
			List<int> itemCnt = gdm.itemBox.SplitItemCnt(item.count);

			int cnt = 0;

			foreach(int itemValue in itemCnt)
			{
				cnt++;
				nItem.index = cnt;
				if(cnt == itemCnt.Count)
				{
					nItem.count = itemValue;
					break;
				}
				ItemData nItem2 = new ItemData();
				nItem2.DataCopy(nItem);
				nItem2.count = itemValue;
				// 最後の以外、分割したアイテムをリストに挿入
				viewList.Add(nItem2);
			}
		}
	}


	/// <summary>
	/// OriginalList からソートされたList(ViewList)を取得
	/// </summary>
	void UpdateViewList()
	{
		// Rebuilds from originalList rather than the item box, so counts reduced by earlier sales
		// are split again.
		List<ItemData> allList = GetMaterialItemList(gdm.sortFilter.SortTypeItemMatSale.sortType,
			gdm.sortFilter.SortTypeItemMatSale.orderType);

		viewList = new List<ItemData>();

		foreach(ItemData item in allList)
		{
			ItemData nItem = new ItemData();
			nItem.DataCopy(item);
			viewList.Add(nItem);

			List<int> itemCnt = gdm.itemBox.SplitItemCnt(item.count);

			int cnt = 0;

			foreach(int itemValue in itemCnt)
			{
				cnt++;
				nItem.index = cnt;
				if(cnt == itemCnt.Count)
				{
					nItem.count = itemValue;
					break;
				}
				ItemData nItem2 = new ItemData();
				nItem2.DataCopy(nItem);
				nItem2.count = itemValue;
				// 最後の以外、分割したアイテムをリストに挿入
				viewList.Add(nItem2);
			}
		}
	}

	public List<ItemData> GetMaterialItemList(SortType _sort, SortOrderType _order = SortOrderType.Ascending)
	{
		// Drops entries whose itemType is 5 or 6, then sorts the rest through the item box.
		List<ItemData> itemList = originalList.FindAll( p=>( p.itemType != 5 && p.itemType != 6) );
		itemList = gdm.itemBox.GetItemList(itemList, _sort, _order);

		return itemList;
	}

	/// <summary>
	/// 通常状態の表示に使用
	/// </summary>
	/// @,matがあるのでソートデータもここで使用する必要あり
	void InitNormalType()
	{
		// Item List に追加
		StartCoroutine(IE_CreateAllList(gdm.sortFilter.SortTypeItemMatSale));
	}

	/// <summary>
	/// 全リストの生成
	/// </summary>
	IEnumerator IE_CreateAllList(ListSortData _sortData)
	{
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();

		// The filter button shows its active sprite whenever any filter flag is on. The button's
		// normal sprite is set too, so the choice is kept after hover or press states.
		btnFilter.spriteName = gdm.sortFilter.FilterItemMaterialSale.CheckFlagOn() ? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

		// フィルターされたリストを取得
		List<ItemData> filterList = gdm.itemBox.GetItemListWithFilter(viewList, gdm.sortFilter.FilterItemMaterialSale);

		// The count label shows filtered rows, not item totals.
		lblCnt.text = filterList.Count.ToString();

		itemList.Clear();
		int listIndex = 0;

		foreach(ItemData item in filterList)
		{
			ItemListData itemListData = new ItemListData();
			itemListData.itemData = item;
			// listIndex is written onto the shared ItemData object, not on a copy.
			itemListData.itemData.listIndex = listIndex;
			itemListData.listType = ItemListData.ItemListType.ItemMaterialSale;
			itemListData.price = item.GetSalePrice();

			itemList.Add(itemListData);
			listIndex ++;
		}


		foreach(ItemListData item in itemList)
		{
			grid.AddItem(item);
		}
		grid.UpdateAllCellData();

		// A short delay after filling the grid, then the fade and slide tweens reveal the list.
		yield return new WaitForSeconds(0.05f);
		taWidgetView.PlayForward();
		tpListGroup.PlayForward();

	}

	/// <summary>
	/// 全リストの更新
	/// </summary>
	IEnumerator IE_UpdateAllList(ListSortData _sortData)
	{
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();

		btnFilter.spriteName = gdm.sortFilter.FilterItemMaterialSale.CheckFlagOn() ? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

		// Viewリストを更新
		UpdateViewList();

		// フィルターされたリストを取得
		List<ItemData> filterList = gdm.itemBox.GetItemListWithFilter(viewList, gdm.sortFilter.FilterItemMaterialSale);
		lblCnt.text = filterList.Count.ToString();

		// ItemDataから売数を（全て売れるわけではないので）減算してリスト再生成さしてやる...
		itemList.Clear();
		int listIndex = 0;

		foreach(ItemData item in filterList)
		{
			string key = item.uniqueId.ToString() + "-" + item.index;
			int comSellCnt = compSaleItemDic.ContainsKey(key) ? compSaleItemDic[key].cnt : 0;
			int cnt = item.count - comSellCnt;

			// Rows whose count has dropped to 0 or less are left out, so fully sold rows vanish
			// from the rebuilt list.
			if(item.count > 0)
			{
				ItemListData itemListData = new ItemListData();
				itemListData.itemData = item;
				itemListData.itemData.listIndex = listIndex;
				itemListData.listType = ItemListData.ItemListType.ItemSale;
				itemListData.price = item.GetSalePrice();

				itemList.Add(itemListData);
				listIndex ++;
			}
		}

		// Reapplies the pending selection to the rebuilt rows by matching uniqueId and index.
		// Without it the selected counts would not appear after a sort or filter change.
		foreach(string key in saleItemDic.Keys)
		{
			int uniqueId = saleItemDic[key].item.uniqueId;
			int count = saleItemDic[key].cnt;
			int index = saleItemDic[key].index;

			ItemListData list = itemList.Find(p=>( p.itemData.uniqueId == uniqueId && p.itemData.index == index));
			if(list != null)
			{
				list.selectIndex = count;
			}
		}

		// The grid is cleared first, because it still holds the rows from the previous build.
		grid.ClearItem();
		foreach(ItemListData item in itemList)
		{
			grid.AddItem(item);
		}
		grid.UpdateAllCellData();

		yield return null;
	}


	///*
	// * ダイアログ生成
	// */
	/// <summary>
	/// ソート用ダイアログ生成
	/// </summary>
	public void CreateItemSortDialog()
	{
		GameObject instance = Instantiate(prefabDialogSortItem, Vector3.zero, Quaternion.identity);
		instance.transform.localScale = Vector3.one;

		ListSortData sortData = gdm.sortFilter.SortTypeItemMatSale;

		//ソートダイアログに反映
		AllSortDialog sortDialog = instance.GetComponent<AllSortDialog>();
		sortDialog.Set(sortData, AllSortDialog.AllSortType.SortItem);
		sortDialog.callback = (ListSortData _sortData) => {
			isBtn = false;
			// The list is rebuilt only when the dialog returns changed sort data. isBtn is
			// released in both cases.
			if (gdm.sortFilter.SortTypeItemMatSale.CheckChangeData(_sortData))
			{
				gdm.sortFilter.SortTypeItemMatSale = _sortData;
				StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeItemMatSale));
			}
		};
		sortDialog.callbackCancel = () => {
			isBtn = false;
		};
		instance.SetActive(true);
	}


	/// <summary>
	/// フィルター用ダイアログ生成
	/// </summary>
	void CreateItemFilterDialog()
	{
		GameObject instance = Instantiate(prefabDialogFilterItem, Vector3.zero, Quaternion.identity);
		instance.transform.localScale = Vector3.one;

		ListFilterData _filter = gdm.sortFilter.FilterItemMaterialSale;

		//フィルターダイアログに反映
		AllFilterDialog filterDialog = instance.GetComponent<AllFilterDialog>();
		filterDialog.Set(_filter, AllFilterDialog.FilterType.FilterMaterial);
		filterDialog.callback = (ListFilterData _getFilter) => {
			isBtn = false;

			// Applies the new filter but keeps the current sort data for the rebuild.
			if (gdm.sortFilter.FilterItemMaterialSale.CheckChangeFlags(_getFilter))
			{
				gdm.sortFilter.FilterItemMaterialSale = _getFilter;
				StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeItemMatSale));
			}
		};
		filterDialog.callbackCancel = () => {
			isBtn = false;
		};
		instance.SetActive(true);
	}

	/// <summary>
	/// ボタンを押した時のアイテム情報を生成したリストに反映
	/// </summary>
	void UpdateSaleList(ItemData _data, int _cnt)
	{
		// Same key format as in IE_UpdateAllList and CreateReqSaleData, so entries line up across
		// the selection, sold and row lookups.
		string key = _data.uniqueId.ToString() + "-" + _data.index;

		// A positive count replaces any earlier count (choosing 3 and then 5 stores 5), and 0 or
		// less removes the entry.
		if(_cnt > 0)
		{
			bool isNew = true;

			if(saleItemDic.ContainsKey(key))
			{
				saleItemDic[key].cnt = _cnt;
				isNew = false;
			}

			if(isNew)
			{
				SaleItemData pushData = new SaleItemData();
				pushData.item = _data;
				pushData.index = _data.index;
				pushData.cnt = _cnt;
				// The unit price is captured only when the entry is created. Later updates change
				// cnt alone.
				pushData.price = _data.GetSalePrice();

				saleItemDic.Add(key, pushData);
			}
		}
		else
		{
			if(saleItemDic.ContainsKey(key))
			{
				saleItemDic.Remove(key);
			}
		}
	}

	/// <summary>
	/// 売数・売値
	/// </summary>
	void UpdateSaleInfo()
	{
		// Shows the number of distinct selected rows, not the number of units.
		lblSelectCnt.text = saleItemDic.Count.ToString();

		int totalPrice = 0;
		foreach(string key in saleItemDic.Keys)
		{
			int uniqueId = saleItemDic[key].item.uniqueId;
			int cnt = saleItemDic[key].cnt;
			int index = saleItemDic[key].index;
			int price = saleItemDic[key].price;

			// For example, price 10 × 3 plus price 25 × 2 gives a total of 80.
			totalPrice += price * cnt;
		}

		totalZeny = totalPrice;
		lblTotalZeny.text = totalPrice.ToString();
	}


	/// <summary>
	/// リストの売数の表示更新処理.売れたとき、売却先で売数を解除したとき外部からスクロール設定してあげる
	/// </summary>
	void SetSaleNumber()
	{
		// All rows are reset first, so rows removed from saleItemDic no longer show a count.
		foreach(ItemListData item in itemList)
		{
			item.selectIndex = 0;
		}


		foreach(string key in saleItemDic.Keys)
		{
			int uniqueId = saleItemDic[key].item.uniqueId;
			int count = saleItemDic[key].cnt;
			int index = saleItemDic[key].index;

			ItemListData list = itemList.Find(p=>( p.itemData.uniqueId == uniqueId && p.itemData.index == index));
			if(list != null)
			{
				list.selectIndex = count;
			}
		}

		grid.UpdateAllCellData();

		SetClearButton(saleItemDic.Keys.Count);

	}


	/// <summary>
	/// サーバーに送る売却データ作成。売却ボタンを押したときに作成する。
	/// </summary>
	void CreateReqSaleData()
	{
		// Merges this selection into the pending request, adding to the count of an entry that is
		// already there.
		foreach(string key in saleItemDic.Keys)
		{
			int uniqueId = saleItemDic[key].item.uniqueId;
			int cnt = saleItemDic[key].cnt;
			int index = saleItemDic[key].index;

			ReqSallItem.SellItem list = reqSaleData.items.Find(p=>( p.unique_item_id == uniqueId && p.index == index ));
			if(list != null)
			{
				list.count += cnt;
			}
			else
			{
				ReqSallItem.SellItem addItem = new ReqSallItem.SellItem();
				addItem.index = index;
				addItem.unique_item_id = uniqueId;
				addItem.count = cnt;

				reqSaleData.items.Add(addItem);
			}
		}

		foreach(string key in saleItemDic.Keys)
		{
			int uniqueId = saleItemDic[key].item.uniqueId;
			int cnt = saleItemDic[key].cnt;
			int index = saleItemDic[key].index;
			int price = saleItemDic[key].price;

			if(!compSaleItemDic.ContainsKey(key))
			{
				// 売却済みリストに無い物なら生成して入れる
				SaleItemData addItem = new SaleItemData();
				addItem.item = saleItemDic[key].item;
				addItem.index = index;
				addItem.cnt = cnt;
				addItem.price = price;

				compSaleItemDic.Add(key, addItem);
			}
			else
			{
				// 売却済みリストにあるアイテムならカウントのみ取得して増加させる
				int value = compSaleItemDic[key].cnt;
				compSaleItemDic[key].cnt = value + cnt;
			}

			// Lowers the displayed row's count and takes the row off the grid once it reaches 0 or
			// less.
			ItemListData list = itemList.Find(p=>( p.itemData.uniqueId == uniqueId && p.itemData.index == index));
			if(list != null)
			{
				list.itemData.count -= cnt;
				if(list.itemData.count <= 0)
				{
					grid.RemoveItem(list);
				}
			}

			// すべてのList(ゲームアイテムリスト）から枚数を引いてやる。
			foreach(ItemData item in originalList)
			{
				if(item.uniqueId == uniqueId)
				{
					item.count -= cnt;
				}
			}
		}

		grid.UpdateAllCellData();

		// Gold is credited locally before the server replies. ConnectSellItems puts nowZeny back
		// on failure.
		gdm.user.data.gold += totalZeny;
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();
		totalZeny = 0;
		// The selection is cleared before SetSaleNumber and UpdateSaleInfo, so the rows reset and
		// the totals show 0.
		saleItemDic.Clear();

		SetSaleNumber();
		UpdateSaleInfo();
		StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeItemMatSale));

		// The request is attached only when something has been queued, and cleared otherwise.
		if (reqSaleData.items.Count > 0)
		{
			SceneControl.callback = ConnectSellItems;
		}
		else
		{
			SceneControl.callback = null;
		}
	}

	void ConnectSellItems(Action _callback)
	{
		// The user id is set when sending, and the JSON body is built from reqSaleData by the
		// lambda.
		reqSaleData.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResSaleItem>("sell_item/sell/",
			() => { return JsonUtility.ToJson(reqSaleData); },
			(_res) =>
			{
				NetworkErrorCheck.StatusCode status = (NetworkErrorCheck.StatusCode)_res.status;
				// The status is treated as bit flags. When the ItemSaleStint bit is set, a dialog
				// is shown, gold is restored and the item box is not updated.
				if ((status & NetworkErrorCheck.StatusCode.ItemSaleStint) != 0)
				{
					Debug.Log("statusCode = アイテム売却制限");
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("アイテム売却制限", () =>
					{
						// 何もしない
					});
					
					// ゼニーを売却前に戻す
					gdm.user.data.gold = nowZeny;
					
					// ゼニーリセット
					SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();
				}
				else {
					// アイテムボックス更新
					SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.UpdateItemData(_res.item_box);
				}

				// Runs after both a success and a restriction, so the caller continues either way.
				_callback();
			},
			(_error) =>
			{
				// エラー時はゼニーを売却前に戻す
				gdm.user.data.gold = nowZeny;

				// ゼニーリセット
				SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();

				_callback();
			},
			() =>
			{
				// リトライ
				ConnectSellItems(_callback);
			});
	}

	public void ClickItemInfo(FreeCellData _data)
	{
		if (isBtn == true)
		{
			return;
		}

		isBtn = true;

		ItemListData itemListData = _data as ItemListData;

		if (itemListData == null)
		{
			return;
		}

		GameObject instance = Instantiate(saleWindow, Vector3.zero, Quaternion.identity);
		instance.transform.localScale = Vector3.one;

		ItemSaleDetailWindow saleWindowDialog = instance.GetComponent<ItemSaleDetailWindow>();
		saleWindowDialog.Set(itemListData.itemData);
		// Applies the chosen count, then refreshes the row numbers and totals in that order.
		saleWindowDialog.okCallback = (ItemData _itemData, int _cnt) => {
			isBtn = false;
			UpdateSaleList(_itemData,_cnt);
			SetSaleNumber();
			UpdateSaleInfo();
		};
		saleWindowDialog.cancelCallback = () => {
			isBtn = false;
		};
		instance.SetActive(true);
	}


	public void BackButton()
	{
		if (isBtn == true)
		{
			return;
		}

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

		// The next scene loads only after the fade-out finishes.
		fade.FadeOut(0.35f, ()=>SceneControl.Load(SceneType.PreparationMaterialList,true));
	}

	public void OnSaleButton()
	{
		if (isBtn == true)
		{
			return;
		}

		isBtn = true;

		// With an empty selection, a notice is shown and isBtn is released when it closes.
		if(saleItemDic.Count <= 0)
		{
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("売却するアイテムが選択されていません。", () => {isBtn = false;});
			return;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");



		string title = "売却してよろしいですか?";
		// Switches to a warning message when any selected item has rarity 3 or higher.
		if(CheckSellItemRank() == true)
		{
			title = "星3以上の素材が\n選択されています。\n\n売却してもよろしいですか?";
		}


		// 売却してよろしいですかのプロンプトを出す
		SingletonMonoBehaviour<DialogManager>.Instance.Open(title, () =>
		{
			// The sale is recorded only after confirmation, and isBtn stays set until the result
			// notice closes.
			CreateReqSaleData();
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("売却しました。", () => { isBtn = false; });
		}
		,
		() => 
		{
			// cancel
			isBtn = false;
		}
		);

	}

	/// <summary>
	/// Returns true as soon as any selected entry has rarity of 3 or more, and false for an empty
	/// selection.
	/// </summary>
	bool CheckSellItemRank()
	{
		foreach(string key in saleItemDic.Keys)
		{
			ItemData item = saleItemDic[key].item;

			if(item.rarity >= 3)
			{
				return true;
			}
		}
		return false;
	}

	public void OnClearButton()
	{
		// With nothing selected, this returns before touching isBtn.
		if(saleItemDic.Count <= 0)
		{
			return;
		}

		if (isBtn == true)
		{
			return;
		}

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

		saleItemDic.Clear();

		SetSaleNumber();
		UpdateSaleInfo();

		SetClearButton(0);

		isBtn = false;
	}

	public void OnSortButton()
	{
		if (isBtn == true)
		{
			return;
		}

		isBtn = true;

		// サウンド
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		CreateItemSortDialog();
	}

	public void OnFilterButton()
	{
		if (isBtn == true)
		{
			return;
		}

		isBtn = true;

		// サウンド
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		CreateItemFilterDialog();
	}
}
