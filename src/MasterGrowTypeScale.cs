/*
 * Stores one float scale per grow type in a serialized list of rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//成長タイプ　曲線指数マスター
public class MasterGrowTypeScale : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int grow_type;
		public float scale;
	}
}
