/*
 * Defines Unity ScriptableObject tables that each keep their rows as a public list of a nested
 * serializable Param class, whose public fields are the columns. No type here has methods, so
 * there is no lookup, validation or parsing. Callers index or scan the param list themselves, and
 * any text field holding several values stays one unsplit string. Unity's serializer saves and
 * restores the rows by field name, so saved asset data and these declarations must change
 * together. Every row carries an int id next to its table-specific keys, and nothing checks either
 * for uniqueness.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each table in this file follows the same shape: a ScriptableObject with one list field named
/// param. Unity serializes that public list into the asset, so a table's whole content lives in
/// that one list.
/// </summary>
public class MasterScenario : ScriptableObject
{
	/// <summary>
	/// Unity serializes a custom class held in a list only if it is marked Serializable. Without
	/// this attribute the rows would not be saved or restored with the asset.
	/// </summary>
	[Serializable]
	public class Param
	{
		/// <summary>
		/// A plain int, so a default-constructed row has 0 here. Neither this id nor scenario_id is
		/// checked for duplicates, and a list can hold repeats.
		/// </summary>
		public int id;

		public int scenario_id;

		public string scenario_name;

		public string title;
	}

	/// <summary>
	/// The initializer gives a newly created instance an empty list rather than null. Rows keep
	/// their serialized order, and finding one by a key means scanning the list, because no
	/// dictionary or index is built.
	/// </summary>
	public List<MasterScenario.Param> param = new List<MasterScenario.Param>();
}

public class MasterScenarioBattle : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int event_id;

		public int scenario_id;

		public int end_scenario_id;

		/// <summary>
		/// Like every numeric column here, this is stored as given. Nothing clamps it or checks
		/// that end_scenario_id refers to a row of MasterScenario.
		/// </summary>
		public int end_battle_turn;
	}

	public List<MasterScenarioBattle.Param> param = new List<MasterScenarioBattle.Param>();
}

public class MasterScenarioGuide : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int progress_id;

		public int scenario_id;
	}

	public List<MasterScenarioGuide.Param> param = new List<MasterScenarioGuide.Param>();
}

public class MasterSe : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int se_id;

		/// <summary>
		/// The path and name columns are stored as raw strings. This type neither loads nor checks
		/// the asset they might point to.
		/// </summary>
		public string path;

		public string name;
	}

	public List<MasterSe.Param> param = new List<MasterSe.Param>();
}

public class MasterSkill : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int skill_id;

		public string name;

		public string hira_name;

		public string short_desc;

		public int priority;

		public int icon_id;

		public int skill_level;

		public int need_sp;

		public int base_skill_type;

		public int type;

		public int base_magic_type;

		/// <summary>
		/// A single string even though the name is plural. This type does not split it into
		/// separate ids, so any separator format is set by whatever reads the field.
		/// </summary>
		public string status_effect_ids;

		public int special_effect;

		public int distance;

		public int element_attribute;

		public int bounds;

		/// <summary>
		/// The columns mix types. rate and spell_magnification are float, while value, min_value
		/// and max_value are int, so arithmetic that combines them promotes the ints to float in
		/// C#.
		/// </summary>
		public float rate;

		public int value_type;

		public int value;

		/// <summary>
		/// Nothing keeps min_value at or below max_value, or min_intelligence at or below
		/// max_intelligence. A row can hold any pair of ints.
		/// </summary>
		public int min_value;

		public int max_value;

		public int value_range;

		public int min_intelligence;

		public int max_intelligence;

		public float spell_magnification;

		public int plus_value;

		/// <summary>
		/// Stored as a string rather than an int. A numeric reading of it would need parsing, which
		/// this type does not do.
		/// </summary>
		public string hit_count;

		public string other_effects;

		public string other_value_type;

		public string other_value;
	}

	public List<MasterSkill.Param> param = new List<MasterSkill.Param>();
}

public class MasterSkillEffect : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int skill_effect_id;

		public string simplicity_description;

		public int kind;

		public int value_type;

		public int value;

		public int turn;

		public string effect;

		public int rate;
	}

	public List<MasterSkillEffect.Param> param = new List<MasterSkillEffect.Param>();
}

public class MasterSkillSettings : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int skill_id;

		public string spell_effect_name;

		public string start_effect_names;

		public string move_effect_names;

		public string end_effect_names;

		public string camera_name;

		/// <summary>
		/// field_darkness and head_following are real bools, unlike the int flag columns in other
		/// tables. Unity stores them as true or false only.
		/// </summary>
		public bool field_darkness;

		public bool head_following;

		/// <summary>
		/// Each *_types, *_names and *_frames column is one string. Parallel values, such as
		/// start_create_types alongside start_view_frames, are not kept aligned by this type.
		/// </summary>
		public string start_create_types;

		public int start_angle_type;

		public string move_create_types;

		public int move_angle_type;

		public string move_target_types;

		public string end_create_types;

		public int end_angle_type;

		public string move_types;

		public string end_types;

		public int multiple_type;

		public string start_view_frames;

		public string move_view_frames;

		public string move_start_frames;

		public string move_frames;

		public string end_view_frames;

		/// <summary>
		/// end_shift_frame is a float, while the other frame columns in this row are strings. A
		/// single fractional value can therefore be stored here directly.
		/// </summary>
		public float end_shift_frame;

		public string hit_effect_name;

		public int hit_type;

		public int pos_type;

		public float image_scale;

		public string image_name;
	}

	public List<MasterSkillSettings.Param> param = new List<MasterSkillSettings.Param>();
}

public class MasterSphere : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int sphere_id;

		public int status_type;

		public int up_type;

		public int ability_type;

		public int ability_id;

		/// <summary>
		/// The ten item counts are separate fields rather than an array. Supporting an eleventh
		/// count means adding a new field, and code that loops over them has to name each field.
		/// </summary>
		public int item_count_1;

		public int item_count_2;

		public int item_count_3;

		public int item_count_4;

		public int item_count_5;

		public int item_count_6;

		public int item_count_7;

		public int item_count_8;

		public int item_count_9;

		public int item_count_10;

		/// <summary>
		/// An int flag rather than a bool, so it can hold values other than 0 and 1. The type gives
		/// those values no meaning.
		/// </summary>
		public int is_hide;

		public int add_ability_case_num;

		public int zeny;
	}

	public List<MasterSphere.Param> param = new List<MasterSphere.Param>();
}

public class MasterSphereBoard : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int board_id;

		public int open_type;

		public int honeycomb_id;

		public int sphere_id;

		public int gold;
	}

	public List<MasterSphereBoard.Param> param = new List<MasterSphereBoard.Param>();
}

public class MasterSphereHoneyCombMap : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int honeycomb_id;

		public int board_id;

		/// <summary>
		/// honeycomb_id is an int, but next_honeycomb_id is a string. This lets one field hold more
		/// than one value, at the cost of parsing it wherever it is read.
		/// </summary>
		public string next_honeycomb_id;
	}

	public List<MasterSphereHoneyCombMap.Param> param = new List<MasterSphereHoneyCombMap.Param>();
}

public class MasterStatusAbility : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int ability_id;

		public string name;

		public string short_desc;

		public int up_type;

		public int rarity;

		public int hp;

		public int sp;

		public int power;

		public int defence;

		public int intelligence;

		public int speed;

		public int critical_rate;

		/// <summary>
		/// The resistances in this table are int. MasterTrustStatus and MasterUnit store
		/// resistances as float, so code that combines the tables converts between the two types.
		/// </summary>
		public int fire_resistant;

		public int water_resistant;

		public int wind_resistant;

		public int earth_resistant;

		public int light_resistant;

		public int dark_resistant;

		public int poison_resistant;

		public int darkness_resistant;

		public int silence_resistant;

		public int sleep_resistant;

		public int fog_resistant;

		public int paralyze_resistant;

		public int sickness_resistant;

		public int slow_resistant;

		public int poison_rate;

		public int darkness_rate;

		public int silence_rate;

		public int sleep_rate;

		public int fog_rate;

		public int paralyze_rate;

		public int sickness_rate;

		public int slow_rate;
	}

	public List<MasterStatusAbility.Param> param = new List<MasterStatusAbility.Param>();
}

public class MasterStatusEffect : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int status_effect_id;

		public string name;

		public string short_desc;

		public string long_desc;

		public int kind;

		public int stage;

		public int min_value;

		public int value;

		public int value_type;

		public int range;

		public int min_turn;

		public int turn;

		public float rate;

		public string effect_names;

		public string sub_effect_names;

		public string window_effect_name;

		/// <summary>
		/// icon_id is a string here but an int in MasterSkill and MasterTicket. Values cannot be
		/// compared or passed across those tables without a conversion.
		/// </summary>
		public string icon_id;
	}

	public List<MasterStatusEffect.Param> param = new List<MasterStatusEffect.Param>();
}

public class MasterStoryVoice : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public string chara_name;

		public string cue_sheet_name;
	}

	public List<MasterStoryVoice.Param> param = new List<MasterStoryVoice.Param>();
}

public class MasterTicker : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int ticker_type;

		public int ticker_id;

		public string title;

		/// <summary>
		/// started_at and ended_at are 32-bit ints. Any time value stored here must fit the int
		/// range, from -2147483648 to 2147483647.
		/// </summary>
		public int started_at;

		public int ended_at;
	}

	public List<MasterTicker.Param> param = new List<MasterTicker.Param>();
}

public class MasterTicket : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int item_type;

		public int item_id;

		public int ticket_type;

		public int icon_id;

		public int rarity;

		public string name;

		public string hira_name;

		public string desc;
	}

	public List<MasterTicket.Param> param = new List<MasterTicket.Param>();
}

public class MasterTrophyCondition : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int trophy_id;

		public int mission_id;

		public int condition_type;

		public int value;

		public int ability_type;
	}

	public List<MasterTrophyCondition.Param> param = new List<MasterTrophyCondition.Param>();
}

public class MasterTrophyReward : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int trophy_id;

		public int mission_id;

		public int item_type;

		public int item_id;

		public int item_count;

		public int is_icon;

		/// <summary>
		/// present_type is a string, while present_id beside it is an int. Matching this column
		/// against int type columns in other tables requires a conversion.
		/// </summary>
		public string present_type;

		public int present_id;

		public string any_items_name;
	}

	public List<MasterTrophyReward.Param> param = new List<MasterTrophyReward.Param>();
}

public class MasterTrophyType : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int type;

		public string desc;
	}

	public List<MasterTrophyType.Param> param = new List<MasterTrophyType.Param>();
}

public class MasterTrustAccessory : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int accessory_id;

		public int ability_type;

		public int ability_id;
	}

	public List<MasterTrustAccessory.Param> param = new List<MasterTrustAccessory.Param>();
}

public class MasterTrustStatus : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int status_type;

		public int up_type;

		public int hp;

		public int sp;

		public int power;

		public int defence;

		public int intelligence;

		public int speed;

		/// <summary>
		/// The float resistances include attack, spell, bless and death entries that
		/// MasterStatusAbility lacks. Copying one table's resistances into the other does not map
		/// field for field.
		/// </summary>
		public float fire_resistant;

		public float water_resistant;

		public float wind_resistant;

		public float earth_resistant;

		public float light_resistant;

		public float dark_resistant;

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

	public List<MasterTrustStatus.Param> param = new List<MasterTrustStatus.Param>();
}

public class MasterTrustUnit : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int unit_id;

		public int ability_type;

		public int ability_id;
	}

	public List<MasterTrustUnit.Param> param = new List<MasterTrustUnit.Param>();
}

public class MasterTutorialData : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int tutorial_progress_id;

		public string processing_type;

		/// <summary>
		/// A float, so fractional positions are kept exactly as serialized. Nothing here bounds its
		/// range.
		/// </summary>
		public float text_window_position;

		public string text;
	}

	public List<MasterTutorialData.Param> param = new List<MasterTutorialData.Param>();
}

public class MasterUnit : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int unit_id;

		public string name;

		public int unit_guide_type;

		public string short_desc;

		public string long_desc;

		public int group_id;

		public int max_level;

		public int rarity;

		public int is_premium;

		public float job_mod;

		public int experience_type;

		public int grow_type;

		public int brood;

		public int elements;

		public int ai_type;

		public int unit_type;

		public float unit_size;

		public int unit_level_type;

		public int cost;

		public int attack_type;

		/// <summary>
		/// The unit's abilities sit in one string. Turning it into ability ids, for example
		/// matching MasterStatusAbility.ability_id, happens outside this type.
		/// </summary>
		public string default_abilities;

		public int evolution_resource_group_id;

		public int sphere_board_id;

		public int sale_base_price_type;

		public int sale_type;

		public int comp_source_base_price_type;

		public int comp_material_base_price_type;

		public int comp_exp_material_type;

		public int comp_gold_source_type;

		public int comp_gold_material_type;

		public int comp_gold_item_type;

		public int evo_price_type;

		public int open_sphere_type;

		public int default_ability_case;

		/// <summary>
		/// The min_* and max_* stat pairs are independent ints. Nothing checks that min_hp is at
		/// most max_hp, and the same holds for the other stats, including min_happiness, which has
		/// no max counterpart.
		/// </summary>
		public int min_hp;

		public int min_sp;

		public int min_power;

		public int min_defence;

		public int min_intelligence;

		public int min_speed;

		public int min_happiness;

		public int max_hp;

		public int max_sp;

		public int max_power;

		public int max_defence;

		public int max_intelligence;

		public int max_speed;

		public float fire_resistant;

		public float water_resistant;

		public float wind_resistant;

		public float earth_resistant;

		public float light_resistant;

		public float dark_resistant;

		/// <summary>
		/// non_resistant appears only in this table's resistance set. MasterTrustStatus and
		/// MasterStatusAbility have no such field.
		/// </summary>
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

		public int trust_status_type;

		public int exc_point_type;

		public string hira_name;

		public float critical;
	}

	public List<MasterUnit.Param> param = new List<MasterUnit.Param>();
}

public class MasterUnitAiStyle : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int ai_type;

		/// <summary>
		/// These rates are independent floats. Nothing normalizes them or requires them to add up
		/// to any total, so a row can hold 0.5, 0.5 and 0.5.
		/// </summary>
		public float normal_rate;

		public float guard_rate;

		public float attack_skill_rate;

		public float recovery_skill_rate;

		public float buff_skill_rate;

		public float de_buff_skill_rate;

		public float absorption_skill_rate;

		public float scapegoat_skill_rate;
	}

	public List<MasterUnitAiStyle.Param> param = new List<MasterUnitAiStyle.Param>();
}

public class MasterUnitBoss : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int unit_id;

		public string long_desc;
	}

	public List<MasterUnitBoss.Param> param = new List<MasterUnitBoss.Param>();
}

public class MasterUnitCompMkBaseValue : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int unit_id;

		/// <summary>
		/// Keyed only by unit_id and id. Like every table here, a unit with no row is simply
		/// missing from the list rather than defaulted.
		/// </summary>
		public int base_value;
	}

	public List<MasterUnitCompMkBaseValue.Param> param = new List<MasterUnitCompMkBaseValue.Param>();
}

public class MasterUnitEvolutionPrice : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int rarity;

		public int price;
	}

	public List<MasterUnitEvolutionPrice.Param> param = new List<MasterUnitEvolutionPrice.Param>();
}

public class MasterUnitSaleByGk : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int unit_id;

		public int price;
	}

	public List<MasterUnitSaleByGk.Param> param = new List<MasterUnitSaleByGk.Param>();
}

public class MasterUnitSalePrice : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int rarity;

		public int base_price;
	}

	public List<MasterUnitSalePrice.Param> param = new List<MasterUnitSalePrice.Param>();
}

public class MasterUnitSaleTypeMod : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int unit_type;

		public float type_mod;
	}

	public List<MasterUnitSaleTypeMod.Param> param = new List<MasterUnitSaleTypeMod.Param>();
}

public class MasterUnitSameElementsRate : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		/// <summary>
		/// The only column apart from id, so a row can be found only by id or by its position in
		/// the list.
		/// </summary>
		public float rate;
	}

	public List<MasterUnitSameElementsRate.Param> param = new List<MasterUnitSameElementsRate.Param>();
}

public class MasterUnitSphereBoard : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int unit_group_id;

		public int board_id;

		public int open_type;

		public int honeycomb_id;

		public int sphere_id;

		public int gold;

		/// <summary>
		/// Unlike MasterSphereBoard, which has the same board, honeycomb, sphere and gold columns,
		/// this table adds use_items as a free-form string and keys rows by unit_group_id.
		/// </summary>
		public string use_items;
	}

	public List<MasterUnitSphereBoard.Param> param = new List<MasterUnitSphereBoard.Param>();
}

public class MasterUpgradedTrustItemForUnit : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int item_type;

		public int item_id;

		public int range_type;

		public int target_ability_type;

		public int target_ability_id;

		public int value;

		public int rarity;

		public string name;

		public string short_desc;

		public string hira_name;
	}

	public List<MasterUpgradedTrustItemForUnit.Param> param = new List<MasterUpgradedTrustItemForUnit.Param>();
}

public class MasterUserLpMap : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int level;

		public int lp;
	}

	public List<MasterUserLpMap.Param> param = new List<MasterUserLpMap.Param>();
}

public class MasterVoice : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int voice_id;

		public string path;

		public string name;
	}

	public List<MasterVoice.Param> param = new List<MasterVoice.Param>();
}

public class MasterVoiceGuide : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		/// <summary>
		/// cue_name is an int here but a string in MasterWorldMapBgm. The two columns cannot be
		/// compared without converting one of them.
		/// </summary>
		public int cue_name;

		public string voice_name;
	}

	public List<MasterVoiceGuide.Param> param = new List<MasterVoiceGuide.Param>();
}

public class MasterWave : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int event_id;

		public int world_id;

		public int dungeon_id;

		public int quest_id;

		public int wave_id;

		public int is_boss_battle;

		/// <summary>
		/// The condition is stored as free text. This type does not interpret it, so its syntax is
		/// fixed wherever it is read.
		/// </summary>
		public string cond;
	}

	public List<MasterWave.Param> param = new List<MasterWave.Param>();
}

public class MasterWeeklyEventIds : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		/// <summary>
		/// Each row holds a single event_id. The list order is the order the rows were serialized
		/// in, and duplicates are kept.
		/// </summary>
		public int event_id;
	}

	public List<MasterWeeklyEventIds.Param> param = new List<MasterWeeklyEventIds.Param>();
}

public class MasterWinCondition : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int event_id;

		public int world_id;

		public int dungeon_id;

		public int quest_id;

		public int condition_type;
	}

	public List<MasterWinCondition.Param> param = new List<MasterWinCondition.Param>();
}

public class MasterWorld : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int event_id;

		public int world_id;

		public string name;

		public string short_desc;

		public string long_desc;
	}

	public List<MasterWorld.Param> param = new List<MasterWorld.Param>();
}

public class MasterWorldMapBgm : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int event_id;

		public int age_id;

		/// <summary>
		/// A string cue name, keyed together by event_id and age_id. Nothing checks that a pair of
		/// those keys appears only once.
		/// </summary>
		public string cue_name;
	}

	public List<MasterWorldMapBgm.Param> param = new List<MasterWorldMapBgm.Param>();
}

public class MasterWorldScenario : ScriptableObject
{
	[Serializable]
	public class Param
	{
		public int id;

		public int event_id;

		public int world_id;

		public int scenario_id;

		/// <summary>
		/// view_type is stored as a raw int next to the event, world and scenario keys. This type
		/// attaches no meaning to its values.
		/// </summary>
		public int view_type;
	}

	public List<MasterWorldScenario.Param> param = new List<MasterWorldScenario.Param>();
}
