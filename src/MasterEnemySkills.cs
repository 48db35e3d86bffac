/*
 * Stores enemy skill rows in a Unity asset, linking a unit and status id pair to a skill id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//敵スキルマスター
public class MasterEnemySkills : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int unit_id;
		public int status_id;
		public int skill_id;
		public int ability_type;
		/// <summary>
		/// is_active and rate are plain ints, not bools or floats.
		/// </summary>
		public int is_active;
		public int rate;
	}
}
