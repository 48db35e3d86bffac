/*
 * Stores accessory master data as a Unity ScriptableObject asset whose one serialized list holds a
 * Param row per entry. Each row mixes display text, int codes and ids, and stat and resistance
 * values. The class has no lookup, so callers search the list themselves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アクセサリーマスター
public class MasterAccessory : ScriptableObject
{
	public List<Param> param = new List<Param>();

	/// <summary>
	/// Unity saves the Param rows inside the asset only because of [Serializable]; without it the
	/// list would not be serialized.
	/// </summary>
	[Serializable]
	public class Param
	{
		public int id;
		public int accessory_id;
		public string name;
		public string hira_name;
		public string short_desc;
		public string long_desc;
		public int build_type;
		public int wepons_type;
		public int max_level;
		public int rarity;
		public int experience_type;
		public float job_mod;
		public int grow_type;
		public int comp_exp_material_type;
		public int comp_source_base_price_type;
		public int comp_gold_source_type;
		public int comp_material_base_price_type;
		public int comp_gold_material_type;
		public int sale_base_price_type;
		public int sale_type;
		public int evo_price_type;
		public int level_type;
		public int level_cap_type;
		public int sphere_board_id;
		public int passive_skill_id;
		/// <summary>
		/// Seven stats come as min_ then max_ int pairs: hp, sp, power, intelligence, defence,
		/// speed and happiness.
		/// </summary>
		public int min_hp;
		public int min_sp;
		public int min_power;
		public int min_intelligence;
		public int min_defence;
		public int min_speed;
		public int min_happiness;
		public int max_hp;
		public int max_sp;
		public int max_power;
		public int max_intelligence;
		public int max_defence;
		public int max_speed;
		public int max_happiness;
		/// <summary>
		/// Resistances are floats, unlike the int stats, with one field each per element, status
		/// effect and attack kind.
		/// </summary>
		public float fire_resistant;
		public float water_resistant;
		public float wind_resistant;
		public float earth_resistant;
		public float light_resistant;
		public float dark_resistant;
		public float non_resistant;
		public float poison_resistant;
		public float darkness_resistant;
		public float sleep_resistant;
		public float silence_resistant;
		public float paralyze_resistant;
		public float fog_resistant;
		public float attack_resistant;
		public float spell_resistant;
		public float bless_resistant;
		public float death_resistant;
		public int trust_status_type;
		public int exc_point_type;
	}
}
