/*
 * ScriptableObject asset of serializable battle item rows combining display text, rarity, effect
 * type, bounds and value fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//バトルアイテムマスター
public class MasterBattleItem : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int item_type;
		public int item_id;
		public string name;
		public string hira_name;
		public string short_desc;
		public string long_desc;
		public int rarity;
		public int effect_type;
		public int bounds;
		/// <summary>
		/// Several lists of ids and names, such as status_effect_ids, effect_names and
		/// effect_position, are kept as single strings rather than lists.
		/// </summary>
		public string status_effect_ids;
		public int value;
		public int value_type;
		/// <summary>特殊効果区分</summary>
		public int special_effect;
		/// <summary>属性</summary>
		public int element_attribute;
		/// <summary>効果名</summary>
		public string effect_names;
		public string effect_position;
		/// <summary>装備終了上限</summary>
		public int set_limit_num;
	}
}
