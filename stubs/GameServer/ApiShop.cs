// Stand-in for the game's server: gacha draws, the shop (no receipt is ever accepted as paid),
// box extensions and the stones a battle continue costs.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		// Client constants: ShopAddFrameWindow (5 slots for 100 stones a step), BtlContinueDialog (100 stones),
		// ShopRecoveryBpWindow (100 stones).
		const int FrameStep = 5, FramePrice = 100, ContinuePrice = 100, ReduceTypeBp = 2, BpPrice = 100;
		const int TicketItemType = 15;
		readonly Random random = new Random();

		void RegisterShop()
		{
			api["gacha/execute"] = Gacha;
			// A receipt is never verified here, so nothing is granted.
			api["shop/package"] = req => Error(301, "the purchase could not be verified");
			api["shop/check_package"] = req => Ok();
			api["shop/check_transaction"] = req => new JObject { ["status"] = 0, ["is_exists"] = 0 };
			api["shop/extend_unit"] = req => ExtendBox(req, "max_unit_count", "has_max_unit_num");
			api["shop/extend_accessory"] = req => ExtendBox(req, "max_accessory_count", "has_max_accessory_num");
			// reduce_type 1: a battle's continue; 2: the arena BP filled up (ShopRecoveryBpWindow).
			api["sg/reduce_stone"] = req => {
				if (!PayStones(I(req, "reduce_type") == ReduceTypeBp ? BpPrice : ContinuePrice)) return Error(133, "スカイゴールドが足りません。");
				if (I(req, "reduce_type") == ReduceTypeBp) { User["current_bp"] = I(User, "max_bp"); RefillBp(); }
				return new JObject { ["status"] = 0, ["has_stone_num"] = I(User, "stone_count") + I(User, "free_stone_count") };
			};
		}

		JObject ExtendBox(JObject req, string max, string answer)
		{
			int num = Math.Max(0, I(req, "num"));
			if (!PayStones(num * FramePrice)) return Error(133, "スカイゴールドが足りません。");
			User[max] = I(User, max) + num * FrameStep;
			return new JObject { ["status"] = 0, ["has_free_stone"] = User["free_stone_count"], ["has_paid_stone"] = User["stone_count"], [answer] = User[max] };
		}

		/// <summary>Gachas in their period (ids that fit a byte); a daily one closes once drawn that day.</summary>
		JArray EnabledGachas()
		{
			long now = Now();
			var ids = new JArray();
			foreach (JObject g in Table("MasterGacha").OfType<JObject>()) {
				int id = I(g, "gacha_id");
				if (id < 0 || id > 255 || L(g, "start_time") > now || L(g, "end_time") < now || ids.Any(t => (int)t == id)) continue;
				bool daily = I(g, "limit_type") == 3 || I(g, "limit_type") == 4;
				long drawn = L(state["gacha_time"], id.ToString());
				if (daily && drawn > 0 && Jst(drawn).Date == Jst(now).Date) continue;
				ids.Add(id);
			}
			return ids;
		}

		/// <summary>The client's clock is Japan time.</summary>
		static DateTimeOffset Jst(long unix) { return DateTimeOffset.FromUnixTimeSeconds(unix).ToOffset(TimeSpan.FromHours(9)); }

		/// <summary>"gacha id\tunix time" of each draw, joined by \x01 (GachaExecuteTime).</summary>
		string GachaTimes()
		{
			var times = state["gacha_time"] as JObject ?? new JObject();
			return string.Join("\u0001", times.Properties().Select(p => p.Name + "\t" + (long)p.Value));
		}

		/// <summary>
		/// Pays the gacha's value in its currency (a ticket: one of its ticket_id), then draws one or ten
		/// (discharge_count_type 2) from the master's units (those no unit evolves into) or accessories.
		/// </summary>
		JObject Gacha(JObject req)
		{
			int id = I(req, "gacha_id");
			JObject g = Rows("MasterGacha", r => I(r, "gacha_id") == id).FirstOrDefault();
			if (g == null || !EnabledGachas().Any(t => (int)t == id)) return Error(400, "ガチャの開催期間が終了しています。");
			int value = I(g, "value");
			string ticketInfo = "";
			switch (I(g, "amount_type")) {
			case 2: if (I(User, "stone_count") < value) return Error(133, "スカイゴールドが足りません。"); User["stone_count"] = I(User, "stone_count") - value; break;
			case 3: if (I(User, "free_stone_count") < value) return Error(133, "スカイゴールドが足りません。"); User["free_stone_count"] = I(User, "free_stone_count") - value; break;
			case 4: if (!PayStones(value)) return Error(133, "スカイゴールドが足りません。"); break;
			case 6: if (L(User, "gold") < value) return Error(133, "スカイゼニーが足りません。"); AddGold(-value); break;
			case 7:
				JObject ticket = Item(TicketItemType, I(g, "ticket_id"));
				if (ticket == null || I(ticket, "count") <= 0) return Error(133, "チケットが足りません。");
				ticket["count"] = I(ticket, "count") - 1;
				ticketInfo = string.Join(",", 0, TicketItemType, I(g, "ticket_id"), I(ticket, "count"));
				PruneItems();
				break;
			}
			bool units = I(g, "discharge_item_type") != 2;
			var evolved = Table("MasterEvolutionUnitMap").Select(r => I(r, "evolution_unit_id")).ToHashSet();
			List<JObject> pool = units
				? Rows("MasterUnit", r => I(r, "unit_guide_type") == 1 && !evolved.Contains(I(r, "unit_id"))).ToList()
				: Table("MasterAccessory").OfType<JObject>().ToList();
			if (pool.Count == 0) return Error(404, "the gacha has nothing to draw");
			var drawnUnits = new JArray();
			var drawnAccessories = new JArray();
			int highest = 0;
			for (int n = I(g, "discharge_count_type") == 2 ? 10 : 1; n > 0; n--) {
				JObject pick = pool[random.Next(pool.Count)];
				highest = Math.Max(highest, I(pick, "rarity"));
				if (units) {
					bool isNew = !Units.Any(u => I(u, "unit_id") == I(pick, "unit_id"));
					JObject u = AddUnit(I(pick, "unit_id"));
					drawnUnits.Add(string.Join(",", I(u, "unique_id"), UserId, I(u, "unit_id"), 1, 0, 0, "0", L(u, "update_time"), L(u, "create_time"),
						isNew ? 1 : 0, I(pick, "rarity"), I(pick, "is_premium")));
				} else {
					bool isNew = !Accessories.Any(a => I(a, "accessory_id") == I(pick, "accessory_id"));
					drawnAccessories.Add(AccessoryStr(AddAccessory(I(pick, "accessory_id"))) + "," + (isNew ? 1 : 0));
				}
			}
			var times = (JObject)(state["gacha_time"] ??= new JObject());
			times[id.ToString()] = Now();
			return new JObject {
				["status"] = 0, ["resource"] = string.Join("\t", L(User, "gold"), I(User, "free_stone_count"), I(User, "stone_count")),
				["highest_rarity"] = highest, ["user_units"] = drawnUnits, ["user_accessories"] = drawnAccessories, ["item_box_for_view"] = new JArray(),
				["enable_gacha_ids"] = EnabledGachas(), ["execute_time_by_gacha_id"] = GachaTimes(), ["ticket_info"] = ticketInfo
			};
		}
	}
}
