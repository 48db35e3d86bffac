/*
 * Runs the item list scene: it fills a scroll grid from the player's item box, lets the user
 * change sort and filter through dialogs, and moves to the menu or sale scene. Start wires grid
 * taps to ClickItemInfo and runs IE_CreateAllList with the stored sort settings. The sort and
 * filter dialog callbacks save new settings into gdm.sortFilter and rebuild through
 * IE_UpdateAllList. Both coroutines build the same list: four item kinds, each sorted on its own,
 * are joined; stacks are split by SplitItemCnt, filtered and wrapped as ItemListData. Awake must
 * set gdm before Start runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemListSceneState : MonoBehaviour
{
	public UILabel				lblCnt;
	public FreeScrollGrid		grid;

	[Header("----- ソート関連 -----")]
	public GameObject		prefabDialogSortItem;
	public UILabel			lblSort;
	public UISprite			imgOrderType;

	[Header("----- フィルター関連 -----")]
	public GameObject		prefabDialogFilterItem;
	public UISprite			btnFilter;

	string[] sortName =
	{
		"No",
		"アイテム名",
		"レアリティ"
	};

	/// <summary>
	/// Cached in Awake and read by both list coroutines and the dialog callbacks.
	/// </summary>
	private	GameDataManager gdm;
	public Fade fade;

	public UIWidget widgetViewGroup;
	public TweenAlpha taWidgetView;

	public Transform listGroup;
	public TweenPosition tpListGroup;

	private static Action				bel;
	/// <summary>
	/// Holds the wrappers currently added to the grid; it is cleared on each rebuild.
	/// </summary>
	private List<ItemListData> itemList = new List<ItemListData>();


	void Awake()
	{
		// The header's back button is bound to BackButton.
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(this.BackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.ItemList);

		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
	}

	// Use this for initialization
	void Start ()
	{
		// The tap callback is registered before InitData and before any item is added.
		grid.SetupItemCallback(this.ClickItemInfo);

		grid.InitData();

		this.InitNormalType();

		// Only when coming back from the sale scene does the screen start fully faded and fade in
		// after 0.05 s. This pairs with the fade-out in OnSaleButton.
		if ( SceneControl.OldScene == SceneType.ItemSale )
		{
			StartCoroutine(this.IE_WaitToShowStartAnimAlpha());
		}
	}

	// Update is called once per frame
	void Update ()
	{
	}

	private System.Collections.IEnumerator IE_WaitToShowStartAnimAlpha()
	{
		this.fade.SetFadeAlpha(1f);

		yield return new WaitForSeconds(0.05f);
		this.fade.FadeIn(0.35f);
	}

	#region 通常

	private void InitNormalType()
	{
		StartCoroutine( this.IE_CreateAllList(gdm.sortFilter.SortTypeItem) );
	}

	//---------------------------------------------------

	private IEnumerator IE_CreateAllList(ListSortData _sortData)
	{
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		// The sprite is active when any filter flag is on. normalSprite is set too, so the
		// UIButton keeps this sprite in its normal state.
		btnFilter.spriteName = gdm.sortFilter.FilterItemList.CheckFlagOn()? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

		// Each kind is sorted separately and the results are appended in the order ITEM, EXP,
		// ACCE_EXP_ITEM, UNIT_TRUST. Sorting therefore applies only within a kind.
		List<ItemData> listItem = gdm.itemBox.GetItemList((byte)Def.ITEM_KIND.ITEM);
		listItem = gdm.itemBox.GetItemList( listItem, _sortData.sortType, _sortData.orderType );
		List<ItemData> listExp = gdm.itemBox.GetItemList((byte)Def.ITEM_KIND.EXP);
		listExp = gdm.itemBox.GetItemList( listExp, _sortData.sortType, _sortData.orderType );

		List<ItemData> listAcceExp = gdm.itemBox.GetItemList( (byte)Def.ITEM_KIND.ACCE_EXP_ITEM );
		listAcceExp = gdm.itemBox.GetItemList( listAcceExp, _sortData.sortType, _sortData.orderType );

		List<ItemData> listUnitTrust = gdm.itemBox.GetItemList( (byte)Def.ITEM_KIND.UNIT_TRUST );
		listUnitTrust = gdm.itemBox.GetItemList( listUnitTrust, _sortData.sortType, _sortData.orderType );

		List<ItemData> list = new List<ItemData>();
		list.AddRange( listItem );
		list.AddRange( listExp );
		list.AddRange( listAcceExp );
		list.AddRange( listUnitTrust );

		List<ItemData> viewList = new List<ItemData>();

		int boxCnt = 0;
		// 最大数で分割表示の処理を入れる
		foreach ( var item in list )
		{
			// The first copy is added before the split. All counts except the last become extra
			// copies after it, and the last count goes back into the first copy. For example, cnts
			// [99, 99, 12] yields entries with counts 12, 99, 99. With an empty cnts, the copy
			// keeps the full count.
			ItemData setData = new ItemData();
			setData.DataCopy(item);
			viewList.Add(setData);
			List<int> cnts = gdm.itemBox.SplitItemCnt(item.count);
			int i = 0;
			foreach ( var cnt in cnts )
			{
				++i;
				if( (i) == cnts.Count )
				{
					setData.count = cnt;
					break;
				}
				ItemData newData = new ItemData();
				newData.DataCopy(setData);
				newData.count = cnt;
				viewList.Add(newData);
			}
		}
		boxCnt = viewList.Count;
		
		// Filtering runs after splitting, so lblCnt counts shown cells: one stack split in three
		// counts as 3.
		viewList =	gdm.itemBox.GetItemListWithFilter(viewList, gdm.sortFilter.FilterItemList);
		lblCnt.text = viewList.Count.ToString();
		
		this.itemList.Clear();
		foreach (var item in viewList)
		{
			ItemListData data = new ItemListData();
			data.itemData = item;
			data.listType = ItemListData.ItemListType.ItemList;
			this.itemList.Add(data);
		}
		
		foreach ( var item in this.itemList )
		{
			grid.AddItem(item, false);
		}

		// このメソッドは、アイテムリストが増えたタイミングだけ呼びだすように。（アイテムリストを再構築するとき）
		grid.UpdateAllCellData();

		// The fade and slide-in tweens start after a short wait once the grid is filled.
		yield return new WaitForSeconds(0.05f);

		this.taWidgetView.PlayForward();
		this.tpListGroup.PlayForward();
	}

	/// <summary>
	/// Builds the same list as IE_CreateAllList. It also clears the grid first and plays no intro
	/// tweens. It runs from the sort and filter dialog callbacks.
	/// </summary>
	private IEnumerator IE_UpdateAllList( ListSortData _sortData )
	{
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		btnFilter.spriteName = gdm.sortFilter.FilterItemList.CheckFlagOn()? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;
		
		List<ItemData> listItem = gdm.itemBox.GetItemList( (byte)Def.ITEM_KIND.ITEM );
		listItem = gdm.itemBox.GetItemList( listItem, _sortData.sortType, _sortData.orderType );
		List<ItemData> listExp = gdm.itemBox.GetItemList( (byte)Def.ITEM_KIND.EXP );
		listExp = gdm.itemBox.GetItemList( listExp, _sortData.sortType, _sortData.orderType );
		
		List<ItemData> listAcceExp = gdm.itemBox.GetItemList( (byte)Def.ITEM_KIND.ACCE_EXP_ITEM );
		listAcceExp = gdm.itemBox.GetItemList( listAcceExp, _sortData.sortType, _sortData.orderType );
		
		List<ItemData> listUnitTrust = gdm.itemBox.GetItemList( (byte)Def.ITEM_KIND.UNIT_TRUST );
		listUnitTrust = gdm.itemBox.GetItemList( listUnitTrust, _sortData.sortType, _sortData.orderType );

		List<ItemData> list = new List<ItemData>();
		list.AddRange( listItem );
		list.AddRange( listExp );
		list.AddRange( listAcceExp );
		list.AddRange( listUnitTrust );

		List<ItemData> viewList = new List<ItemData>();

		int boxCnt = 0;
		// 最大数で分割表示の処理を入れる
		foreach ( var item in list )
		{
			ItemData setData = new ItemData();
			setData.DataCopy(item);
			viewList.Add(setData);
			List<int> cnts = gdm.itemBox.SplitItemCnt(item.count);
			int i = 0;
			foreach ( var cnt in cnts )
			{
				++i;
				if( (i) == cnts.Count )
				{
					setData.count = cnt;
					break;
				}
				ItemData newData = new ItemData();
				newData.DataCopy(setData);
				newData.count = cnt;
				viewList.Add(newData);
			}
		}
		boxCnt = viewList.Count;
		
		viewList = gdm.itemBox.GetItemListWithFilter(viewList, gdm.sortFilter.FilterItemList);
		lblCnt.text = viewList.Count.ToString();
		
		this.itemList.Clear();
		foreach ( var item in viewList )
		{
			ItemListData data = new ItemListData();
			data.itemData = item;
			data.listType = ItemListData.ItemListType.ItemList;
			this.itemList.Add(data);
		}

		// Without this clear, the rebuilt cells would be appended after the old ones.
		grid.ClearItem(false);
		foreach ( var item in this.itemList )
		{
			grid.AddItem(item, false);
		}

		// このメソッドは、アイテムリストが増えたタイミングだけ呼びだすように。（アイテムリストを再構築するとき）
		grid.UpdateAllCellData();

		yield return null;
	}

	#endregion ------------------------

	// 並び替えボタンを押したとき
	public void CreateItemSortDialog()
	{
		GameObject go = GameObject.Instantiate(
			prefabDialogSortItem,
			Vector3.zero,
			Quaternion.identity
			) as GameObject;
		
		go.transform.localScale = Vector3.one;
		
		ListSortData sortData = gdm.sortFilter.SortTypeItem;
		
		AllSortDialog com = go.GetComponent<AllSortDialog>();
		
		// The dialog starts from the stored sort settings.
		com.Set( sortData, AllSortDialog.AllSortType.SortItem );
		
		com.callback =
			(ListSortData _sortData) =>
			{
				// The list is rebuilt only when CheckChangeData reports a change. The stored
				// setting is replaced, so later builds read it.
				if ( gdm.sortFilter.SortTypeItem.CheckChangeData( _sortData ) )
				{
					gdm.sortFilter.SortTypeItem = _sortData;
					StartCoroutine( this.IE_UpdateAllList( gdm.sortFilter.SortTypeItem ) );
				}
			};
		
		go.SetActive(true);
	}

	private void CreateItemFilterDialog()
	{
		GameObject go = GameObject.Instantiate(
			prefabDialogFilterItem,
			Vector3.zero,
			Quaternion.identity
			) as GameObject;
		
		go.transform.localScale = Vector3.one;
		
		ListFilterData sortData = gdm.sortFilter.FilterItemList;
				
		AllFilterDialog com = go.GetComponent<AllFilterDialog>();
		
		com.Set( sortData, AllFilterDialog.FilterType.FilterItem );
		
		com.callback =
			(ListFilterData _filter) =>
			{
				// Same pattern as the sort dialog; the rebuild keeps the current sort settings and
				// picks up the new filter.
				if ( gdm.sortFilter.FilterItemList.CheckChangeFlags( _filter ) )
				{
					gdm.sortFilter.FilterItemList = _filter;
					StartCoroutine( this.IE_UpdateAllList( gdm.sortFilter.SortTypeItem ) );
				}
			};
		
		go.SetActive(true);
	}

	public void ClickItemInfo( FreeCellData _data )
	{
		ItemListData data = _data as ItemListData;
		// Cell data that is not an ItemListData is ignored.
		if ( data == null ) return;

		SingletonMonoBehaviour<DialogManager>.Instance.OpenLibraryPopup(data.itemData.itemType, data.itemData.itemId, null, 0);
	}

	public void BackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		SceneControl.Load(SceneType.ItemMenu,true);
	}

	public void OnSaleButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		// The scene loads only after the 0.35 s fade-out completes.
		this.fade.FadeOut(0.35f, () =>
		                  {
			SceneControl.Load( SceneType.ItemSale ,true);
		});
	}



	public void OnSortButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.CreateItemSortDialog();
	}

	public void OnFilterButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.CreateItemFilterDialog();
	}
}
