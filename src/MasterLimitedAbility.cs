/*
 * Stores limited ability rows, giving a use count for each pair of limited_id and ability_id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//回数制限アビリティマスター
public class MasterLimitedAbility : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int limited_id;
		public int ability_id;
		public int use_count;
	}
}
