/// <summary>
/// Serializable record of one battle item: ids, edit type and signed count.
/// </summary>
[System.Serializable]
public class BattleItem{

	public uint id;
	public uint user_id;
	public byte edit_type;
	public ushort item_id;
	public short item_count;
}
