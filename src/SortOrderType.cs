/// <summary>
/// ソート順 (saved as an int; AllSortDialog: 0 ascending, 1 descending)
/// </summary>
public enum SortOrderType {
	/// <summary>
	/// 昇順
	/// </summary>
	Ascending = 0,
	/// <summary>
	/// 降順
	/// </summary>
	Descending,
}
