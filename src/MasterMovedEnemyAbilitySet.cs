/*
 * ScriptableObject asset that lists rows tying a unit_id and ai_type to a moved_status_id under a
 * string cond.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//敵行動変化マスター
public class MasterMovedEnemyAbilitySet : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int unit_id;
		public int ai_type;
		public int moved_status_id;
		public string cond;
	}
}
