/*
 * Stores field rows that key a name and a path string by event, world, dungeon, quest and wave
 * ids.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//フィールドマスター
public class MasterField : ScriptableObject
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
		public string name;
		public string path;
	}
}
