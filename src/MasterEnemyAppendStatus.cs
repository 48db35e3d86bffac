/*
 * Keeps extra enemy status rows in a Unity asset; each row is keyed by a unit id and a status id,
 * and carries whole-number stats followed by fractional values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//敵追加ステータスマスター
public class MasterEnemyAppendStatus : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int unit_id;
		public int status_id;
		public int hp;
		public int sp;
		public int power;
		public int defence;
		public int intelligence;
		public int speed;
		public int avoidance;
		/// <summary>
		/// From here down every field is a float, so rates and resistances can hold fractions,
		/// unlike the integer stats above.
		/// </summary>
		public float critical;
		public float happiness;
		public float fire_resistant;
		public float water_resistant;
		public float wind_resistant;
		public float earth_resistant;
		public float light_resistant;
		public float dark_resistant;
		public float non_resistant;
		public float poison_resistant;
		public float darkness_resistant;
		public float silence_resistant;
		public float sleep_resistant;
		public float fog_resistant;
		public float paralyze_resistant;
		public float attack_resistant;
		public float spell_resistant;
		public float bless_resistant;
		public float death_resistant;
	}
}
