/// <summary>
/// 定義
/// </summary>
public static class Def
{
	/// <summary>
	/// アイテム一覧の種類
	/// </summary>
	public enum ITEM_KIND {
		EXP = ItemData.ItemType.経験値素材,
		ITEM = ItemData.ItemType.バトルアイテム,
		ACCE_EXP_ITEM = ItemData.ItemType.アクセサリ経験値素材,
		UNIT_TRUST = ItemData.ItemType.育成アイテムforユニット,
	}
}
