using System;
using System.Collections.Generic;

/// <summary>
/// アビリティ装着の変更 (set_ability/set/, set_for_arena/): is_set 1 sets, 0 releases.
/// </summary>
[Serializable]
public class ReqSetAbility
{
	public uint			user_id;
	public List<Edit>	edit = new List<Edit>();

	[Serializable]
	public class Edit
	{
		public int no;							// 装着枠 (1から4)
		public int unique_unit_id;
		public int is_set;
		public int unique_ability_id;
	}
}
