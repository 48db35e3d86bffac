/*
 * Holds a player's whole state as public fields, with no methods or checks of its own. Lists stay
 * null until a caller assigns them. Many sections are raw strings that callers must parse
 * themselves. Lookup tables are split into a list of int keys and a separate list of values, with
 * arena variants kept apart.
 */
using System.Collections.Generic;

public class PlayerInfo {
	public int status;
	public UserData user;
	public string user_unit;
	public string user_accessory;
	public List<ReqEditGroup> edit_group;
	public List<BattleItem> battle_item;

	public List<TrophyProgress> trophy_progress;
	public List<WorldScenarioProgress> world_scenario_progress;
	public List<DungeonScenarioProgress> dungeon_scenario_progress;
	public List<QuestScenarioProgress> quest_scenario_progress;
	public string item_box_info;
	public List<ResAbilityBoxInfo> skill_box_info;
	public string unit_guide;
	public string monster_unit_guide;
	public string accessory_guide;
	public string item_guide;
	public string skill_guide;
	public string execute_time_by_gacha_id;
	/// <summary>
	/// Gacha ids are stored as byte, so each one must fall between 0 and 255.
	/// </summary>
	public List<byte> enable_gacha_ids;
	public List<byte> gacha;
	public string newest_version;
	public List<RespBattleResult> respBattleResult;
	/// <summary>
	/// Paired with setting_accessory_values; nothing here keeps the two lists the same length.
	/// </summary>
	public List<int> setting_accessory_keys;
	public List<ResSetAcceIds> setting_accessory_values;
	public List<int> setting_accessory_keys_for_arena;
	public List<ResSetAcceIds> setting_accessory_values_for_arena;
	public int notification_num_of_present;
	public int notification_num_of_info;
	public int notification_num_of_friend;
	public string event_progress_status;
	public string buyable_shop_list;
	public string enterable_quest_list;
	public string recipe;
	public string arena_received_class_reward;
	public string arena_status;
	public string arena_honor_progress_status;
	public List<int> learn_skill_keys;
	public List<ResLearnSkillValues> learn_skill_values;
	public List<int> learn_accessory_skill_keys;
	public List<ResLearnSkillValues> learn_accessory_skill_values;
	public List<int> setting_skill_keys;
	public List<ResSettingSkillValues> setting_skill_values;
	public List<int> setting_skill_keys_for_arena;
	public List<ResSettingSkillValues> setting_skill_values_for_arena;
	/// <summary>
	/// Same key list and value list split as above, applied to sphere progress.
	/// </summary>
	public List<int> sphere_progress_keys;
	public List<ResLearnSphereValues> sphere_progress_values;
	public List<int> accessory_sphere_progress_keys;
	public List<ResLearnSphereValues> accessory_sphere_progress_values;
	public List<LearnSphere> sphere;
	public List<LearnAcceSphere> accessory_sphere;
	public string mission;
	public string honor;

	public string login_bonus;
	public string event_period;
	public string user_quest;

	/// <summary>
	/// Stored as a byte, so only values 0 to 255 fit.
	/// </summary>
	public byte battle_session_type;
	public MyPageEffectInfo mypage;
}
