/// <summary>
/// 召喚の種類
/// </summary>
public enum AlchemyType {
	/// <summary>
	/// アイテム
	/// </summary>
	Item,
	/// <summary>
	/// アクセサリー
	/// </summary>
	Accessory,
}
