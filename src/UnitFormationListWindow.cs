/*
 * Shows the player's units in a scrolling grid so that one can be picked for a formation slot,
 * either the arena formation or the normal one. Set prepares the slot, hooks the grid's tap and
 * long-tap handlers, and builds the list from the stored sort order and filter. The sort and
 * filter dialogs write their result back to the shared sort/filter settings and rebuild the grid.
 * Tapping a unit, or removing the slot's unit, changes the formation, runs selectCallback and
 * destroys the window. The isBtn flag blocks a second action until the first one finishes or its
 * dialog closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UnitFormationListWindow : MonoBehaviour {

	public GameObject uiRoot;
	public UILabel lblUnitCnt;
	public FreeScrollGrid grid;
	
	[Header("----- ソート関連 -----")]
	public GameObject prefabUnitSortDialog;
	public UILabel lblSort;
	public UISprite imgOrderType;
	
	[Header("----- フィルター関連 -----")]
	public GameObject prefabUnitFilterDialog;
	public UISprite btnFilter;
	
	public GameObject unitInfoWindow;

	private GameDataManager gdm;

	/// <summary>
	/// Called after the formation changes, from either a unit tap or removal, just before this
	/// window is destroyed.
	/// </summary>
	public Action selectCallback;
	public Action backBtnCallback;
	
	/// <summary>
	/// When true, a removal entry is put at the head of the list, ahead of every unit.
	/// </summary>
	private bool isDispRemoveBtn = false;
	/// <summary>
	/// Set by each action handler and cleared only by dialog callbacks or the info window's back
	/// callback, so taps made while a dialog or sub-window is open are ignored.
	/// </summary>
	private bool isBtn = false;

	/// <summary>
	/// Rows backing the grid; each entry's unitListIndex equals its position here, and the list is
	/// handed to the unit info window for paging.
	/// </summary>
	private List<UnitListData> unitList = new List<UnitListData> ();
	
	// Use this for initialization
	void Awake () {
		gdm = GameDataManager.Instance;
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}



	// ユニットデータセット
	public void Set ( UnitData _data ) {

		// Selects which formation slot the chosen unit will go into before any list is shown.
		gdm.unitFormation.ChangeFormationIndexToUnit( _data.uniqueId );

		grid.SetupItemCallback( ClickUnitInfo );
		grid.SetupItemCallbackLongTap( OnListItemLongTap );
		
		// Starts the grid empty, so the first build can add items without clearing.
		grid.InitData( null );

		InitNormalType();
		
	}

	private void InitNormalType(){
		StartCoroutine(IE_CreateAllUnitList(this.gdm.sortFilter.SortTypeUnitFormation));
	}
	/// <summary>
	/// The whole body runs inside the StartCoroutine call, up to the final yield, so the grid is
	/// filled by the time the caller continues. It differs from IE_UpdateAllUnitList only in not
	/// clearing the grid first.
	/// </summary>
	private IEnumerator IE_CreateAllUnitList(ListSortData _sortData){
		
		
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		
		btnFilter.spriteName = this.gdm.sortFilter.FilterUnitFormationList.CheckFlagOn() ? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;
		
		List<FormationData> formation = null;
		FormationData formationData = null;
		if ( this.gdm.isArenaFormation ) {
			formation = this.gdm.unitFormation.GetArenaFormation();
			formationData = this.gdm.unitFormation.GetArenaFormationChangeData();
		}
		else {
			formation = this.gdm.unitFormation.GetFormation();
			formationData = this.gdm.unitFormation.GetFormationChangeData();
		}

		// Units are sorted first and then filtered, so the filter keeps the sorted order.
		var tmpList = this.gdm.userUnit.GetUnitList(_sortData.sortType,_sortData.orderType);
		tmpList = this.gdm.userUnit.GetUnitListWithFilter(tmpList, this.gdm.sortFilter.FilterUnitFormationList);
		
		// The count shows the units left after filtering against the user's unit cap; for example
		// 12 matching units with a cap of 100 read "12/100".
		lblUnitCnt.text = tmpList.Count + "/" + this.gdm.user.data.max_unit_count;
		

		this.unitList.Clear();

		if(this.isDispRemoveBtn){
			var tempUnit = new UnitListData();
			tempUnit.isRemove = true;
			// With the removal entry present it takes index 0, so the first unit gets index 1.
			tempUnit.unitListIndex = this.unitList.Count;
			this.unitList.Add(tempUnit);
		}
		
		foreach(var unitData in tmpList){
			var tempUnit = new UnitListData();
			tempUnit.unitData = unitData;
			
			tempUnit.listType = UnitListData.UnitListType.UnitFormationList;
			
			tempUnit.unitListIndex = this.unitList.Count;
			tempUnit.sortData = _sortData;
			
			this.unitList.Add(tempUnit);
		}
		
		foreach(var unit in this.unitList){
			grid.AddItem(unit, false);
		}
		// Cells are added without refreshing, and this one call redraws them all.
		grid.UpdateAllCellData();
		
		yield return null;
	}
	/// <summary>
	/// Rebuilds the list after a sort or filter change. The grid already holds items, so it is
	/// cleared before the new rows are added.
	/// </summary>
	private IEnumerator IE_UpdateAllUnitList(ListSortData _sortData){
		
		
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		
		btnFilter.spriteName = this.gdm.sortFilter.FilterUnitFormationList.CheckFlagOn() ? "filter_base_active" : "filter_base";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;
		
		List<FormationData> formation = null;
		FormationData formationData = null;
		if ( this.gdm.isArenaFormation ) {
			formation = this.gdm.unitFormation.GetArenaFormation();
			formationData = this.gdm.unitFormation.GetArenaFormationChangeData();
		}
		else {
			formation = this.gdm.unitFormation.GetFormation();
			formationData = this.gdm.unitFormation.GetFormationChangeData();
		}

		var tmpList = this.gdm.userUnit.GetUnitList(_sortData.sortType,_sortData.orderType);
		tmpList = this.gdm.userUnit.GetUnitListWithFilter(tmpList, this.gdm.sortFilter.FilterUnitFormationList);
		
		lblUnitCnt.text = tmpList.Count + "/" + this.gdm.user.data.max_unit_count;
		

		this.unitList.Clear();
		
		if(this.isDispRemoveBtn){
			var tempUnit = new UnitListData();
			tempUnit.isRemove = true;
			tempUnit.unitListIndex = this.unitList.Count;
			this.unitList.Add(tempUnit);
		}
		
		foreach(var unitData in tmpList){
			var tempUnit = new UnitListData();
			tempUnit.unitData = unitData;
			
			tempUnit.listType = UnitListData.UnitListType.UnitFormationList;
			
			tempUnit.unitListIndex = this.unitList.Count;
			tempUnit.sortData = _sortData;
			
			this.unitList.Add(tempUnit);
		}
		
		grid.ClearItem(false);
		
		foreach(var unit in this.unitList){
			grid.AddItem(unit, false);
		}
		
		grid.UpdateAllCellData();
		
		yield return null;


	}


	/// <summary>
	/// ソートダイアログ作成
	/// </summary>
	public void CreateUnitSortDialog() {

		GameObject g = Instantiate( prefabUnitSortDialog, Vector3.zero, Quaternion.identity )as GameObject;
		g.transform.localScale = Vector3.one;


		ListSortData sortData = this.gdm.sortFilter.SortTypeUnitFormation;

		AllSortDialog dialog = g.GetComponent<AllSortDialog>();
		dialog.Set( sortData,AllSortDialog.AllSortType.SortUnit );
		dialog.callback = ( _sortData ) => {

			// Clears the button lock whether or not the sort actually changed.
			this.isBtn = false;

			// The list is rebuilt only when the dialog returns a different sort; an unchanged
			// choice just closes the dialog.
			if( this.gdm.sortFilter.SortTypeUnitFormation.CheckChangeData( _sortData ) ){
				this.gdm.sortFilter.SortTypeUnitFormation = _sortData;
				// ユニットソート更新
				StartCoroutine(IE_UpdateAllUnitList(this.gdm.sortFilter.SortTypeUnitFormation));
			}

		};

		dialog.callbackCancel = () => {
			this.isBtn = false;
		};


		g.SetActive( true );


	}

	/// <summary>
	/// フィルタダイアログ作成
	/// </summary>
	private void CreateUnitFilterDialog() {

		GameObject g = Instantiate( prefabUnitFilterDialog, Vector3.zero, Quaternion.identity )as GameObject;
		g.transform.localScale = Vector3.one;


		ListFilterData filter = this.gdm.sortFilter.FilterUnitFormationList;

		AllFilterDialog dialog = g.GetComponent<AllFilterDialog>();
		dialog.Set( filter,AllFilterDialog.FilterType.FilterUnit );
		dialog.callback = ( _filter ) => {

			this.isBtn = false;

			// As with sorting, the stored filter is replaced and the list rebuilt only when the
			// flags differ. The current sort order is reused.
			if( this.gdm.sortFilter.FilterUnitFormationList.CheckChangeFlags( _filter ) ){
				this.gdm.sortFilter.FilterUnitFormationList = _filter;
				// ユニットソート更新
				StartCoroutine(IE_UpdateAllUnitList(this.gdm.sortFilter.SortTypeUnitFormation));
			}
			
		};

		dialog.callbackCancel = () => {
			this.isBtn = false;
		};
		
		
		g.SetActive( true );
		


	}

	/// <summary>
	/// Puts the tapped unit into the arena or normal formation, depending on the shared arena flag,
	/// then closes the window.
	/// </summary>
	public void ClickUnitInfo( FreeCellData _data ) {

		if( this.isBtn ) return;
		this.isBtn = true;

		UnitListData unitListData = _data as UnitListData;
		if ( unitListData == null ) return;

		if ( gdm.isArenaFormation )
			gdm.unitFormation.ChangeArenaFormation( unitListData.unitData );
		else
			gdm.unitFormation.ChangeFormation( unitListData.unitData );

		if ( selectCallback != null ) {
			selectCallback();
		}
		
		Destroy( gameObject );

	}
	
	/// <summary>
	/// Opens the unit's detail window and hides this list's UI behind it. On return, every row is
	/// marked for update and all cells are redrawn, so changes made in the detail window show up.
	/// </summary>
	public void OnListItemLongTap( FreeCellData _data ) {
		
		if( this.isBtn ) return;
		this.isBtn = true;
		
		UnitListData unitListData = _data as UnitListData;
		if ( unitListData == null ) return;
		
		GameObject g = Instantiate( unitInfoWindow, Vector3.zero, Quaternion.identity )as GameObject;
		g.transform.localScale = Vector3.one;

		var i = g.GetComponent<UnitInfoWindow>();
		// Passes the whole list and the row's index, which lines up with the list because
		// unitListIndex is the position in unitList.
		i.Set( unitListData.unitData, unitList, unitListData.unitListIndex );
		i.backBtnCallback = () => {	
			
			this.isBtn = false;

			this.uiRoot.SetActive ( true );
			
			this.gdm.SetUpdateData();
			foreach(var unit in this.unitList){
				unit.isUpdate = true;
			}
			grid.UpdateAllCellData();

		};
		
		uiRoot.SetActive( false );

	}

	// Inspecter
	public void OnBackButton() {
		if( isBtn ) return;
		isBtn = true;
		
		SoundManager.Instance.PlaySE ("button_back");

		if ( backBtnCallback != null ) {
			backBtnCallback();
		}

		Destroy( gameObject );
	}

	/// <summary>
	/// Empties the current slot in the active formation (arena or normal), then reports it through
	/// selectCallback just as a selection does.
	/// </summary>
	public void OnRemoveFormation () {
		if( isBtn ) return;
		isBtn = true;

		SoundManager.Instance.PlaySE ("dialog_ng");

		if ( gdm.isArenaFormation )
			gdm.unitFormation.RemoveArenaFormation();
		else
			gdm.unitFormation.RemoveFormation();

		if ( selectCallback != null ) {
			selectCallback();
		}
		
		Destroy( gameObject );
	}

	public void OnSortButton() {
		if( isBtn ) return;
		isBtn = true;
		
		SoundManager.Instance.PlaySE ("button_nomal");

		CreateUnitSortDialog();
	}

	public void OnFilterButton() {
		if( isBtn ) return;
		isBtn = true;
		
		SoundManager.Instance.PlaySE ("button_nomal");

		CreateUnitFilterDialog();
	}
}
