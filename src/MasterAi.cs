/*
 * ScriptableObject asset of serializable rows giving, per unit_id, an AI type, level, sequence
 * type and an is_moved_ability int.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//AIマスター
public class MasterAi : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int unit_id;
		public int ai_type;
		public int ai_lv;
		public int sequence_type;
		public int is_moved_ability;
	}
}
