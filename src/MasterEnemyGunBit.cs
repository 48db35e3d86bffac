/*
 * Stores enemy rows that tie a unit id to an ai type, an ability type and id, and a condition
 * string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//敵ガンビットマスター
public class MasterEnemyGunBit : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int unit_id;
		public int ai_type;
		public int ability_type;
		public int ability_id;
		public string cond;
	}
}
