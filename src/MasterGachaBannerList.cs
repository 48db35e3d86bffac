/*
 * Stores banner rows for gacha groups, each with an integer display flag and a sort priority.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ガチャバナーマスター
public class MasterGachaBannerList : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int gacha_group_id;
		public int banner_id;
		public int is_limit_disp;
		public int sort_priority;
	}
}
