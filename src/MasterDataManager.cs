using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

/// <summary>
/// マスターデータマネージャクラス
/// Holds every master table (one master_x field per table) and the look-ups the screens use.
/// Get* of one row return null when no row matches; list look-ups return a new list, empty when
/// nothing matches.
/// </summary>
public class MasterDataManager : SingletonMonoBehaviour<MasterDataManager> {

	/// <summary> Bundle holding the tables; each asset is named after its table class. </summary>
	public const string MasterBundleName = "MasterData/masterdata";

	#region ---- テーブル ----
	public MasterAccessory master_accessory;
	public MasterAccessoryCompHmBaseValue master_accessory_comp_hm_base_value;
	public MasterAccessoryEvolutionPrice master_accessory_evolution_price;
	public MasterAccessoryExperienceMaterial master_accessory_experience_material;
	public MasterAccessoryLevelCap master_accessory_level_cap;
	public MasterAccessorySaleByHm master_accessory_sale_by_hm;
	public MasterAccessorySaleEvoMod master_accessory_sale_evo_mod;
	public MasterAccessorySalePrice master_accessory_sale_price;
	public MasterAccessorySphereBoard master_accessory_sphere_board;
	public MasterAgeLand master_age_land;
	public MasterAi master_ai;
	public MasterArena master_arena;
	public MasterArenaClass master_arena_class;
	public MasterArenaClassReward master_arena_class_reward;
	public MasterArenaRankReward master_arena_rank_reward;
	public MasterBattleBgm master_battle_bgm;
	public MasterBattleItem master_battle_item;
	public MasterBurstSkillSettings master_burst_skill_settings;
	public MasterCampaignPeriod master_campaign_period;
	public MasterCompBaseValue master_comp_base_value;
	public MasterCompSaleBasePrice master_comp_sale_base_price;
	public MasterConstants master_constants;
	public MasterCueSheet master_cue_sheet;
	public MasterDestination master_destination;
	public MasterDropItemRate master_drop_item_rate;
	public MasterDungeon master_dungeon;
	public MasterEffect master_effect;
	public MasterEnemyAppendStatus master_enemyappendstatus;
	public MasterEnemyGunBit master_enemy_gun_bit;
	public MasterEnemySkills master_enemyskills;
	public MasterEvent master_event;
	public MasterEventExpAdjust master_event_exp_adjust;
	public MasterEventProgress master_event_progress;
	public MasterEventProgressToEvent master_event_progress_to_event;
	public MasterEventSzAdjust master_event_sz_adjust;
	public MasterEvolutionAccessoryMaterialMap master_evolution_accessory_material_map;
	public MasterEvolutionMaterial master_evolution_material;
	public MasterEvolutionUnitMap master_evolution_unit_map;
	public MasterEvolutionUnitMaterialMap master_evolution_unit_material_map;
	public MasterExperienceMaterial master_experience_material;
	public MasterField master_field;
	public MasterGacha master_gacha;
	public MasterGachaBannerList master_gacha_banner_list;
	public MasterGachaBonusItems master_gacha_bonus_items;
	public MasterGachaPickup master_gacha_pickup;
	public MasterGrowTypeScale master_grow_type_scale;
	public MasterGuide master_guide;
	public MasterInfo master_info;
	public MasterLimitedAbility master_limited_ability;
	public MasterLoginBonus master_login_bonus;
	public MasterMainland master_mainland;
	public MasterMapIcon master_map_icon;
	public MasterMovedEnemyAbilitySet master_moved_enemy_ability_set;
	public MasterMovieGuide master_movie_guide;
	public MasterNextQuest master_next_quest;
	public MasterNgWord master_ng_word;
	public MasterPackageDeal master_package_deal;
	public MasterPassiveAbility master_passive_ability;
	public MasterPreparationMaterial master_preparation_material;
	public MasterPreparationRecipe master_preparationrecipe;
	public MasterPreparationRecipeItem master_preparation_recipe_item;
	public MasterPresentMessage master_present_message;
	public MasterQuest master_quest;
	public MasterRaidPointReward master_raid_point_reward;
	public MasterRecoveryItem master_recovery_item;
	public MasterRuneMaterial master_rune_material;
	public MasterScenario master_scenario;
	public MasterScenarioBattle master_scenario_battle;
	public MasterScenarioGuide master_scenario_guide;
	public MasterSe master_se;
	public MasterSkill master_skill;
	public MasterSkillEffect master_skill_effect;
	public MasterSkillSettings master_skill_settings;
	public MasterSphere master_sphere;
	public MasterSphereBoard master_sphere_board;
	public MasterSphereHoneyCombMap master_sphere_honey_comb_map;
	public MasterStatusAbility master_status_ability;
	public MasterStatusEffect master_status_effect;
	public MasterStoryVoice master_story_voice;
	public MasterTicker master_ticker;
	public MasterTicket master_ticket;
	public MasterTrophyCondition master_trophycondition;
	public MasterTrophyReward master_trophyreward;
	public MasterTrophyType master_trophy_type;
	public MasterTrustAccessory master_trust_accessory;
	public MasterTrustStatus master_trust_status;
	public MasterTrustUnit master_trust_unit;
	public MasterTutorialData master_tutorial_data;
	public MasterUnit master_unit;
	public MasterUnitAiStyle master_unit_ai_style;
	public MasterUnitBoss master_unit_boss;
	public MasterUnitCompMkBaseValue master_unit_comp_mk_base_value;
	public MasterUnitEvolutionPrice master_unit_evolution_price;
	public MasterUnitLevelMap master_unit_level_map;
	public MasterUnitSaleByGk master_unit_sale_by_gk;
	public MasterUnitSaleMap master_unit_sale_map;
	public MasterUnitSalePrice master_unit_sale_price;
	public MasterUnitSaleTypeMod master_unit_sale_type_mod;
	public MasterUnitSameElementsRate master_unit_same_elements_rate;
	public MasterUnitSphereBoard master_unit_sphere_board;
	public MasterUpgradedTrustItemForUnit master_upgraded_trust_item_for_unit;
	public MasterUserLevelMap master_user_level_map;
	public MasterUserLpMap master_user_lp_map;
	public MasterVoice master_voice;
	public MasterVoiceGuide master_voice_guide;
	public MasterWave master_wave;
	public MasterWeeklyEventIds master_weekly_event_ids;
	public MasterWinCondition master_win_condition;
	public MasterWorld master_world;
	public MasterWorldMapBgm master_world_map_bgm;
	public MasterWorldScenario master_world_scenario;
	#endregion

