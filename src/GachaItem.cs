/// <summary>
/// ガチャで引いたアイテム (item_box_for_view の1件)
/// </summary>
public class GachaItem
{
	public int itemType;
	public int itemId;
	public int cnt;
	public int uniqueId;
	public bool isNew;
}
