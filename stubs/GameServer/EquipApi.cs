// Stand-in for the game server's equipment answers, computed from the stored user's items (UserStore.cs CarryItem) and
// the master lists: enhancementStatus, carryEquipItems, changeEquipItem, enhancementSend, evoCarryMaterials, evoSend,
// evoMaterialConversion, itemSaleSend, changeLockItem and libraryUpdate. An item's stats follow the game's balance
// growth (EnhancementMaster.BalanceGrowthFormulaCalc); its experience is the total, its level the last one of
// enhancementLvTable.json reached.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameApi
	{
		partial void RegisterEquip()
		{
			handlers["enhancementStatus"] = EnhancementStatus;
			handlers["carryEquipItems"] = CarryEquipItems;
			handlers["changeEquipItem"] = ChangeEquipItem;
			handlers["enhancementSend"] = EnhancementSend;
			handlers["itemSaleSend"] = ItemSaleSend;
			handlers["evoCarryMaterials"] = EvoCarryMaterials;
			handlers["evoSend"] = EvoSend;
			handlers["evoMaterialConversion"] = EvoMaterialConversion;
			handlers["changeLockItem"] = ChangeLockItem;
			handlers["libraryUpdate"] = LibraryUpdate;
		}

		// The reinforce bonuses (config.json "enhancement"): the float ones as strings, the others as numbers.
		void EnhancementStatus(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> e = MasterData.Dict(config.GetValueOrDefault("enhancement"));
			Section(reply, operate, new Dictionary<string, object> {
				{ "identityBonus", Convert.ToString(e.GetValueOrDefault("identityBonus") ?? "1") },
				{ "moreTypeBonus", Convert.ToString(e.GetValueOrDefault("moreTypeBonus") ?? "1") },
				{ "lvBonus", Convert.ToString(e.GetValueOrDefault("lvBonus") ?? "0") },
				{ "lvBonusPlus", MasterData.Long(e.GetValueOrDefault("lvBonusPlus"), 1) },
				{ "gradeBonus", MasterData.Long(e.GetValueOrDefault("gradeBonus")) },
				{ "gradeWBonus", MasterData.Long(e.GetValueOrDefault("gradeWBonus")) } });
		}

		// The user's weapons under "0" and costumes under "1" (each also enters the user's catalogue).
		void CarryEquipItems(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			List<object> weapons = new List<object>();
			List<object> costumes = new List<object>();
			foreach (CarryItem it in req.User.Items)
			{
				if (it.TypeId != 0 && it.TypeId != 1) continue;
				(it.TypeId == 0 ? weapons : costumes).Add(CarryEntry(it));
				if (!req.User.Library.Contains(it.TypeId + ":" + it.Id)) req.User.Library.Add(it.TypeId + ":" + it.Id);
			}
			Section(reply, operate, new Dictionary<string, object> { { "0", weapons }, { "1", costumes } });
		}

		// {typeId, carryId, charaId}: the character wears that item; the one it wore is taken off.
		void ChangeEquipItem(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			int typeId = (int)MasterData.Long(param.GetValueOrDefault("typeId"));
			int charaId = (int)MasterData.Long(param.GetValueOrDefault("charaId"));
			CarryItem it = FindCarry(u, typeId, MasterData.Long(param.GetValueOrDefault("carryId")));
			if (it == null || !u.Characters.Contains(charaId) || (it.Equip != 0 && it.Equip != charaId))
			{
				Section(reply, operate, Error("a004-0001", "This item cannot be equipped."));
				return;
			}
			foreach (CarryItem worn in u.Items) if (worn.TypeId == typeId && worn.Equip == charaId) worn.Equip = 0;
			it.Equip = charaId;
			Section(reply, operate, new Dictionary<string, object>());
		}

		// {typeId, base{carryId,Id,originId}, materials[{typeId,carryId,Id,originId}]}: the materials are used up, their
		// experience (its bonuses as the game's reinforce preview counts them) and grade go to the base, their cost in gold
		// (enhancementCostTable.json by rarity) is paid; the base's new level, experience and stats are answered.
		void EnhancementSend(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			int typeId = (int)MasterData.Long(param.GetValueOrDefault("typeId"));
			CarryItem it = FindCarry(u, typeId, MasterData.Long(MasterData.Dict(param.GetValueOrDefault("base")).GetValueOrDefault("carryId")));
			List<CarryItem> materials = new List<CarryItem>();
			foreach (object o in MasterData.List(param.GetValueOrDefault("materials")))
			{
				Dictionary<string, object> m = MasterData.Dict(o);
				CarryItem mat = FindCarry(u, MasterData.Long(m.GetValueOrDefault("typeId")), MasterData.Long(m.GetValueOrDefault("carryId")));
				if (mat == null || mat == it || mat.Lock != 0 || mat.Equip != 0 || materials.Contains(mat)) mat = null;
				if (mat == null) { materials = null; break; }
				materials.Add(mat);
			}
			Dictionary<string, object> e = MasterData.Dict(config.GetValueOrDefault("enhancement"));
			Dictionary<string, object> costs = masters.Get("enhancementCostTable");
			int gold = 0;
			if (materials != null) foreach (CarryItem mat in materials) gold += (int)MasterData.Long(costs.GetValueOrDefault(MasterData.Long(ItemMaster(mat.TypeId, mat.Id).GetValueOrDefault("rarity"), 1).ToString()));
			if (it == null || materials == null || materials.Count == 0 || gold > u.Gold)
			{
				Section(reply, operate, Error("a004-0002", it == null || materials == null || materials.Count == 0 ? "These items cannot be used." : "Not enough gold."));
				return;
			}
			Dictionary<string, object> bm = ItemMaster(it.TypeId, it.Id);
			double lvBonus = double.Parse(Convert.ToString(e.GetValueOrDefault("lvBonus") ?? "0"), System.Globalization.CultureInfo.InvariantCulture);
			double identity = double.Parse(Convert.ToString(e.GetValueOrDefault("identityBonus") ?? "1"), System.Globalization.CultureInfo.InvariantCulture);
			double moreType = double.Parse(Convert.ToString(e.GetValueOrDefault("moreTypeBonus") ?? "1"), System.Globalization.CultureInfo.InvariantCulture);
			long gained = 0;
			int luck = it.Luck;
			foreach (CarryItem mat in materials)
			{
				Dictionary<string, object> mm = ItemMaster(mat.TypeId, mat.Id);
				double exp = Math.Round(MasterData.Long(mm.GetValueOrDefault("addExp")) * ((mat.Lv - 1) * lvBonus + MasterData.Long(e.GetValueOrDefault("lvBonusPlus"), 1)));
				bool sameOrigin = mat.TypeId == it.TypeId && MasterData.Long(mm.GetValueOrDefault("originId")) == MasterData.Long(bm.GetValueOrDefault("originId"));
				if (sameOrigin) exp = Math.Round(exp * identity);
				else if (mat.TypeId == it.TypeId && (it.TypeId == 0 ? MasterData.Long(mm.GetValueOrDefault("atkRangeType")) == MasterData.Long(bm.GetValueOrDefault("atkRangeType"))
					: Gender(mm) == Gender(bm))) exp = Math.Round(exp * moreType);
				if (sameOrigin) luck += mat.Luck;
				gained += (long)exp;
				u.Items.Remove(mat);
			}
			int maxLv = (int)MasterData.Long(bm.GetValueOrDefault("maxLv"), 1);
			long rarity = MasterData.Long(bm.GetValueOrDefault("rarity"), 1);
			it.Exp = (int)Math.Min(it.Exp + gained, LevelExp(rarity, maxLv));
			while (it.Lv < maxLv && it.Exp >= LevelExp(rarity, it.Lv + 1)) it.Lv++;
			it.Luck = (int)Math.Min(luck, MasterData.Long(bm.GetValueOrDefault("maxLuck")));
			u.Gold -= gold;
			Dictionary<string, object> d = ItemDetail(it);
			Dictionary<string, object> item = new Dictionary<string, object> { { "lv", d["lv"] }, { "nowExp", d["nowExp"] }, { "targetExp", d["targetExp"] }, { "luck", d["luck"] } };
			foreach (string k in it.TypeId == 0 ? new[] { "atk", "atkEnhanceBonus" } : new[] { "def", "hp", "defEnhanceBonus", "hpEnhanceBonus" }) item[k] = d.GetValueOrDefault(k) ?? "0";
			CountForChanceTime(u, operate, reply);
			Section(reply, operate, new Dictionary<string, object> { { "successLv", 0L }, { "successValue", "1" }, { "totalExp", gained },
				{ "gold", (long)u.Gold }, { it.TypeId.ToString(), item } });
		}

		// {saleList[{typeId,carryId}]}: the items (none worn or locked) go, their masters' sale prices are paid.
		void ItemSaleSend(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			List<CarryItem> sold = new List<CarryItem>();
			foreach (object o in MasterData.List(param.GetValueOrDefault("saleList")))
			{
				Dictionary<string, object> d = MasterData.Dict(o);
				CarryItem it = FindCarry(u, MasterData.Long(d.GetValueOrDefault("typeId")), MasterData.Long(d.GetValueOrDefault("carryId")));
				if (it == null || it.Lock != 0 || it.Equip != 0 || sold.Contains(it))
				{
					Section(reply, operate, Error("a004-0003", "This item cannot be sold."));
					return;
				}
				sold.Add(it);
			}
			if (sold.Count == 0)
			{
				Section(reply, operate, Error("a004-0003", "No item is chosen."));
				return;
			}
			foreach (CarryItem it in sold)
			{
				u.Gold += (int)MasterData.Long(ItemMaster(it.TypeId, it.Id).GetValueOrDefault("salePrice"));
				u.Items.Remove(it);
			}
			Section(reply, operate, new Dictionary<string, object> { { "gold", (long)u.Gold } });
		}

		// {items[{typeId,carryId,lockFlag}]}: each item's lock is kept.
		void ChangeLockItem(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			foreach (object o in MasterData.List(param.GetValueOrDefault("items")))
			{
				Dictionary<string, object> d = MasterData.Dict(o);
				CarryItem it = FindCarry(req.User, MasterData.Long(d.GetValueOrDefault("typeId")), MasterData.Long(d.GetValueOrDefault("carryId")));
				if (it != null) it.Lock = MasterData.Long(d.GetValueOrDefault("lockFlag")) != 0 ? 1 : 0;
			}
			Section(reply, operate, new Dictionary<string, object>());
		}

		// Every weapon and costume of the master lists: carried (2) once the user has owned one, else not found (0).
		void LibraryUpdate(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			foreach (CarryItem it in u.Items) if (!u.Library.Contains(it.TypeId + ":" + it.Id)) u.Library.Add(it.TypeId + ":" + it.Id);
			List<object> lib = new List<object>();
			for (int typeId = 0; typeId < 2; typeId++)
			{
				foreach (string id in MasterData.Dict(masters.Get(typeId == 0 ? "weaponMasterList" : "costumeMasterList").GetValueOrDefault("list")).Keys)
				{
					lib.Add(new Dictionary<string, object> { { "typeId", (long)typeId }, { "Id", MasterData.Long(id) },
						{ "libraryState", u.Library.Contains(typeId + ":" + id) ? 2L : 0L } });
				}
			}
			Section(reply, operate, new Dictionary<string, object> { { "libList", lib } });
		}

		// The highest rarity that may evolve (config.json "evoLimit") and the user's evolution materials {id: count}.
		void EvoCarryMaterials(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> materials = new Dictionary<string, object>();
			foreach (KeyValuePair<string, int> m in req.User.EvoMaterials) materials[m.Key] = (long)m.Value;
			Section(reply, operate, new Dictionary<string, object> { { "evoLimit", MasterData.Long(config.GetValueOrDefault("evoLimit"), 5) }, { "materials", materials } });
		}

		// {typeId, Id, carryId}: an item at its max level becomes its master's evolutionId (level 1), using up the master's
		// evoMatrials {material id: count}; newFlag tells whether the user never owned the evolved item.
		void EvoSend(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			CarryItem it = FindCarry(u, MasterData.Long(param.GetValueOrDefault("typeId")), MasterData.Long(param.GetValueOrDefault("carryId")));
			Dictionary<string, object> m = it == null ? new Dictionary<string, object>() : ItemMaster(it.TypeId, it.Id);
			long next = MasterData.Long(m.GetValueOrDefault("evolutionId"));
			Dictionary<string, object> need = MasterData.Dict(m.GetValueOrDefault("evoMatrials"));
			bool enough = true;
			foreach (KeyValuePair<string, object> n in need) enough &= u.EvoMaterials.GetValueOrDefault(n.Key) >= MasterData.Long(n.Value);
			if (it == null || next == 0 || ItemMaster(it.TypeId, next).Count == 0 || it.Lv < MasterData.Long(m.GetValueOrDefault("maxLv"), 1) || !enough)
			{
				Section(reply, operate, Error("a004-0004", "This item cannot evolve."));
				return;
			}
			foreach (KeyValuePair<string, object> n in need) u.EvoMaterials[n.Key] -= (int)MasterData.Long(n.Value);
			bool fresh = !u.Library.Contains(it.TypeId + ":" + next);
			it.Id = (int)next;
			it.Lv = 1;
			it.Exp = 0;
			if (fresh) u.Library.Add(it.TypeId + ":" + next);
			Section(reply, operate, new Dictionary<string, object> { { "newFlag", fresh ? 1L : 0L } });
		}

		// {id, count}: count times the material's upConvRate of it become count of the material one size up in its category
		// (modelId "x_<category>_<size>", sizes s, m, l, se); answers the user's materials as evoCarryMaterials does.
		void EvoMaterialConversion(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			string id = MasterData.Long(param.GetValueOrDefault("id")).ToString();
			long count = MasterData.Long(param.GetValueOrDefault("count"));
			Dictionary<string, object> all = MasterData.Dict(masters.Get("evoMaterials")["list"]);
			Dictionary<string, object> from = MasterData.Dict(all.GetValueOrDefault(id));
			string[] part = (from.GetValueOrDefault("modelId") as string ?? "").Split('_');
			string[] sizes = { "s", "m", "l", "se" };
			string up = null;
			foreach (KeyValuePair<string, object> e in all)
			{
				string[] p = (MasterData.Dict(e.Value).GetValueOrDefault("modelId") as string ?? "").Split('_');
				if (part.Length > 2 && p.Length > 2 && p[1] == part[1] && Array.IndexOf(sizes, p[2]) == Array.IndexOf(sizes, part[2]) + 1) up = e.Key;
			}
			long use = count * MasterData.Long(from.GetValueOrDefault("upConvRate"));
			if (up == null || count < 1 || use < 1 || u.EvoMaterials.GetValueOrDefault(id) < use)
			{
				Section(reply, operate, Error("a004-0005", "This material cannot be converted."));
				return;
			}
			u.EvoMaterials[id] -= (int)use;
			u.EvoMaterials[up] = u.EvoMaterials.GetValueOrDefault(up) + (int)count;
			Dictionary<string, object> materials = new Dictionary<string, object>();
			foreach (KeyValuePair<string, int> m in u.EvoMaterials) materials[m.Key] = (long)m.Value;
			Section(reply, operate, new Dictionary<string, object> { { "materials", materials } });
		}

		// A costume model's gender letter, its second "_" part ("f" female, anything else male).
		static bool Gender(Dictionary<string, object> master)
		{
			string[] parts = (master.GetValueOrDefault("modelId") as string ?? "").Split('_');
			return parts.Length > 1 && parts[1] == "f";
		}

		static CarryItem FindCarry(User u, long typeId, long carryId)
		{
			return u.Items.Find(i => i.TypeId == typeId && i.CarryId == carryId);
		}

		// The item the character wears (equipFlag is its id), else the characters.json default of this type.
		CarryItem Worn(User u, int charaId, int typeId)
		{
			CarryItem it = u.Items.Find(i => i.TypeId == typeId && i.Equip == charaId);
			if (it != null) return it;
			Dictionary<string, object> c = MasterData.Dict(masters.Get("characters").GetValueOrDefault(charaId.ToString()));
			return new CarryItem { TypeId = typeId, Id = (int)MasterData.Long(c.GetValueOrDefault(typeId == 0 ? "weaponId" : "costumeId")) };
		}

		// The item's master entry with its own level, experience and stats.
		Dictionary<string, object> ItemDetail(CarryItem it)
		{
			Dictionary<string, object> d = new Dictionary<string, object>(ItemMaster(it.TypeId, it.Id));
			int lv = Math.Max(1, it.Lv);
			int maxLv = (int)MasterData.Long(d.GetValueOrDefault("maxLv"), 1);
			d["lv"] = (long)lv;
			d["luck"] = (long)it.Luck;
			d["nowExp"] = (long)it.Exp;
			d["targetExp"] = (long)LevelExp(MasterData.Long(d.GetValueOrDefault("rarity"), 1), Math.Min(lv + 1, maxLv));
			if (it.TypeId == 0)
			{
				d["atk"] = Grown(maxLv, lv, d, "maxAtk", "baseAtk");
			}
			else
			{
				d["def"] = Grown(maxLv, lv, d, "maxDef", "baseDef");
				d["hp"] = Grown(maxLv, lv, d, "maxHp", "baseHp");
			}
			return d;
		}

		// An entry of carryEquipItems.
		Dictionary<string, object> CarryEntry(CarryItem it)
		{
			Dictionary<string, object> d = ItemDetail(it);
			Dictionary<string, object> e = new Dictionary<string, object> {
				{ "carryId", (long)it.CarryId }, { "Id", (long)it.Id }, { "equipFlag", (long)it.Equip }, { "newFlag", (long)it.NewFlag },
				{ "lockFlag", (long)it.Lock }, { "receivedDate", it.ReceivedDate }, { "lv", d["lv"] }, { "luck", d["luck"] },
				{ "nowExp", d["nowExp"] }, { "targetExp", d["targetExp"] } };
			string[] keys = it.TypeId == 0 ? new[] { "atk", "atkEnhanceBonus", "spAtk" } : new[] { "def", "hp", "defEnhanceBonus", "hpEnhanceBonus" };
			foreach (string k in keys) e[k] = d.GetValueOrDefault(k) ?? "0";
			return e;
		}

		// The game's balance growth: base + (max - base) / (maxLv - 1) * (lv - 1), in whole steps.
		static long Grown(int maxLv, int lv, Dictionary<string, object> master, string maxKey, string baseKey)
		{
			long max = MasterData.Long(master.GetValueOrDefault(maxKey));
			long bas = MasterData.Long(master.GetValueOrDefault(baseKey));
			return maxLv <= 1 ? bas : (max - bas) / (maxLv - 1) * (lv - 1) + bas;
		}

		// The total experience a level needs (enhancementLvTable.json: rarity -> level -> experience; level 1 needs none).
		long LevelExp(long rarity, int lv)
		{
			return lv <= 1 ? 0 : MasterData.Long(MasterData.Dict(masters.Get("enhancementLvTable").GetValueOrDefault(rarity.ToString())).GetValueOrDefault(lv.ToString()));
		}
	}
}
