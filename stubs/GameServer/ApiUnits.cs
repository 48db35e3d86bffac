// Stand-in for the game's server: strengthening, evolving and selling units and accessories,
// selling and crafting items and learning sphere cells. Prices and experience come from the
// request or from the master tables the client prices them with.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		const int UnitEvoMaterialType = 3, AcceEvoMaterialType = 4, AcceMaterialType = 2, UnitMaterialType = 1;

		void RegisterUnits()
		{
			api["upgrade_unit/upgrade"] = UpgradeUnit;
			api["upgrade_accessory/upgrade"] = UpgradeAccessory;
			api["evolution_unit/execute"] = EvolveUnit;
			api["evolution_accessory/execute"] = EvolveAccessory;
			api["sell_unit/sell"] = req => {
				foreach (JToken s in List(req, "units")) {
					JObject u = Unit(I(s, "unique_unit_id"));
					if (u == null) continue;
					AddGold(UnitSalePrice(u));
					RemoveUnit(I(u, "unique_id"));
				}
				return Ok();
			};
			api["sell_accessory/sell"] = req => {
				int total = 0;
				foreach (JToken s in List(req, "accessories")) {
					JObject a = Accessory(I(s, "unique_accessory_id"));
					if (a == null) continue;
					total += AccessorySalePrice(a);
					RemoveAccessory(I(a, "accessory_unique_id"));
				}
				AddGold(total);
				return new JObject { ["status"] = 0, ["sell_price"] = total, ["item_box"] = "" };
			};
			// Answers the sold records with their new counts (0: gone), as ItemBox.UpdateItemData reads them.
			api["sell_item/sell"] = req => {
				int total = 0;
				var sold = new List<string>();
				foreach (JToken s in List(req, "items")) {
					JObject item = Item(I(s, "unique_item_id"));
					if (item == null) continue;
					int count = Math.Min(I(s, "count"), I(item, "count"));
					total += I(Row("MasterCompSaleBasePrice", "item_type", I(item, "item_type")), "base_price") * count;
					item["count"] = I(item, "count") - count;
					sold.Add(ItemStr(item));
				}
				PruneItems();
				AddGold(total);
				return new JObject { ["status"] = 0, ["sell_price"] = total, ["item_box"] = string.Join("@", sold) };
			};
			api["preparation/create"] = Craft;
			api["sphere_unit/give"] = req => LearnSpheres(req, false);
			api["sphere_accessory/give"] = req => LearnSpheres(req, true);
		}

		void AddGold(long value) { User["gold"] = L(User, "gold") + value; }

		/// <summary>The item of the request's unique id loses one (a material); the record goes at 0.</summary>
		void UseItem(int uniqueId)
		{
			JObject item = Item(uniqueId);
			if (item != null) item["count"] = I(item, "count") - 1;
		}

		/// <summary>give_exp and need_price are the client's; unit materials go, item materials lose one each.</summary>
		JObject UpgradeUnit(JObject req)
		{
			JObject u = Unit(I(req, "target_unit_id"));
			if (u == null) return Error(404, "no such unit");
			float trust = F(u, "current_trust_cost");
			int group = I(Row("MasterUnit", "unit_id", I(u, "unit_id")), "group_id");
			foreach (JToken m in List(req, "material_items")) {
				JObject mat = Unit(I(m, "unique_item_id"));
				if (I(m, "item_type") != UnitMaterialType) UseItem(I(m, "unique_item_id"));
				else if (mat != null) {
					// A material of the base's group below 100 adds its trust and 5, as StrengtheningUnitInfo shows.
					if (I(Row("MasterUnit", "unit_id", I(mat, "unit_id")), "group_id") == group && F(mat, "current_trust_cost") < 100) trust += F(mat, "current_trust_cost") + 5;
					RemoveUnit(I(m, "unique_item_id"));
				}
			}
			PruneItems();
			AddGold(-I(req, "need_price"));
			JObject mu = Row("MasterUnit", "unit_id", I(u, "unit_id"));
			var log = GainExp(u, I(req, "give_exp"), F(mu, "job_mod"), Math.Max(1, I(mu, "max_level")));
			u["current_trust_cost"] = log["to_trust_per"] = Math.Min(100f, trust);
			log["unique_unit_id"] = u["unique_id"];
			log["unit_id"] = u["unit_id"];
			log["remain_required_by_next_unit_level"] = log["remain"];
			log["achievement_rate_by_next_unit_level"] = log["rate"];
			log.Remove("remain");
			log.Remove("rate");
			return new JObject { ["status"] = 0, ["log"] = log };
		}

		/// <summary>
		/// Experience as StrengtheningAccessoryInfo counts it: a material accessory its base value (by
		/// accessory, else by rarity) × level, an experience item its value; costs level × base price × materials.
		/// A material of the same accessory adds its trust + 5 (while both are below 100), up to 100.
		/// </summary>
		JObject UpgradeAccessory(JObject req)
		{
			JObject a = Accessory(I(req, "target_unique_accessory_id"));
			if (a == null) return Error(404, "no such accessory");
			var materials = List(req, "material_items").ToList();
			int exp = 0;
			float trust = F(a, "current_trust_cost");
			foreach (JToken m in materials) {
				if (I(m, "item_type") == AcceMaterialType) {
					JObject ma = Accessory(I(m, "unique_accessory_id"));
					if (I(ma, "accessory_id") == I(a, "accessory_id") && F(a, "current_trust_cost") < 100 && F(ma, "current_trust_cost") < 100)
						trust += F(ma, "current_trust_cost") + 5;
					JObject row = Row("MasterAccessory", "accessory_id", I(ma, "accessory_id"));
					JObject hm = Row("MasterAccessoryCompHmBaseValue", "accessory_id", I(ma, "accessory_id"));
					int baseValue = hm != null ? I(hm, "base_value") : I(Row("MasterCompBaseValue", "rarity", I(row, "rarity")), "base_value");
					exp += baseValue * Math.Max(1, I(ma, "level"));
					RemoveAccessory(I(m, "unique_accessory_id"));
				} else {
					JObject item = Item(I(m, "unique_accessory_id"));
					exp += I(Row("MasterAccessoryExperienceMaterial", "item_id", I(item, "item_id")), "value");
					UseItem(I(m, "unique_accessory_id"));
				}
			}
			PruneItems();
			AddGold(-(long)I(a, "level") * I(Row("MasterCompSaleBasePrice", "item_type", AcceMaterialType), "base_price") * materials.Count);
			JObject targetRow = Row("MasterAccessory", "accessory_id", I(a, "accessory_id"));
			var log = GainExp(a, exp, F(targetRow, "job_mod"), AccessoryMaxLevel(a, targetRow));
			a["current_trust_cost"] = log["to_trust_per"] = Math.Min(100f, trust);
			log["unique_accessory_id"] = a["accessory_unique_id"];
			log["accessory_id"] = a["accessory_id"];
			log["remain_required_by_next_accessory_level"] = log["remain"];
			log["achievement_rate_by_next_accessory_level"] = log["rate"];
			log.Remove("remain");
			log.Remove("rate");
			return new JObject { ["status"] = 0, ["log"] = log };
		}

		/// <summary>An evolved accessory goes to its max_level, another to its level cap.</summary>
		int AccessoryMaxLevel(JObject a, JObject row)
		{
			if ((bool?)a["evolution_flag"] == true) return Math.Max(1, I(row, "max_level"));
			JObject cap = Row("MasterAccessoryLevelCap", "level_cap_type", I(row, "level_cap_type"));
			return Math.Max(1, cap != null ? I(cap, "level_cap") : I(row, "max_level"));
		}

		/// <summary>Adds experience (capped at the max level's total) and levels up; the log's common fields.</summary>
		JObject GainExp(JObject o, int exp, float jobMod, int maxLv)
		{
			int fromLv = I(o, "level");
			long fromExp = L(o, "experience");
			long toExp = Math.Min(fromExp + Math.Max(0, exp), Math.Max(fromExp, TotalExp(maxLv, jobMod)));
			int toLv = Math.Max(fromLv, LevelOf(toExp, jobMod, maxLv));
			o["experience"] = toExp;
			o["level"] = toLv;
			o["update_time"] = Now();
			int here = TotalExp(toLv, jobMod), next = TotalExp(toLv + 1, jobMod);
			bool max = toLv >= maxLv || next <= here;
			float trust = F(o, "current_trust_cost");
			return new JObject {
				["from_level"] = fromLv, ["to_level"] = toLv, ["from_experience"] = fromExp, ["to_experience"] = toExp,
				["remain"] = max ? 0 : next - toExp, ["rate"] = max ? 100 : (int)((toExp - here) * 100 / (next - here)),
				["from_trust_per"] = trust, ["to_trust_per"] = trust, ["is_give_trust"] = 0, ["bonus_scale"] = 1f, ["trust"] = new JObject()
			};
		}

		/// <summary>To the master's evolution_unit_id at level 1: unit materials go, item materials (MasterEvolutionUnitMaterialMap) are spent, the price paid.</summary>
		JObject EvolveUnit(JObject req)
		{
			JObject u = Unit(I(req, "target_unique_unit_id"));
			JObject map = Row("MasterEvolutionUnitMap", "unit_id", I(u, "unit_id"));
			if (u == null || map == null) return Error(404, "unit cannot evolve");
			foreach (JToken id in List(req, "unit_ids_for_material")) RemoveUnit((int)id);
			foreach (JObject m in Rows("MasterEvolutionUnitMaterialMap", r => I(r, "unit_id") == I(u, "unit_id") && I(r, "item_type") != UnitMaterialType))
				AddItem(UnitEvoMaterialType, I(m, "item_id"), -I(m, "item_count"));
			PruneItems();
			int evoId = I(map, "evolution_unit_id");
			AddGold(-I(Row("MasterUnitEvolutionPrice", "rarity", I(Row("MasterUnit", "unit_id", evoId), "rarity")), "price"));
			u["unit_id"] = evoId;
			u["level"] = 1;
			u["experience"] = 0;
			u["update_time"] = Now();
			// The new form joins the unit guide (type 1, id, taken), as UserGuideData reads it.
			string guide = "1\t" + evoId + "\t1";
			var guides = S(Info, "unit_guide").Split('\u0001', StringSplitOptions.RemoveEmptyEntries).ToList();
			if (!guides.Contains(guide)) Info["unit_guide"] = string.Join("\u0001", guides.Append(guide));
			return new JObject { ["status"] = 0, ["unit_guide"] = guide, ["unit"] = new JObject {
				["user_id"] = UserId, ["id"] = u["unique_id"], ["unit_id"] = evoId, ["unique_id"] = u["unique_id"], ["level"] = 1, ["experience"] = 0,
				["current_trust_cost"] = u["current_trust_cost"], ["lock_flag"] = u["unit_lock_flag"], ["create_time"] = u["create_time"], ["update_time"] = u["update_time"] } };
		}

		/// <summary>Marks the accessory evolved: accessory materials go, items (MasterEvolutionAccessoryMaterialMap) are spent, the price paid.</summary>
		JObject EvolveAccessory(JObject req)
		{
			JObject a = Accessory(I(req, "target_unique_accessory_id"));
			if (a == null) return Error(404, "no such accessory");
			foreach (JToken id in List(req, "accessory_ids_for_material")) RemoveAccessory((int)id);
			foreach (JObject m in Rows("MasterEvolutionAccessoryMaterialMap", r => I(r, "accessory_id") == I(a, "accessory_id") && I(r, "item_type") != AcceMaterialType))
				AddItem(AcceEvoMaterialType, I(m, "item_id"), -I(m, "item_count"));
			PruneItems();
			AddGold(-I(Row("MasterAccessoryEvolutionPrice", "rarity", I(Row("MasterAccessory", "accessory_id", I(a, "accessory_id")), "rarity")), "price"));
			a["evolution_flag"] = true;
			a["update_time"] = Now();
			return new JObject { ["status"] = 0, ["accessory"] = new JObject {
				["id"] = a["accessory_unique_id"], ["accessory_id"] = a["accessory_id"], ["user_id"] = UserId, ["level"] = a["level"], ["experience"] = a["experience"],
				["evolution_flag"] = 1, ["current_trust_cost"] = a["current_trust_cost"], ["lock_flag"] = a["unit_lock_flag"],
				["create_time"] = a["create_time"], ["update_time"] = a["update_time"] } };
		}

		/// <summary>As UnitSellSceneState prices it: rarity price × level × type factor, rounded up, unless the unit has a fixed price.</summary>
		int UnitSalePrice(JObject u)
		{
			JObject mu = Row("MasterUnit", "unit_id", I(u, "unit_id"));
			int fixedPrice = I(Row("MasterUnitSaleByGk", "unit_id", I(u, "unit_id")), "price");
			if (fixedPrice != 0) return fixedPrice;
			JObject mod = Row("MasterUnitSaleTypeMod", "unit_type", I(mu, "unit_type"));
			float typeMod = mod != null ? F(mod, "type_mod") : 1f;
			return (int)Math.Ceiling(I(Row("MasterUnitSalePrice", "rarity", I(mu, "rarity")), "base_price") * I(u, "level") * typeMod);
		}

		/// <summary>As AccessorySaleSceneState prices it: rarity price × level × evolution factor, rounded up, unless fixed.</summary>
		int AccessorySalePrice(JObject a)
		{
			int fixedPrice = I(Row("MasterAccessorySaleByHm", "accessory_id", I(a, "accessory_id")), "price");
			if (fixedPrice != 0) return fixedPrice;
			JObject ma = Row("MasterAccessory", "accessory_id", I(a, "accessory_id"));
			JObject evo = (bool?)a["evolution_flag"] == true ? Row("MasterAccessorySaleEvoMod", "id", 1) : null;
			float evoMod = evo != null ? F(evo, "evo_mod") : 1f;
			return (int)Math.Ceiling(F(Row("MasterAccessorySalePrice", "rarity", I(ma, "rarity")), "base_price") * I(a, "level") * evoMod);
		}

		/// <summary>
		/// Crafts count of each recipe (MasterPreparationRecipe): its materials (MasterPreparationRecipeItem:
		/// material_item_type 0 a preparation material, else a battle item) are spent, need_money paid, the
		/// product added (an accessory, an ability (types 10, 11) or an item). Answers the item records
		/// touched as ItemBox.UpdateItemData reads them, and the new accessories and abilities.
		/// </summary>
		JObject Craft(JObject req)
		{
			const int PreparationType = 7, BattleItemType = 6, AbilityActive = 10, AbilityPassive = 11;
			var touched = new List<JObject>();
			var accessories = new List<string>();
			var abilities = new List<string>();
			foreach (JToken c in List(req, "items")) {
				JObject recipe = Row("MasterPreparationRecipe", "id", I(c, "recipe_id"));
				int count = Math.Max(1, I(c, "count"));
				if (recipe == null) return Error(404, "no such recipe");
				foreach (JObject m in Rows("MasterPreparationRecipeItem", r => I(r, "recipe_id") == I(recipe, "id"))) {
					JObject item = Item(I(m, "material_item_type") == 0 ? PreparationType : BattleItemType, I(m, "material_item_id"));
					if (item == null || I(item, "count") < I(m, "count") * count) return Error(404, "not enough materials");
					item["count"] = I(item, "count") - I(m, "count") * count;
					touched.Add(item);
				}
				if (L(User, "gold") < (long)I(recipe, "need_money") * count) return Error(133, "スカイゼニーが足りません。");
				AddGold(-(long)I(recipe, "need_money") * count);
				int type = I(recipe, "item_type"), id = I(recipe, "item_id");
				for (int n = 0; n < (type == AcceMaterialType || type == AbilityActive || type == AbilityPassive ? count : 1); n++) {
					if (type == AcceMaterialType) accessories.Add(AccessoryStr(AddAccessory(id)));
					else if (type == AbilityActive || type == AbilityPassive) {
						var box = (JArray)(Info["skill_box_info"] ??= new JArray());
						int unique = NewUniqueId();
						box.Add(new JObject { ["id"] = unique, ["user_id"] = UserId, ["unique_id"] = unique, ["ability_type"] = type - 9, ["ability_id"] = id });
						abilities.Add(string.Join(",", unique, UserId, type - 9, id));
					} else touched.Add(AddItem(type, id, count));
				}
			}
			string itemBox = string.Join("@", touched.Distinct().Select(ItemStr));
			PruneItems();
			return new JObject { ["status"] = 0, ["success"] = "1", ["item_box"] = itemBox, ["user_accessory"] = string.Join("@", accessories),
				["ability_box"] = string.Join("@", abilities) };
		}

		/// <summary>
		/// Learns board cells (units: MasterUnitSphereBoard of the unit's group, accessories:
		/// MasterAccessorySphereBoard), paid with stones (use_sg: the cell's gold) or with its use_items
		/// runes; kept in (accessory_)sphere_progress_keys/_values, a skill cell (MasterSphere status_type 1)
		/// in learn_(accessory_)skill_keys/_values, an ability-frame cell (2) on the unit. Answers the cells
		/// as SphereData.UpdateSphereData and the skills as MasteredSkillData.AddData read them.
		/// </summary>
		JObject LearnSpheres(JObject req, bool accessory)
		{
			int uniqueId = I(req, accessory ? "unique_accessory_id" : "unique_unit_id");
			JObject owner = accessory ? Accessory(uniqueId) : Unit(uniqueId);
			if (owner == null) return Error(404, "no such " + (accessory ? "accessory" : "unit"));
			int ownerId = I(owner, accessory ? "accessory_id" : "unit_id"), group = I(Row("MasterUnit", "unit_id", ownerId), "group_id");
			string prefix = accessory ? "accessory_" : "";
			JObject cells = Entry(prefix + "sphere_progress", "", uniqueId, "honeycomb_ids");
			var spheres = new List<string>();
			var skills = new List<string>();
			foreach (JToken s in List(req, "sphere")) {
				int honeycomb = I(s, "honeycomb_id");
				JObject cell = accessory
					? Rows("MasterAccessorySphereBoard", r => I(r, "accessory_id") == ownerId && I(r, "honeycomb_id") == honeycomb).FirstOrDefault()
					: Rows("MasterUnitSphereBoard", r => I(r, "unit_group_id") == group && I(r, "honeycomb_id") == honeycomb).FirstOrDefault();
				if (cells["honeycomb_ids"].Any(c => (int)c == honeycomb)) continue;
				if (I(s, "use_sg") == 1) {
					if (!PayStones(I(cell, "gold"))) return Error(133, "スカイゴールドが足りません。");
				} else if (S(cell, "use_items") != "")
					foreach (JToken use in JArray.Parse(S(cell, "use_items"))) AddItem(accessory ? 9 : 8, I(use, "iid"), -I(use, "ic"));
				((JArray)cells["honeycomb_ids"]).Add(honeycomb);
				JObject sphere = Row("MasterSphere", "sphere_id", I(cell, "sphere_id"));
				if (I(sphere, "status_type") == 1) {
					JObject learned = Entry("learn_" + prefix + "skill", "", uniqueId, "ability_types", "ability_ids");
					((JArray)learned["ability_types"]).Add(I(sphere, "ability_type"));
					((JArray)learned["ability_ids"]).Add(I(sphere, "ability_id"));
					skills.Add(string.Join(",", 0, uniqueId, I(sphere, "ability_type"), I(sphere, "ability_id")));
				} else if (I(sphere, "status_type") == 2 && !accessory) owner["abilityFrameCnt"] = I(owner, "abilityFrameCnt") + 1;
				spheres.Add(string.Join(",", spheres.Count + 1, UserId, uniqueId, ownerId, honeycomb, 1, I(cell, "sphere_id")));
			}
			PruneItems();
			var res = new JObject { ["status"] = 0, ["sphere"] = string.Join("@", spheres), ["item_box"] = "" };
			res[accessory ? "learn_accessory_ability" : "learn_unit_ability"] = string.Join("@", skills);
			return res;
		}
	}
}
