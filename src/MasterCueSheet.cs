/*
 * ScriptableObject asset of serializable rows giving each cue sheet name with unique and common
 * category strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//キューシートマスター
public class MasterCueSheet : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public string name;
		public string unique_category;
		public string common_category;
	}
}
