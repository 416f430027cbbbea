// Stand-in for the game server's home answers: updateSceneHome (castle, characters, unread mails, voices), loginBonus and
// userLog (the user's record, with the story progress from the quests cleared).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameApi
	{
		partial void RegisterHome()
		{
			handlers["updateSceneHome"] = UpdateSceneHome;
			handlers["loginBonus"] = LoginBonus;
			handlers["userLog"] = UserLog;
		}

		// The home castle, the user's characters (with the model of the costume each wears), the unread mails (a new user's
		// welcome gifts arrive) and the voice table.
		void UpdateSceneHome(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			SendWelcomeMail(u);
			Dictionary<string, object> castle = MasterData.Dict(config["castle"]);
			Dictionary<string, object> charas = masters.Get("characters");
			List<object> characters = new List<object>();
			foreach (int id in u.Characters)
			{
				Dictionary<string, object> c = MasterData.Dict(charas.GetValueOrDefault(id.ToString()));
				if (c.Count == 0) continue;
				Dictionary<string, object> cos = ItemMaster(1, Worn(u, id, 1).Id);
				characters.Add(new Dictionary<string, object> { { "Id", (long)id }, { "name", c["name"] }, { "modelId", c["modelId"] },
					{ "cosModelId", cos.GetValueOrDefault("modelId") as string ?? "" } });
			}
			Dictionary<string, object> home = masters.Get("home");
			Section(reply, "updateSceneHome", new Dictionary<string, object> {
				{ "castle", new Dictionary<string, object> { { "modelId", castle["modelId"] }, { "lv", MasterData.Long(castle["lv"]) },
					{ "hp", MasterData.Long(castle["hp"]) }, { "def", MasterData.Long(castle["def"]) } } },
				{ "characters", characters }, { "postUnreadCount", (long)u.Mails.FindAll(m => m.State == 0).Count }, { "chanceTimeRight", (long)u.ChanceTimeRight },
				{ "infoUpdateDate", home.GetValueOrDefault("infoUpdateDate") as string ?? "" },
				{ "voices", MasterData.List(home.GetValueOrDefault("voices")) } });
		}

		// One reward a day from loginBonus.json in turn: asked with mode 1 (GetOrder) on a new day, it is given and shown.
		void LoginBonus(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			List<object> days = MasterData.List(masters.Get("loginBonus").GetValueOrDefault("days"));
			DateTime today = DateTime.Now.Date;
			string todayText = today.ToString("yyyy-MM-dd");
			long mode = 0;
			if (MasterData.Long(param.GetValueOrDefault("mode")) == 1 && u.LoginBonusDate != todayText && days.Count > 0)
			{
				Dictionary<string, object> gift = MasterData.Dict(days[u.LoginBonusCount % days.Count]);
				Give(u, gift);
				u.LoginBonusDate = todayText;
				u.LoginBonusCount++;
				mode = 1;
			}
			List<object> inDaytime = new List<object>();
			List<object> next = new List<object>();
			if (days.Count > 0)
			{
				int shown = u.LoginBonusDate == todayText ? u.LoginBonusCount - 1 : u.LoginBonusCount;
				inDaytime.Add(BonusItem(days[Math.Max(shown, 0) % days.Count], u.LoginBonusDate == todayText ? 1 : 0));
				next.Add(BonusItem(days[(Math.Max(shown, 0) + 1) % days.Count], 0));
			}
			Section(reply, "loginBonus", new Dictionary<string, object> {
				{ "mode", mode }, { "inType", 0L }, { "inDaytime", inDaytime }, { "inNight", new List<object>() }, { "nextItemList", next },
				{ "nextDate", today.AddDays(1).ToString("yyyy/MM/dd HH:mm:ss") },
				{ "expirationDate", new Dictionary<string, object> { { "daytime", today.AddDays(1).AddSeconds(-1).ToString("yyyy/MM/dd HH:mm:ss") }, { "night", "" } } },
				{ "lastGetFlag", days.Count > 0 && u.LoginBonusCount % days.Count == 0 && u.LoginBonusDate == todayText ? 1L : 0L } });
		}

		static Dictionary<string, object> BonusItem(object day, long state)
		{
			Dictionary<string, object> d = MasterData.Dict(day);
			return new Dictionary<string, object> { { "type", MasterData.Long(d["type"]) }, { "Id", MasterData.Long(d["Id"]) },
				{ "state", state }, { "num", MasterData.Long(d.GetValueOrDefault("num"), 1) }, { "price", MasterData.Long(d.GetValueOrDefault("price")) } };
		}

		// The game's item types: 0 weapon, 1 costume, 2 ruby, 3 gold (a ruby's or gold's amount is its price).
		void Give(User u, Dictionary<string, object> item)
		{
			long type = MasterData.Long(item["type"]);
			int amount = (int)MasterData.Long(item.GetValueOrDefault("price"));
			if (type == 2) u.FreeRuby += amount;
			else if (type == 3) u.Gold += amount;
			else if (type == 0 || type == 1)
			{
				for (long i = 0; i < MasterData.Long(item.GetValueOrDefault("num"), 1); i++)
				{
					u.Items.Add(new CarryItem { TypeId = (int)type, Id = (int)MasterData.Long(item["Id"]), CarryId = u.NextCarryId++,
						ReceivedDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") });
				}
			}
		}

		// The user's record for the home's detail page: battle counts, story progress (percent) and collection counts.
		void UserLog(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			HashSet<int> weapons = new HashSet<int>();
			HashSet<int> costumes = new HashSet<int>();
			foreach (CarryItem it in u.Items) (it.TypeId == 0 ? weapons : costumes).Add(it.Id);
			// Story progress: the percent of each era's normal quests cleared (eras 1 to 3), and of every era's.
			long[] story = new long[4], total = new long[4];
			foreach (KeyValuePair<string, object> stage in masters.Get("quests"))
			{
				long age = MasterData.Long(MasterData.Dict(stage.Value).GetValueOrDefault("age"));
				foreach (object q in MasterData.List(MasterData.Dict(stage.Value).GetValueOrDefault("list0")))
				{
					long cleared = u.ClearedQuests.Contains((int)MasterData.Long(MasterData.Dict(q)["id"])) ? 1 : 0;
					if (age >= 1 && age <= 3)
					{
						story[age - 1] += cleared;
						total[age - 1]++;
					}
					story[3] += cleared;
					total[3]++;
				}
			}
			for (int i = 0; i < 4; i++) story[i] = total[i] == 0 ? 0 : story[i] * 100 / total[i];
			Section(reply, "userLog", new Dictionary<string, object> {
				{ "soloWinCnt", (long)u.SoloWins }, { "multiWinCnt", (long)u.MultiWins }, { "pvpWinCnt", (long)u.PvpWins },
				{ "soloTotalCnt", (long)u.SoloBattles }, { "multiTotalCnt", (long)u.MultiBattles }, { "pvpTotalCnt", (long)u.PvpBattles },
				{ "storyProgress1", story[0] }, { "storyProgress2", story[1] }, { "storyProgress3", story[2] }, { "storyProgress4", story[3] },
				{ "weaponCollection", (long)weapons.Count }, { "weaponTotal", (long)Math.Max(1, MasterData.Dict(masters.Get("weaponMasterList").GetValueOrDefault("list")).Count) },
				{ "costumeCollection", (long)costumes.Count }, { "costumeTotal", (long)Math.Max(1, MasterData.Dict(masters.Get("costumeMasterList").GetValueOrDefault("list")).Count) } });
		}
	}
}
