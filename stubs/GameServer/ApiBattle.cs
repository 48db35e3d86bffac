// Stand-in for the game's server: quest battles (enemies from data/quests.json, drops from the master's
// MasterDropItemRate), their results and retires, raids, the arena's matches and results.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		const int BattleItemKind = 6;
		/// <summary>The arena points a match adds to its winner and takes from its loser: the stand-in's own step, a class's width in the master data.</summary>
		const int ArenaStep = 50;
		JArray quests;

		void RegisterBattle()
		{
			api["appearance_enemy/appearance"] = req => Appearance(req, true);
			api["raid/appearance_enemy"] = req => Appearance(req, true);
			api["appearance_enemy/enemies_only"] = req => Appearance(req, false);
			api["battle_result/result"] = req => BattleResult(req, false);
			api["raid/result"] = req => BattleResult(req, true);
			api["retire_battle/execute"] = Retire;
			api["raid/retire"] = Retire;
			api["battle_session/delete"] = req => { state.Remove("battle"); return Ok(); };
			api["check_battle_session/check"] = req => new JObject { ["status"] = 0, ["is_battling"] = state["battle"] != null };

			// The rankings over all players.
			api["pvp/top"] = req => Rankings(new JObject { ["status"] = 0, ["arena_status"] = ArenaStatus(),
				["arena_received_class_reward"] = S(Info, "arena_received_class_reward") });
			// A match spends a BP of each of its players (the room's master posts it); the refill counts from
			// the first BP below the cap.
			api["pvp/start"] = req => {
				foreach (JObject p in List(req, "user_ids").Select(id => Player((long)id)).Where(p => p != null))
					For(p, () => {
						RefillBp();
						if (I(User, "current_bp") >= I(User, "max_bp")) state["bp_at"] = Now();
						return User["current_bp"] = Math.Max(0, I(User, "current_bp") - 1);
					});
				return Ok();
			};
			api["pvp/result"] = ArenaResult;
			api["pvp/retire"] = req => Ok();

		}

		static string QuestKey(JToken q) { return I(q, "event_id") + "_" + I(q, "world_id") + "_" + I(q, "dungeon_id") + "_" + I(q, "quest_id"); }

		/// <summary>The quest's player record (event, world, dungeon, quest, challenge_count, clear_count), made on first use.</summary>
		JObject QuestRecord(JToken q)
		{
			var list = (JArray)(Info["user_quest"] ??= new JArray());
			JObject rec = list.OfType<JObject>().FirstOrDefault(r => QuestKey(r) == QuestKey(q));
			if (rec == null) {
				rec = new JObject { ["event_id"] = I(q, "event_id"), ["world_id"] = I(q, "world_id"), ["dungeon_id"] = I(q, "dungeon_id"),
					["quest_id"] = I(q, "quest_id"), ["challenge_count"] = 0, ["clear_count"] = 0 };
				list.Add(rec);
			}
			return rec;
		}

		/// <summary>
		/// The quest's waves from data/quests.json (one wave of the master's first unit when the quest is not
		/// there), each enemy numbered by appearance_id, and the drops its MasterDropItemRate rows roll.
		/// The quest's cost comes off the stamina; the battle is kept as the session until its result.
		/// </summary>
		JObject Appearance(JObject req, bool withDrops)
		{
			quests ??= File.Exists(Path.Combine(DataDir, "quests.json")) ? (JArray)JObject.Parse(File.ReadAllText(Path.Combine(DataDir, "quests.json")))["quests"] : new JArray();
			JObject quest = quests.OfType<JObject>().FirstOrDefault(q => QuestKey(q) == QuestKey(req));
			var waves = quest?["waves"] as JArray ?? new JArray { new JArray { new JObject { ["unit_id"] = I(Table("MasterUnit").FirstOrDefault(), "unit_id"), ["level"] = 1 } } };
			var enemies = new JObject();
			var drops = new JObject();
			var session = new JArray();
			int appearance = 0;
			for (int w = 1; w <= Math.Min(10, waves.Count); w++) {
				var list = new JArray();
				var onWave = new List<int>();
				foreach (JToken e in waves[w - 1]) {
					appearance++;
					onWave.Add(appearance);
					JObject mu = Row("MasterUnit", "unit_id", I(e, "unit_id"));
					var enemy = new JObject {
						["event_id"] = I(req, "event_id"), ["world_id"] = I(req, "world_id"), ["dungeon_id"] = I(req, "dungeon_id"), ["quest_id"] = I(req, "quest_id"),
						["wave_id"] = w, ["appearance_id"] = appearance, ["unit_id"] = I(e, "unit_id"), ["level"] = Math.Max(1, I(e, "level")),
						["status_id"] = I(e, "status_id"), ["is_fixed_value"] = I(e, "status_id") != 0, ["ai_type"] = e["ai_type"] ?? I(mu, "ai_type"),
						["is_boss"] = I(e, "is_boss"), ["give_exp"] = I(e, "give_exp"), ["give_sz"] = I(e, "give_sz"),
						["is_model_clear"] = 0, ["is_enemy_skills"] = false, ["ez_type"] = 0, ["is_trust"] = false };
					list.Add(enemy);
					session.Add(enemy);
				}
				enemies["wave_" + w] = list;
				if (!withDrops) continue;
				var dropList = new JArray();
				foreach (JObject r in Rows("MasterDropItemRate", r => QuestKey(r) == QuestKey(req) && I(r, "wave_id") == w)) {
					if (random.NextDouble() * 100 >= F(r, "rate")) continue;
					int index = Math.Max(1, I(r, "appearance_id"));
					dropList.Add(new JObject { ["world_id"] = I(req, "world_id"), ["dungeon_id"] = I(req, "dungeon_id"), ["quest_id"] = I(req, "quest_id"),
						["wave_id"] = w, ["item_type"] = I(r, "item_type"), ["item_id"] = I(r, "item_id"), ["item_count"] = Math.Max(1, I(r, "item_count")),
						["appearance_id"] = index <= onWave.Count ? onWave[index - 1] : onWave.LastOrDefault(), ["unique_id"] = 0 });
				}
				drops["wave_" + w] = dropList;
			}
			// The drops of all ten waves, as the co-op battle's master hands them on (an empty list for each wave past the last).
			for (int w = waves.Count + 1; withDrops && w <= 10; w++) drops["wave_" + w] = new JArray();
			var res = new JObject { ["status"] = 0, ["party_member"] = "", ["enemies"] = enemies, ["drop_item"] = drops,
				["enterable_quest_list"] = EnterableQuests() };
			if (withDrops) {
				JObject mq = Rows("MasterQuest", q => QuestKey(q) == QuestKey(req)).FirstOrDefault();
				RefillLp();
				if (I(User, "current_lp") >= I(User, "max_lp")) state["lp_at"] = Now();
				User["current_lp"] = Math.Max(0, I(User, "current_lp") - I(mq, "cost"));
				res["stamina"] = Stamina();
				var battle = new JObject { ["quest"] = QuestKey(req), ["enemies"] = session, ["drops"] = drops };
				// The co-op party's other members (the room's master posts this) fight the same battle.
				foreach (JObject p in new[] { state }.Concat(List(req, "party_member").Select(id => Player((long)id)).Where(p => p != null)))
					For(p, () => {
						JObject rec = QuestRecord(req);
						rec["challenge_count"] = I(rec, "challenge_count") + 1;
						return state["battle"] = battle.DeepClone();
					});
			}
			return res;
		}

		/// <summary>
		/// A cleared battle gives what its session's enemies give (give_exp to the player and each unit of
		/// the main party, give_sz as gold) and its drops, counts the clear and moves the main story on when
		/// the quest is its current step. Battle items the log reports used leave their slots either way.
		/// </summary>
		JObject BattleResult(JObject req, bool raid)
		{
			var session = state["battle"] as JObject;
			bool clear = I(req, "is_clear") == 1 && session != null && (string)session["quest"] == QuestKey(req);
			state.Remove("battle");
			User["tips_status_for_cond"] = I(req, "status_tips");
			int exp = clear ? List(session, "enemies").Sum(e => I(e, "give_exp")) : 0;
			int gold = clear ? List(session, "enemies").Sum(e => I(e, "give_sz")) : 0;

			int fromLv = I(User, "level");
			User["experience"] = L(User, "experience") + exp;
			AddGold(gold);
			var levels = Table("MasterUserLevelMap").OfType<JObject>().OrderBy(r => I(r, "level")).ToList();
			JObject lvRow = levels.LastOrDefault(r => L(r, "experience") <= L(User, "experience"));
			if (lvRow != null && I(lvRow, "level") > fromLv) {
				User["level"] = I(lvRow, "level");
				User["max_lp"] = Math.Max(I(User, "max_lp"), I(lvRow, "life"));
			}
			JObject nextRow = levels.FirstOrDefault(r => I(r, "level") == I(User, "level") + 1);
			long here = L(lvRow, "experience"), next = L(nextRow, "experience");

			var units = new JArray();
			int main = Math.Max(1, I(state, "main_party_1"));
			foreach (JToken slot in List(Info, "edit_group").Where(g => I(g, "edit_type") == 1 && I(g, "group_id") == main)) {
				JObject u = Unit(I(slot, "unique_unit_id"));
				if (u == null) continue;
				JObject mu = Row("MasterUnit", "unit_id", I(u, "unit_id"));
				JObject log = GainExp(u, exp, F(mu, "job_mod"), Math.Max(1, I(mu, "max_level")));
				units.Add(new JObject { ["unique_unit_id"] = u["unique_id"], ["unit_id"] = u["unit_id"], ["from_level"] = log["from_level"], ["to_level"] = log["to_level"],
					["from_experience"] = log["from_experience"], ["to_experience"] = log["to_experience"], ["from_trust_per_for_unit"] = u["current_trust_cost"],
					["to_trust_per_for_unit"] = u["current_trust_cost"], ["remain_required_by_next_unit_level"] = log["remain"],
					["achievement_rate_by_next_unit_level"] = (float)I(log, "rate") / 100f });
			}

			var dropped = new JArray();
			if (clear)
				foreach (JProperty wave in ((JObject)session["drops"]).Properties())
					foreach (JToken d in wave.Value) dropped.Add(GiveDrop(I(d, "item_type"), I(d, "item_id"), I(d, "item_count")));

			var progress = new JObject { ["progress_id"] = I(state, "progress_id"), ["is_progress"] = 0 };
			if (clear) {
				JObject rec = QuestRecord(req);
				rec["clear_count"] = I(rec, "clear_count") + 1;
				JObject step = Row("MasterEventProgress", "progress_id", I(state, "progress_id"));
				if (step != null && QuestKey(step) == QuestKey(req) && I(step, "next_progress_id") != I(step, "progress_id")) {
					state["progress_id"] = I(step, "next_progress_id");
					progress = new JObject { ["progress_id"] = state["progress_id"], ["is_progress"] = 1 };
				}
			}

			RefillLp();
			var res = new JObject {
				["status"] = 0, ["give_gold"] = gold, ["give_experience"] = exp, ["trophy"] = new JArray(), ["unit_status"] = units,
				["user_status"] = new JObject {
					["from_level"] = fromLv, ["to_level"] = User["level"], ["remain_required_by_next_level"] = nextRow == null ? 0 : next - L(User, "experience"),
					["achievement_rate_by_next_level"] = nextRow == null || next <= here ? 1f : (float)(L(User, "experience") - here) / (next - here),
					["is_updated_friend_limit"] = 0, ["friend_cap"] = User["max_friend_count"], ["is_update_lp"] = I(User, "level") > fromLv ? 1 : 0,
					["max_lp"] = User["max_lp"], ["sz"] = User["gold"], ["sg"] = User["stone_count"], ["free_sg"] = User["free_stone_count"],
					["current_lp"] = User["current_lp"], ["arena_bp"] = User["current_bp"], ["status_tips"] = User["tips_status_for_cond"] },
				["drop_item"] = dropped, ["battle_item_edit"] = UseBattleItems(S(req, "log")), ["user_unit"] = "", ["event_progress_status"] = progress,
				["trust"] = new JArray(), ["enterable_quest_list"] = EnterableQuests(), ["user_quest"] = Join(List(Info, "user_quest"), QuestStr),
				["trust_bonus_items"] = new JArray(), ["raid_item"] = new JArray()
			};
			if (raid) res["raid"] = new JObject { ["lv"] = 1, ["max_hp"] = 0, ["current_hp"] = 0, ["max_bp"] = 0, ["current_bp"] = 0, ["before_point"] = 0, ["get_point"] = 0, ["point"] = 0 };
			return res;
		}

		/// <summary>A drop into the box (units and accessories each a new one), as RespResultDropItem tells it.</summary>
		JObject GiveDrop(int type, int id, int count)
		{
			var ids = new List<int>();
			bool isNew;
			if (type == UnitMaterialType) {
				isNew = !Units.Any(u => I(u, "unit_id") == id);
				for (int n = 0; n < count; n++) ids.Add(I(AddUnit(id), "unique_id"));
			} else if (type == AcceMaterialType) {
				isNew = !Accessories.Any(a => I(a, "accessory_id") == id);
				for (int n = 0; n < count; n++) ids.Add(I(AddAccessory(id), "accessory_unique_id"));
			} else {
				isNew = Item(type, id) == null;
				ids.Add(I(AddItem(type, id, count), "id"));
			}
			User["current_item_count"] = Items.Count;
			return new JObject { ["unique_ids"] = string.Join(",", ids), ["item_type"] = type, ["item_id"] = id, ["item_count"] = count,
				["is_new"] = isNew ? 1 : 0, ["is_unique"] = 0 };
		}

		/// <summary>
		/// Each action of the battle log (records split by \x01, fields by tab: wave, turn, action, type,
		/// item id, item type, ...) that used a battle item takes one from its slot; answers every slot.
		/// </summary>
		JArray UseBattleItems(string log)
		{
			var used = new HashSet<string>();
			var slots = ((JArray)Info["battle_item"]).OfType<JObject>().ToList();
			foreach (string record in log.Split('\u0001')) {
				string[] f = record.Split('\t');
				if (f.Length < 6 || f[4] == "0" || f[5] != BattleItemKind.ToString() || !used.Add(f[0] + "/" + f[1] + "/" + f[2])) continue;
				JObject slot = slots.FirstOrDefault(s => I(s, "item_id").ToString() == f[4] && I(s, "item_count") > 0);
				if (slot != null) slot["item_count"] = I(slot, "item_count") - 1;
			}
			var res = new JArray();
			for (int i = 0; i < slots.Count; i++)
				res.Add(new JObject { ["id"] = slots[i]["id"], ["edit_type"] = slots[i]["edit_type"], ["no"] = i + 1, ["item_id"] = slots[i]["item_id"], ["item_count"] = slots[i]["item_count"] });
			return res;
		}

		JObject Retire(JObject req)
		{
			state.Remove("battle");
			return new JObject { ["status"] = 0, ["user_quest"] = Join(List(Info, "user_quest"), QuestStr), ["battle_item_edit"] = UseBattleItems(S(req, "log")) };
		}

		/// <summary>The player's ranking record: user id, rank, nickname, level, leader unit, its rarity, arena point and class (\x01 apart).</summary>
		string RankingRecord(int rank)
		{
			JToken leader = List(Info, "edit_group").FirstOrDefault(g => I(g, "edit_type") == 2 && I(g, "group_id") == Math.Max(1, I(state, "main_party_2")) && I(g, "no") == 1);
			int unitId = I(Unit(I(leader, "unique_unit_id")), "unit_id");
			return string.Join("\u0001", UserId, rank, S(User, "nickname"), I(User, "level"), unitId, I(Row("MasterUnit", "unit_id", unitId), "rarity"),
				I(User, "arena_point"), ArenaClass());
		}

		/// <summary>
		/// Won when every enemy unit is down, lost when every own unit is; the winner gains the step, the loser
		/// loses it (not below 0), and the class follows the points. The rewards of the classes reached that the
		/// player has not received are given and recorded. The result as BtlArenaResultData reads it (bp, win,
		/// lose, draw, class before/after, points added/taken, before/after, up, down); the rewards as
		/// ArenaResultRewardData reads them (classes apart by \x02, rows by \x01, fields by tab).
		/// </summary>
		JObject ArenaResult(JObject req)
		{
			var logs = List(req, "log").ToList();
			bool Down(JToken l) { return List(l, "units").All(hp => (int)hp <= 0); }
			JToken mine = logs.FirstOrDefault(l => (uint)I(l, "user_id") == UserId);
			JToken theirs = logs.FirstOrDefault(l => l != mine);
			bool win = theirs != null && Down(theirs) && !(mine != null && Down(mine)), lose = !win && mine != null && Down(mine);
			int cls = ArenaClass(), point = I(User, "arena_point");
			int add = win ? ArenaStep : 0, sub = lose ? Math.Min(ArenaStep, point) : 0;
			User["arena_point"] = point + add - sub;
			int after = ArenaClass();
			var received = S(Info, "arena_received_class_reward").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
			var rewards = Rows("MasterArenaClassReward", r => I(r, "class_id") > cls && I(r, "class_id") <= after && !received.Contains(I(r, "class_id"))).ToList();
			foreach (JObject r in rewards) GiveReward(I(r, "item_type"), I(r, "item_id"), I(r, "item_count"));
			Info["arena_received_class_reward"] = string.Join(",", received.Concat(rewards.Select(r => I(r, "class_id")).Distinct()));
			string result = string.Join("@", I(User, "current_bp"), win ? 1 : 0, lose ? 1 : 0, win || lose ? 0 : 1, cls, after, add, sub, point, I(User, "arena_point"),
				after > cls ? 1 : 0, after < cls ? 1 : 0);
			string classReward = string.Join("\u0002", rewards.GroupBy(r => I(r, "class_id")).Select(g => string.Join("\u0001",
				g.Select(r => string.Join("\t", I(r, "arena_id"), I(r, "class_id"), I(r, "item_type"), I(r, "item_id"), I(r, "item_count"))))));
			return Rankings(new JObject { ["status"] = 0, ["result"] = result, ["class_reward"] = classReward });
		}
	}
}
