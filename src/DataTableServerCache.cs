/*
 * Plain data classes for the server API: Req types are request bodies and Res or Resp types are
 * response bodies. AuthenticateEntryWindow shows the path: it builds a request object, turns it
 * into JSON with JsonUtility.ToJson inside the body delegate of NetworkManager.PostConnect, and
 * gets back the response class named as the type argument. Field names act as the JSON keys, so
 * renaming a field or changing its type changes the wire format. None of these classes hold logic;
 * they only carry values between the game and the server.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Body with only the user ID, unlike most classes here it carries no Serializable attribute.
/// </summary>
public class ReqUserId
{
	public uint user_id;
}

/// <summary>
/// Both flags are int fields, so they go over the wire as numbers, not as JSON booleans.
/// </summary>
[System.Serializable]
public class ReqUpdateVersion {
	public uint user_id;
	public int is_app;
	public int is_asset;
}

/// <summary>
/// is_msgp is a byte here but an int in the battle requests below; each class keeps its own type.
/// </summary>
[System.Serializable]
public class ReqPlayerInfo
{
	public uint user_id;
	public byte is_msgp;
	public string adid;
}

/// <summary>
/// The target is named by its unique unit ID, and the materials are listed as separate unit IDs.
/// </summary>
[System.Serializable]
public class ReqEvolutionUnit
{
	public uint user_id;
	public int target_unique_unit_id;
	public List<int> unit_ids_for_material;
}

/// <summary>
/// gacha_id is a byte, the same element type as enable_gacha_ids in ResGachaExecute and
/// ResUpdateGameData, so IDs range from 0 to 255.
/// </summary>
[System.Serializable]
public class ReqGachaExecute
{
	public uint user_id;
	public byte gacha_id;
}

/// <summary>
/// Several missions can be marked done in one request.
/// </summary>
[System.Serializable]
public class ReqMissionDone
{
	public uint user_id;
	public uint[] missions;
}

/// <summary>
/// party_member holds raw uint IDs, while the matching response returns party_member as a single
/// string.
/// </summary>
[System.Serializable]
public class ReqAppearEnemysAndItems
{
    public int room_id;
	public uint user_id;
	public int event_id;
	public int world_id;
	public int dungeon_id;
	public int quest_id;
	public int is_msgp;
    public uint friend_id;
    public uint[] party_member;
}

/// <summary>
/// Same quest keys as ReqAppearEnemysAndItems, without the room, friend and party fields.
/// </summary>
[System.Serializable]
public class ReqEnemysOnly
{
    public uint user_id;
    public int event_id;
    public int world_id;
    public int dungeon_id;
    public int quest_id;
    public int is_msgp;
}

/// <summary>
/// The flags are int fields, and log is a string, so any structured battle log has to be turned
/// into text before it is placed here.
/// </summary>
[System.Serializable]
public class ReqBattleResult
{
    public int is_msgp;
    public uint user_id;
    public int event_id;
    public int world_id;
    public int dungeon_id;
    public int quest_id;
    public int is_clear;
    public int is_down;
    public int is_continue;
    public int sum_turn_num;
    public int sum_action_num;
    public string log;
    public int room_id;
    public int status_tips;
}

/// <summary>
/// One action in a battle: it records who acted, who received it, the damage, and HP and SP before
/// and after on both sides.
/// </summary>
[System.Serializable]
public class ButtleLog
{
    public int wave_id;
    public int turn_id;
    public int action_count_id;
    public int action_type_id;
    public int is_enemy;
    public uint active_user_id;
    public int active_unique_unit_id;
    public int active_unit_id;
    public uint receive_user_id;
    public int receive_unique_unit_id;
    public int receive_unit_id;
    public int damage;
    public int before_active_unit_hp;
    public int after_active_unit_hp;
    public int before_active_unit_sp;
    public int after_active_unit_sp;
    public int before_received_unit_hp;
    public int after_received_unit_hp;
    public int before_received_unit_sp;
    public int after_received_unit_sp;
    public int skill_id;
    public int skill_type;
    public int item_type;
    public int item_id;
    public int is_normal;
}

/// <summary>
/// Unlike ReqBattleResult, the arena log is a list of objects, each holding a user ID and an int
/// array of units.
/// </summary>
[System.Serializable]
public class ReqBattleResultArena
{
    public uint user_id;
    public List<BattleLogArena> log;
}

[System.Serializable]
public class BattleLogArena
{
    public uint user_id;
    public int[] units;
}

[System.Serializable]
public class ReqBattleRetireArena
{
    public uint user_id;
    public string options;
}

/// <summary>
/// user_id is a long here, while most requests use uint.
/// </summary>
[System.Serializable]
public class ReqSgReduceStone
{
    public long user_id;
	public int reduce_type;

}

/// <summary>
/// options and log are strings, and self and type are plain ints.
/// </summary>
[System.Serializable]
public class ReqBattleRetire {
	public long user_id;
	public string options;
	public int self;
	public int type;
	public string log;

}

[System.Serializable]
public class ReqCheckBattleSession
{
    public uint user_id;
}

/// <summary>
/// Carries several user IDs and no single sender ID.
/// </summary>
[System.Serializable]
public class ReqArenaBattleInfo
{
    public uint[] user_ids;
}

[System.Serializable]
public class ReqTutorialStatus
{
	public uint user_id;
	public int tutorial_status;

}

/// <summary>
/// The store product ID and its receipt text are sent as strings.
/// </summary>
[System.Serializable]
public class ReqAddStone {
	public uint user_id;
	public string product_id;
	public string receipt;

}

/// <summary>
/// Matches ReqShopCheckPackage with an added receipt; the check request sends only the package type
/// and ID.
/// </summary>
[System.Serializable]
public class ReqShopPackage {
	public uint user_id;
	public string package_type;
	public int package_id;
	public string receipt;
}

[System.Serializable]
public class ReqShopCheckPackage {
	public uint user_id;
	public string package_type;
	public int package_id;
}


[System.Serializable]
public class ReqLoginBonusExecute
{
	public uint user_id;
	public int box_id;
}

[System.Serializable]
public class ReqFriendStatus
{
	public uint user_id;
	public List<uint> friend_ids;
}

[System.Serializable]
public class ReqRoomCreate
{
	public uint user_id;
}

[System.Serializable]
public class ReqRoomClose
{
	public uint user_id;
	public int room_id;
}

/// <summary>
/// Sends a guid and a refresh_token; ResAuthenticateUpdate returns a user ID, a token and a new
/// refresh_token.
/// </summary>
[System.Serializable]
public class ReqAuthenticateUpdate
{
	public uint user_id;
	public string guid;
	public string refresh_token;
}

[System.Serializable]
public class ReqEnterableQuest
{
	public uint user_id;
}

[System.Serializable]
public class ReqOpenWeekly
{
	public uint user_id;
	public int event_id;
}

[System.Serializable]
public class ReqUpdateEventPeriod
{
	public uint user_id;
}

[System.Serializable]
public class ReqRaidTop
{
    public uint user_id;
    public int event_id;
}
[System.Serializable]
public class ReqRaidRanking
{
	public uint user_id;
	public int event_id;
}

/// <summary>
/// Error shape passed to the failure handler of PostConnect, as in AuthenticateEntryWindow, where
/// only the guard is reset.
/// </summary>
[System.Serializable]
public class ResStatus
{
	public int status;
	public MsgError error;
}

[System.Serializable]
public class MsgError
{
	public string message;
	public int code;
}

[System.Serializable]
public class ResSetAcceIds
{
	public List<int> unique_accessory_ids;
}

/// <summary>
/// Nearly every field is a string, so each value has to be parsed on its own before use; only
/// enable_gacha_ids comes as a typed list.
/// </summary>
[System.Serializable]
public class ResUpdateGameData
{
	public string server_at;
	public string mission_values;
	public string new_missions;
	public string item_guide;
	public string unit_guide;
	public string accessory_guide;
	public string skill_guide;
	public string monster_unit_guide;
	public string honor;
	public string stamina;
	public string notification_num_of_info;
	public string notification_num_of_present;
	public string notification_num_of_friend;

	public string event_period;
	public List<byte>enable_gacha_ids;
}

[System.Serializable]
public class MyPageEffectInfo {
	public int id;
	public string filename;
	public string effect;
}

/// <summary>
/// The IDs here are Int64, wider than the ushort IDs in the progress classes below.
/// </summary>
[System.Serializable]
public class AppearanceEnemyUnit
{
	public Int64 world_id;
	public Int64 dungeon_id;
	public Int64 quest_id;
	public List<Int64> unit_ids;
}

/// <summary>
/// Ties one win condition code, kept in a byte, to a world, dungeon and quest.
/// </summary>
[System.Serializable]
public class QuestWinCondition {	//適宜いじっても良い
	public ushort world_id;		//　大陸ＩＤ
	public ushort dungeon_id;	//	ダンジョンＩＤ
	public ushort quest_id;		//	クエストＩＤ
	public byte condition_type;		//	クリア条件
}

/// <summary>
/// is_read is a byte flag per scenario; the dungeon and world versions below drop the lower key
/// levels.
/// </summary>
[System.Serializable]
public class QuestScenarioProgress {
	public ushort world_id;
	public ushort dungeon_id;
	public ushort quest_id;
	public ushort scenario_id;
	public byte is_read;
}

[System.Serializable]
public class DungeonScenarioProgress {
	public ushort world_id;
	public ushort dungeon_id;
	public ushort scenario_id;
	public byte is_read;
}

[System.Serializable]
public class WorldScenarioProgress {
	public ushort world_id;
	public ushort scenario_id;
	public byte is_read;
}

/// <summary>
/// Holds the owned materials and the needed materials as two lists of EvoItemData, so the two can
/// be compared item by item.
/// </summary>
[System.Serializable]
public class UnitEvolution {
	public int source_unit_id;
	public int evolution_unit_id;
	public List<EvoItemData> has_evolution_materials;
	public List<EvoItemData> need_evolution_materials;
}

[System.Serializable]
public class EvoItemData {
	public int item_type;
	public int item_id;
	public int item_count;
}

/// <summary>
/// The accessory board keeps counts in has_count_4 to 6, while SphereProgressStatus uses
/// has_count_1 to 3.
/// </summary>
[System.Serializable]
public class AccessorySphereProgressStatus {
	public uint id;
	public ushort board_id;
	public uint honeycomb_id;
	public ushort sphere_id;
	public uint unique_accessory_id;
	public ushort accessory_id;
	public byte next_sphere;
	public byte is_clear;
	public short has_count_4;
	public short has_count_5;
	public short has_count_6;
}

[System.Serializable]
public class SphereProgressStatus {
	public uint id;
	public ushort board_id;
	public uint unique_unit_id;
	public ushort unit_id;
	public uint honeycomb_id;
	public ushort sphere_id;
	public byte next_sphere;
	public byte is_clear;
	public short has_count_1;
	public short has_count_2;
	public short has_count_3;
}

/// <summary>
/// Times are Int64 values.
/// </summary>
[System.Serializable]
public class FriendBoxInfo {
	public uint id;
	public uint user_id;		// ログインユーザID
	public string nickname;		//　ユーザ名
	public ushort level;				// ユーザレベル
	public byte status;			//	ステータス
	public Int64 apply_at;
	public Int64 create_time;	//	ＤＢの作成日時
	public Int64 pdate_time;	//	ＤＢの更新日時
}

/// <summary>
/// Owned accessory entry with its level.
/// </summary>
[System.Serializable]
public class AccessoryBoxInfo {
	public uint id;
	public uint user_id;
	public ushort accessory_id;		//	装飾品ＩＤ
	public ushort level;			//	装飾品　 レベル
}

[System.Serializable]
public class UnitBoxInfo {
	public uint id;
	public uint user_id;
	public ushort unit_id;
}

/// <summary>
/// Carries status and error like ResStatus, with enemies and drops grouped by wave.
/// </summary>
public class ResAppearEnemysAndItems
{
	public int status;
	public MsgError error;
	public string party_member;
	public ResWaveEnemys enemies;
	public ResBattleDropItem drop_item;
	public string enterable_quest_list;
}

/// <summary>
/// Waves are ten fixed fields instead of a list or map, so the JSON keys must read wave_1 to
/// wave_10 and a wave with no field has nowhere to go.
/// </summary>
[System.Serializable]
public class ResWaveEnemys
{
	public List<ResEnemy> wave_1;
	public List<ResEnemy> wave_2;
	public List<ResEnemy> wave_3;
	public List<ResEnemy> wave_4;
	public List<ResEnemy> wave_5;
	public List<ResEnemy> wave_6;
	public List<ResEnemy> wave_7;
	public List<ResEnemy> wave_8;
	public List<ResEnemy> wave_9;
	public List<ResEnemy> wave_10;
}

/// <summary>
/// Holds the drops in the same ten-wave layout as ResWaveEnemys.
/// </summary>
[System.Serializable]
public class ResBattleDropItem
{
    public List<ResDropItem> wave_1;
    public List<ResDropItem> wave_2;
    public List<ResDropItem> wave_3;
    public List<ResDropItem> wave_4;
    public List<ResDropItem> wave_5;
    public List<ResDropItem> wave_6;
    public List<ResDropItem> wave_7;
    public List<ResDropItem> wave_8;
    public List<ResDropItem> wave_9;
    public List<ResDropItem> wave_10;
}

/// <summary>
/// Mixes bool fields with int fields such as is_boss and is_model_clear, so the two kinds of flag
/// differ in JSON.
/// </summary>
[System.Serializable]
public class ResEnemy
{
	public int status_id;
	public int is_model_clear;
	public int ai_type;
	public int quest_id;
	public bool is_fixed_value;
	public int wave_id;
	public bool is_enemy_skills;
	public int ez_type;
	public int appearance_id;
	public int dungeon_id;
	public int level;
	public int event_id;
    public int unit_id;
	public int is_boss;
	public int world_id;
	public int give_exp;
	public int give_sz;
	public bool is_trust;
}

[System.Serializable]
public class ResDropItem
{
    public int world_id;
    public int dungeon_id;
    public int quest_id;
    public int wave_id;
    public int item_type;
    public int item_id;
    public int item_count;
    public int appearance_id;
    public int unique_id;
}

/// <summary>
/// unique_ids is one string, not a list, so it has to be split or parsed before use.
/// </summary>
[System.Serializable]
public class RespResultDropItem
{
	public string unique_ids;
	public int item_type;
	public int item_id;
	public int item_count;
	public int is_new;
	public int is_unique;
}

[System.Serializable]
public class RespBattleItem
{
    public int id;
    public int edit_type;
    public int no;
    public int item_id;
    public int item_count;
    public int create_at;
    public int update_at;
}

[System.Serializable]
public class RespEvent
{
	public int progress_id;
	public int is_progress;
}

/// <summary>
/// Battle result payload: it mixes typed lists with string fields such as user_unit,
/// enterable_quest_list and user_quest, and adds raid data.
/// </summary>
[System.Serializable]
public class RespBattleResult
{
	public int status;
	public int give_gold;
	public int give_experience;

	public List<RespTrophy> trophy;
	public RespUserStatus user_status;
	public List<RespUnitStatus> unit_status;
	public List<RespResultDropItem> drop_item;
    public List<RespBattleItem> battle_item_edit;

	public string user_unit;
	public RespEvent event_progress_status;
	public List<RespBattleTrustGet> trust;
    public string enterable_quest_list;
    public string user_quest;
	public List<RespTrustBonusItems> trust_bonus_items;
    public RespRaidBattleResult raid;
    public List<RespRaidPointRewardItem> raid_item;
}

/// <summary>
/// Has the same boss stats as ResRaidTopParam, plus the points before and gained in this battle.
/// </summary>
[System.Serializable]
public class RespRaidBattleResult
{
	public int lv;
	public int max_hp;
	public int current_hp;
	public int max_bp;
	public int current_bp;
	public int before_point;
	public int get_point;
	public int point;

}

[System.Serializable]
public class RespRaidPointRewardItem
{
	public int point;
	public int item_type;
	public int item_id;
	public int item_count;
}


/// <summary>
/// user_id is a string here, unlike the numeric IDs elsewhere.
/// </summary>
[System.Serializable]
public class RespTrustBonusItems
{
	public string user_id;
	public List<RespResultDropItem> bonus_items;
}

[System.Serializable]
public class RespBattleTrustGet
{
	public int unique_id;
	public int ability_type;
	public int ability_id;
}

[System.Serializable]
public class ResSgReduceStone
{
	public int status;
	public int has_stone_num;

}

/// <summary>
/// Every ranking and reward field is a string.
/// </summary>
[System.Serializable]
public class RespBattleResultArena
{
    public int status;
    public string result;
    public string my_ranking;
    public string my_around_ranking;
    public string friend_ranking;
    public string top_ranking;
    public string class_ranking;
    public string class_reward;
    public string honor;
}

/// <summary>
/// Returns the quest state and the item edits after a retire, in the same RespBattleItem shape as a
/// normal result.
/// </summary>
[System.Serializable]
public class RespBattleRetire
{
    public int status;
    public string user_quest;
    public List<RespBattleItem> battle_item_edit;
}

[System.Serializable]
public class ResCheckBattleSession
{
	public int status;
	public bool is_battling;
}

/// <summary>
/// server_at is an int here but a string in ResUpdateGameData.
/// </summary>
[System.Serializable]
public class ResTutorialStatus
{
	public int status;
	public int stamina;
	public int server_at;
	public int tutorial_status;
}

[System.Serializable]
public class ResAddStone
{
	public int status;
	public int has_stone_num;
}

/// <summary>
/// Gives the free and paid stone balances separately, plus the sz amount.
/// </summary>
[System.Serializable]
public class ResShopPackage
{
	public int status;
	public int has_free_sg;
	public int has_paid_sg;
	public int has_sz;
	public string buyable_shop_list;
}

[System.Serializable]
public class ResShopCheckPackage
{
	public int status;
}

[System.Serializable]
public class RespTrophy
{
	public int event_id;
	public int world_id;
	public int dungeon_id;
	public int quest_id;
	public int trophy_id;
    public int mission_id;
	public int clear_type;
}

[System.Serializable]
public class RespUserStatus
{
	public int from_level;
	public int to_level;
	public int remain_required_by_next_level;
	public float achievement_rate_by_next_level;
	public int is_updated_friend_limit;
	public int friend_cap;
	public int is_update_lp;
	public int max_lp;
	public int sz;
	public int sg;
	public int free_sg;
	public int current_lp;
	public int arena_bp;
	public int status_tips;
}

[System.Serializable]
public class RespUnitStatus
{
	public int unique_unit_id;
	public int unit_id;
	public int from_level;
	public int to_level;
	public int from_experience;
	public int to_experience;
	public float from_trust_per_for_unit;
	public float to_trust_per_for_unit;
	public float from_trust_per_for_accessory;
	public float to_trust_per_for_accessory;
	public int is_give_trust_for_unit;
	public int is_give_trust_for_accessory;
	public int remain_required_by_next_unit_level;
	public float achievement_rate_by_next_unit_level;

}

/// <summary>
/// Holds lists of strings for units, accessories and items, plus status and error in the same shape
/// as ResStatus.
/// </summary>
[System.Serializable]
public class ResGachaExecute
{
	public string resource;
	public int status;
	public int highest_rarity;
	public List<string> user_units;
	public List<string> user_accessories;
	public List<string> item_box_for_view;
	public List<byte> enable_gacha_ids;
	public string execute_time_by_gacha_id;
	public MsgError error;
	public string ticket_info;
}

/// <summary>
/// Returns the missions as strings: new ones, rejected ones and ones whose reward was taken.
/// </summary>
[System.Serializable]
public class ResMissionDone
{
	public int status;
	public string new_missions;
	public string ng_missions;
	public string received_reward_missions;
}

[System.Serializable]
public class ResLoginBonusExecute
{
	public int status;
	public string progress;
}

[System.Serializable]
public class ResFriendStatus
{
	public int status;
	public List<ResFriendStatusValue> friends;
}

/// <summary>
/// Each friend field is a string.
/// </summary>
[System.Serializable]
public class ResFriendStatusValue
{
	public string names;
	public string comments;
	public string values;
	public string options;
	public string unit_sp;
	public string accessory_sp;
}

[System.Serializable]
public class ResRoomCreate
{
	public int status;
	public int room_id;
}

/// <summary>
/// status is a byte here, unlike the int status used elsewhere.
/// </summary>
[System.Serializable]
public class ResRoomClose
{
	public byte status;
}

[System.Serializable]
public class ResAuthenticateUpdate
{
	public int status;
	public uint user_id;
	public string token;
	public string refresh_token;
}

[System.Serializable]
public class ResEnterableQuest
{
	public int status;
	public string enterable_quest_list;
}

/// <summary>
/// has_stone_num is a string here but an int in ResAddStone and ResSgReduceStone.
/// </summary>
[System.Serializable]
public class ResOpenWeekly
{
	public string has_stone_num;
}

/// <summary>
/// Wraps the raid stats in a nested raid object, so the JSON needs a raid key.
/// </summary>
[System.Serializable]
public class ResRaidTop
{
	public ResRaidTopParam raid;
}

[System.Serializable]
public class ResRaidTopParam
{
	public int lv;
	public int max_hp;
	public int current_hp;
	public int max_bp;
	public int current_bp;
	public int point;
}


/// <summary>
/// Gives four ranking views, each as a string.
/// </summary>
[System.Serializable]
public class ResRaidRanking
{
	public int status;
	public string my_ranking;
	public string friend_ranking;
	public string top_ranking;
	public string my_around_ranking;
}
