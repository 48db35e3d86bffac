// Stand-in for the game's server: the players' state (each seeded from data/player.json, all saved to
// the state file after each call), the master tables it reads (data/master/<Table>.json) and the packed
// strings the client parses (records split by '@', fields by ',').
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The state file: every player, the friend relations between them, the room count.</summary>
		JObject all;
		/// <summary>The player the current request is for.</summary>
		JObject state;
		string stateFile;
		readonly Dictionary<string, JArray> tables = new Dictionary<string, JArray>();
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		/// <summary>The state file when it exists (a restarted server), else no players yet.</summary>
		void LoadState(string stateFile)
		{
			this.stateFile = stateFile;
			all = stateFile != null && File.Exists(stateFile) ? JObject.Parse(File.ReadAllText(stateFile)) : new JObject();
			if (!(all["players"] is JArray)) all = new JObject { ["players"] = new JArray() };
		}

		JArray Players { get { return (JArray)all["players"]; } }

		/// <summary>A new player seeded from data/player.json, numbered after the last one (the first takes the seed's id).</summary>
		JObject NewPlayer()
		{
			var p = JObject.Parse(File.ReadAllText(Path.Combine(DataDir, "player.json")));
			int id = Players.Count == 0 ? I(p, "user_id") : Players.Max(x => I(x, "user_id")) + 1;
			p["user_id"] = id;
			p["info"]["user"]["user_id"] = id;
			Players.Add(p);
			return p;
		}

		JObject Player(long userId) { return Players.OfType<JObject>().FirstOrDefault(p => L(p, "user_id") == userId); }

		/// <summary>Runs f for another player (its state in place of the caller's).</summary>
		T For<T>(JObject player, Func<T> f)
		{
			JObject me = state;
			state = player;
			try { return f(); } finally { state = me; }
		}

		void SaveState()
		{
			if (stateFile == null) return;
			string dir = Path.GetDirectoryName(Path.GetFullPath(stateFile));
			Directory.CreateDirectory(dir);
			string tmp = stateFile + ".tmp";
			File.WriteAllText(tmp, all.ToString(Formatting.Indented));
			File.Move(tmp, stateFile, true);
		}

		#region state
		JObject Info { get { return (JObject)state["info"]; } }
		JObject User { get { return (JObject)Info["user"]; } }
		JArray Units { get { return (JArray)Info["user_unit"]; } }
		JArray Accessories { get { return (JArray)Info["user_accessory"]; } }
		JArray Items { get { return (JArray)Info["item_box_info"]; } }
		uint UserId { get { return (uint)state["user_id"]; } }

		static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		static int I(JToken o, string key) { JToken t = o?[key]; return t == null || t.Type == JTokenType.Null ? 0 : t.Value<int>(); }
		static long L(JToken o, string key) { JToken t = o?[key]; return t == null || t.Type == JTokenType.Null ? 0 : t.Value<long>(); }
		static float F(JToken o, string key) { JToken t = o?[key]; return t == null || t.Type == JTokenType.Null ? 0f : t.Value<float>(); }
		static string S(JToken o, string key) { return (string)o?[key] ?? ""; }
		static IEnumerable<JToken> List(JToken o, string key) { return o?[key] as JArray ?? new JArray(); }

		int NewUniqueId() { int id = I(state, "next_unique_id"); state["next_unique_id"] = id + 1; return id; }

		JObject Unit(int uniqueId) { return Units.OfType<JObject>().FirstOrDefault(u => I(u, "unique_id") == uniqueId); }
		JObject Accessory(int uniqueId) { return Accessories.OfType<JObject>().FirstOrDefault(a => I(a, "accessory_unique_id") == uniqueId); }
		JObject Item(int uniqueId) { return Items.OfType<JObject>().FirstOrDefault(i => I(i, "id") == uniqueId); }
		JObject Item(int type, int itemId) { return Items.OfType<JObject>().FirstOrDefault(i => I(i, "item_type") == type && I(i, "item_id") == itemId); }

		JObject AddUnit(int unitId)
		{
			long now = Now();
			var u = new JObject { ["unique_id"] = NewUniqueId(), ["unit_id"] = unitId, ["level"] = 1, ["experience"] = 0, ["unit_lock_flag"] = 0,
				["current_trust_cost"] = 0f, ["abilityFrameCnt"] = 1, ["update_time"] = now, ["create_time"] = now };
			Units.Add(u);
			User["current_unit_count"] = Units.Count;
			return u;
		}

		JObject AddAccessory(int accessoryId)
		{
			long now = Now();
			var a = new JObject { ["accessory_unique_id"] = NewUniqueId(), ["accessory_id"] = accessoryId, ["level"] = 1, ["experience"] = 0,
				["unit_lock_flag"] = 0, ["current_trust_cost"] = 0f, ["evolution_flag"] = false, ["create_time"] = now, ["update_time"] = now };
			Accessories.Add(a);
			User["current_accessory_count"] = Accessories.Count;
			return a;
		}

		/// <summary>
		/// The entry of an id in PlayerInfo's parallel per-unit lists <name>_keys<sfx> / <name>_values<sfx>,
		/// made with the given empty lists when missing.
		/// </summary>
		JObject Entry(string name, string sfx, int id, params string[] lists)
		{
			JObject entry = Find(name, sfx, id);
			if (entry != null) return entry;
			var keys = (JArray)(Info[name + "_keys" + sfx] ??= new JArray());
			var values = (JArray)(Info[name + "_values" + sfx] ??= new JArray());
			entry = new JObject();
			foreach (string l in lists) entry[l] = new JArray();
			keys.Add(id);
			values.Add(entry);
			return entry;
		}

		JObject Find(string name, string sfx, int id)
		{
			var keys = Info[name + "_keys" + sfx] as JArray;
			int i = keys == null ? -1 : keys.Select(k => (int)k).ToList().IndexOf(id);
			return i < 0 ? null : (JObject)Info[name + "_values" + sfx][i];
		}

		void RemoveEntry(string name, string sfx, int id)
		{
			var keys = Info[name + "_keys" + sfx] as JArray;
			int i = keys == null ? -1 : keys.Select(k => (int)k).ToList().IndexOf(id);
			if (i < 0) return;
			keys.RemoveAt(i);
			((JArray)Info[name + "_values" + sfx]).RemoveAt(i);
		}

		void RemoveUnit(int uniqueId)
		{
			Unit(uniqueId)?.Remove();
			User["current_unit_count"] = Units.Count;
			foreach (string name in new[] { "sphere_progress", "learn_skill", "setting_skill" }) RemoveEntry(name, "", uniqueId);
			RemoveEntry("setting_skill", "_for_arena", uniqueId);
			foreach (JObject slot in List(Info, "edit_group").OfType<JObject>().Where(g => I(g, "unique_unit_id") == uniqueId)) {
				slot["unique_unit_id"] = 0;
				slot["unit_id"] = 0;
			}
			SetEquip("", uniqueId, null);
			SetEquip("_for_arena", uniqueId, null);
		}

		void RemoveAccessory(int uniqueId)
		{
			Accessory(uniqueId)?.Remove();
			User["current_accessory_count"] = Accessories.Count;
			RemoveEntry("accessory_sphere_progress", "", uniqueId);
			RemoveEntry("learn_accessory_skill", "", uniqueId);
			RemoveAccessoryEquip("", uniqueId);
			RemoveAccessoryEquip("_for_arena", uniqueId);
		}

		/// <summary>Takes the accessory off whichever unit has it (kind "" or "_for_arena").</summary>
		void RemoveAccessoryEquip(string kind, int uniqueId)
		{
			foreach (JToken unit in ((JArray)Info["setting_accessory_keys" + kind] ?? new JArray()).ToList())
				if (List(Find("setting_accessory", kind, (int)unit), "unique_accessory_ids").Any(t => (int)t == uniqueId)) SetEquip(kind, (int)unit, null);
		}

		/// <summary>Adds count of a stackable item (a negative count takes); the record stays at 0 rather than vanish mid-call.</summary>
		JObject AddItem(int type, int itemId, int count)
		{
			JObject item = Item(type, itemId);
			if (item == null) {
				item = new JObject { ["id"] = NewUniqueId(), ["item_type"] = type, ["item_id"] = itemId, ["count"] = 0 };
				Items.Add(item);
			}
			item["count"] = Math.Max(0, I(item, "count") + count);
			return item;
		}

		/// <summary>Drops the item records that reached 0.</summary>
		void PruneItems()
		{
			foreach (JObject i in Items.OfType<JObject>().Where(i => I(i, "count") <= 0).ToList()) i.Remove();
			User["current_item_count"] = Items.Count;
		}

		/// <summary>The accessory of a unit in setting_accessory_keys/_values (kind "" or "_for_arena"); null removes it.</summary>
		void SetEquip(string kind, int uniqueUnitId, List<int> accessoryIds)
		{
			RemoveEntry("setting_accessory", kind, uniqueUnitId);
			if (accessoryIds != null) Entry("setting_accessory", kind, uniqueUnitId)["unique_accessory_ids"] = new JArray(accessoryIds);
		}

		/// <summary>Pays from the free stones first, then the paid ones (as User.ConsumptionGold); false when short.</summary>
		bool PayStones(int value)
		{
			int free = I(User, "free_stone_count"), paid = I(User, "stone_count");
			if (free + paid < value) return false;
			int fromFree = Math.Min(free, value);
			User["free_stone_count"] = free - fromFree;
			User["stone_count"] = paid - (value - fromFree);
			return true;
		}

		/// <summary>Stamina refills one point per lp_recovery_interval seconds up to max_lp (kept as the time of the last point).</summary>
		void RefillLp()
		{
			long now = Now(), at = L(state, "lp_at");
			int step = Math.Max(1, I(state, "lp_recovery_interval")), lp = I(User, "current_lp"), max = I(User, "max_lp");
			if (lp >= max || at == 0) { state["lp_at"] = now; User["lp_recovery_sec"] = 0; return; }
			int gain = (int)((now - at) / step);
			lp = Math.Min(max, lp + gain);
			at += (long)gain * step;
			User["current_lp"] = lp;
			state["lp_at"] = lp >= max ? now : at;
			User["lp_recovery_sec"] = lp >= max ? 0 : (int)(step - (now - at));
		}

		/// <summary>
		/// Arena BP refills one point per bp_recovery_interval seconds (300 by default, as the client counts) up
		/// to max_bp, kept as the time of the last point; bp_recovery_sec is the wait for the next one.
		/// </summary>
		void RefillBp()
		{
			long now = Now(), at = L(state, "bp_at");
			int step = I(state, "bp_recovery_interval") > 0 ? I(state, "bp_recovery_interval") : 300, bp = I(User, "current_bp"), max = I(User, "max_bp");
			if (bp >= max || at == 0) { state["bp_at"] = now; state["bp_recovery_sec"] = 0; return; }
			int gain = (int)((now - at) / step);
			bp = Math.Min(max, bp + gain);
			at += (long)gain * step;
			User["current_bp"] = bp;
			state["bp_at"] = bp >= max ? now : at;
			state["bp_recovery_sec"] = bp >= max ? 0 : (int)(step - (now - at));
		}

		/// <summary>Stamina as the client reads it: lp, seconds to the next point, bp, its seconds, raid lp, its seconds.</summary>
		string Stamina()
		{
			RefillLp();
			RefillBp();
			return string.Join("\t", I(User, "current_lp"), I(User, "lp_recovery_sec"), I(User, "current_bp"), I(state, "bp_recovery_sec"), I(User, "current_raid_lp"), 0);
		}
		#endregion

		#region packed strings
		string UnitStr(JToken u)
		{
			return string.Join(",", I(u, "unique_id"), UserId, I(u, "unit_id"), I(u, "level"), L(u, "experience"), I(u, "unit_lock_flag"),
				F(u, "current_trust_cost").ToString(Inv), I(u, "abilityFrameCnt"), L(u, "update_time"), L(u, "create_time"));
		}

		string AccessoryStr(JToken a)
		{
			return string.Join(",", I(a, "accessory_unique_id"), UserId, I(a, "accessory_id"), I(a, "level"), L(a, "experience"), I(a, "unit_lock_flag"),
				F(a, "current_trust_cost").ToString(Inv), (bool?)a["evolution_flag"] == true ? "True" : "False", L(a, "create_time"), L(a, "update_time"));
		}

		string ItemStr(JToken i) { return string.Join(",", I(i, "id"), UserId, I(i, "item_type"), I(i, "item_id"), I(i, "count")); }

		string QuestStr(JToken q)
		{
			return string.Join("\t", I(q, "event_id"), I(q, "world_id"), I(q, "dungeon_id"), I(q, "quest_id"), I(q, "challenge_count"), I(q, "clear_count"));
		}

		static string Join(IEnumerable<JToken> list, Func<JToken, string> f) { return string.Join("@", list.Select(f)); }
		#endregion

		#region master data
		/// <summary>The rows of data/master/<table>.json (none when the file is missing).</summary>
		JArray Table(string table)
		{
			if (!tables.TryGetValue(table, out JArray rows)) {
				string file = Path.Combine(DataDir, "master", table + ".json");
				rows = File.Exists(file) ? (JArray)JObject.Parse(File.ReadAllText(file))["param"] ?? new JArray() : new JArray();
				tables[table] = rows;
			}
			return rows;
		}

		IEnumerable<JObject> Rows(string table, Func<JObject, bool> where) { return Table(table).OfType<JObject>().Where(where); }
		JObject Row(string table, string field, int value) { return Rows(table, r => I(r, field) == value).FirstOrDefault(); }

		/// <summary>Total experience of a level, as UnitData/AccessoryData.MathTotalExp compute it.</summary>
		static int TotalExp(int lv, float jobMod)
		{
			return lv <= 1 ? 0 : (int)Math.Round(Math.Pow(lv + 4, 3.05) * jobMod - 110 * lv * jobMod, MidpointRounding.ToEven);
		}

		/// <summary>The highest level up to maxLv whose total experience the given experience reaches.</summary>
		static int LevelOf(long exp, float jobMod, int maxLv)
		{
			int lv = 1;
			while (lv < maxLv && TotalExp(lv + 1, jobMod) <= exp) lv++;
			return lv;
		}
		#endregion
	}
}
