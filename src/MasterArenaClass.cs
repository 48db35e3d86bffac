/*
 * ScriptableObject asset of serializable rows naming each class within an arena, with an int
 * upgrade_point per class.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アリーナクラスマスター
public class MasterArenaClass : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int arena_id;
		public int class_id;
		public string class_name;
		public int upgrade_point;
	}
}
