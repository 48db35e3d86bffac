/*
 * Holds dungeon rows as a Unity asset, each tying a name to event, world and dungeon ids.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ダンジョンマスター
public class MasterDungeon : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int event_id;
		public int world_id;
		public int dungeon_id;
		public string name;
	}
}
