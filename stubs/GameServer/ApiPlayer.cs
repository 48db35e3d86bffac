// Stand-in for the game's server: sign-in, registration, the player's info and settings (nickname,
// tutorial flags, locks, equipment, parties, battle items, notices, missions, data transfer).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		static JObject Ok() { return new JObject { ["status"] = 0 }; }

		/// <summary>How long a received present stays in the box (the stand-in's own limit): 30 days.</summary>
		const long PresentKeepSeconds = 30 * 24 * 3600;

		void RegisterApi()
		{
			RegisterPlayer();
			RegisterUnits();
			RegisterShop();
			RegisterBattle();
			RegisterFriends();
		}

		void RegisterPlayer()
		{
			// A new device: a new player with its id and tokens, and the unit of the tutorial draw.
			api["authenticate/create"] = req => {
				state = NewPlayer();
				state["guid"] = S(req, "guid");
				NewTokens();
				return new JObject { ["status"] = 0, ["user_id"] = UserId, ["token"] = state["token"], ["refresh_token"] = state["refresh_token"],
					["unit_id"] = I(state, "tutorial_unit_id"), ["tutorial"] = S(state, "tutorial") };
			};
			// New tokens for the player of the id and refresh token the device keeps.
			api["authenticate/update"] = req => {
				state = Player(L(req, "user_id"));
				if (state == null || S(req, "refresh_token") != S(state, "refresh_token")) return Error(1001, "this account is not on this device");
				NewTokens();
				return new JObject { ["status"] = 0, ["user_id"] = UserId, ["token"] = state["token"], ["refresh_token"] = state["refresh_token"] };
			};
			api["regist/user"] = req => {
				User["nickname"] = S(req, "nickname");
				User["tutorial_end"] = true;
				state["registered"] = true;
				state["tutorial"] = S(req, "tutorial");
				// item: the cure aids the tutorial battle left in the first battle-item slot.
				JObject slot = List(Info, "battle_item").OfType<JObject>().FirstOrDefault();
				if (slot != null && I(slot, "item_id") != 0) slot["item_count"] = I(req, "item");
				return new JObject { ["status"] = 0, ["nickname"] = S(req, "nickname"), ["user_id"] = UserId, ["exist_user"] = 0 };
			};
			api["player/info"] = req => PlayerInfo();
			api["player/check_and_regist"] = req => Ok();
			api["version/update_newest_version"] = req => Ok();
			api["player/event_period"] = req => new JObject { ["status"] = 0, ["event_period"] = EventPeriod() };
			api["player/nickname_comment"] = req => {
				User["nickname"] = S(req, "nickname");
				User["comment"] = S(req, "comment");
				return Ok();
			};
			// tutorial_status: 1 arena, 2 multi; the flags add up (3 both).
			api["player/tutorial_status"] = req => {
				User["tutorial_status"] = I(User, "tutorial_status") | I(req, "tutorial_status");
				return new JObject { ["status"] = 0, ["tutorial_status"] = User["tutorial_status"] };
			};
			api["authenticate/change/show"] = req => {
				state["transfer_code"] = Guid.NewGuid().ToString("N").Substring(0, 8);
				// limit_at: the unix time the code expires, as AuthenticateShowWindow parses it.
				string limit = (Now() + 7 * 24 * 3600).ToString();
				return new JObject { ["status"] = 0, ["code"] = state["transfer_code"], ["limit_at"] = limit };
			};
			// The account moves to the device that gives its id and code: new tokens, so the old device's no longer answer.
			api["authenticate/change/execute"] = req => {
				state = Player(L(req, "user_id"));
				if (state == null || S(req, "code") == "" || S(req, "code") != S(state, "transfer_code"))
					return Error(102, "ID or code does not match");
				state["guid"] = S(req, "guid");
				state["transfer_code"] = "";
				NewTokens();
				return new JObject { ["status"] = 0, ["user_id"] = UserId, ["token"] = state["token"], ["refresh_token"] = state["refresh_token"] };
			};
			// Notices: the master's notices, "id,read" each.
			api["info/list"] = req => {
				var read = List(state, "info_read").Select(t => (int)t).ToList();
				return new JObject { ["status"] = 0, ["list"] = Join(Table("MasterInfo"), r => I(r, "id") + "," + (read.Contains(I(r, "id")) ? 1 : 0)) };
			};
			api["info/read"] = req => {
				var read = (JArray)(state["info_read"] ??= new JArray());
				foreach (JToken id in List(req, "info_ids")) if (!read.Any(t => (int)t == (int)id)) read.Add(id);
				return Ok();
			};
			api["mission/done"] = MissionDone;
			// The present box: every present, received ones kept (their getFlag 1) until their keeping limit.
			api["present/list"] = req => new JObject { ["status"] = 0, ["presents"] = (JArray)List(state, "presents") };
			api["present/get"] = PresentGet;

			api["lock/unit"] = req => {
				foreach (JToken l in List(req, "locker")) { JObject u = Unit(I(l, "unique_unit_id")); if (u != null) u["unit_lock_flag"] = I(l, "is_lock"); }
				return Ok();
			};
			api["lock/accessory"] = req => {
				foreach (JToken l in List(req, "locker")) { JObject a = Accessory(I(l, "unique_accessory_id")); if (a != null) a["unit_lock_flag"] = I(l, "is_lock"); }
				return Ok();
			};
			api["set_accessory/set"] = req => SetAccessory(req, "");
			api["set_accessory/set_for_arena"] = req => SetAccessory(req, "_for_arena");
			api["set_ability/set"] = req => SetAbility(req, "");
			api["set_ability/set_for_arena"] = req => SetAbility(req, "_for_arena");
			api["party/edit"] = PartyEdit;
			api["battle_item_format/edit"] = BattleItemEdit;
			// Room ids are the server's, one count for all players.
			api["room/create"] = req => {
				all["room_id"] = I(all, "room_id") + 1;
				return new JObject { ["status"] = 0, ["room_id"] = all["room_id"] };
			};
		}

		/// <summary>
		/// Receives the rewards of reached missions (given to the player at once); a mission not
		/// reached or already received goes back in ng_missions.
		/// </summary>
		JObject MissionDone(JObject req)
		{
			var done = new List<int>();
			var ng = new List<int>();
			foreach (int id in List(req, "missions").Select(t => (int)t)) {
				JObject m = List(Info, "mission").OfType<JObject>().FirstOrDefault(x => I(x, "mission_id") == id);
				if (m == null || I(m, "is_received") != 0 || I(m, "value") < I(m, "complete_value")) { ng.Add(id); continue; }
				m["is_received"] = 1;
				GiveReward(I(m, "reward_type_id"), I(m, "reward_item_id"), I(m, "reward_item_count"));
				done.Add(id);
			}
			return new JObject { ["status"] = 0, ["new_missions"] = "", ["ng_missions"] = string.Join(",", ng), ["received_reward_missions"] = string.Join(",", done) };
		}

		/// <summary>
		/// Receives the presents at the places asked for (a place with no present, or one already received,
		/// gives nothing): each given as a reward, then kept PresentKeepSeconds. Answers every present.
		/// </summary>
		JObject PresentGet(JObject req)
		{
			var presents = List(state, "presents").OfType<JObject>().ToList();
			foreach (int i in List(req, "indexes").Select(t => (int)t)) {
				if (i < 0 || i >= presents.Count || I(presents[i], "getFlag") == 1) continue;
				GiveReward(I(presents[i], "itemType"), I(presents[i], "itemId"), I(presents[i], "count"));
				presents[i]["getFlag"] = 1;
				presents[i]["getItemTime"] = Now() + PresentKeepSeconds;
			}
			int left = presents.Count(p => I(p, "getFlag") == 0);
			User["current_present_count"] = left;
			Info["notification_num_of_present"] = left;
			return new JObject { ["status"] = 0, ["presents"] = (JArray)List(state, "presents"), ["notification_num_of_present"] = left };
		}

		/// <summary>A reward (a mission's, an arena class's, a present): type 12 is stones (1), zeny (2), stamina (4); any other type goes into the box.</summary>
		void GiveReward(int type, int item, int count)
		{
			if (type != 12) GiveDrop(type, item, count);
			else if (item == 1) User["free_stone_count"] = I(User, "free_stone_count") + count;
			else if (item == 2) AddGold(count);
			else if (item == 4) User["current_lp"] = I(User, "current_lp") + count;
		}

		void NewTokens()
		{
			state["token"] = Guid.NewGuid().ToString("N");
			state["refresh_token"] = Guid.NewGuid().ToString("N");
		}

		/// <summary>The full PlayerInfo: the state's info with the packed strings the client parses.</summary>
		JObject PlayerInfo()
		{
			RefillLp();
			RefillBp();
			var res = (JObject)Info.DeepClone();
			res["status"] = 0;
			res["server_at"] = Now().ToString();
			res["user"]["user_id"] = UserId;
			res["user_unit"] = Join(Units, UnitStr);
			res["user_accessory"] = Join(Accessories, AccessoryStr);
			res["item_box_info"] = Join(Items, ItemStr);
			res["user_quest"] = Join(List(Info, "user_quest"), QuestStr);
			foreach (JObject g in ((JArray)res["edit_group"]).OfType<JObject>()) {
				g["user_id"] = UserId;
				g["unit_id"] = I(Unit(I(g, "unique_unit_id")), "unit_id");
			}
			foreach (JObject b in ((JArray)res["battle_item"]).OfType<JObject>()) b["user_id"] = UserId;
			res["enable_gacha_ids"] = EnabledGachas();
			res["execute_time_by_gacha_id"] = GachaTimes();
			res["event_progress_status"] = new JArray { new JObject { ["event_id"] = 1, ["progress_id"] = I(state, "progress_id") } }.ToString(Formatting.None);
			res["enterable_quest_list"] = EnterableQuests();
			res["event_period"] = EventPeriod();
			res["mission"] = (Info["mission"] as JArray ?? new JArray()).ToString(Formatting.None);
			res["buyable_shop_list"] = new JArray(Table("MasterPackageDeal").Select(r => new JObject { ["package_type"] = r["package_type"], ["package_id"] = r["package_id"] })).ToString(Formatting.None);
			res["arena_status"] = ArenaStatus();
			var read = List(state, "info_read").Select(t => (int)t).ToList();
			res["notification_num_of_info"] = Table("MasterInfo").Count(r => !read.Contains(I(r, "id")));
			res["user"]["current_friend_count"] = FriendCount(UserId);
			res["notification_num_of_friend"] = Relations.Count(r => FriendStatus(r, UserId) == 1);
			return res;
		}

		/// <summary>The main story's quests up to the player's progress, and the quests of the other events being held (JSON array).</summary>
		string EnterableQuests()
		{
			long now = Now();
			var held = Rows("MasterEvent", e => I(e, "event_id") != 1 && Held(e, now)).Select(e => I(e, "event_id")).ToHashSet();
			var quests = Rows("MasterEventProgress", r => I(r, "event_id") == 1 && I(r, "progress_id") <= I(state, "progress_id") && I(r, "quest_id") > 0)
				.Concat(Rows("MasterQuest", q => held.Contains(I(q, "event_id"))));
			var list = new JArray();
			foreach (JObject q in quests)
				if (!list.Any(x => QuestKey(x) == QuestKey(q)))
					list.Add(new JObject { ["event_id"] = I(q, "event_id"), ["world_id"] = I(q, "world_id"), ["dungeon_id"] = I(q, "dungeon_id"), ["quest_id"] = I(q, "quest_id") });
			return list.ToString(Formatting.None);
		}

		static bool Held(JObject e, long now)
		{
			long.TryParse(S(e, "started_at"), out long start);
			return long.TryParse(S(e, "closed_at"), out long end) && start <= now && now <= end;
		}

		/// <summary>The events being held, each open until its closed_at (EventPeriodStatus rows, JSON array).</summary>
		string EventPeriod()
		{
			long now = Now();
			return new JArray(Rows("MasterEvent", e => Held(e, now)).Select(e => new JObject { ["event_id"] = I(e, "event_id"), ["event_status"] = 1,
				["is_open_week"] = 0, ["open_time"] = (int)Math.Min(int.MaxValue, long.Parse(S(e, "closed_at")) - now) })).ToString(Formatting.None);
		}

		string ArenaStatus()
		{
			RefillBp();
			return new JObject { ["bp"] = I(User, "current_bp"), ["bp_recovery_sec"] = I(state, "bp_recovery_sec"), ["point"] = I(User, "arena_point"), ["classRank"] = ArenaClass() }.ToString(Formatting.None);
		}

		/// <summary>The arena class of the player's points: the highest MasterArenaClass reached (its upgrade_point), 1 at least.</summary>
		int ArenaClass()
		{
			return Rows("MasterArenaClass", r => I(r, "upgrade_point") <= I(User, "arena_point")).Select(r => I(r, "class_id")).DefaultIfEmpty(1).Max();
		}

		/// <summary>One accessory per unit: set puts it on the unit, unset takes it off.</summary>
		JObject SetAccessory(JObject req, string kind)
		{
			foreach (JToken e in List(req, "edit")) {
				int unit = I(e, "unique_unit_id"), acc = I(e, "unique_accessory_id");
				if (I(e, "is_set") == 1) {
					RemoveAccessoryEquip(kind, acc);
					SetEquip(kind, unit, new List<int> { acc });
				}
				else if (List(Find("setting_accessory", kind, unit), "unique_accessory_ids").Any(t => (int)t == acc)) SetEquip(kind, unit, null);
			}
			return Ok();
		}

		/// <summary>
		/// Abilities set in slots no (1..4) of a unit: setting_skill_keys/_values (kind "" or "_for_arena")
		/// as ResSettingSkillValues {no, unique_ability_ids, ability_types, ability_ids}, type and id from
		/// skill_box_info (an ability not there is not set).
		/// </summary>
		JObject SetAbility(JObject req, string kind)
		{
			string[] lists = { "no", "unique_ability_ids", "ability_types", "ability_ids" };
			foreach (JToken e in List(req, "edit")) {
				int unit = I(e, "unique_unit_id"), ability = I(e, "unique_ability_id");
				JObject v = Entry("setting_skill", kind, unit, lists);
				int at = I(e, "is_set") == 1 ? v["no"].Select(t => (int)t).ToList().IndexOf(I(e, "no")) : v["unique_ability_ids"].Select(t => (int)t).ToList().IndexOf(ability);
				JToken box = List(Info, "skill_box_info").FirstOrDefault(b => I(b, "unique_id") == ability);
				if (I(e, "is_set") == 1 && box != null) {
					if (at < 0) { foreach (string f in lists) ((JArray)v[f]).Add(0); at = v["no"].Count() - 1; }
					v["no"][at] = I(e, "no");
					v["unique_ability_ids"][at] = ability;
					v["ability_types"][at] = I(box, "ability_type");
					v["ability_ids"][at] = I(box, "ability_id");
				} else if (at >= 0) foreach (string f in lists) ((JArray)v[f]).RemoveAt(at);
				if (!v["no"].Any()) RemoveEntry("setting_skill", kind, unit);
			}
			return Ok();
		}

		/// <summary>Sets or clears party slots (edit_type, edit_group, no); is_main marks the main party of its type.</summary>
		JObject PartyEdit(JObject req)
		{
			var groups = (JArray)Info["edit_group"];
			foreach (JToken p in List(req, "party")) {
				int type = I(p, "edit_type"), group = I(p, "edit_group");
				if (I(p, "is_main") == 1) state["main_party_" + type] = group;
				foreach (JToken x in List(p, "exchange")) {
					var slot = groups.OfType<JObject>().FirstOrDefault(g => I(g, "edit_type") == type && I(g, "group_id") == group && I(g, "no") == I(x, "no"));
					if (slot == null) {
						slot = new JObject { ["edit_type"] = type, ["group_id"] = group, ["id"] = groups.Count + 1, ["no"] = I(x, "no") };
						groups.Add(slot);
					}
					bool set = I(x, "is_set") == 1;
					if (set || I(slot, "unique_unit_id") == I(x, "unique_unit_id")) slot["unique_unit_id"] = set ? I(x, "unique_unit_id") : 0;
				}
			}
			return Ok();
		}

		/// <summary>
		/// Battle-item slots no take item_id × item_count out of the item box and give back what they held;
		/// answers the box records of the items touched (by item id, as the client matches them).
		/// </summary>
		JObject BattleItemEdit(JObject req)
		{
			const int BattleItemType = 6;
			var touched = new HashSet<int>();
			var slots = (JArray)Info["battle_item"];
			foreach (JToken x in List(req, "exchange")) {
				int no = I(x, "no");
				if (no < 1 || no > slots.Count) continue;
				var slot = (JObject)slots[no - 1];
				if (I(slot, "item_id") != 0) { AddItem(BattleItemType, I(slot, "item_id"), I(slot, "item_count")); touched.Add(I(slot, "item_id")); }
				slot["item_id"] = I(x, "item_id");
				slot["item_count"] = I(x, "item_id") == 0 ? 0 : I(x, "item_count");
				if (I(x, "item_id") != 0) { AddItem(BattleItemType, I(x, "item_id"), -I(x, "item_count")); touched.Add(I(x, "item_id")); }
			}
			string list = string.Join("@", touched.Select(id => ItemStr(Item(BattleItemType, id))));
			PruneItems();
			return new JObject { ["status"] = 0, ["itembox_list"] = list };
		}
	}
}
