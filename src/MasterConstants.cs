/*
 * ScriptableObject asset whose Param rows, unlike the other master tables, carry no id; each row
 * holds a fixed set of int and float settings such as status_stage_min and status_stage_max.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MasterConstants : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int multi_start_progress;
		public int arena_start_progress;
		public int status_stage_min;
		public int status_stage_max;
		public float one_stage_value;
		public float two_stage_value;
		public float arena_damage;
		public int user_max_lv;
		public int play_over_time;
		public int is_purchase;
	}
}
