/*
 * Runs the screen where the player picks up to five materials to feed into the accessory held in
 * gdm.SelectAcce. It builds two scrollable grids: one of the other owned accessories, sorted and
 * filtered with those sharing the selected accessory's accessoryId first, and one of experience
 * items with one cell per owned unit. Taps add or remove entries in the shared
 * gdm.upgradeMaterials list. Each change renumbers the selection badges through UpdateSelectNum
 * and recomputes exp, gold and the disabled cells through UpdateExpDisp. The isBtn flag stops
 * input handlers from overlapping, and OK or back fade out to the strengthening scene without
 * clearing gdm.upgradeMaterials.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AccessoryExpMaterialSelectSceneState : MonoBehaviour {

	/// <summary>
	/// Selects which of the two list groups ChangeView shows: Acce is the accessory grid, Item the
	/// experience item grid.
	/// </summary>
	private enum ViewType
	{
		Acce,
		Item,
	}

	/// <summary>
	/// Codes stored in UpgradeMaterial.item_type. Accessory materials are matched by unique_item_id
	/// and experience items by select_item_index; TrustItemType is only compared against itemType
	/// when disable flags are set.
	/// </summary>
	private const int AcceItemType = 2;
	private const int ExpItemType = 17;
	private const int TrustItemType = 18;

	/// <summary>
	/// Cap on gdm.upgradeMaterials; the tap callbacks run their removal step before checking it, so
	/// a selected cell can still be deselected when five are chosen.
	/// </summary>
	private const int MaterialMax = 5;


	private GameDataManager gdm;

	public GameObject uiRoot;

	public GameObject resetButton;
 
    [SerializeField]
    private ViewType view;



    public UILabel lblView;

    public UILabel lblExp;

    public UILabel lblGold;


	//----------------
	[Header("----- ユニットリスト -----")]
	public GameObject acceListGroup;
	public FreeScrollGrid grid;

	//----------------
	[Header("----- アイテムリスト -----")]
	public GameObject itemListGroup;
	public FreeScrollGrid itemGrid;


	//----------------
	[Header("----- ソート関連 -----")]
	public GameObject prefabAcceSortDialog;
	public UILabel lblSort;
	public UISprite imgOrderType;

	//----------------
	[Header("----- フィルター関連 -----")]
	public GameObject prefabAcceFilterDialog;
	public UISprite btnFilter;
	public GameObject sortGroup;
	public GameObject accessoryInfoWindow;


	/// <summary>
	/// Set by the two creation coroutines before their first yield; IE_UpdateView checks them
	/// before it applies existing selections.
	/// </summary>
	private bool isCreatedUnitList;
	private bool isCreatedItemList;
	/// <summary>
	/// When true, UpdateSelectNum renumbers the badges but does not redraw either grid.
	/// </summary>
	public bool isNoUpdateCell;
	/// <summary>
	/// Makes ChangeView redraw the item grid only the first time the item view is shown.
	/// </summary>
	private bool isInitUpdateItemList;


	/// <summary>
	/// Total exp of all chosen materials, recomputed by UpdateExpDisp; other methods compare it
	/// with the max-level total to decide whether more exp can be added.
	/// </summary>
	private int getExp;
	private float addTrust;

	public Fade fade;
	public UIWidget widgetViewGroup;
	public TweenAlpha taWidgetView;
	public Transform listGroup;
	public TweenPosition tpListGroup;

    /// <summary>
    /// One-shot hook run by OnInitShowEnd and then cleared.
    /// </summary>
    public System.Action inCallback;

	/// <summary>
	/// Records that UpdateExpDisp last applied the max-exp disabling, so accessory cells are
	/// re-enabled once after the total drops below the cap again.
	/// </summary>
	private bool isUpdateNoSelect;
	/// <summary>
	/// Input lock. Handlers return at once while it is set; dialog callbacks, cancel callbacks and
	/// the info window's back callback clear it.
	/// </summary>
	private bool isBtn;

	//リスト編成のユニットリスト
	private List<AcceListData> acceList = new List<AcceListData>();

	//餌ユニットリスト
	private List<UnitExpMaterialItemData> itemList = new List<UnitExpMaterialItemData>();

	/// <summary>
	/// Registers the header back action and caches the data manager before Start reads gdm.
	/// </summary>
	private void Awake()
	{
		// ヘッダーのバックボタンのアクションをセット
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetBackButton( this.OnBackButton );
		// ヘッダーの設定変更
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader( false, false );

		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
    }

    //----------------------------------------
    // Use this for initialization
    //----------------------------------------

    void Start () {

		// Both list groups are switched on while the grids get their callbacks and are
		// initialised; the item group is hidden again afterwards.
		acceListGroup.SetActive( true );
		itemListGroup.SetActive( true );


		// Only the accessory grid gets a long-tap handler, which opens the info window.
		grid.SetupItemCallback( AcceListCallback );
		grid.SetupItemCallbackLongTap(OnListItemLongTap);
		grid.InitData( null );

		itemGrid.SetupItemCallback( ItemListCallback );
		itemGrid.InitData( null );

		itemListGroup.SetActive( false );



		// Both creation coroutines set their flags before their first yield, so by the time
		// IE_UpdateView resumes, the lists already exist.
		view = ViewType.Acce;
		isCreatedUnitList = false;
		isCreatedItemList = false;

		InitNormalType();
		CreateItemList();

		StartCoroutine(IE_UpdateView());

		// gdm.upgradeMaterials can already hold entries when the scene opens, so the reset button
		// starts from its current count.
		SetClearButton( gdm.upgradeMaterials.Count );

		//フェード起動

		StartCoroutine(IE_WaitToShowStartAnimAlpha());
	}

	private IEnumerator IE_WaitToShowStartAnimAlpha()
	{			
		// Starts fully covered, then fades in after a short delay.
		fade.SetFadeAlpha(1.0f);
			
		yield return new WaitForSeconds(0.05f);
		fade.FadeIn(0.35f);
	}

	public void OnInitShowEnd()
	{
		if(inCallback != null)
		{
			inCallback();
			inCallback = null;
		}
	}


	private void SetClearButton( int num )
	{
		// A positive count enables the reset button at full opacity; zero disables it and dims it
		// to half alpha.
		if( num > 0 )
		{
			resetButton.GetComponent<UIButton>().enabled = true;
			resetButton.GetComponent<UISprite>().alpha = 1.0f;
		}
		else
		{
			resetButton.GetComponent<UIButton>().enabled = false;
            resetButton.GetComponent<UISprite>().alpha = 0.5f;
        }
	}

	//Wait　Load & Create
	private IEnumerator IE_UpdateView()
	{
		// Waits one frame, and at most one more if a list is not yet built; it does not loop. It
		// then applies carried-over selections, exp totals and the starting view.
		yield return null;

		if( isCreatedItemList == false || isCreatedUnitList == false )
		{
			yield return null;
		}

		UpdateSelectNum();
		UpdateExpDisp();
		ChangeView();

		yield break;
	}




	//----------------------------------------
	//　装備アイテムリストを作る
	//----------------------------------------

	private List<AccessoryData> GetAcceList( List<AccessoryData> _list )
	{
		// Stable partition: entries with the selected accessory's accessoryId come first and the
		// sort order within each group is kept. For example, ids [B, A, C, A] with A selected give
		// [A, A, B, C].
		List<AccessoryData> newList = new List<AccessoryData>();

		List<AccessoryData> sameTypeList = new List<AccessoryData>();
		List<AccessoryData> otherList = new List<AccessoryData>();

		foreach( AccessoryData acceData in _list )
		{
			if( acceData.accessoryId == gdm.SelectAcce.accessoryId )
			{
				sameTypeList.Add( acceData );
			}
			else
			{
				otherList.Add( acceData );
			}
		}

		newList.AddRange( sameTypeList );
		newList.AddRange( otherList );

		return newList;
	}



    private void InitNormalType( )
    {
		// Builds the accessory list using the sort setting stored in gdm.sortFilter.
		StartCoroutine( IE_CreateAllAcceList( gdm.sortFilter.SortTypeAcceExpMaterial ) );
    }

    
	private IEnumerator IE_CreateAllAcceList( ListSortData _sortData )
	{
		// Updates the sort label, the order icon and the filter button sprite, which is the active
		// variant when any filter flag is on.
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();
        btnFilter.spriteName = (gdm.sortFilter.FilterAcceExpSelect.CheckFlagOn() == false) ? "filter_base" : "filter_base_active";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

		List<AccessoryData> list = gdm.userAccessory.GetAcceList( _sortData.sortType, _sortData.orderType );

        list = gdm.userAccessory.GetListWithFilter(list, gdm.sortFilter.FilterAcceExpSelect);

		list = GetAcceList( list );

		acceList.Clear();
		foreach( AccessoryData acceData in list )
		{
			bool isActive = true;
			bool isDisable = false;

			//素材では無い
			if( acceData.uniqueId == gdm.SelectAcce.uniqueId )
			{
				isActive = false; //オフにする
			}

			// When the selected accessory is at max level with trust below 100, only same-id
			// accessories stay selectable, since UpdateExpDisp adds trust only for those.
			if(gdm.SelectAcce.lv >= gdm.SelectAcce.maxLv && gdm.SelectAcce.trust < 100f)
			{
				if( acceData.accessoryId != gdm.SelectAcce.accessoryId)
				{
					isDisable = true;
				}
			}

			if( isActive )
			{
				AcceListData data = new AcceListData();
				data.acceData = acceData;
				data.isDisable = isDisable;
				data.listType = AcceListData.AcceListType.AcceExpSelect;
				// listIndex is the cell's position in acceList; the long-tap window receives both.
				data.listIndex = acceList.Count;
				data.sortData = _sortData;
				data.isUpdate = true;

				acceList.Add( data );
			}
		}


		// Cells are added without a redraw, and one UpdateAllCellData call refreshes the whole
		// grid.
		foreach( AcceListData data in acceList )
		{
			grid.AddItem( data, false );
		}

		grid.UpdateAllCellData();

		isCreatedUnitList = true;

        // After a short delay the list slides in and the view fades up.
        yield return new WaitForSeconds(0.05f);

        taWidgetView.PlayForward();
        tpListGroup.PlayForward();
    }


	private IEnumerator IE_UpdateAllAcceList( ListSortData _sortData )
	{
		// Rebuilds the list after a sort or filter change in the same way as IE_CreateAllAcceList.
		// It also clears the grid, restores badges and reapplies the max-exp disabling, and it
		// plays no intro tween.
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();
        btnFilter.spriteName = (gdm.sortFilter.FilterAcceExpSelect.CheckFlagOn() == false) ? "filter_base" : "filter_base_active";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;
		List<AccessoryData> list = gdm.userAccessory.GetAcceList( _sortData.sortType, _sortData.orderType );
        list = gdm.userAccessory.GetListWithFilter(list, gdm.sortFilter.FilterAcceExpSelect);
        list = GetAcceList( list );

		acceList.Clear();
		foreach( AccessoryData acceData in list )
		{
			bool isActive = true;
			bool isDisable = false;

			//素材では無い
			if( acceData.uniqueId == gdm.SelectAcce.uniqueId )
			{
				isActive = false; //オフにする
			}

			if(gdm.SelectAcce.lv >= gdm.SelectAcce.maxLv && gdm.SelectAcce.trust < 100f)
			{
				if(acceData.accessoryId != gdm.SelectAcce.accessoryId)
				{
					isDisable = true;
				}
			}

			if( isActive )
			{
				AcceListData data = new AcceListData();
				data.acceData = acceData;
				data.isDisable = isDisable;
				data.listType = AcceListData.AcceListType.AcceExpSelect;
				data.listIndex = acceList.Count;
				data.sortData = _sortData;
				data.isUpdate = true;

				acceList.Add( data );
			}
		}

		//選択中の個数を更新する
		int index = 1;
		// index counts every material, items included, so accessory badges match their position in
		// gdm.upgradeMaterials: [item, X, Y] gives X badge 2 and Y badge 3.
		foreach( UpgradeMaterial material in gdm.upgradeMaterials)
		{
			if( material.item_type == AcceItemType ) //Acce
			{
				int uniqueId = material.unique_item_id;
				SetAcceListDataIndex( uniqueId, index );
			}

			index++;
		}


		//パーセンテージが100%以上じゃなくなったら選択復帰
		int total = gdm.SelectAcce.MathTotalExp( gdm.SelectAcce.maxLv );

		// Once current exp plus the chosen materials reaches the exp needed for max level, each
		// unchosen accessory with a different accessoryId is disabled; same-id ones stay open for
		// trust.
		int totalExp = gdm.SelectAcce.exp + getExp;

		if( totalExp >= total )
		{
			foreach( AcceListData data in acceList )
			{
				if(data.acceData.accessoryId != gdm.SelectAcce.accessoryId)
				{
					UpgradeMaterial material = gdm.upgradeMaterials.Find(p => p.item_type == AcceItemType && p.unique_item_id == data.acceData.uniqueId);
					if(material == null)
					{
						data.isDisable = true;
						data.isUpdate = true;
					}
				}
			}
		}
		// The old cells are removed before the rebuilt list is added.
		grid.ClearItem( false );

		foreach( AcceListData data in acceList )
		{
			grid.AddItem( data, false );
		}
		grid.UpdateAllCellData();
		yield return null;
	}

	//----------------------------------------
	//　餌アイテムリストを作る
	//----------------------------------------

	private void CreateItemList(  )
	{
		StartCoroutine( IE_CreateItemList() );
	}

	private IEnumerator IE_CreateItemList( )
	{
		// Each owned experience item expands into itemData.count cells, each with its own
		// itemIndex, so a stack of three gives three separately tappable cells. All of them start
		// disabled if the accessory is already at max level.
		itemList.Clear();

		int _index = 0;
        foreach (ItemData itemData in gdm.itemBox.items)
        {
            if( itemData.itemType == ExpItemType )
            {
				bool isDisable = false;

				if(gdm.SelectAcce.lv >= gdm.SelectAcce.maxLv)
				{
					isDisable = true;
				}

				for (int i = 0; i < itemData.count; i++)
				{
					UnitExpMaterialItemData data = new UnitExpMaterialItemData();
					data.itemData = itemData;
					data.itemIndex = itemList.Count;
					data.isDisable = isDisable;

					itemList.Add(data);
				}
            }
        }

		foreach( UnitExpMaterialItemData data in itemList )
		{
			itemGrid.AddItem( data, false );
		}

		itemGrid.UpdateAllCellData();

		isCreatedItemList = true;

		yield return null; 
	}

	private void SetAcceListDataIndex( int unique_item_id, int _index )
	{
		//指定のユニットだけselectを変更する
		AcceListData data = acceList.Find( p => p.acceData.uniqueId == unique_item_id );
		if( data != null )
		{
			data.selectIndex = _index;
			data.isUpdate = true;
		}
	}

	private void SetItemListDataIndex( int unique_item_id, int _index )
	{
		// Matches on itemIndex, the cell's position in itemList, which callers pass as
		// select_item_index; unlike the accessory version it does not set isUpdate.
		UnitExpMaterialItemData data = itemList.Find( p => p.itemIndex == unique_item_id );
		if( data != null )
		{
			data.selectIndex = _index;
		}
	}


	public void AcceListCallback( FreeCellData _data )
	{
		if(isBtn)
			return;
			
		isBtn = true;
		
		// Toggle. A chosen accessory is removed and its badge cleared; otherwise, below the cap, a
		// material is appended with a snapshot of the accessory's lv and trust, which
		// UpdateExpDisp later reads.
		AcceListData cellData = _data as AcceListData;
		if( cellData == null )
		{
			return;
		}

		AccessoryData acceData = cellData.acceData;

		bool isAddNew = true;

		//選択したユニットは選択済み化
		foreach( UpgradeMaterial material in gdm.upgradeMaterials )
		{
			if( material.item_type == AcceItemType && material.unique_item_id == acceData.uniqueId ) //Acce
			{
				isAddNew = false;
				
				SetAcceListDataIndex( acceData.uniqueId, 0 );
				
				gdm.upgradeMaterials.Remove( material );

				UpdateSelectNum();
				UpdateExpDisp();

				// Leaving the foreach right after Remove is required, because continuing to
				// enumerate a modified List throws.
				break;
			}
		}

		// With five chosen, tapping a chosen cell removes it (count 4) and passes this check, and
		// isAddNew stays false, so nothing is re-added.
		if( gdm.upgradeMaterials.Count >= MaterialMax)
		{
			isBtn = false;
			isAddNew = false;
			return;
		}

		if( isAddNew )
		{
			UpgradeMaterial material = new UpgradeMaterial();
			material.item_type = AcceItemType;
			material.item_id = acceData.accessoryId;
			material.unique_item_id = acceData.uniqueId;
			material.lv = acceData.lv;
			material.trust = acceData.trust;

			gdm.upgradeMaterials.Add( material );

			UpdateSelectNum();
			UpdateExpDisp();
		}

		isBtn = false;
	}


	public void ItemListCallback( FreeCellData _data )
	{
		if(isBtn)
			return;
		
		isBtn = true;
		
		// Same toggle for experience items, matched by the cell's itemIndex rather than the item's
		// id, so each unit cell of a stack is tracked separately.
		UnitExpMaterialItemData cellData = _data as UnitExpMaterialItemData;
		if( cellData == null )
		{
			return;
		}

		ItemData itemData = cellData.itemData;

		bool isAddNew = true;

		//選択したユニットは選択済み化
		foreach( UpgradeMaterial material in gdm.upgradeMaterials )
		{
			if( material.item_type == ExpItemType && material.select_item_index == cellData.itemIndex )
			{
				isAddNew = false;



				SetItemListDataIndex( cellData.itemIndex, 0 );

				gdm.upgradeMaterials.Remove( material );

				UpdateSelectNum();
				UpdateExpDisp();
                
                break;
			}
		}


		if( gdm.upgradeMaterials.Count >= MaterialMax)
		{
			isBtn = false;
			isAddNew = false;
			return;
		}


		// getExp is fresh here because UpdateExpDisp ran after any removal above. Items are not
		// added once the max-level exp total is reached.
		int total = gdm.SelectAcce.MathTotalExp( gdm.SelectAcce.maxLv );

		int totalExp = gdm.SelectAcce.exp + getExp;

		if( totalExp >= total )
		{
			isBtn = false;
			isAddNew = false;
			return;
		}

		if( isAddNew )
		{
			UpgradeMaterial material = new UpgradeMaterial();
			material.item_type = ExpItemType;
			material.item_id = itemData.itemId;
			material.unique_item_id = itemData.uniqueId;
			material.select_item_index = cellData.itemIndex;
			
			gdm.upgradeMaterials.Add( material );
			
			UpdateSelectNum();
			UpdateExpDisp();
		}

		isBtn = false;
	}

    public void OnListItemLongTap(FreeCellData _data)
	{
		if(isBtn)
			return;
		
		isBtn = true;
		
		// Opens the accessory info window under a fade while the list is hidden and moved off to
		// x=700; IE_WaitToShowAnim later brings it back.
		AcceListData data = _data as AcceListData;
		
		if( data == null )
		{
			return;
		}

		fade.FadeOutIn(0.35f,
			()=>
			{
				widgetViewGroup.alpha = 0f;
				listGroup.transform.localPosition = new Vector3(700f,0f,0f);

				GameObject window = (GameObject)Instantiate( accessoryInfoWindow, Vector3.zero, Quaternion.identity );
				window.transform.localScale = Vector3.one;

				AccessoryInfo accessoryInfo = window.GetComponent<AccessoryInfo>();
                accessoryInfo.Set(data.acceData, acceList, data.listIndex);
				accessoryInfo.isNonDestroy = true;
                // On return the lock is released, the town data refresh is requested and every
                // cell is redrawn.
                accessoryInfo.backBtnCallback = ()=>{
					isBtn = false;

					gdm.SetUpdateDataWithTown();
                    

					foreach( AcceListData _data2 in acceList )
                    { 
						// Accessories that are locked when the window closes are dropped from the
						// chosen materials, and the badges and totals are recomputed.
						if(_data2.acceData.isLock)
						{
							foreach(UpgradeMaterial material in gdm.upgradeMaterials)
							{
								if( material.item_type == AcceItemType && material.unique_item_id == _data2.acceData.uniqueId ) //Acce
								{
									SetAcceListDataIndex( material.unique_item_id, 0 );
									
									gdm.upgradeMaterials.Remove( material );
									
									UpdateSelectNum();
									UpdateExpDisp();
									
									break;
								}
							}
						}

						_data2.isUpdate = true;
					}

					grid.UpdateAllCellData();
					// The window is destroyed while the screen is covered, and the list animation
					// plays after the fade back in.
					fade.FadeOutIn(0.35f,
						()=>{
							Destroy( accessoryInfo.gameObject);
						},
						()=>{
							//タブのアニメ
							StartCoroutine(IE_WaitToShowAnim());
						});
				};
			},
			null);
	}


	private IEnumerator IE_WaitToShowAnim()
	{
		// Replays the list slide over 0.3s and the fade over 0.6s from their start, undoing the
		// offsets set when the info window opened.
		yield return new WaitForSeconds(0.05f);		
		
		tpListGroup.ResetToBeginning();
		tpListGroup.duration = 0.3f;
		tpListGroup.PlayForward();
		
		
		taWidgetView.ResetToBeginning();
		taWidgetView.duration = 0.6f;
		taWidgetView.PlayForward();		
	}
	
	private void ChangeView(  )
	{
        // The item grid is redrawn only the first time its group is shown; later updates go
        // through UpdateExpDisp and UpdateSelectNum.
        if(view == ViewType.Item )
		{
			acceListGroup.SetActive( false );
			itemListGroup.SetActive( true );

			if( isInitUpdateItemList == false )
			{
				itemGrid.UpdateAllCellData();
				isInitUpdateItemList = true;
			}
		}
		else
		{
			acceListGroup.SetActive( true );
			itemListGroup.SetActive( false );
		}
	}


	//----------------------------------------
	//　素材用キューを整える
	//----------------------------------------


	private void UpdateSelectNum()
	{
		// Renumbers the badges from 1 by position in gdm.upgradeMaterials, so a removal shifts
		// later numbers down: after removing A from [A, B, C], B is 1 and C is 2. Callers clear
		// the removed cell's badge beforehand.
		int index = 1;
		foreach( UpgradeMaterial material in gdm.upgradeMaterials)
		{
			if( material.item_type == AcceItemType ) //Acce
			{
				int uniqueId = material.unique_item_id;
				SetAcceListDataIndex( uniqueId, index );
			}
			else if( material.item_type == ExpItemType ) //経験値アイテム
			{
				int itemIndex = material.select_item_index;
				SetItemListDataIndex( itemIndex, index );
			}

			index++;
		}

		if( isNoUpdateCell == false )
		{
			grid.UpdateAllCellData( );
			itemGrid.UpdateAllCellData( );
		}

		SetClearButton( gdm.upgradeMaterials.Count );
	}

	private void ClearAllSelectNum()
	{
		// Badges are cleared before the list is emptied, because the list is what locates the
		// chosen cells.
		foreach( UpgradeMaterial material in gdm.upgradeMaterials)
		{
			if( material.item_type == AcceItemType ) //Acce
			{
				int uniqueId = material.unique_item_id;
				SetAcceListDataIndex( uniqueId, 0 );
			}
			else if( material.item_type == ExpItemType ) //経験値アイテム
			{
				int itemIndex = material.select_item_index;
				SetItemListDataIndex( itemIndex, 0 );
			}
		}
		
		grid.UpdateAllCellData( );
		itemGrid.UpdateAllCellData( );

		gdm.upgradeMaterials.Clear();
	}



	//----------------------------------------
	//　経験値の表示を整える
	//----------------------------------------

	private void UpdateExpDisp()
	{
		// Recomputes everything from the chosen materials. Accessories give exp from the master
		// table at their snapshot level and experience items give param.value. The results then
		// drive the labels and the cell disable flags.
		getExp = 0;
		addTrust = 0f;
		int getGold = 0;

		AccessoryData data = gdm.SelectAcce;

		foreach( UpgradeMaterial material in gdm.upgradeMaterials)
		{
			if( material.item_type == AcceItemType ) //Acce
			{
				MasterAccessory.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory( material.item_id );

				if( param != null )
				{
					int exp_lv = material.lv;

					getExp += SingletonMonoBehaviour<MasterDataManager>.Instance.GetStrengthExpAcce( param, exp_lv );
				}
			
				// Trust only comes from materials with the selected accessory's id: 5 when their
				// trust is 0, trust + 5 below 100 (trust 20 adds 25), and nothing at 100 or above.
				if(material.item_id == gdm.SelectAcce.accessoryId)
				{
					if(material.trust < 100f)
					{
						if(material.trust == 0)
						{
							addTrust += 5;
						}
						else
						{
							addTrust += material.trust + 5;
						}
					}
				}
			}
			else //経験値アイテム
			{
				MasterAccessoryExperienceMaterial.Param  param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceExpMaterial( material.item_id );
				
				if( param != null )
				{
					getExp += param.value;
				}
			}
		}



		// Gold is the selected level times the base price times the number of materials: level 3,
		// a price of 100 and 2 materials give 600.
		int value = SingletonMonoBehaviour<MasterDataManager>.Instance.GetCompSaleBasePrice(2);
		getGold = data.lv * value * gdm.upgradeMaterials.Count;


		lblExp.text = getExp.ToString();
		lblGold.text = getGold.ToString();


		int total = gdm.SelectAcce.MathTotalExp( gdm.SelectAcce.maxLv );

		int totalExp = gdm.SelectAcce.exp + getExp;

		// At max exp every accessory cell is reset and then re-disabled unless chosen. Other ids
		// are always disabled; same-id cells are disabled when the trust total would reach 100 or
		// their own trust is already 100.
		if( totalExp >= total )
		{
			isUpdateNoSelect = true;

			foreach( AcceListData data_ in acceList )
			{
				data_.isDisable = false;
				data_.isUpdate = true;

				if(data_.acceData.accessoryId != gdm.SelectAcce.accessoryId)
				{
					UpgradeMaterial material = gdm.upgradeMaterials.Find(p => p.item_type == AcceItemType && p.unique_item_id == data_.acceData.uniqueId);
				
					if(material == null)
					{
						data_.isDisable = true;
					}
				}
				else
				{
					float total_ = gdm.SelectAcce.trust + addTrust;

					if(total_ >= 100f)
					{
						UpgradeMaterial material = gdm.upgradeMaterials.Find(p => p.item_type == AcceItemType && p.unique_item_id == data_.acceData.uniqueId);
						
						if(material == null)
						{
							data_.isDisable = true;
						}
					}

					if(data_.acceData.trust >= 100f)
					{
						UpgradeMaterial material = gdm.upgradeMaterials.Find(p => p.item_type == AcceItemType && p.unique_item_id == data_.acceData.uniqueId);
						
						if(material == null)
						{
							data_.isDisable = true;
						}
					}
				}
			}

			grid.UpdateAllCellData();


			// In the same case, non-trust items are disabled, and trust items are disabled once
			// trust would reach 100.
			foreach( UnitExpMaterialItemData data_ in itemList )
			{
				data_.isDisable = false;
				if(data_.itemData.itemType == TrustItemType)
				{
					float total_ = gdm.SelectUnit.trust + addTrust;
					
					if(total_ >= 100f)
					{
						data_.isDisable = true;
					}
				}
				else
				{
					data_.isDisable = true;
				}
			}

			itemGrid.UpdateAllCellData();
		}
		else
		{
			// Below max exp the accessory cells are re-enabled only if the max-exp pass ran last
			// time. Item flags are rebuilt each time, replacing those set when the list was
			// created.
			if(isUpdateNoSelect)
			{
				isUpdateNoSelect = false;
				
				foreach( AcceListData data_ in acceList )
				{
					data_.isDisable = false;
					data_.isUpdate = true;
				}
				grid.UpdateAllCellData();
			}

			foreach( UnitExpMaterialItemData data_ in itemList )
			{
				data_.isDisable = false;
				if(data_.itemData.itemType == TrustItemType)
				{
					float total_ = gdm.SelectAcce.trust + addTrust;
					
					if(total_ >= 100f)
					{
						data_.isDisable = true;
					}
				}
			}
			
			itemGrid.UpdateAllCellData();
		}
	}


	//ソートボタン
	public void CreateAcceSortDialog()
	{
		// Opens the sort dialog seeded with the stored sort. On confirm the lock is released, and
		// the list is rebuilt only when CheckChangeData reports a change; the stored sort is
		// replaced first so the rebuild reads it.
		GameObject window = (GameObject)Instantiate( prefabAcceSortDialog, Vector3.zero, Quaternion.identity );

		window.transform.localScale = Vector3.one;

		ListSortData sortData = gdm.sortFilter.SortTypeAcceExpMaterial;

		AllSortDialog sortDialog = window.GetComponent<AllSortDialog>();
		sortDialog.Set( sortData, AllSortDialog.AllSortType.SortAcce );
		sortDialog.callback = (ListSortData _sortData)=>{

			isBtn = false;

			if( gdm.sortFilter.SortTypeAcceExpMaterial.CheckChangeData( _sortData ) )
			{
				gdm.sortFilter.SortTypeAcceExpMaterial = _sortData;

				StartCoroutine(IE_UpdateAllAcceList(gdm.sortFilter.SortTypeAcceExpMaterial));
			}
		};
		sortDialog.callbackCancel = ()=>{
			isBtn = false;
		};

		window.SetActive( true );
	}

    private void CreateAcceFilterDialog()
    {
        // Opens the filter dialog in the same way; a changed filter is stored and the list is
        // rebuilt with the current sort setting.
        GameObject window = (GameObject)Instantiate(prefabAcceFilterDialog, Vector3.zero, Quaternion.identity);

        window.transform.localScale = Vector3.one;

        ListFilterData filterData = gdm.sortFilter.FilterAcceExpSelect;

        AllFilterDialog filterDialog = window.GetComponent<AllFilterDialog>();
        filterDialog.Set(filterData, AllFilterDialog.FilterType.FilterAcce);
        filterDialog.callback = (ListFilterData _filter) =>
        {
			isBtn = false;
            if (gdm.sortFilter.FilterAcceExpSelect.CheckChangeFlags(_filter))
            {
                gdm.sortFilter.FilterAcceExpSelect = _filter;

				StartCoroutine(IE_UpdateAllAcceList(gdm.sortFilter.SortTypeAcceExpMaterial));
            }
        };
        filterDialog.callbackCancel = () =>
        {
			isBtn = false;
        };

        window.SetActive(true);
    }



	//----------------------------------------
	//　ボタン
	//----------------------------------------

	public void OnBackButton()
	{
		// The lock is not released here because the fade ends in a scene load.
		if(isBtn)
			return;
		
		isBtn = true;

		fade.FadeOut( 0.35f, ()=>
			{
				SceneControl.Load( SceneType.AccessoryStrengthening, true );
			});
    }





	//----------------------------------------
	//　ボタン
	//----------------------------------------


	public void OnChangeTab()
	{
		if(isBtn)
			return;
		
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// The label names the view the button switches to, and the sort controls are hidden in the
		// item view since they act only on the accessory list.
		if( view == ViewType.Acce )
		{
			view = ViewType.Item;
			lblView.text = "魔具";
			sortGroup.SetActive( false );
		}
		else
		{
			view = ViewType.Acce;
			lblView.text = "アイテム";
			sortGroup.SetActive( true );
		}

		ChangeView();
		isBtn = false;
	}

	//素材指定セレクト決定
	public void OnSelectOk()
	{
		if(isBtn)
			return;

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// Leaves the strengthening scene to read gdm.upgradeMaterials as chosen; nothing is
		// cleared here.
		fade.FadeOut( 0.35f, ()=>
		                 {
			SceneControl.Load( SceneType.AccessoryStrengthening, true );
		});

	}

	//素材クリア
	public void OnSelectClear()
	{
		if(isBtn)
			return;

		isBtn = true;

		// Everything is cleared before UpdateExpDisp so the totals return to zero and the max-exp
		// disabling is lifted.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ng");
		//選択中の情報を全てクリアにする
		ClearAllSelectNum();

		UpdateExpDisp();

		SetClearButton( 0 );

		isBtn = false;
	}

	//ソートボタン
	public void OnSortButton()
	{
		// The lock stays set until the sort dialog's confirm or cancel callback clears it.
		if(isBtn)
			return;

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		CreateAcceSortDialog();
	}

	//フィルターボタン
	public void OnFilterButton()
	{
		// The lock stays set until the filter dialog's confirm or cancel callback clears it.
		if (isBtn)
			return;

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		CreateAcceFilterDialog();
	}

}