	private void Awake() {
		if (this != SingletonMonoBehaviour<MasterDataManager>.Instance) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		SetTables(null);
	}

	#region ---- 読み込み ----

	/// <summary>
	/// Loads every table from the master-data bundle, then calls back. A table missing from the
	/// bundle (or every table, when the bundle fails) is left empty.
	/// </summary>
	public void LoadData(Action _callback) {
		AssetBundleManager.Instance.LoadAssetBundle(new string[] { MasterBundleName }, (isSuccess, error) => {
			if (!isSuccess) {
				Debug.LogError("master data load error : " + error);
			}
			SetTables(isSuccess ? AssetBundleManager.Instance : null);
			if (_callback != null) {
				_callback();
			}
		});
	}

	/// <summary> Fills each master_x field from the bundle, or with an empty table. </summary>
	private void SetTables(AssetBundleManager _abm) {
		MethodInfo load = typeof(MasterDataManager).GetMethod("LoadTable", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType)) {
				field.SetValue(this, load.MakeGenericMethod(field.FieldType).Invoke(this, new object[] { _abm }));
			}
		}
	}

	private T LoadTable<T>(AssetBundleManager _abm) where T : ScriptableObject {
		T table = (_abm != null) ? _abm.GetAsset<T>(MasterBundleName, typeof(T).Name) : null;
		return (table != null) ? table : ScriptableObject.CreateInstance<T>();
	}

	#endregion

	#region ---- ユニット ----

	public MasterUnit.Param GetUnit(int _unitId) {
		return master_unit.param.Find(p => p.unit_id == _unitId);
	}

	/// <summary> Every form of a unit group, in table order. </summary>
	public List<MasterUnit.Param> GetUnitWithGroupId(int _groupId) {
		return master_unit.param.FindAll(p => p.group_id == _groupId);
	}

	public MasterTrustUnit.Param GetUnitTrustData(int _unitId) {
		return master_trust_unit.param.Find(p => p.unit_id == _unitId);
	}

	public MasterUnitBoss.Param GetUnitBoss(int _unitId) {
		return master_unit_boss.param.Find(p => p.unit_id == _unitId);
	}

	public List<MasterUnitSphereBoard.Param> GetUnitSphereBoardList(int _groupId) {
		return master_unit_sphere_board.param.FindAll(p => p.unit_group_id == _groupId);
	}

	/// <summary> Cells of the group's board that open at _openSphereType or below. </summary>
	public List<MasterUnitSphereBoard.Param> GetUnitSphereBoardList(int _groupId, int _openSphereType) {
		return master_unit_sphere_board.param.FindAll(p => p.unit_group_id == _groupId && p.open_type <= _openSphereType);
	}

	public MasterEvolutionUnitMap.Param GetEvolutionUnitMap(int _unitId) {
		return master_evolution_unit_map.param.Find(p => p.unit_id == _unitId);
	}

	public List<MasterEvolutionUnitMaterialMap.Param> GetEvolutionUnitMaterialMapList(int _unitId) {
		return master_evolution_unit_material_map.param.FindAll(p => p.unit_id == _unitId);
	}

	/// <summary>
	/// Exponent of the level curve for a grow type; 1 (a straight line) when the type has no row.
	/// </summary>
	public float GetGrowTypeScale(int _growType) {
		MasterGrowTypeScale.Param p = master_grow_type_scale.param.Find(x => x.grow_type == _growType);
		return p != null ? p.scale : 1f;
	}

	/// <summary>
	/// Experience a material unit of level _lv gives: its base value (by unit, else by rarity) plus
	/// the experience it holds at that level, times the same-element rate when both share an
	/// element.
	/// </summary>
	public int GetStrengthExpUnit(MasterUnit.Param _base, MasterUnit.Param _material, ushort _lv) {
		MasterUnitCompMkBaseValue.Param mk = master_unit_comp_mk_base_value.param.Find(p => p.unit_id == _material.unit_id);
		float exp = mk != null ? mk.base_value : GetCompBaseValue(_material.rarity);
		MasterUnitLevelMap.Param lvMap = master_unit_level_map.GetData(_material.unit_id, _lv);
		if (lvMap != null) {
			exp += (float)lvMap.experience;
		}
		if (_base != null && _base.elements == _material.elements && master_unit_same_elements_rate.param.Count > 0) {
			exp *= master_unit_same_elements_rate.param[0].rate;
		}
		return Mathf.RoundToInt(exp);
	}

	public int GetUnitSalePrice(byte _rarity) {
		MasterUnitSalePrice.Param p = master_unit_sale_price.param.Find(x => x.rarity == _rarity);
		return p != null ? p.base_price : 0;
	}

	/// <summary> Sale factor of a unit type; 1 when the type has no row. </summary>
	public float GetUnitSaleEvoMod(int _unitType) {
		MasterUnitSaleTypeMod.Param p = master_unit_sale_type_mod.param.Find(x => x.unit_type == _unitType);
		return p != null ? p.type_mod : 1f;
	}

	/// <summary> Fixed sale price of a unit, 0 when it has none. </summary>
	public int GetSaleGkBaseValue(int _unitId) {
		MasterUnitSaleByGk.Param p = master_unit_sale_by_gk.param.Find(x => x.unit_id == _unitId);
		return p != null ? p.price : 0;
	}

	public int GetUnitEvoPrice(int _rarity) {
		MasterUnitEvolutionPrice.Param p = master_unit_evolution_price.param.Find(x => x.rarity == _rarity);
		return p != null ? p.price : 0;
	}

	#endregion

	#region ---- アクセサリー ----

	public MasterAccessory.Param GetAccessory(int _accessoryId) {
		return master_accessory.param.Find(p => p.accessory_id == _accessoryId);
	}

	public MasterTrustAccessory.Param GetAccessoryTrustData(int _accessoryId) {
		return master_trust_accessory.param.Find(p => p.accessory_id == _accessoryId);
	}

	/// <summary> Level cap of an accessory before evolution, 0 when the cap type has no row. </summary>
	public int GetAcceEvoLvCap(int _levelCapType) {
		MasterAccessoryLevelCap.Param p = master_accessory_level_cap.param.Find(x => x.level_cap_type == _levelCapType);
		return p != null ? p.level_cap : 0;
	}

	public List<MasterEvolutionAccessoryMaterialMap.Param> GetAcceEvoMaterialList(int _accessoryId) {
		return master_evolution_accessory_material_map.param.FindAll(p => p.accessory_id == _accessoryId);
	}

	public int GetAcceEvoPrice(int _rarity) {
		MasterAccessoryEvolutionPrice.Param p = master_accessory_evolution_price.param.Find(x => x.rarity == _rarity);
		return p != null ? p.price : 0;
	}

	public float GetAcceSalePrice(byte _rarity) {
		MasterAccessorySalePrice.Param p = master_accessory_sale_price.param.Find(x => x.rarity == _rarity);
		return p != null ? p.base_price : 0f;
	}

	/// <summary> Sale factor row _id for an evolved accessory; 1 for one not evolved or no row. </summary>
	public float GetAccessorySaleEvoMod(bool _isEvo, int _id) {
		MasterAccessorySaleEvoMod.Param p = _isEvo ? master_accessory_sale_evo_mod.param.Find(x => x.id == _id) : null;
		return p != null ? p.evo_mod : 1f;
	}

	/// <summary> Fixed sale price of an accessory, 0 when it has none. </summary>
	public int GetAccessorySaleByHm(int _accessoryId) {
		MasterAccessorySaleByHm.Param p = master_accessory_sale_by_hm.param.Find(x => x.accessory_id == _accessoryId);
		return p != null ? p.price : 0;
	}

	/// <summary> Cells of the accessory's board: all of them, or only those open before evolution. </summary>
	public List<MasterAccessorySphereBoard.Param> GetAcceSphereBoardList(int _accessoryId, bool _isAll) {
		return master_accessory_sphere_board.param.FindAll(p => p.accessory_id == _accessoryId && (_isAll || p.open_type == 0));
	}

	/// <summary>
	/// Experience a material accessory of level _lv gives: its base value (by accessory, else by
	/// rarity) times its level.
	/// </summary>
	public int GetStrengthExpAcce(MasterAccessory.Param _material, int _lv) {
		MasterAccessoryCompHmBaseValue.Param hm = master_accessory_comp_hm_base_value.param.Find(p => p.accessory_id == _material.accessory_id);
		int baseValue = hm != null ? hm.base_value : GetCompBaseValue(_material.rarity);
		return baseValue * Mathf.Max(_lv, 1);
	}

	private int GetCompBaseValue(int _rarity) {
		MasterCompBaseValue.Param p = master_comp_base_value.param.Find(x => x.rarity == _rarity);
		return p != null ? p.base_value : 0;
	}

	#endregion

	#region ---- スキル・スフィア ----

	public MasterSkill.Param GetSkill(int _skillId) {
		return master_skill.param.Find(p => p.skill_id == _skillId);
	}

	public MasterPassiveAbility.Param GetPassiveAbility(int _abilityId) {
		return master_passive_ability.param.Find(p => p.ability_id == _abilityId);
	}

	public MasterStatusAbility.Param GetStatusAbility(int _abilityId) {
		return master_status_ability.param.Find(p => p.ability_id == _abilityId);
	}

	public MasterStatusEffect.Param GetStatusEffect(int _statusEffectId) {
		return master_status_effect.param.Find(p => p.status_effect_id == _statusEffectId);
	}

	public MasterSphere.Param GetSphere(int _sphereId) {
		return master_sphere.param.Find(p => p.sphere_id == _sphereId);
	}

	public MasterSphereHoneyCombMap.Param GetSphereMap(int _boardId, int _honeycombId) {
		return master_sphere_honey_comb_map.param.Find(p => p.board_id == _boardId && p.honeycomb_id == _honeycombId);
	}

	#endregion

	#region ---- アイテム ----

	public MasterBattleItem.Param GetItem(int _itemId) {
		return master_battle_item.param.Find(p => p.item_id == _itemId);
	}

	public MasterTicket.Param GetTicket(int _itemId) {
		return master_ticket.param.Find(p => p.item_id == _itemId);
	}

	public MasterUpgradedTrustItemForUnit.Param GetUpgradedTrustItemForUnit(int _itemId) {
		return master_upgraded_trust_item_for_unit.param.Find(p => p.item_id == _itemId);
	}

	public MasterAccessoryExperienceMaterial.Param GetAcceExpMaterial(int _itemId) {
		return master_accessory_experience_material.param.Find(p => p.item_id == _itemId);
	}

	public MasterExperienceMaterial.Param GetExpMaterial(int _itemId) {
		return master_experience_material.param.Find(p => p.item_id == _itemId);
	}

	/// <summary> Two item types share this table, so the type is part of the key. </summary>
	public MasterEvolutionMaterial.Param GetEvoMaterial(int _itemType, int _itemId) {
		return master_evolution_material.param.Find(p => p.item_type == _itemType && p.item_id == _itemId);
	}

	/// <summary> Two item types share this table, so the type is part of the key. </summary>
	public MasterRuneMaterial.Param GetRuneMaterial(int _itemType, int _itemId) {
		return master_rune_material.param.Find(p => p.item_type == _itemType && p.item_id == _itemId);
	}

	public MasterPreparationMaterial.Param GetCompoundingMaterial(int _itemId) {
		return master_preparation_material.param.Find(p => p.item_id == _itemId);
	}

	public MasterRecoveryItem.Param GetRecoveryItem(int _itemId) {
		return master_recovery_item.param.Find(p => p.item_id == _itemId);
	}

	public MasterPreparationRecipe.Param GetPreparationRecipe(int _recipeId) {
		return master_preparationrecipe.param.Find(p => p.id == _recipeId);
	}

	public List<MasterPreparationRecipeItem.Param> GetRecipeItems(int _recipeId) {
		return master_preparation_recipe_item.param.FindAll(p => p.recipe_id == _recipeId);
	}

	/// <summary> Base price for an item type (1 unit, 2 accessory, ...), 0 when it has no row. </summary>
	public int GetCompSaleBasePrice(int _itemType) {
		MasterCompSaleBasePrice.Param p = master_comp_sale_base_price.param.Find(x => x.item_type == _itemType);
		return p != null ? p.base_price : 0;
	}

	/// <summary> Sale price of one item: the base price of its type. </summary>
	public int GetItemSalePrice(int _itemType, int _itemId) {
		return GetCompSaleBasePrice(_itemType);
	}

	#endregion

	#region ---- クエスト・イベント ----

	public MasterEvent.Param GetEvent(int _eventId) {
		return master_event.param.Find(p => p.event_id == _eventId);
	}

	/// <summary> Events other than the main story (event 1): all, or only those open now. </summary>
	public int GetEventCount(bool _isOpenOnly) {
		long now = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
		return master_event.param.FindAll(p => p.event_id > 1 && (!_isOpenOnly || (ParseTime(p.started_at) <= now && ParseTime(p.closed_at) >= now))).Count;
	}

	/// <summary> Number of stamina (quest cost) campaigns running now. </summary>
	public int GetEventCostAdjust() {
		long now = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
		return GetStaminaCampaignList().FindAll(p => p.started_at <= now && p.ended_at >= now).Count;
	}

	/// <summary> The experience event of rate _rate running now, or null. </summary>
	public MasterEventExpAdjust.Param GetEventExpAdjust(int _rate) {
		long now = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
		return master_event_exp_adjust.param.Find(p => p.rate == _rate && p.started_at <= now && p.ended_at >= now);
	}

	/// <summary> The zeny event of rate _rate running now, or null. </summary>
	public MasterEventSzAdjust.Param GetEventSzAdjust(int _rate) {
		long now = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
		return master_event_sz_adjust.param.Find(p => p.rate == _rate && p.started_at <= now && p.ended_at >= now);
	}

	private static long ParseTime(string _unixTime) {
		long t;
		return long.TryParse(_unixTime, out t) ? t : 0;
	}

	public List<MasterEventProgressToEvent.Param> GetEventProgressToEventList(int _eventId) {
		return master_event_progress_to_event.param.FindAll(p => p.event_id == _eventId);
	}

	/// <summary> Progress rows reached by a player at progress _progressId, in table order. </summary>
	public List<MasterEventProgress.Param> GetEventProgressList(int _progressId) {
		return master_event_progress.param.FindAll(p => p.progress_id <= _progressId);
	}

	public List<MasterEventProgress.Param> GetEventProgressToAgeId(int _eventId, int _ageId, int _dungeonId) {
		return master_event_progress.param.FindAll(p => p.event_id == _eventId && p.age_id == _ageId && p.dungeon_id == _dungeonId);
	}

	public List<MasterEventProgress.Param> GetEventProgress(int _eventId, int _worldId, int _dungeonId) {
		return master_event_progress.param.FindAll(p => p.event_id == _eventId && p.world_id == _worldId && p.dungeon_id == _dungeonId);
	}

	/// <summary> The hint shown on the map for the event's progress _progressId, or null. </summary>
	public MasterNextQuest.Param GetNextQuest(int _eventId, int _progressId) {
		return master_next_quest.param.Find(p => p.event_id == _eventId && p.progress_id == _progressId);
	}

	public MasterDungeon.Param GetDungeon(int _eventId, int _worldId, int _dungeonId) {
		return master_dungeon.param.Find(p => p.event_id == _eventId && p.world_id == _worldId && p.dungeon_id == _dungeonId);
	}

	public MasterQuest.Param GetQuest(int _eventId, int _worldId, int _dungeonId, int _questId) {
		return master_quest.param.Find(p => p.event_id == _eventId && p.world_id == _worldId && p.dungeon_id == _dungeonId && p.quest_id == _questId);
	}

	public List<MasterQuest.Param> GetQuestEvent(int _eventId) {
		return master_quest.param.FindAll(p => p.event_id == _eventId);
	}

	/// <summary> The waves of a quest, in wave order. </summary>
	public List<MasterWave.Param> GetQuestWithWave(int _eventId, int _worldId, int _dungeonId, int _questId) {
		List<MasterWave.Param> waves = master_wave.param.FindAll(p => p.event_id == _eventId && p.world_id == _worldId && p.dungeon_id == _dungeonId && p.quest_id == _questId);
		waves.Sort((a, b) => a.wave_id - b.wave_id);
		return waves;
	}

	/// <summary> True when one of the quest's waves is a boss battle. </summary>
	public bool IsQuestWithBoss(int _eventId, int _worldId, int _dungeonId, int _questId) {
		return GetQuestWithWave(_eventId, _worldId, _dungeonId, _questId).Exists(p => p.is_boss_battle == 1);
	}

	/// <summary> Destination of the progress row leading to the quest, 0 when there is none. </summary>
	public int GetQuestToDestinationId(int _eventId, int _worldId, int _dungeonId, int _questId) {
		MasterEventProgress.Param p = master_event_progress.param.Find(x => x.event_id == _eventId && x.world_id == _worldId && x.dungeon_id == _dungeonId && x.quest_id == _questId);
		return p != null ? p.destination_id : 0;
	}

	public MasterDestination.Param GetDestination(int _destinationId) {
		return master_destination.param.Find(p => p.destination_id == _destinationId);
	}

	/// <summary> BGM rows of a quest, keyed by wave id (the first row of a wave wins). </summary>
	public Dictionary<int, MasterBattleBgm.Param> GetBattleBgm(int _eventId, int _worldId, int _dungeonId, int _questId) {
		Dictionary<int, MasterBattleBgm.Param> dic = new Dictionary<int, MasterBattleBgm.Param>();
		foreach (MasterBattleBgm.Param p in master_battle_bgm.param) {
			if (p.event_id == _eventId && p.world_id == _worldId && p.dungeon_id == _dungeonId && p.quest_id == _questId && !dic.ContainsKey(p.wave_id)) {
				dic.Add(p.wave_id, p);
			}
		}
		return dic;
	}

	/// <summary> The next raid reward above _point (the lowest such), or null when none is left. </summary>
	public MasterRaidPointReward.Param GetRaidPointReward(int _eventId, int _point) {
		MasterRaidPointReward.Param next = null;
		foreach (MasterRaidPointReward.Param p in master_raid_point_reward.param) {
			if (p.event_id == _eventId && p.point > _point && (next == null || p.point < next.point)) {
				next = p;
			}
		}
		return next;
	}

	public MasterScenario.Param GetScenarioData(int _scenarioId) {
		return master_scenario.param.Find(p => p.scenario_id == _scenarioId);
	}

	public List<MasterScenarioGuide.Param> GetScenarioGuideList() {
		return new List<MasterScenarioGuide.Param>(master_scenario_guide.param);
	}

	/// <summary> Multiplayer opens once the player's progress reaches multi_start_progress. </summary>
	public bool IsMultiRelease() {
		return master_constants.param.Count > 0 && GetProgressId() >= master_constants.param[0].multi_start_progress;
	}

	/// <summary> The arena opens once the player's progress reaches arena_start_progress. </summary>
	public bool IsArenaRelease() {
		return master_constants.param.Count > 0 && GetProgressId() >= master_constants.param[0].arena_start_progress;
	}

	private int GetProgressId() {
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		return (gdm.progress != null && gdm.progress.master != null) ? gdm.progress.master.progress_id : 0;
	}

	#endregion

	#region ---- 敵・AI ----

	public List<MasterEnemySkills.Param> GetEnemySkill(int _unitId, int _statusId) {
		return master_enemyskills.param.FindAll(p => p.unit_id == _unitId && p.status_id == _statusId);
	}

	public MasterEnemyAppendStatus.Param GetEnemyAppendStatus(int _unitId, int _statusId) {
		return master_enemyappendstatus.param.Find(p => p.unit_id == _unitId && p.status_id == _statusId);
	}

	public MasterMovedEnemyAbilitySet.Param GetMovedEnemyAbilitySet(int _unitId, int _aiType) {
		return master_moved_enemy_ability_set.param.Find(p => p.unit_id == _unitId && p.ai_type == _aiType);
	}

	public MasterEnemyGunBit.Param GetEnemyGunBit(int _unitId, int _aiType) {
		return master_enemy_gun_bit.param.Find(p => p.unit_id == _unitId && p.ai_type == _aiType);
	}

	public MasterAi.Param GetAi(int _unitId, int _aiType) {
		return master_ai.param.Find(p => p.unit_id == _unitId && p.ai_type == _aiType);
	}

	public MasterUnitAiStyle.Param GetAiType(int _aiType) {
		return master_unit_ai_style.param.Find(p => p.ai_type == _aiType);
	}

	#endregion

	#region ---- トロフィー ----

	public MasterTrophyCondition.Param GetTrophyCondition(int _trophyId, int _missionId) {
		return master_trophycondition.param.Find(p => p.trophy_id == _trophyId && p.mission_id == _missionId);
	}

	public MasterTrophyReward.Param GetTrophyReward(int _trophyId, int _missionId) {
		return master_trophyreward.param.Find(p => p.trophy_id == _trophyId && p.mission_id == _missionId);
	}

	public MasterTrophyType.Param GetTrophyType(int _conditionType) {
		return master_trophy_type.param.Find(p => p.type == _conditionType);
	}

	#endregion

	#region ---- ガチャ・ショップ ----

	public List<MasterGachaPickup.Param> GetGachaPickup(int _groupId) {
		return master_gacha_pickup.param.FindAll(p => p.gacha_group_id == _groupId);
	}

	public MasterGachaBannerList.Param GetGachaBanner(int _groupId) {
		return master_gacha_banner_list.param.Find(p => p.gacha_group_id == _groupId);
	}

	public List<MasterGachaBonusItems.Param> GetGachaBonusItems(int _gachaId) {
		return master_gacha_bonus_items.param.FindAll(p => p.gacha_id == _gachaId);
	}

	/// <summary> Packages sold in one shop (e.g. "sg"), in table order. </summary>
	public List<MasterPackageDeal.Param> GetPackageDealList(string _shopType) {
		return master_package_deal.param.FindAll(p => p.shop_type == _shopType);
	}

	public MasterPackageDeal.Param GetPackageDeal(string _productId) {
		return master_package_deal.param.Find(p => p.product_id == _productId);
	}

	#endregion

	#region ---- キャンペーン ----

	public List<MasterCampaignPeriod.Param> GetUnitStrengthCampaignList() {
		return GetCampaignList("unit_strength");
	}

	public List<MasterCampaignPeriod.Param> GetAcceStrengthCampaignList() {
		return GetCampaignList("acce_strength");
	}

	public List<MasterCampaignPeriod.Param> GetDropCampaignList() {
		return GetCampaignList("drop");
	}

	public List<MasterCampaignPeriod.Param> GetStaminaCampaignList() {
		return GetCampaignList("stamina");
	}

	private List<MasterCampaignPeriod.Param> GetCampaignList(string _campaignType) {
		return master_campaign_period.param.FindAll(p => p.campaign_type == _campaignType);
	}

	#endregion

	#region ---- その他 ----

	public List<MasterGuide.Param> GetGuideWithType(int _guideType) {
		return master_guide.param.FindAll(p => p.guide_type == _guideType);
	}

	public MasterArenaClass.Param GetArenaClassData(int _classId) {
		return master_arena_class.param.Find(p => p.class_id == _classId);
	}

	public MasterInfo.Param GetInfo(int _id) {
		return master_info.param.Find(p => p.id == _id);
	}

	public MasterLoginBonus.Param GetLoginBonus(int _boxId) {
		return master_login_bonus.param.Find(p => p.box_id == _boxId);
	}

	public MasterPresentMessage.Param GetPresentMessage(int _messageType, int _messageId) {
		return master_present_message.param.Find(p => p.message_type == _messageType && p.message_id == _messageId);
	}

	/// <summary> True when the text contains a word of the NG word list (case ignored). </summary>
	public bool IsNgWordCheck(string _text) {
		if (string.IsNullOrEmpty(_text)) {
			return false;
		}
		return master_ng_word.param.Exists(p => !string.IsNullOrEmpty(p.word) && _text.IndexOf(p.word, StringComparison.OrdinalIgnoreCase) >= 0);
	}

	#endregion
}
