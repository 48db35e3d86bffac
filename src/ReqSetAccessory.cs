using System;
using System.Collections.Generic;

/// <summary>
/// アクセサリー装着の変更 (set_accessory/set/, set_for_arena/): is_set 1 sets, 0 releases.
/// </summary>
[Serializable]
public class ReqSetAccessory
{
	public uint			user_id;
	public List<Edit>	edit = new List<Edit>();

	[Serializable]
	public class Edit
	{
		public int no;							// 装着枠 (1から)
		public int unique_unit_id;
		public int is_set;
		public int unique_accessory_id;
	}
}
