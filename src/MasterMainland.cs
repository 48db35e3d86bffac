/*
 * ScriptableObject asset that keeps a serialized list of rows, each pairing an id with a
 * mainland_id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//大陸マスター
public class MasterMainland : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int mainland_id;
	}
}
