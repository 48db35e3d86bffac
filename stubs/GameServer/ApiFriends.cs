// Stand-in for the game's server: friends between the players (a player found by id, requests, approvals,
// removals, the friend cap), the helpers offered for a quest and the arena rankings over all players.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The most requests sent or received, as the friend list's request tabs show them (FriendApprovalMaxCnt).</summary>
		const int RequestCap = 50;

		void RegisterFriends()
		{
			// Friends, requests received and requests sent.
			api["friend/index"] = req => FriendList(Relations.Where(r => FriendStatus(r, UserId) != 3).Select(r => Player(Other(r, UserId))), "names", "comments");
			// Helpers: the other players, friends first.
			api["friend/battle"] = req => FriendList(Registered().Where(p => p != state).OrderBy(p => FriendStatus(Relation(UserId, L(p, "user_id")), UserId) == 2 ? 0 : 1), "name", "comment");
			// The co-op partners of a battle, one row each.
			api["friend/status"] = req => new JObject { ["status"] = 0,
				["friends"] = new JArray(List(req, "friend_ids").Select(id => Registered().FirstOrDefault(p => L(p, "user_id") == (long)id)).Where(p => p != null).Select(FriendRow)) };
			api["friend/search"] = Search;
			api["friend/apply"] = Apply;
			api["friend/accept"] = Accept;
		}

		JArray Relations { get { return (JArray)(all["friends"] ??= new JArray()); } }

		IEnumerable<JObject> Registered() { return Players.OfType<JObject>().Where(p => (bool?)p["registered"] == true); }

		/// <summary>The other side of a relation as a friend row gives it to me: 0 I applied, 1 they applied, 2 friends; 3 none of mine.</summary>
		static int FriendStatus(JToken r, long me)
		{
			if (r == null || L(r, "from") != me && L(r, "to") != me) return 3;
			return (bool)r["friends"] ? 2 : L(r, "from") == me ? 0 : 1;
		}

		static long Other(JToken r, long me) { return L(r, "from") == me ? L(r, "to") : L(r, "from"); }

		JToken Relation(long a, long b) { return Relations.FirstOrDefault(r => FriendStatus(r, a) != 3 && Other(r, a) == b); }

		int FriendCount(long id) { return Relations.Count(r => FriendStatus(r, id) == 2); }

		int MaxFriends(long id) { return I(Player(id)["info"]["user"], "max_friend_count"); }

		/// <summary>
		/// A player as the friend and helper rows read it (names, comments, values, options, unit_sp,
		/// accessory_sp): its main party's leader (unit, level, user, user level, seconds since it last
		/// played, status, unique id, trust), the leader's ability slots (type \x01 id), accessory, and the
		/// spheres learned on their boards.
		/// </summary>
		JObject FriendRow(JObject player)
		{
			int status = FriendStatus(Relation(UserId, L(player, "user_id")), UserId);
			return For(player, () => {
				JToken slot = List(Info, "edit_group").FirstOrDefault(g => I(g, "edit_type") == 1 && I(g, "group_id") == Math.Max(1, I(state, "main_party_1")) && I(g, "no") == 1);
				JObject unit = Unit(I(slot, "unique_unit_id"));
				int uid = I(unit, "unique_id"), group = I(Row("MasterUnit", "unit_id", I(unit, "unit_id")), "group_id");
				JObject skills = Find("setting_skill", "", uid);
				var skillNos = List(skills, "no").Select(t => (int)t).ToList();
				string Skill(int no) { int at = skillNos.IndexOf(no); return at < 0 ? "0\u00010" : skills["ability_types"][at] + "\u0001" + skills["ability_ids"][at]; }
				JObject acc = Accessory(List(Find("setting_accessory", "", uid), "unique_accessory_ids").Select(t => (int)t).FirstOrDefault());
				string Spheres(string prefix, int id, Func<JObject, int, bool> cell)
				{
					return string.Join(",", List(Find(prefix + "sphere_progress", "", id), "honeycomb_ids").Select(h => I(Rows(prefix == "" ? "MasterUnitSphereBoard" : "MasterAccessorySphereBoard", r => cell(r, (int)h)).FirstOrDefault(), "sphere_id")));
				}
				return new JObject { ["names"] = S(User, "nickname"), ["comments"] = S(User, "comment"),
					["values"] = string.Join(",", I(unit, "unit_id"), I(unit, "level"), UserId, I(User, "level"), Now() - L(state, "played_at"), status, uid, F(unit, "current_trust_cost").ToString(Inv)),
					["options"] = string.Join(",", I(unit, "abilityFrameCnt"), Skill(1), Skill(2), Skill(3), Skill(4), I(acc, "accessory_id"), I(acc, "level"), F(acc, "current_trust_cost").ToString(Inv)),
					["unit_sp"] = Spheres("", uid, (r, h) => I(r, "unit_group_id") == group && I(r, "honeycomb_id") == h),
					["accessory_sp"] = Spheres("accessory_", I(acc, "accessory_unique_id"), (r, h) => I(r, "accessory_id") == I(acc, "accessory_id") && I(r, "honeycomb_id") == h) };
			});
		}

		/// <summary>The rows of these players, the name and comment lists under the names the response type gives them.</summary>
		JObject FriendList(IEnumerable<JObject> players, string names, string comments)
		{
			var rows = players.Select(FriendRow).ToList();
			var res = new JObject { ["status"] = 0, [names] = new JArray(rows.Select(r => r["names"])), [comments] = new JArray(rows.Select(r => r["comments"])) };
			foreach (string f in new[] { "values", "options", "unit_sp", "accessory_sp" }) res[f] = string.Join("@", rows.Select(r => (string)r[f]));
			return res;
		}

		/// <summary>The registered player of that id, one row as friend/index packs it, with its relation to me (3 none); 176 for an id of no player, 177 for mine.</summary>
		JObject Search(JObject req)
		{
			long id = L(req, "friend_id");
			if (id == UserId) return Error(177, "not to oneself");
			JObject player = Registered().FirstOrDefault(p => L(p, "user_id") == id);
			if (player == null) return Error(176, "no such user");
			return FriendList(new[] { player }, "names", "comments");
		}

		/// <summary>A request to another player, refused with the friend error codes the client shows (NetworkErrorCheck.CheckFriendErrorCode).</summary>
		JObject Apply(JObject req)
		{
			long id = L(req, "friend_id");
			if (id == UserId) return Error(177, "not to oneself");
			if (!Registered().Any(p => L(p, "user_id") == id)) return Error(176, "no such user");
			JToken r = Relation(UserId, id);
			if (r != null) return (bool)r["friends"] ? Error(173, "already friends") : Error(174, "already requested");
			if (FriendCount(UserId) >= MaxFriends(UserId)) return Error(171, "friend cap reached");
			if (FriendCount(id) >= MaxFriends(id)) return Error(172, "the other's friend cap reached");
			if (Relations.Count(x => FriendStatus(x, UserId) == 0) >= RequestCap || Relations.Count(x => FriendStatus(x, id) == 1) >= RequestCap)
				return Error(175, "request cap reached");
			Relations.Add(new JObject { ["from"] = UserId, ["to"] = id, ["friends"] = false });
			return Ok();
		}

		/// <summary>accepts: requests received become friends; removes: a request denied or cancelled, or a friend released.</summary>
		JObject Accept(JObject req)
		{
			foreach (long id in List(req, "accepts").Select(t => (long)t)) {
				JToken r = Relation(UserId, id);
				if (FriendStatus(r, UserId) != 1) return Error(178, "no such request");
				if (FriendCount(UserId) >= MaxFriends(UserId)) return Error(171, "friend cap reached");
				if (FriendCount(id) >= MaxFriends(id)) return Error(172, "the other's friend cap reached");
				r["friends"] = true;
			}
			foreach (long id in List(req, "removes").Select(t => (long)t)) {
				JToken r = Relation(UserId, id);
				if (r == null) return Error(178, "no such request");
				r.Remove();
			}
			return Ok();
		}

		/// <summary>
		/// The rankings of pvp/top and pvp/result: the registered players by arena points (most first, then
		/// by id), each record at its place (\t apart): mine, the five above and below me, me and my friends,
		/// the top hundred, my class.
		/// </summary>
		JObject Rankings(JObject res)
		{
			var ranked = Registered().OrderByDescending(p => I(p["info"]["user"], "arena_point")).ThenBy(p => L(p, "user_id"))
				.Select((p, i) => (player: p, record: For(p, () => RankingRecord(i + 1)), cls: For(p, ArenaClass))).ToList();
			int me = ranked.FindIndex(r => r.player == state);
			string Join(IEnumerable<(JObject player, string record, int cls)> list) { return string.Join("\t", list.Select(r => r.record)); }
			res["my_ranking"] = me < 0 ? "" : ranked[me].record;
			res["my_around_ranking"] = me < 0 ? "" : Join(ranked.Skip(Math.Max(0, me - 5)).Take(me - Math.Max(0, me - 5) + 6));
			res["friend_ranking"] = Join(ranked.Where(r => r.player == state || FriendStatus(Relation(UserId, L(r.player, "user_id")), UserId) == 2));
			res["top_ranking"] = Join(ranked.Take(100));
			res["class_ranking"] = Join(ranked.Where(r => r.cls == ArenaClass()));
			return res;
		}
	}
}
