// Stand-in for the game server's gacha and item shop: the gacha list, its odds, a draw by the lines' rates, the shop
// lineup and a purchase, paid from the stored user's rubies or gold (data/gacha.json, data/shop.json).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameApi
	{
		readonly Random gachaRandom = new Random();

		partial void RegisterGachaShop()
		{
			handlers["gachaUpdate"] = GachaUpdate;
			handlers["gachaDetail"] = GachaDetail;
			handlers["gachaSend"] = GachaSend;
			handlers["shopUpdate"] = ShopUpdate;
			handlers["shopBuySend"] = ShopBuySend;
		}

		static void Wallet(User u, Dictionary<string, object> p)
		{
			p["ruby"] = (long)(u.FreeRuby + u.ChargeRuby);
			p["freeRuby"] = (long)u.FreeRuby;
			p["chargeRuby"] = (long)u.ChargeRuby;
			p["gold"] = (long)u.Gold;
		}

		// Rubies are paid from the free ones first, then from the charged ones.
		static bool Pay(User u, bool ruby, int price)
		{
			if (ruby)
			{
				if (u.FreeRuby + u.ChargeRuby < price) return false;
				int free = Math.Min(u.FreeRuby, price);
				u.FreeRuby -= free;
				u.ChargeRuby -= price - free;
				return true;
			}
			if (u.Gold < price) return false;
			u.Gold -= price;
			return true;
		}

		// The gacha whose button has this id (the chance gacha too), and the button.
		Dictionary<string, object> FindGachaButton(long buttonId, out Dictionary<string, object> button)
		{
			List<object> gachas = MasterData.List(masters.Get("gacha").GetValueOrDefault("list"));
			gachas.Add(ChanceGacha());
			foreach (object g in gachas)
			{
				foreach (object b in MasterData.List(MasterData.Dict(g).GetValueOrDefault("buttons")))
				{
					if (MasterData.Long(MasterData.Dict(b).GetValueOrDefault("id")) == buttonId)
					{
						button = MasterData.Dict(b);
						return MasterData.Dict(g);
					}
				}
			}
			button = null;
			return null;
		}

		Dictionary<string, object> ItemMaster(long itemType, long id)
		{
			string name = itemType == 0 ? "weaponMasterList" : "costumeMasterList";
			return MasterData.Dict(MasterData.Dict(masters.Get(name).GetValueOrDefault("list")).GetValueOrDefault(id.ToString()));
		}

		// {tutorial}: the gachas without their lines; a button is enabled when the user can pay for it. Asked in the tutorial
		// by a user who has not had the tutorial draw yet, every button is enabled and the next draw is that free one.
		void GachaUpdate(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			u.GachaTutorial = MasterData.Long(param.GetValueOrDefault("tutorial")) == 1 && u.DoneGachaTutorial == 0;
			List<object> list = MasterData.List(masters.Get("gacha").GetValueOrDefault("list"));
			foreach (object g in list)
			{
				Dictionary<string, object> gacha = MasterData.Dict(g);
				gacha.Remove("lines");
				foreach (object b in MasterData.List(gacha.GetValueOrDefault("buttons")))
				{
					Dictionary<string, object> button = MasterData.Dict(b);
					long price = MasterData.Long(button["price"]);
					long hold = MasterData.Long(button["type"]) == 0 ? u.FreeRuby + u.ChargeRuby : u.Gold;
					button["enabled"] = hold >= price || u.GachaTutorial ? 1L : 0L;
				}
			}
			Dictionary<string, object> p = new Dictionary<string, object> { { "list", list } };
			Wallet(u, p);
			Section(reply, operate, p);
		}

		// {id: button id}: under that id, the chance of each rarity and the names of the items by rarity.
		void GachaDetail(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			long buttonId = MasterData.Long(param.GetValueOrDefault("id"));
			Dictionary<string, object> button;
			Dictionary<string, object> gacha = FindGachaButton(buttonId, out button);
			if (gacha == null)
			{
				Section(reply, operate, Error("a005-0001", "This gacha is over."));
				return;
			}
			List<object> lines = MasterData.List(gacha.GetValueOrDefault("lines"));
			long total = 0;
			foreach (object l in lines) total += MasterData.Long(MasterData.Dict(l).GetValueOrDefault("rate"));
			Dictionary<string, long> rates = new Dictionary<string, long>();
			Dictionary<string, object> weapon = new Dictionary<string, object>();
			Dictionary<string, object> costume = new Dictionary<string, object>();
			foreach (object l in lines)
			{
				Dictionary<string, object> line = MasterData.Dict(l);
				long type = MasterData.Long(line["itemType"]);
				Dictionary<string, object> m = ItemMaster(type, MasterData.Long(line["id"]));
				string rarity = MasterData.Long(m.GetValueOrDefault("rarity"), 1).ToString();
				rates[rarity] = rates.GetValueOrDefault(rarity) + MasterData.Long(line.GetValueOrDefault("rate"));
				Dictionary<string, object> byRarity = type == 0 ? weapon : costume;
				if (!byRarity.ContainsKey(rarity)) byRarity[rarity] = new List<object>();
				((List<object>)byRarity[rarity]).Add(m.GetValueOrDefault("name") as string ?? "");
			}
			Dictionary<string, object> perRarity = new Dictionary<string, object>();
			foreach (KeyValuePair<string, long> r in rates)
			{
				perRarity[r.Key] = string.Format("{0:0.##}%", total > 0 ? r.Value * 100.0 / total : 0);
			}
			Section(reply, operate, new Dictionary<string, object> { { buttonId.ToString(), new Dictionary<string, object> {
				{ "perRarity", perRarity }, { "weapon", weapon }, { "costume", costume } } } });
		}

		// {buttonId}: the price is paid (the tutorial draw is free and marks the gacha tutorial done), then each of the
		// button's count is picked from the gacha's lines by rate and carried.
		void GachaSend(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			Dictionary<string, object> button;
			Dictionary<string, object> gacha = FindGachaButton(MasterData.Long(param.GetValueOrDefault("buttonId")), out button);
			List<object> lines = gacha == null ? new List<object>() : MasterData.List(gacha.GetValueOrDefault("lines"));
			long total = 0;
			foreach (object l in lines) total += MasterData.Long(MasterData.Dict(l).GetValueOrDefault("rate"));
			if (total <= 0)
			{
				Section(reply, operate, Error("a005-0001", "This gacha is over."));
				return;
			}
			bool ruby = MasterData.Long(button["type"]) == 0;
			bool chance = MasterData.Long(gacha.GetValueOrDefault("id")) == MasterData.Long(ChanceGacha().GetValueOrDefault("id"));
			if (chance && u.ChanceTimeRight == 0)
			{
				Section(reply, operate, Error("a301-0032", "The chance time is over."));
				return;
			}
			if (u.GachaTutorial)
			{
				u.GachaTutorial = false;
				u.DoneGachaTutorial = 1;
			}
			else if (!Pay(u, ruby, (int)MasterData.Long(button["price"])))
			{
				Section(reply, operate, Error("a005-0002", ruby ? "Not enough rubies." : "Not enough gold."));
				return;
			}
			if (chance) u.ChanceTimeRight = 0;		// the chance draw uses the right up
			List<object> items = new List<object>();
			for (long n = 0; n < MasterData.Long(button.GetValueOrDefault("count"), 1); n++)
			{
				long pick = (long)(gachaRandom.NextDouble() * total);
				Dictionary<string, object> line = null;
				foreach (object l in lines)
				{
					line = MasterData.Dict(l);
					pick -= MasterData.Long(line.GetValueOrDefault("rate"));
					if (pick < 0) break;
				}
				items.Add(Carry(u, MasterData.Long(line["itemType"]), MasterData.Long(line["id"])));
			}
			Dictionary<string, object> p = new Dictionary<string, object> { { "items", items } };
			Wallet(u, p);
			Section(reply, operate, p);
		}

		// A new weapon (0) or costume (1) in the user's items, as the game's result lists read it.
		Dictionary<string, object> Carry(User u, long itemType, long id)
		{
			bool isNew = !u.Items.Exists(it => it.TypeId == itemType && it.Id == id);
			CarryItem item = new CarryItem { TypeId = (int)itemType, Id = (int)id, CarryId = u.NextCarryId++,
				ReceivedDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") };
			u.Items.Add(item);
			Dictionary<string, object> m = ItemMaster(itemType, id);
			return new Dictionary<string, object> { { "itemType", itemType }, { "id", id }, { "carryId", (long)item.CarryId },
				{ "newFlag", isNew ? 1L : 0L }, { "suggestType", 0L }, { "num", 1L },
				{ "spAtk", m.GetValueOrDefault("spAtk") ?? new Dictionary<string, object> { { "Id", 0L }, { "type", 0L }, { "targetSize", new List<object>() } } } };
		}

		// The lineup as it is in shop.json, with how many of each item the user already has.
		Dictionary<string, object> ShopLine(User u, Dictionary<string, object> line)
		{
			long type = MasterData.Long(line["typeId"]);
			long id = MasterData.Long(line[type == 0 ? "weaponId" : "costumeId"]);
			line["ownPersonCount"] = (long)u.Items.FindAll(it => it.TypeId == type && it.Id == id).Count;
			return line;
		}

		void ShopUpdate(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			Dictionary<string, object> shop = masters.Get("shop");
			List<object> lineup = MasterData.List(shop.GetValueOrDefault("lineupList"));
			foreach (object l in lineup) ShopLine(u, MasterData.Dict(l));
			Dictionary<string, object> p = new Dictionary<string, object> {
				{ "pickupList", MasterData.List(shop.GetValueOrDefault("pickupList")) }, { "lineupList", lineup } };
			Wallet(u, p);
			Section(reply, operate, p);
		}

		// {id, selectCurrencyType: 0 ruby, 1 gold}: a lineup item (buySingle) or a pickup set (buyPickup) is paid and carried;
		// the new lineup follows as a shopUpdate section (the game's shop finishes a purchase on that section).
		void ShopBuySend(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			long id = MasterData.Long(param.GetValueOrDefault("id"));
			bool ruby = MasterData.Long(param.GetValueOrDefault("selectCurrencyType")) == 0;
			Dictionary<string, object> shop = masters.Get("shop");
			Dictionary<string, object> single = null;
			Dictionary<string, object> pickup = null;
			foreach (object l in MasterData.List(shop.GetValueOrDefault("lineupList")))
			{
				if (MasterData.Long(MasterData.Dict(l)["id"]) == id) single = MasterData.Dict(l);
			}
			foreach (object l in MasterData.List(shop.GetValueOrDefault("pickupList")))
			{
				if (MasterData.Long(MasterData.Dict(l)["id"]) == id) pickup = MasterData.Dict(l);
			}
			Dictionary<string, object> bought = single ?? pickup;
			if (bought == null)
			{
				Section(reply, operate, Error("a006-0001", "This item is no longer sold."));
				return;
			}
			if (!Pay(u, ruby, (int)MasterData.Long(bought[ruby ? "priceRuby" : "priceGold"])))
			{
				Section(reply, operate, Error("a006-0002", ruby ? "Not enough rubies." : "Not enough gold."));
				return;
			}
			Dictionary<string, object> p = new Dictionary<string, object>();
			if (single != null)
			{
				long type = MasterData.Long(single["typeId"]);
				Carry(u, type, MasterData.Long(single[type == 0 ? "weaponId" : "costumeId"]));
				p["buySingle"] = ShopLine(u, single);
			}
			else
			{
				foreach (object o in MasterData.List(pickup.GetValueOrDefault("list")))
				{
					Dictionary<string, object> it = MasterData.Dict(o);
					long type = MasterData.Long(it["typeId"]);
					Carry(u, type, MasterData.Long(it[type == 0 ? "weaponId" : "costumeId"]));
				}
				p["buyPickup"] = pickup;
			}
			Wallet(u, p);
			Section(reply, operate, p);
			ShopUpdate(req, "shopUpdate", param, reply);
		}
	}
}
