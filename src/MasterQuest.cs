/*
 * ScriptableObject asset that lists quest rows, each placed by event, world, dungeon and quest
 * ids, with a name, cost, level and two integer flags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//クエストマスター
public class MasterQuest : ScriptableObject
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
		public string name;
		public int cost;
		public int challenge_level;
		public int multi_flag;
		public int is_continue;
	}
}
