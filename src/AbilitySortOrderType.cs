/// <summary>
/// アビリティ一覧でのソート順
/// </summary>
public enum AbilitySortOrderType {
	/// <summary>
	/// 昇順
	/// </summary>
	Ascending = 0,
	/// <summary>
	/// 降順
	/// </summary>
	Descending,
}
