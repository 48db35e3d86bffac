using System;

// 所持アイテム情報(戦闘用)
[Serializable]
public class ResItemBoxInfo {
	/// <summary>
	/// Box serial number, distinct from item_id.
	/// </summary>
	public int id;          // アイテムボックス通番
	public uint user_id;    // ユーザID
	public byte item_type;  // アイテム種別
	public int item_id;     // アイテムID
	public int count;       // 所持数
}
