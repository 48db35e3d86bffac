/// <summary>
/// アイテムボックスの定義
/// </summary>
public static class ItemBoxDefine
{
	/// <summary>
	/// アイテム種類
	/// </summary>
	public enum ItemType {
		Ticket = ItemData.ItemType.チケット,
	}
}
