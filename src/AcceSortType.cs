/// <summary>
/// アクセサリー一覧でのソート
/// </summary>
public enum AcceSortType {
	/// <summary>
	/// 図鑑No
	/// </summary>
	No,
	/// <summary>
	/// Lv
	/// </summary>
	Lv,
	/// <summary>
	/// ランク
	/// </summary>
	Rare,
	/// <summary>
	/// Hp
	/// </summary>
	Hp,
	/// <summary>
	/// Sp
	/// </summary>
	Sp,
	/// <summary>
	/// Atk
	/// </summary>
	Atk,
	/// <summary>
	/// Def
	/// </summary>
	Def,
	/// <summary>
	/// Int
	/// </summary>
	Int,
	/// <summary>
	/// Spd
	/// </summary>
	Spd,
	/// <summary>
	/// 入手順
	/// </summary>
	Get,
	/// <summary>
	/// 名前
	/// </summary>
	Name,
}
