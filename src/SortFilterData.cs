/*
 * Each public property below stores a list screen's filter or sort choice without a field of its
 * own. Its getter and setter call the private helpers, and CallerMemberName fills in the
 * property's own name, which keys both the cache dictionary and the saved entry. A getter loads
 * the value into a new object once, caches it, and returns that same object on every later read.
 * Changes made to the object in place are therefore seen by every reader, but they are saved only
 * when the object is assigned back through the setter. Construct empties both caches.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// リストのソートフィルター情報: one ListFilterData and one ListSortData per list screen. Each is
/// read from PlayerPrefs on first use (key "SortFilter" + property name) and saved when a screen
/// assigns a new one, so the choice survives a restart.
/// </summary>
public class SortFilterData
{
	/// <summary>
	/// Keyed by the bare property name, such as "FilterItemList". The "SortFilter" prefix is added
	/// only when loading or saving.
	/// </summary>
	Dictionary<string, ListFilterData> filters = new Dictionary<string, ListFilterData>();
	/// <summary>
	/// The sort choices, cached the same way as filters but kept in their own dictionary because
	/// the value type differs.
	/// </summary>
	Dictionary<string, ListSortData> sorts = new Dictionary<string, ListSortData>();

	/// <summary>
	/// Drops the loaded settings, so each is read again from PlayerPrefs.
	/// </summary>
	public void Construct()
	{
		// Nothing is saved here. Objects handed out earlier keep their state, but the next read
		// returns a freshly loaded instance instead of them.
		filters.Clear();
		sorts.Clear();
	}

	/// <summary>
	/// Leave _name to the compiler. Called from FilterItemList, _name is "FilterItemList" and the
	/// saved key is "SortFilterFilterItemList".
	/// </summary>
	ListFilterData GetFilter([CallerMemberName] string _name = null)
	{
		ListFilterData data;
		// A cache hit skips the load, so a saved value is read at most once between calls to
		// Construct.
		if (!filters.TryGetValue(_name, out data)) {
			data = new ListFilterData();
			data.GetAllFlags("SortFilter" + _name);
			filters[_name] = data;
		}
		return data;
	}

	/// <summary>
	/// Saves first, then caches the caller's own object, so the next get returns that same
	/// instance.
	/// </summary>
	void SetFilter(ListFilterData _data, [CallerMemberName] string _name = null)
	{
		_data.SaveAllFlags("SortFilter" + _name);
		filters[_name] = _data;
	}

	/// <summary>
	/// Mirrors GetFilter. Called from SortTypeSkill, the saved key is "SortFilterSortTypeSkill".
	/// </summary>
	ListSortData GetSort([CallerMemberName] string _name = null)
	{
		ListSortData data;
		if (!sorts.TryGetValue(_name, out data)) {
			data = new ListSortData();
			data.GetSortType("SortFilter" + _name);
			sorts[_name] = data;
		}
		return data;
	}

	/// <summary>
	/// Like SetFilter, this persists the value immediately and makes the given instance the cached
	/// one.
	/// </summary>
	void SetSort(ListSortData _data, [CallerMemberName] string _name = null)
	{
		_data.SaveSortType("SortFilter" + _name);
		sorts[_name] = _data;
	}

	#region フィルター
	/// <summary>
	/// The property name is the storage key, so renaming a property means its earlier saved choice
	/// is no longer read back.
	/// </summary>
	public ListFilterData FilterUnitFormationList { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterAbilityEquip { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterAbilityList { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterAcceEquipList { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterAcceEvoSelect { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterAcceExpSelect { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterAcceList { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterAcceSale { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterAcceStrengthSelect { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterItemFormation { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterItemList { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterItemSale { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterItemMaterial { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterItemMaterialSale { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterUnitEvolution { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterUnitExpMaterial { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterUnitSell { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterUnitStrength { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterFlagUnit { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterFlagGuideUnit { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterFlagGuideMonster { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterFlagGuideAcce { get { return GetFilter(); } set { SetFilter(value); } }
	public ListFilterData FilterFlagGuideItem { get { return GetFilter(); } set { SetFilter(value); } }
	#endregion

	#region ソート
	/// <summary>
	/// Each screen has its own entry, so SortTypeUnit and SortTypeUnitSell are saved and restored
	/// independently.
	/// </summary>
	public ListSortData SortTypeUnitFormation { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeUnit { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeUnitEvolution { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeUnitExpMaterial { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeUnitSell { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeUnitStrength { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeSkill { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeSkillEquip { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeAcce { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeAcceEquip { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeAcceEvolution { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeAcceExpMaterial { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeAcceSell { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeAcceStrength { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeItem { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeItemFormation { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeItemSale { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeItemMat { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeItemMatSale { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeGuideUnit { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeGuideMonster { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeGuideAcce { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeGuideItem { get { return GetSort(); } set { SetSort(value); } }
	public ListSortData SortTypeFriend { get { return GetSort(); } set { SetSort(value); } }
	/// <summary>
	/// A new screen needs only a new property here, because its key comes from the property name.
	/// </summary>
	public ListSortData SortTypeFriendBtl { get { return GetSort(); } set { SetSort(value); } }
	#endregion
}
