using System;

// 強化素材BOX情報
[Serializable]
public class ResMaterialBoxInfo {
	/// <summary>
	/// Material box serial number, distinct from item_id.
	/// </summary>
	public int id;          // 強化素材BOX通番
	public uint user_id;    // ユーザID
	public int item_id;     // 強化素材ID
	public int count;       // 所持数
}
