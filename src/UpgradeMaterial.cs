using System;

/// <summary>
/// 強化・進化に選んだ素材: a unit/accessory (unique_item_id, lv, trust) or an item stack entry
/// (select_item_index).
/// </summary>
[Serializable]
public class UpgradeMaterial
{
	public byte item_type;
	public int item_id;
	public int unique_item_id;
	public int select_item_index;
	public ushort lv;
	public float trust;
	public int groupId;
}
