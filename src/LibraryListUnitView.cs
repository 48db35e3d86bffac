/*
 * Builds and refreshes a scrolling list of the player's unit guide entries, opens the sort and
 * filter dialogs for that list, and passes a tapped entry's master unit data to a caller.
 * CreateListView must run first: it fetches the GameDataManager, wires the grid's item callback
 * and starts the first build from the saved sort setting. Each build sorts gdm.userGuide.unitGuide
 * in place with GetUnitGuideList and narrows it with GetUnitListWithFilter. It then wraps each
 * entry with the current sort data and hands the results to the grid. The dialog callbacks store
 * the new setting in gdm.sortFilter and rebuild only when the setting changed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LibraryListUnitView : MonoBehaviour
{

	public FreeScrollGrid grid;

	[HeaderAttribute("----- ソート関連 -----")]
	public GameObject prefabUnitSortDialog;
	public UILabel lblSort;
	public UISprite imgOrderType;

	[HeaderAttribute("----- フィルター関連 -----")]
	public GameObject prefabUnitFilterDialog;
	public UISprite btnFilter;

	private GameDataManager gdm;
	/// <summary>
	/// Receives the master unit of a tapped cell. CreateListView sets it together with the grid
	/// callback, so ClickUnitInfo depends on that call having run.
	/// </summary>
	private System.Action<MasterUnit.Param> callback;
	private string[] sortName = new string[] {"No","LV","レアリティ","コスト","HP","SP","攻撃力","防御力","魔力","速さ","運","入手" };

	/// <summary>
	/// View data last pushed to the grid; it is rebuilt from scratch on every list build.
	/// </summary>
	List<LibraryUnitListData> unitList = new List<LibraryUnitListData>();
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Entry point. gdm is assigned here and every other method reads it, so this must run first.
	/// InitData(null) empties the grid before the first build, which is why IE_CreateAllUnitList
	/// adds items without clearing.
	/// </summary>
	public void CreateListView(System.Action<MasterUnit.Param> _callback)
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		grid.SetupItemCallback (ClickUnitInfo);
		grid.InitData (null);
		callback = _callback;
		StartCoroutine (IE_CreateAllUnitList(gdm.sortFilter.SortTypeGuideUnit));
	}


	/// <summary>
	/// The header labels and the filter button are refreshed before the userGuide check, so with no
	/// guide data the header still shows the current settings and no items are added. All the work
	/// happens in the coroutine's first step; the final yield only ends it on the next frame.
	/// </summary>
	IEnumerator IE_CreateAllUnitList(ListSortData _sortData)
	{
		lblSort.text = _sortData.GetSortName ();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName ();
		// Uses the active sprite when any filter flag is on. Copying it to the parent UIButton's
		// normalSprite keeps the button's normal state on the same sprite.
		btnFilter.spriteName = gdm.sortFilter.FilterFlagGuideUnit.CheckFlagOn () == false ? "filter_base" : "filter_base_active";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;
		
		if(gdm.userGuide == null)
		{
			yield break;
		}
		
		List<GuideData> sortedList = GetUnitGuideList(_sortData.sortType, _sortData.orderType);
		
		sortedList = GetUnitListWithFilter(sortedList, gdm.sortFilter.FilterFlagGuideUnit);
		
		unitList.Clear();
		foreach(GuideData data in sortedList)
		{
			var viewData = new LibraryUnitListData();
			viewData.guideData = data;
			viewData.sortData = _sortData;
			unitList.Add(viewData);
		}
		
		foreach(LibraryUnitListData unit in unitList)
		{
			grid.AddItem(unit, false); 
		}
		grid.UpdateAllCellData();
		
		yield return null;
	}

	/// <summary>
	/// Same steps as IE_CreateAllUnitList, but it clears the grid's existing items before adding,
	/// so it is the one to use once the grid is populated. If userGuide is null it stops before
	/// clearing, so the previous items stay.
	/// </summary>
	IEnumerator IE_UpdateAllUnitList(ListSortData _sortData)
	{
		lblSort.text = _sortData.GetSortName ();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName ();
		btnFilter.spriteName = gdm.sortFilter.FilterFlagGuideUnit.CheckFlagOn () == false ? "filter_base" : "filter_base_active";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;
		
		if(gdm.userGuide == null)
		{
			yield break;
		}
		
		List<GuideData> sortedList = GetUnitGuideList(_sortData.sortType, _sortData.orderType);
		
		sortedList = GetUnitListWithFilter(sortedList, gdm.sortFilter.FilterFlagGuideUnit);
		
		unitList.Clear();
		foreach(GuideData data in sortedList)
		{
			var viewData = new LibraryUnitListData();
			viewData.guideData = data;
			viewData.sortData = _sortData;
			unitList.Add(viewData);
		}
		
		grid.ClearItem(false);
		foreach(LibraryUnitListData unit in unitList)
		{
			grid.AddItem(unit, false); 
		}
		grid.UpdateAllCellData();
		
		yield return null;
	}

	/// <summary>
	/// The dialog starts from the saved sort setting. Its callback stores the new setting and
	/// rebuilds only when CheckChangeData reports a difference, so confirming an unchanged choice
	/// triggers no rebuild.
	/// </summary>
	public void CreateUnitSortDialog()
	{
		GameObject dialog = (GameObject)GameObject.Instantiate(prefabUnitSortDialog, Vector3.zero, Quaternion.identity);
		dialog.transform.localScale = Vector3.one;
		
		ListSortData sortData = gdm.sortFilter.SortTypeGuideUnit;
		
		AllSortDialog allSortDialog = dialog.GetComponent<AllSortDialog>();
		allSortDialog.Set(sortData, AllSortDialog.AllSortType.SortLibraryUnit);
		allSortDialog.callback = (ListSortData _sortData) =>
			{
				if(gdm.sortFilter.SortTypeGuideUnit.CheckChangeData(_sortData))
				{
					gdm.sortFilter.SortTypeGuideUnit = _sortData;
					StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeGuideUnit));
				}
				return;
			};
		
		dialog.SetActive (true);
	}

	/// <summary>
	/// Works like CreateUnitSortDialog, but for the filter flags. The rebuild reuses the saved sort
	/// setting, so the order stays the same while the filter changes.
	/// </summary>
	public void CreateUnitFilterDialog()
	{
		GameObject dialog = (GameObject)GameObject.Instantiate(prefabUnitFilterDialog, Vector3.zero, Quaternion.identity);
		dialog.transform.localScale = Vector3.one;

		ListFilterData filterData = gdm.sortFilter.FilterFlagGuideUnit;

		AllFilterDialog allFilterDialog = dialog.GetComponent<AllFilterDialog>();
		allFilterDialog.Set(filterData, AllFilterDialog.FilterType.FilterLibraryUnit);
		
		allFilterDialog.callback = (ListFilterData _filter) =>
			{
				if(gdm.sortFilter.FilterFlagGuideUnit.CheckChangeFlags(_filter))
				{
					gdm.sortFilter.FilterFlagGuideUnit = _filter;
					StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeGuideUnit));
				}
			};
		
		dialog.SetActive (true);
	}

	/// <summary>
	/// Grid item callback. Cells whose data is not LibraryUnitListData are ignored. Otherwise the
	/// entry's item_id is resolved to its master unit, which can be null, as the sort comparators
	/// also allow, and is passed on.
	/// </summary>
	public void ClickUnitInfo(FreeCellData _data)
	{
		var data = _data as LibraryUnitListData;
		if(data == null)
		{
			return;
		}
		MasterUnit.Param unitData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(data.guideData.item_id);

		callback (unitData);
	}

	/// <summary>
	/// Sorts the shared gdm.userGuide.unitGuide list in place and returns that same instance, so
	/// the stored guide order changes too. Sort types with no case here leave the list in whatever
	/// order earlier sorts gave it. Every comparator follows one pattern: entries missing a master
	/// unit go last, the chosen value decides the order, and the guide no breaks ties in the same
	/// direction.
	/// </summary>
	public List<GuideData> GetUnitGuideList(SortType _type, SortOrderType _order = SortOrderType.Ascending)
	{
		List<GuideData> work_list = gdm.userGuide.unitGuide;

		switch(_type)
		{
		case SortType.No:
			// Example, ascending: unit_ids 12 and 5 give 12 - 5 = 7, which is positive, so the
			// entry with unit 5 comes first. Equal ids fall back to no. Descending swaps both
			// operands, including in the tie-break.
			work_list.Sort(delegate(GuideData a, GuideData b) { 
				var masterDataManager = SingletonMonoBehaviour<MasterDataManager>.Instance;
				var a_unit = masterDataManager.GetUnit(a.item_id);
				var b_unit = masterDataManager.GetUnit(b.item_id);
				// Entries with no master unit go after those with one, ordered by guide no.
				if(a_unit == null || b_unit == null)
				{
					// This branch ignores _order, so entries without a master unit stay last and
					// ascending by no in both directions.
					return (a_unit == null) == (b_unit == null) ? a.no - b.no : (a_unit == null ? 1 : -1);
				}
				if(_order == SortOrderType.Ascending) //昇順
				{
					var val = a_unit.unit_id - b_unit.unit_id;
					if(val != 0)
					{
						return val;
					} 
					return a.no - b.no;
				}
				//降順
				var i_val = b_unit.unit_id - a_unit.unit_id;
				if(i_val != 0)
				{
					return i_val;
				} 
				return b.no - a.no;
			});
			break;
		case SortType.Rare:
			work_list.Sort(delegate(GuideData a, GuideData b) { 
				var masterDataManager = SingletonMonoBehaviour<MasterDataManager>.Instance;
				var a_unit = masterDataManager.GetUnit(a.item_id);
				var b_unit = masterDataManager.GetUnit(b.item_id);
				if(a_unit == null || b_unit == null)
				{
					return (a_unit == null) == (b_unit == null) ? a.no - b.no : (a_unit == null ? 1 : -1);
				}
				if(_order == SortOrderType.Ascending) //昇順
				{
					var val = a_unit.rarity - b_unit.rarity;
					if(val != 0)
					{
						return val;
					} 
					return a.no - b.no;
				}
				//降順
				var i_val = b_unit.rarity - a_unit.rarity;
				if(i_val != 0)
				{
					return i_val;
				} 
				return b.no - a.no;
			});
			break;
		case SortType.Hp:
			work_list.Sort(delegate(GuideData a, GuideData b) { 
				var masterDataManager = SingletonMonoBehaviour<MasterDataManager>.Instance;
				var a_unit = masterDataManager.GetUnit(a.item_id);
				var b_unit = masterDataManager.GetUnit(b.item_id);
				if(a_unit == null || b_unit == null)
				{
					return (a_unit == null) == (b_unit == null) ? a.no - b.no : (a_unit == null ? 1 : -1);
				}
				if(_order == SortOrderType.Ascending) //昇順
				{
					var val = a_unit.min_hp - b_unit.min_hp;
					if(val != 0)
					{
						return val;
					} 
					return a.no - b.no;
				}
				//降順
				var i_val = b_unit.min_hp - a_unit.min_hp;
				if(i_val != 0)
				{
					return i_val;
				} 
				return b.no - a.no;
			});
			break;
		case SortType.Sp:
			work_list.Sort(delegate(GuideData a, GuideData b) { 
				var masterDataManager = SingletonMonoBehaviour<MasterDataManager>.Instance;
				var a_unit = masterDataManager.GetUnit(a.item_id);
				var b_unit = masterDataManager.GetUnit(b.item_id);
				if(a_unit == null || b_unit == null)
				{
					return (a_unit == null) == (b_unit == null) ? a.no - b.no : (a_unit == null ? 1 : -1);
				}
				if(_order == SortOrderType.Ascending) //昇順
				{
					var val = a_unit.min_sp - b_unit.min_sp;
					if(val != 0)
					{
						return val;
					} 
					return a.no - b.no;
				}
				//降順
				var i_val = b_unit.min_sp - a_unit.min_sp;
				if(i_val != 0)
				{
					return i_val;
				} 
				return b.no - a.no;
			});
			break;
		case SortType.Atk:
			work_list.Sort(delegate(GuideData a, GuideData b) { 
				var masterDataManager = SingletonMonoBehaviour<MasterDataManager>.Instance;
				var a_unit = masterDataManager.GetUnit(a.item_id);
				var b_unit = masterDataManager.GetUnit(b.item_id);
				if(a_unit == null || b_unit == null)
				{
					return (a_unit == null) == (b_unit == null) ? a.no - b.no : (a_unit == null ? 1 : -1);
				}
				if(_order == SortOrderType.Ascending) //昇順
				{
					var val = a_unit.min_power - b_unit.min_power;
					if(val != 0)
					{
						return val;
					} 
					return a.no - b.no;
				}
				//降順
				var i_val = b_unit.min_power - a_unit.min_power;
				if(i_val != 0)
				{
					return i_val;
				} 
				return b.no - a.no;
			});
			break;
		case SortType.Def:
			work_list.Sort(delegate(GuideData a, GuideData b) { 
				var masterDataManager = SingletonMonoBehaviour<MasterDataManager>.Instance;
				var a_unit = masterDataManager.GetUnit(a.item_id);
				var b_unit = masterDataManager.GetUnit(b.item_id);
				if(a_unit == null || b_unit == null)
				{
					return (a_unit == null) == (b_unit == null) ? a.no - b.no : (a_unit == null ? 1 : -1);
				}
				if(_order == SortOrderType.Ascending) //昇順
				{
					var val = a_unit.min_defence - b_unit.min_defence;
					if(val != 0)
					{
						return val;
					} 
					return a.no - b.no;
				}
				//降順
				var i_val = b_unit.min_defence - a_unit.min_defence;
				if(i_val != 0)
				{
					return i_val;
				} 
				return b.no - a.no;
			});
			break;
		case SortType.Int:
			work_list.Sort(delegate(GuideData a, GuideData b) { 
				var masterDataManager = SingletonMonoBehaviour<MasterDataManager>.Instance;
				var a_unit = masterDataManager.GetUnit(a.item_id);
				var b_unit = masterDataManager.GetUnit(b.item_id);
				if(a_unit == null || b_unit == null)
				{
					return (a_unit == null) == (b_unit == null) ? a.no - b.no : (a_unit == null ? 1 : -1);
				}
				if(_order == SortOrderType.Ascending) //昇順
				{
					var val = a_unit.min_intelligence - b_unit.min_intelligence;
					if(val != 0)
					{
						return val;
					} 
					return a.no - b.no;
				}
				//降順
				var i_val = b_unit.min_intelligence - a_unit.min_intelligence;
				if(i_val != 0)
				{
					return i_val;
				} 
				return b.no - a.no;
			});
			break;
		case SortType.Spd:
			work_list.Sort(delegate(GuideData a, GuideData b) { 
				var masterDataManager = SingletonMonoBehaviour<MasterDataManager>.Instance;
				var a_unit = masterDataManager.GetUnit(a.item_id);
				var b_unit = masterDataManager.GetUnit(b.item_id);
				if(a_unit == null || b_unit == null)
				{
					return (a_unit == null) == (b_unit == null) ? a.no - b.no : (a_unit == null ? 1 : -1);
				}
				if(_order == SortOrderType.Ascending) //昇順
				{
					var val = a_unit.min_speed - b_unit.min_speed;
					if(val != 0)
					{
						return val;
					} 
					return a.no - b.no;
				}
				//降順
				var i_val = b_unit.min_speed - a_unit.min_speed;
				if(i_val != 0)
				{
					return i_val;
				} 
				return b.no - a.no;
			});
			break;

		// Uses string.Compare on hira_name with its culture-sensitive default instead of a numeric
		// difference; ties again fall to no.
		case SortType.Name:
			work_list.Sort(delegate(GuideData a, GuideData b) { 
				var masterDataManager = SingletonMonoBehaviour<MasterDataManager>.Instance;
				var a_unit = masterDataManager.GetUnit(a.item_id);
				var b_unit = masterDataManager.GetUnit(b.item_id);
				if(a_unit == null || b_unit == null)
				{
					return (a_unit == null) == (b_unit == null) ? a.no - b.no : (a_unit == null ? 1 : -1);
				}
				if(_order == SortOrderType.Ascending) //昇順
				{
					var val = string.Compare(a_unit.hira_name, b_unit.hira_name);
					if(val != 0)
					{
						return val;
					} 
					return a.no - b.no;
				}
				//降順
				var i_val = string.Compare(b_unit.hira_name, a_unit.hira_name);
				if(i_val != 0)
				{
					return i_val;
				} 
				return b.no - a.no;
			});
			break;
		}
		return work_list;
	}

	/// <summary>
	/// Returns the input list itself when no filter is set, otherwise a new list. For each group
	/// the filter reports as set (rarity, type, element, brood, then the two resistance groups),
	/// the unit must match or it is skipped. Entries without a master unit are dropped whenever
	/// filtering is on.
	/// </summary>
	public List<GuideData> GetUnitListWithFilter(List<GuideData> _list, ListFilterData _filter)
	{
		List<GuideData> work_list = new List<GuideData>();
		if(_filter.set_flag == false)
		{
			return _list;
		}
		foreach(var a in _list)
		{
			var masterDataManager = SingletonMonoBehaviour<MasterDataManager>.Instance;
			var data = masterDataManager.GetUnit(a.item_id);
			
			bool isHit = true;
			if(data == null)
			{
				isHit = false;
			}
			else
			{
				if (_filter.IsSetRarity()) 
				{
					// Relies on the rarity flags being consecutive from Rare_N: rarity 1 maps to
					// Rare_N and rarity 3 to Rare_N + 2. The type, element and brood checks below
					// map their 1-based values the same way.
					var calcBingo = data.rarity - 1 + (int)ListFilter.Rare_N;
					
					isHit = _filter.IsFlag(((ListFilter)calcBingo)) ? isHit : false;
					if (isHit == false) {
						continue;
					}
				}
				
				if (_filter.IsSetType()) 
				{
					var calcBingo = data.unit_type - 1 + (int)ListFilter.Type_Attacker;
					
					isHit = _filter.IsFlag(((ListFilter)calcBingo)) ? isHit : false;
					if (isHit == false) {
						continue;
					}
				}
				
				if (_filter.IsSetElement()) 
				{
					var calcBingo = data.elements - 1 + (int)ListFilter.Elemental_Fire;
					isHit = _filter.IsFlag(((ListFilter)calcBingo)) ? isHit : false;
					if (isHit == false) {
						continue;
					}
				}
				
				if (_filter.IsSetBrood()) 
				{
					var calcBingo = data.brood - 1 + (int)ListFilter.Brood_God;
					isHit = _filter.IsFlag(((ListFilter)calcBingo)) ? isHit : false;
					if (isHit == false) {
						continue;
					}
				}
				
				//属性耐性
				if (_filter.IsSetResistEle()) 
				{
					// The order must match the Resist flags from Resist_Fire onward, because index
					// is added to that flag. A unit passes if any flagged resistance is above
					// zero. If no flag in this group is on, isHit stays true from the earlier
					// checks. Example: with fire and water flagged, fire 0 and water 10 give false
					// and then true, so the unit passes.
					var resistList = new List<int>{ (int)data.fire_resistant, 
													(int)data.water_resistant, 
													(int)data.wind_resistant, 
													(int)data.earth_resistant, 
													(int)data.light_resistant, 
													(int)data.dark_resistant };
					int index = 0;
					foreach(var resist in resistList)
					{
						var calcBingo = index +  (int)ListFilter.Resist_Fire;
						if (_filter.IsFlag ((ListFilter)calcBingo)) 
						{
							if(resist > 0)
							{
								isHit = true;
								break;
							}
							else
							{
								isHit = false;
							}
						}
						index += 1;
					}
					if (isHit == false) {
						continue;
					}
				}
				//状態異常耐性
				if (_filter.IsSetResist()) 
				{
					// Same any-of rule for the status resistances, indexed from Resist_Poison.
					var resistList = new List<int>{ (int)data.poison_resistant, 
													(int)data.darkness_resistant, 
													(int)data.silence_resistant, 
													(int)data.sleep_resistant, 
													(int)data.fog_resistant, 
													(int)data.paralyze_resistant };
					int index = 0;
					foreach(var resist in resistList)
					{
						var calcBingo = index +  (int)ListFilter.Resist_Poison;
						if (_filter.IsFlag ((ListFilter)calcBingo)) 
						{
							if(resist > 0)
							{
								isHit = true;
								break;
							}
							else
							{
								isHit = false;
							}
						}
						index += 1;
					}
					if (isHit == false) {
						continue;
					}
				}
			}
			if(isHit)
			{
				work_list.Add(a);
			}
		}
		return work_list;
	}
}
