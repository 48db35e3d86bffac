/*
 * ScriptableObject asset that keeps a serialized list of rows, each pairing an id with an age_id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//マップアイコンマスター
public class MasterMapIcon : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int age_id;
	}
}
