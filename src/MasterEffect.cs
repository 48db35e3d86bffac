/*
 * Stores effect rows as a Unity asset, pairing each effect name with a file path and text fields
 * for cues and frames.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//エフェクトマスター
public class MasterEffect : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public string effect_name;
		public string file_path;
		public string cue_names;
		public string sound_frames;
		public string action_frames;
	}
}
