/*
 * ScriptableObject asset that lists passive ability rows: names, rarity and icon, descriptions,
 * invoke and effect types, a condition, and effect data kept as strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//パッシブアビリティマスター
public class MasterPassiveAbility : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int ability_id;
		public string name;
		public string hira_name;
		public int rarity;
		public int icon_id;
		public string short_desc;
		public string long_desc;
		/// <summary>
		/// The PassiveTypes summary ties invoke_type to InvokeType and effect_type to AbilityTypes;
		/// both enums start at 1.
		/// </summary>
		public int invoke_type;
		public int effect_type;
		public int coverage;
		public int condition_type;
		public float condition_value;
		public int condition_point;
		public string status_types;
		public string value_types;
		public string value_list;
		public string status_effect_ids;
		public int other_type;
		public float other_rate;
	}
}
