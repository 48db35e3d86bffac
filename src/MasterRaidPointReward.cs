/*
 * ScriptableObject asset that lists rows pairing an event_id and point value with an item type, id
 * and count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//レイドポイント報酬マスター
public class MasterRaidPointReward : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int event_id;
		public int point;
		public int item_type;
		public int item_id;
		public int item_count;
	}
}
