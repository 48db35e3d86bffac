/*
 * Stores event progress rows as a Unity asset; each pairs a progress_id with a next_progress_id
 * and holds the place, quest and scenario ids tied to that step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//イベント進行マスター
public class MasterEventProgress : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int progress_id;
		public int next_progress_id;
		public int event_id;
		public int world_id;
		public int mainland_id;
		public int age_id;
		public int dungeon_id;
		public int quest_id;
		public int destination_id;
		public int scenario_id;
		public int mypage_bg_id;
	}
}
