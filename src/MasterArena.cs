/*
 * ScriptableObject asset of serializable rows giving each arena_id int start_at and end_at values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アリーナマスター
public class MasterArena : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int arena_id;
		public int start_at;
		public int end_at;
	}
}
