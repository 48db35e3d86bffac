/*
 * ScriptableObject asset of serializable rows choosing a cue_name for each event, world, dungeon,
 * quest and wave, with an int is_mute.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ダンジョン　バトル　WAVE単位　BGMマスター
public class MasterBattleBgm : ScriptableObject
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
		public string cue_name;
		/// <summary>是否静音</summary>
		public int is_mute;
	}
}
