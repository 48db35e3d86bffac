/*
 * ScriptableObject asset of serializable drop rows keyed by event, world, dungeon, quest, wave and
 * appearance ids, each giving an item, its count and a float rate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ダンジョン　ドロップアイテム　出現ポイント別レートマスター
public class MasterDropItemRate : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int event_id;
		public int world_id;
		public int dungeon_id;
		public int quest_id;
		public int wave_id;
		public int appearance_id;
		public int item_type;
		public int item_id;
		public int item_count;
		public float rate;
	}
}
