/// <summary>
/// ユニット図鑑でのソート
/// </summary>
public enum GuideUnitSortType {
	/// <summary>
	/// 図鑑No
	/// </summary>
	No,
	
	/// <summary>
	/// ランク
	/// </summary>
	Rare,
	/// <summary>
	/// コスト
	/// </summary>
	Cost,
	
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
	/// Luck
	/// </summary>
	Luck,
	
	/// <summary>
	/// サンプルパラメータにより入手した順
	/// </summary>
	Get,
}
