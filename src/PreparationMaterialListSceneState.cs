/*
 * Builds and shows the list screen for material items. Start sets the cell click handler and runs
 * a coroutine. The coroutine reads materials from the item box in the stored sort order, splits
 * each stack's count into several list entries and applies the stored material filter. It then
 * wraps each entry as an ItemListData, fills the grid and plays the reveal tweens. The sort and
 * filter dialogs store changed settings in gdm.sortFilter and rerun the build, clearing the grid
 * first. gdm is cached in Awake, so it is ready when Start's coroutine reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class PreparationMaterialListSceneState : MonoBehaviour
{
	// ステータス.
	public UILabel lblCnt;

	public FreeScrollGrid grid;
	
	[Header("----- ソート関連 -----")]
	public GameObject prefabDialogSortItem;
	public UILabel lblSort;
	public UISprite imgOrderType;
	
	[Header("----- フィルター関連 -----")]
	public GameObject prefabDialogFilterItem;
	public UISprite btnFilter;

	private GameDataManager gdm;

	private string[] sortName = { "No", "アイテム名", "レアリティ" };

	public Fade fade;

	/// <summary>
	/// Rows last handed to the grid, rebuilt from scratch on each build; the coroutines declare a
	/// local itemList of ItemData with the same name, so this field is reached through
	/// this.itemList there.
	/// </summary>
	private List<ItemListData> itemList = new List<ItemListData>();

	public UIWidget widgetViewGroup;
	public TweenAlpha taWidgetView;

	public Transform listGroup;

	public TweenPosition tpListGroup;
	
	void Awake ()
	{
		// BackButton becomes the header's back handler, so the header and this screen leave the
		// same way.
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(BackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.MaterialList);
		this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
	}
	
	// Use this for initialization
	void Start ()
	{
		// The click handler is registered before any data is added, so every cell added later
		// opens the library popup.
		grid.SetupItemCallback( ClickItemInfo );
		grid.InitData(null);
		
		InitNormalType();

		// The fade-in plays only when the previous scene was the sale scene; other arrivals show
		// the screen without it.
		if( SceneControl.OldScene == SceneType.PreparationMaterialSale )
		{
			fade.FadeIn( 0.35f );
		}
	}
	
	void Update ()
	{
		
	}


	private void InitNormalType()
	{
		StartCoroutine(IE_CreateAllList(gdm.sortFilter.SortTypeItemMat));
	}

	/// <summary>
	/// Full first build of the list from the stored sort and filter, ending with the alpha and
	/// position tweens that reveal it.
	/// </summary>
	private IEnumerator IE_CreateAllList(ListSortData _sortData)
	{
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		// The filter button shows the active sprite when any filter flag is on, and UIButton's
		// normal sprite is set to match so the button's normal state shows the same image.
		btnFilter.spriteName = gdm.sortFilter.FilterItemMaterial.CheckFlagOn() ? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;
		List<ItemData> itemDatas = gdm.itemBox.GetMaterialItemList(_sortData.sortType, _sortData.orderType);
		List<ItemData> itemList = new List<ItemData>();
		
		foreach (var item in itemDatas)
		{
			ItemData itemData = new ItemData();
			// Counts are changed only on these new ItemData objects, never on the entries returned
			// by GetMaterialItemList.
			itemData.DataCopy(item);
			itemList.Add(itemData);

			// The original copy takes the last part of the split and each earlier part becomes an
			// extra copy after it. For example, parts [99, 99, 12] add two copies with 99 and set
			// the original's count to 12. With an empty split, the original keeps its full count.
			List<int> splitCnt = gdm.itemBox.SplitItemCnt(item.count);
			int cnt = 0;
			foreach(var splitItem in splitCnt)
			{
				cnt++;
				if(cnt == splitCnt.Count)
				{
					itemData.count = splitItem;
					break;
				}
				ItemData itemData2 = new ItemData();
				itemData2.DataCopy(itemData);
				itemData2.count = splitItem;
				itemList.Add(itemData2);
			}
		}

		int boxCnt = itemList.Count;
		itemList = gdm.itemBox.GetItemListWithFilter(itemList, gdm.sortFilter.FilterItemMaterial);
		// The label counts entries after splitting and filtering, so one material can count more
		// than once.
		lblCnt.text = itemList.Count.ToString();
		
		this.itemList.Clear();

		foreach (var data in itemList)
		{
			ItemListData imL = new ItemListData();
			imL.itemData = data;
			imL.listType = ItemListData.ItemListType.ItemMaterial;
			this.itemList.Add(imL);
		}

		foreach(var item in this.itemList)
		{
			// Cells are added one by one and refreshed together afterwards by UpdateAllCellData.
			grid.AddItem(item, false);
		}
		
		grid.UpdateAllCellData();
		
		// A 0.05 s wait comes before the reveal tweens start.
		yield return new WaitForSeconds(0.05f);
		
		taWidgetView.PlayForward();
		tpListGroup.PlayForward();
	}

	/// <summary>
	/// Same build as IE_CreateAllList, but it clears the grid's existing cells first and plays no
	/// reveal tweens; it runs after a sort or filter change.
	/// </summary>
	private IEnumerator IE_UpdateAllList(ListSortData _sortData)
	{
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		btnFilter.spriteName = gdm.sortFilter.FilterItemMaterial.CheckFlagOn() ? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;
		List<ItemData> itemDatas = gdm.itemBox.GetMaterialItemList(_sortData.sortType, _sortData.orderType);
		List<ItemData> itemList = new List<ItemData>();

		foreach (var item in itemDatas)
		{
			ItemData itemData = new ItemData();
			itemData.DataCopy(item);
			itemList.Add(itemData);

			List<int> splitCnt = gdm.itemBox.SplitItemCnt(item.count);
			int cnt = 0;
			foreach(var splitItem in splitCnt)
			{
				cnt++;
				if(cnt == splitCnt.Count)
				{
					itemData.count = splitItem;
					break;
				}
				ItemData itemData2 = new ItemData();
				itemData2.DataCopy(itemData);
				itemData2.count = splitItem;
				itemList.Add(itemData2);
			}
		}

		int boxCnt = itemList.Count;
		itemList = gdm.itemBox.GetItemListWithFilter(itemList, gdm.sortFilter.FilterItemMaterial);
		lblCnt.text = itemList.Count.ToString();
		
		this.itemList.Clear();

		foreach (var data in itemList)
		{
			ItemListData imL = new ItemListData();
			imL.itemData = data;
			imL.listType = ItemListData.ItemListType.ItemMaterial;
			this.itemList.Add(imL);
		}

		// Without clearing, the rebuilt rows would be appended after the old cells.
		grid.ClearItem(false);
		
		foreach(var item in this.itemList)
		{
			grid.AddItem(item, false);
		}
		
		grid.UpdateAllCellData();
		
		yield return null;
	}

	/// <summary>
	/// The sort dialog opens with the stored material sort. Its callback stores and applies a new
	/// sort only when CheckChangeData reports a difference, so confirming the same choice does not
	/// rebuild the list.
	/// </summary>
	public void CreateItemSortDialog()
	{
		GameObject obj = Instantiate(prefabDialogSortItem, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.localScale = Vector3.one;

		ListSortData sortData = gdm.sortFilter.SortTypeItemMat;

		AllSortDialog sortDialog = obj.GetComponent<AllSortDialog>();
		sortDialog.Set(sortData, AllSortDialog.AllSortType.SortItem);
		sortDialog.callback = ((_sortData) =>
		{
			if(gdm.sortFilter.SortTypeItemMat.CheckChangeData(_sortData))
			{
				gdm.sortFilter.SortTypeItemMat = _sortData;
				StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeItemMat));
			}
		});

		obj.SetActive(true);
	}

	/// <summary>
	/// Mirrors the sort dialog for the material filter; the rebuild keeps the current stored sort.
	/// </summary>
	private void CreateItemFilterDialog()
	{
		GameObject obj = Instantiate(prefabDialogFilterItem, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.localScale = Vector3.one;
		
		ListFilterData filter = gdm.sortFilter.FilterItemMaterial;
		
		AllFilterDialog filterDialog = obj.GetComponent<AllFilterDialog>();
		filterDialog.Set(filter, AllFilterDialog.FilterType.FilterMaterial);
		filterDialog.callback = ((_filter) =>
		{
			if (gdm.sortFilter.FilterItemMaterial.CheckChangeFlags(_filter))
			{
				gdm.sortFilter.FilterItemMaterial = _filter;
				StartCoroutine(IE_UpdateAllList(gdm.sortFilter.SortTypeItemMat));
			}
		});

		obj.SetActive(true);
	}

	/// <summary>
	/// Cells that do not hold ItemListData are ignored; the others open the library popup by item
	/// type and id.
	/// </summary>
	public void ClickItemInfo(FreeCellData _data)
	{
		ItemListData data = _data as ItemListData;
		if (data == null)
		{
			return;
		}

		SingletonMonoBehaviour<DialogManager>.Instance.OpenLibraryPopup( data.itemData.itemType, data.itemData.itemId );
	}

	public void BackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "button_back" );
		SceneControl.Load(SceneType.ItemMenu);
	}

	public void OnSaleButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "button_nomal" );
		// The sale scene loads only in the fade-out's completion callback, after 0.35 s.
		fade.FadeOut(0.35f, () => {
			SceneControl.Load(SceneType.PreparationMaterialSale);
		});
	}
	
	public void OnSortButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "button_nomal" );
		CreateItemSortDialog();
	}
	
	public void OnFilterButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "button_nomal" );
		CreateItemFilterDialog();
	}
}
