/// <summary>
/// 召喚図鑑でのソート順
/// </summary>
public enum GuideSortOrderType {
	/// <summary>
	/// 昇順
	/// </summary>
	Ascending = 0,
	
	/// <summary>
	/// 降順
	/// </summary>
	Descending,
}
