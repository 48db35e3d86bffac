/// <summary>
/// アイテム一覧でのソート
/// </summary>
public enum ItemSortType {
	/// <summary>
	/// 図鑑No
	/// </summary>
	No,
	/// <summary>
	/// 名前
	/// </summary>
	Name,
	/// <summary>
	/// ランク
	/// </summary>
	Rare,
}
