/*
 * ScriptableObject asset of serializable rows tying a skill_id to a camera name, several effect,
 * joint-pair and hit-frame strings, and an int is_Inverted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//バーストスキルマスター
public class MasterBurstSkillSettings : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int skill_id;
		public string camera_name;
		public string effect_names;
		public string joint_pairs;
		public string finish_effect_name;
		public string hit_frames;
		public int is_Inverted;
	}
}
