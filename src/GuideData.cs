using System;

/// <summary>
/// 図鑑の1項目. is_taking: -1 not seen (NonDisp), 0 seen, 1 owned (Have).
/// </summary>
[Serializable]
public class GuideData
{
	public enum ItemType { ActiveSkill = 10, PassiveSkill = 11 }
	public enum TakingState { NonDisp = -1, Have = 1 }

	public int no;
	public int item_type;
	public int item_id;
	public int is_taking;
}
