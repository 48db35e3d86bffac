/// <summary>
/// フッタータイプ
/// </summary>
public enum FooterType {
	/// <summary>
	/// マイページ
	/// </summary>
	MyPage,
	/// <summary>
	/// ユニット
	/// </summary>
	Unit,
	/// <summary>
	/// アイテム
	/// </summary>
	ItemMenu,
	/// <summary>
	/// ガチャ
	/// </summary>
	Gacha,
	/// <summary>
	/// SG
	/// </summary>
	Shop,
	/// <summary>
	/// フレンド
	/// </summary>
	Friend,
}
