/*
 * ScriptableObject asset of serializable rows tying an accessory_id to board, honeycomb and sphere
 * ids, with a gold amount and a use_items string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MasterAccessorySphereBoard : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int accessory_id;
		public int board_id;
		public int open_type;
		public int honeycomb_id;
		public int sphere_id;
		public int gold;
		public string use_items;
	}
}
