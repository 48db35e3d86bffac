/*
 * Runs the screen for choosing an item for one formation slot. Awake hides the header and footer
 * and has itemFormation build its list; Start then fills the grid through a coroutine using the
 * saved sort and filter. The sort and filter dialogs store a changed setting in gdm.sortFilter and
 * rebuild the grid. Tapping the remove row clears the slot, while tapping an item opens a count
 * dialog whose result is written into the slot. Both paths return to the item menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemFormationListSceneState : MonoBehaviour
{
	public UILabel lblCnt;
	public GameObject selectNumWindow;
	public FreeScrollGrid grid = null;

	[Header("----- ソート関連 -----")]
	public GameObject	prefabDialogSortItem;
	public UILabel		lblSort;
	public UISprite		imgOrderType;

	[Header("----- フィルター関連 -----")]
	public GameObject	prefabDialogFilterItem;
	public UISprite		btnFilter;

	/// <summary>
	/// Cached in Awake and read by the list coroutines and the dialog callbacks.
	/// </summary>
	private GameDataManager gdm = null;

	private string[] sortName = {
		"No",
		"アイテム名",
		"レアリティ",
	};

	public Fade fade;
	public UIWidget	widgetViewGroup;
	public TweenAlpha	taWidgetView;
	public Transform	listGroup;
	public TweenPosition	tpListGroup;

	/// <summary>
	/// The grid rows, rebuilt by each list coroutine. When a remove row is present, it is always
	/// first.
	/// </summary>
	List<ItemListData> itemList = new List<ItemListData>();

	void Awake()
	{
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// フォーメーションのアイテムリスト開始
		gdm.itemFormation.CreateFormationItemList();
	}

	// Use this for initialization
	void Start ()
	{
		grid.SetupItemCallback(ClickItemInfo);
		// The grid is initialised before any item is added to it.
		grid.InitData(null);
		InitNormalType();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}



	#region リスト生成

	void InitNormalType()
	{
		StartCoroutine(IE_CreateAllList(gdm.sortFilter.SortTypeItemFormation));
	}

	// リスト生成
	IEnumerator IE_CreateAllList(ListSortData _sortData)
	{
		// ソート、フィルター初期化
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();

		// The filter button sprite shows whether any filter flag is on. The UIButton normal sprite
		// is set to match, so the button keeps that sprite when it returns to its normal state.
		btnFilter.spriteName = (gdm.sortFilter.FilterItemFormation.CheckFlagOn()) ? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

		List<ItemData> formation = gdm.itemFormation.formation;

		List<ItemData> list = gdm.itemFormation.GetItemList(_sortData.sortType, _sortData.orderType);
		list = gdm.itemFormation.GetItemListWithFilter(list, gdm.sortFilter.FilterItemFormation);

		// The count covers every filtered item. It is taken before the current slot's item is
		// skipped and before the remove row is added.
		lblCnt.text = list.Count.ToString();

		itemList.Clear();
		// A remove row is offered only when CheckItemFormation returns true.
		if(gdm.itemFormation.CheckItemFormation())
		{
			ItemListData remove = new ItemListData();
			remove.isRemove = true;
			itemList.Add(remove);
		}
		foreach(var item in list)
		{
			// The item already in the slot being changed is left out of the list.
			if(formation[gdm.itemFormation.changeIndex].itemId == item.itemId)continue;

			// Marks items placed in another slot. Comparisons against the changeIndex slot are
			// skipped, so that slot's own item does not count. For example, with formation ids [4,
			// 9] and changeIndex 0, item 9 is marked and item 4 was already skipped above.
			bool isFormation = false;
			foreach(var have in formation)
			{
				if(formation[gdm.itemFormation.changeIndex].itemId == have.itemId)continue;

				if(have.itemId == item.itemId)
				{
					isFormation = true;
					break;
				}
			}

			ItemListData data = new ItemListData();
			data.itemData = item;
			data.listType = ItemListData.ItemListType.ItemFormation;
			data.isFormation = isFormation;
			itemList.Add(data);
		}

		foreach(var data in itemList)
		{
			grid.AddItem(data, false);
		}
		grid.UpdateAllCellData();

		// After a short delay, the view fade and the list slide tweens play forward.
		yield return new WaitForSeconds(0.05f);

		taWidgetView.PlayForward();
		tpListGroup.PlayForward();
	}

	// リスト再描画
	IEnumerator IE_UpdateAllList(ListSortData _sortData)
	{
		// ソート、フィルター初期化
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();

		btnFilter.spriteName = (gdm.sortFilter.FilterItemFormation.CheckFlagOn()) ? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

		List<ItemData> formation = gdm.itemFormation.formation;

		List<ItemData> list = gdm.itemFormation.GetItemList(_sortData.sortType, _sortData.orderType);
		list = gdm.itemFormation.GetItemListWithFilter(list, gdm.sortFilter.FilterItemFormation);
		lblCnt.text = list.Count.ToString();

		itemList.Clear();
		if(gdm.itemFormation.CheckItemFormation())
		{
			ItemListData remove = new ItemListData();
			remove.isRemove = true;
			itemList.Add(remove);
		}
		foreach(var item in list)
		{
			bool isFormation = false;
			foreach(var have in formation)
			{
				if(formation[gdm.itemFormation.changeIndex].itemId == have.itemId)continue;

				if(have.itemId == item.itemId)
				{
					isFormation = true;
					break;
				}
			}

			ItemListData data = new ItemListData();
			data.itemData = item;
			data.listType = ItemListData.ItemListType.ItemFormation;
			data.isFormation = isFormation;
			itemList.Add(data);
		}

		grid.ClearItem(false);
		foreach(var data in itemList)
		{
			grid.AddItem(data, false);
		}
		grid.UpdateAllCellData();
		yield return null;
	}
	#endregion リスト生成


	#region ダイアログ生成
	public void CreateItemSortDialog()
	{
		GameObject obj = Instantiate(prefabDialogSortItem, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.localScale = Vector3.one;

		ListSortData preSortData = gdm.sortFilter.SortTypeItemFormation;

		AllSortDialog dialog = obj.GetComponent<AllSortDialog>();
		dialog.Set(preSortData, AllSortDialog.AllSortType.SortItem);
		dialog.callback = (ListSortData _sortData) =>
			{
				// The list is rebuilt only when the dialog's choice differs from the stored sort.
				if(gdm.sortFilter.SortTypeItemFormation.CheckChangeData(_sortData))
				{
					gdm.sortFilter.SortTypeItemFormation = _sortData;
					StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeItemFormation));
				}
			};
		obj.SetActive(true);
	}

	/// <summary>
	/// フィルターダイアログ生成
	/// </summary>
	void CreateItemFilterDialog()
	{
		GameObject obj = Instantiate(prefabDialogFilterItem, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.localScale = Vector3.one;

		ListFilterData preFilter = gdm.sortFilter.FilterItemFormation;

		AllFilterDialog dialog = obj.GetComponent<AllFilterDialog>();
		dialog.Set(preFilter, AllFilterDialog.FilterType.FilterMaterial);
		dialog.callback = (ListFilterData _filter) =>
			{
				if(gdm.sortFilter.FilterItemFormation.CheckChangeFlags(_filter))
				{
					gdm.sortFilter.FilterItemFormation = _filter;
					// The rebuild uses the stored sort with the new filter.
					StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeItemFormation));
				}
			};
		obj.SetActive(true);
	}
	#endregion ダイアログ生成


	public void ClickItemInfo(FreeCellData _data)
	{
		ItemListData data = _data as ItemListData;
		// Cells that are not ItemListData are ignored.
		if(data == null) return;

		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		if(data.isRemove)
		{
			gdm.itemFormation.RemoveItemFormation();
			// Adds ItemMenu to SceneControl.exclusionScenes before loading it, as BackButton does.
			// The count-dialog path below loads without adding it.
			SceneControl.exclusionScenes.Add(SceneType.ItemMenu);
			SceneControl.Load(SceneType.ItemMenu, true);
		}
		else
		{
			// 数値入力ダイアログ
			GameObject dialog = Instantiate(selectNumWindow, Vector3.zero, Quaternion.identity) as GameObject;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			DialogItemNumber set = dialog.GetComponent<DialogItemNumber>();
			set.Set(data.itemData, false);
			set.endCallback = (int _cnt) => 
			{
				// The count chosen in the dialog is written into the slot before returning to the
				// item menu.
				gdm.itemFormation.SetItemFormation(data.itemData, _cnt, false);
				SceneControl.Load(SceneType.ItemMenu, true);
			}; 
			dialog.SetActive(true);
		}
	}



	/// <summary>
	/// バックボタン
	/// </summary>
	public void BackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		SceneControl.exclusionScenes.Add(SceneType.ItemMenu);
		SceneControl.Load(SceneType.ItemMenu, true);
	}

	public void OnSortButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		CreateItemSortDialog();
	}

	public void OnFilterButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		CreateItemFilterDialog();
	}
}
