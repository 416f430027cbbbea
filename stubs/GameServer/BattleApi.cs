// Stand-in for the game server's battle answers: beginBattlePlay (a quest's battle: the party with its helper against the
// quest's enemies from battles.json on the quest's map (maps.json); stamina charged, the battle kept), resumeBattlePlay (the kept battle again),
// battleWinResult (experience, gold and drops stored, the quest cleared), battleLose and battleContinueRuby (rubies charged).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class SavedBattle
	{
		public string Token { get; set; }
		public int QuestId { get; set; }
		public int PlayType { get; set; }
		public List<int> Party { get; set; } = new List<int>();
		public List<string> PartyOwners { get; set; } = new List<string>();		// co-op: the user id of each Party character
		public List<long> PartyPhotonIds { get; set; } = new List<long>();		// co-op: the Photon id of each Party character's owner
		public string HelperId { get; set; } = "";
	}

	public partial class GameApi
	{
		partial void RegisterBattle()
		{
			handlers["beginBattlePlay"] = BeginBattlePlay;
			handlers["resumeBattlePlay"] = ResumeBattlePlay;
			handlers["battleWinResult"] = BattleWinResult;
			handlers["battleLose"] = BattleLose;
			handlers["battleContinueRuby"] = BattleContinueRuby;
		}

		// The quest of that id with its stage, era and difficulty (quests.json lists list0..2, or an event's), or null.
		Dictionary<string, object> FindQuest(int questId, out long stageId, out long age, out long difficulty)
		{
			stageId = age = difficulty = 0;
			foreach (KeyValuePair<string, object> s in masters.Get("quests"))
			{
				Dictionary<string, object> stage = MasterData.Dict(s.Value);
				for (int d = 0; d < 3; d++)
				{
					foreach (object q in MasterData.List(stage.GetValueOrDefault("list" + d)))
					{
						if (MasterData.Long(MasterData.Dict(q).GetValueOrDefault("id")) != questId) continue;
						stageId = long.Parse(s.Key);
						age = MasterData.Long(stage.GetValueOrDefault("age"));
						difficulty = d;
						return MasterData.Dict(q);
					}
				}
			}
			return null;
		}

		// The battle settings of a quest: battles.json's "default", overlaid by the quest's own entry.
		Dictionary<string, object> BattleSettings(int questId)
		{
			Dictionary<string, object> all = masters.Get("battles");
			Dictionary<string, object> b = MasterData.Dict(all.GetValueOrDefault("default"));
			foreach (KeyValuePair<string, object> kv in MasterData.Dict(all.GetValueOrDefault(questId.ToString()))) b[kv.Key] = kv.Value;
			return b;
		}

		// {playType, fEvent, questId, helperId, list}: the party (the user's own characters, then the helper's) against the
		// quest's enemies; the quest's stamina is charged and the battle kept under a new token.
		void BeginBattlePlay(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			int questId = (int)MasterData.Long(param.GetValueOrDefault("questId"));
			Dictionary<string, object> b = BattleSettings(questId);
			long stageId, age, difficulty;
			Dictionary<string, object> quest = FindQuest(questId, out stageId, out age, out difficulty);
			bool tutorial = questId >= 100000 && questId <= 100003;
			if (quest == null && !tutorial)
			{
				Section(reply, operate, Error("a003-0001", "This quest is not known."));
				return;
			}
			SavedBattle battle = new SavedBattle { QuestId = questId, PlayType = (int)MasterData.Long(param.GetValueOrDefault("playType")),
				HelperId = param.GetValueOrDefault("helperId") as string ?? "" };
			List<object> list = tutorial ? MasterData.List(b["party"]) : MasterData.List(param.GetValueOrDefault("list"));
			// The list ends with the helper's character when a helper was chosen (its user's id is helperId).
			if (battle.HelperId.Length > 0 && list.Count > 0) list.RemoveAt(list.Count - 1);
			// Co-op: {users: [{userId, photonId, charaId: [..]}]}, each player's characters in the room's order.
			foreach (object o in MasterData.List(param.GetValueOrDefault("users")))
			{
				Dictionary<string, object> member = MasterData.Dict(o);
				foreach (object id in MasterData.List(member.GetValueOrDefault("charaId")))
				{
					battle.Party.Add((int)MasterData.Long(id));
					battle.PartyOwners.Add(member.GetValueOrDefault("userId") as string);
					battle.PartyPhotonIds.Add(MasterData.Long(member.GetValueOrDefault("photonId")));
				}
			}
			foreach (object id in list)
			{
				if (!tutorial && !u.Characters.Contains((int)MasterData.Long(id)))
				{
					Section(reply, operate, Error("a003-0001", "This character is not yours."));
					return;
				}
				battle.Party.Add((int)MasterData.Long(id));
			}
			int cost = quest == null ? 0 : (int)MasterData.Long(quest.GetValueOrDefault("cost"));
			int recoverSec;
			Recover(u, out recoverSec);
			if (u.Stamina < cost)
			{
				Section(reply, operate, Error("a003-0002", "Not enough stamina."));
				return;
			}
			u.Stamina -= cost;
			Recover(u, out recoverSec);
			battle.Token = users.NewToken();
			u.Battle = battle;
			Dictionary<string, object> p = BattleReply(u, battle);
			if (!tutorial && battle.PlayType == 0) p["tutorial"] = Lessons(u, b);
			p["stamina"] = new Dictionary<string, object> { { "nowStamina", (long)u.Stamina }, { "maxStamina", (long)MaxStamina(u) },
				{ "recoverStaminaSec", (long)recoverSec }, { "recoverPerSec", MasterData.Long(config["recoverPerSec"], 180) }, { "recoverPerStamina", 1L } };
			Section(reply, "beginBattlePlay", p);
		}

		// {battleToken}: the kept battle, answered as beginBattlePlay (the section the game reads); none kept is an error.
		void ResumeBattlePlay(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			SavedBattle battle = req.User.Battle;
			if (battle == null || battle.Token != (param.GetValueOrDefault("battleToken") as string))
			{
				Section(reply, "beginBattlePlay", Error("a003-0003", "This battle is over."));
				return;
			}
			Section(reply, "beginBattlePlay", BattleReply(req.User, battle));
		}

		// The beginBattlePlay reply of a kept battle.
		Dictionary<string, object> BattleReply(User u, SavedBattle battle)
		{
			Dictionary<string, object> b = BattleSettings(battle.QuestId);
			long stageId, age, difficulty;
			Dictionary<string, object> quest = FindQuest(battle.QuestId, out stageId, out age, out difficulty) ?? new Dictionary<string, object>();
			string mapId = quest.GetValueOrDefault("mapId") as string;
			Dictionary<string, object> field = MasterData.Dict(masters.Get("maps").GetValueOrDefault(string.IsNullOrEmpty(mapId) ? (string)b["mapId"] : mapId));
			List<object> grids = MasterData.List(field["playerStart"]);
			List<object> enemyGrids = MasterData.List(field["enemyStart"]);
			List<object> players = new List<object>();
			foreach (int id in battle.Party)
			{
				User owner = players.Count < battle.PartyOwners.Count ? users.FindByUserId(battle.PartyOwners[players.Count]) ?? u : u;
				players.Add(BattleCharacter(owner, id, MasterData.Dict(grids[players.Count % grids.Count]), b, owner.UserId, owner.Level, owner.Name,
					players.Count < battle.PartyPhotonIds.Count ? battle.PartyPhotonIds[players.Count] : 0));
			}
			foreach (object o in MasterData.List(masters.Get("helpers").GetValueOrDefault("list")))
			{
				Dictionary<string, object> h = MasterData.Dict(o);
				if ((h["uId"] as string) != battle.HelperId || battle.HelperId.Length == 0) continue;
				players.Add(BattleCharacter(null, (int)MasterData.Long(h["charaId"]), MasterData.Dict(grids[players.Count % grids.Count]), b,
					battle.HelperId, (int)MasterData.Long(h["uLv"]), h["uName"] as string));
			}
			Dictionary<string, object> enemy = MasterData.Dict(b["enemy"]);
			List<object> enemies = new List<object>();
			foreach (object o in MasterData.List(enemy["characters"]))
			{
				Dictionary<string, object> e = MasterData.Dict(o);
				Dictionary<string, object> c = BattleCharacter(null, (int)MasterData.Long(e["charaId"]), MasterData.Dict(enemyGrids[enemies.Count % enemyGrids.Count]), b, "", 1, "");
				foreach (KeyValuePair<string, object> kv in e) if (kv.Key != "charaId") MasterData.Dict(c["chara"])[kv.Key] = kv.Value;		// ai, and any field of its own
				enemies.Add(c);
			}
			Dictionary<string, object> castle = MasterData.Dict(config["castle"]);
			Dictionary<string, object> p = new Dictionary<string, object> {
				{ "battleToken", battle.Token },
				{ "quest", new Dictionary<string, object> { { "age", age == 0 ? (long)Math.Max(1, u.MyAge) : age }, { "bgmId", field.GetValueOrDefault("bgmId") ?? b["bgmId"] },
					{ "sight", MasterData.Long(b["sight"]) }, { "fEvent", 0L }, { "id", (long)battle.QuestId }, { "fEnemyRevive", MasterData.Long(b["fEnemyRevive"]) },
					{ "aiTimer", MasterData.Long(b["aiTimer"]) }, { "normaTime", MasterData.Long(b["normaTime"]) }, { "summonOrderList", b["summonOrderList"] } } },
				{ "map", field["map"] },
				{ "pandorasBox", new Dictionary<string, object> { { "grid", field["pandoraGrid"] }, { "list", PandoraList(b) } } },
				{ "effectList", masters.Get("battleEffects").GetValueOrDefault("effectList") ?? new List<object>() },
				{ "player", new Dictionary<string, object> { { "castle", new Dictionary<string, object> { { "modelId", castle["modelId"] },
					{ "lv", (long)u.Level }, { "hp", MasterData.Long(castle["hp"]) }, { "def", MasterData.Long(castle["def"]) } } },
					{ "heart", b["heart"] }, { "characters", players } } },
				{ "enemy", new Dictionary<string, object> { { "castle", enemy["castle"] }, { "heart", b["heart"] }, { "characters", enemies } } } };
			p["tutorial"] = b["tutorial"];		// read for every battle: its states are 0 outside the tutorial battles
			return p;
		}

		// A single battle's in-battle lessons (the game sends none as seen): each once a user, in its first battle whose quest
		// has the feature (ability: any; pandora: a box list; sight: sight 1), kept in the user.
		static Dictionary<string, object> Lessons(User u, Dictionary<string, object> b)
		{
			Dictionary<string, object> t = new Dictionary<string, object>(MasterData.Dict(b["tutorial"]));
			bool[] has = { true, MasterData.List(b.GetValueOrDefault("pandorasBox")).Count > 0, MasterData.Long(b["sight"]) != 0 };
			string[] names = { "ability", "pandora", "sight" };
			for (int i = 0; i < names.Length; i++)
			{
				bool give = has[i] && !u.Lessons.Contains(names[i]);
				if (give) u.Lessons.Add(names[i]);
				t[names[i]] = give ? 1L : 0L;
			}
			return t;
		}

		// The battle's Pandora boxes (one a grade, from 1) keyed "0", "1", ... as the game reads the list.
		static Dictionary<string, object> PandoraList(Dictionary<string, object> b)
		{
			Dictionary<string, object> list = new Dictionary<string, object>();
			foreach (object o in MasterData.List(b.GetValueOrDefault("pandorasBox"))) list[list.Count.ToString()] = o;
			return list;
		}

		// One side's character as the battle reads it: characterDetails' entry (the user's equipment, or the master's for a
		// helper or an enemy) with the battle's own fields.
		Dictionary<string, object> BattleCharacter(User owner, int charaId, Dictionary<string, object> grid, Dictionary<string, object> b, string uId, int uLv, string uName, long photonId = 0)
		{
			List<object> entries = CharacterEntries(new User { Characters = new List<int> { charaId }, Items = owner != null ? owner.Items : new List<CarryItem>(),
				CharaSkills = owner != null ? owner.CharaSkills : new Dictionary<string, int>() });
			Dictionary<string, object> c = MasterData.Dict(entries[0]);
			Dictionary<string, object> chara = MasterData.Dict(c["chara"]);
			foreach (KeyValuePair<string, object> kv in MasterData.Dict(b["chara"])) chara[kv.Key] = kv.Value;
			chara["startGrid"] = grid;
			chara["moveGrid"] = new List<object>();
			if (owner != null) chara["lv"] = (long)CharaLevel(owner, charaId);
			Dictionary<string, object> weapon = MasterData.Dict(c["weapon"]);
			weapon["atkEffects"] = new List<object>();
			MasterData.Dict(weapon["spAtk"])["power"] = new List<object>();
			Dictionary<string, object> unit = MasterData.Dict(c["unit"]);
			unit["atkEffId"] = unit.GetValueOrDefault("atkEffId") ?? "";
			unit["selfEffCarry"] = MasterData.Long(unit.GetValueOrDefault("selfEffCarry"));
			unit["unitSpAtk"] = new Dictionary<string, object> { { "power", new List<object>() }, { "size", new List<object>() } };
			unit["unitSpDef"] = new Dictionary<string, object> { { "power", new List<object>() }, { "size", new List<object>() } };
			Dictionary<string, object> ability = MasterData.Dict(MasterData.Dict(c["costume"])["ability"]);
			ability["target"] = MasterData.Long(ability.GetValueOrDefault("target"));
			long skillId = MasterData.Long(MasterData.Dict(c["skill"]).GetValueOrDefault("id"));
			Dictionary<string, object> skill = MasterData.Dict(MasterData.Dict(masters.Get("skillList").GetValueOrDefault("list")).GetValueOrDefault(skillId.ToString()));
			skill["effAtkCarry"] = 1L;
			skill["effDmgCarry"] = 1L;
			return new Dictionary<string, object> {
				{ "user", new Dictionary<string, object> { { "uId", uId }, { "uLv", (long)uLv }, { "uName", uName ?? "" }, { "nice", 0L }, { "niceEnable", 0L }, { "photonId", photonId } } },
				{ "chara", chara }, { "weapon", weapon }, { "unit", unit }, { "costume", c["costume"] }, { "skill", skill } };
		}

		// A character's level from its experience, on the levels table (config.json levelExp).
		int CharaLevel(User u, int charaId)
		{
			int exp;
			u.CharaExp.TryGetValue(charaId.ToString(), out exp);
			return LevelOf(exp);
		}

		int LevelOf(int exp)
		{
			List<object> levels = MasterData.List(config["levelExp"]);
			int lv = 1;
			while (lv < levels.Count && exp >= MasterData.Long(levels[lv])) lv++;
			return lv;
		}

		// The thresholds from the old level to the level after the new one (at least two), as the result's bars read them.
		List<object> TargetExpList(int oldLv, int newLv)
		{
			List<object> list = new List<object>();
			for (int lv = oldLv; lv <= newLv + 1; lv++) list.Add(LevelExp(lv));
			return list;
		}

		// The experience a level starts at (the table's last level for any past it).
		long LevelExp(int lv)
		{
			List<object> levels = MasterData.List(config["levelExp"]);
			return MasterData.Long(levels[Math.Min(lv, levels.Count) - 1]);
		}

		// Ends the user's kept battle of that token and returns it; null, with the game's error in the reply, if it is over.
		SavedBattle EndBattle(User u, string token, string operate, List<object> reply)
		{
			SavedBattle battle = u.Battle;
			if (battle == null || battle.Token != token)
			{
				Section(reply, operate, Error("a003-0003", "This battle is over."));
				return null;
			}
			u.Battle = null;
			return battle;
		}

		// {battleToken, score, nice, mission}: the kept battle is won: experience for the user and each member, gold and
		// the drops stored, the quest cleared; the result the game shows.
		void BattleWinResult(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			string token = param.GetValueOrDefault("battleToken") as string;
			SavedBattle battle = EndBattle(u, token, operate, reply);
			if (battle == null)
			{
				return;
			}
			Dictionary<string, object> b = BattleSettings(battle.QuestId);
			// The stars: the win, a clear within the quest's time, the player's castle unhurt (the game's score).
			Dictionary<string, object> score = MasterData.Dict(param.GetValueOrDefault("score"));
			Dictionary<string, object> reward = MasterData.Dict(b["reward"]);
			long stageId, age, difficulty;
			FindQuest(battle.QuestId, out stageId, out age, out difficulty);
			bool first = !u.ClearedQuests.Contains(battle.QuestId);
			if (first) u.ClearedQuests.Add(battle.QuestId);
			if (battle.PlayType == 1)		// co-op (the game's PlayType.MultiCoop); PvP counts in /pvp/battleResult
			{
				u.MultiWins++;
				u.MultiBattles++;
			}
			else
			{
				u.SoloWins++;
				u.SoloBattles++;
			}

			int charaExp = (int)MasterData.Long(reward["charaExp"]);
			Dictionary<string, object> charas = masters.Get("characters");
			Dictionary<string, object> status = MasterData.Dict(masters.Get("characterStatus")["base"]);
			List<object> members = new List<object>();
			// One entry a member, the helper last (its experience is its owner's, not stored here).
			List<KeyValuePair<int, Dictionary<string, object>>> party = battle.Party.ConvertAll(id => new KeyValuePair<int, Dictionary<string, object>>(id, null));
			foreach (object o in MasterData.List(masters.Get("helpers").GetValueOrDefault("list")))
			{
				Dictionary<string, object> h = MasterData.Dict(o);
				if (battle.HelperId.Length > 0 && (h["uId"] as string) == battle.HelperId) party.Add(new KeyValuePair<int, Dictionary<string, object>>((int)MasterData.Long(h["charaId"]), h));
			}
			for (int m = 0; m < party.Count; m++)
			{
				// Co-op: a member is its owner's, whose experience it shows; each player's own win stores its own.
				KeyValuePair<int, Dictionary<string, object>> member = party[m];
				User owner = m < battle.PartyOwners.Count ? users.FindByUserId(battle.PartyOwners[m]) ?? u : u;
				int id = member.Key;
				int oldExp;
				owner.CharaExp.TryGetValue(id.ToString(), out oldExp);
				if (member.Value != null) oldExp = (int)LevelExp((int)MasterData.Long(member.Value["uLv"]));
				int oldLv = LevelOf(oldExp);
				if (member.Value == null && owner.UserId == u.UserId) u.CharaExp[id.ToString()] = oldExp + charaExp;
				int newLv = LevelOf(oldExp + charaExp);
				Dictionary<string, object> c = MasterData.Dict(charas.GetValueOrDefault(id.ToString()));
				string hp = MasterData.Long(status["hp"]).ToString(), atk = MasterData.Long(status["atk"]).ToString(), def = MasterData.Long(status["def"]).ToString();
				members.Add(new Dictionary<string, object> {
					{ "user", new Dictionary<string, object> { { "uId", member.Value == null ? owner.UserId : member.Value["uId"] }, { "uName", member.Value == null ? owner.Name : member.Value["uName"] } } },
					{ "Id", (long)id }, { "name", c.GetValueOrDefault("name") ?? "" }, { "modelId", c.GetValueOrDefault("modelId") ?? "" },
					{ "age", (long)Math.Max(1, u.MyAge) }, { "gender", (c.GetValueOrDefault("modelId") as string ?? "").Contains("_f_") ? 0L : 1L },
					{ "oldLv", (long)oldLv }, { "maxLv", MasterData.Long(status["maxLv"]) }, { "luck", 0L }, { "luckyRewards", new List<object>() },
					{ "baseExp", (long)oldExp }, { "lastExp", (long)(oldExp + charaExp) }, { "targetExpList", TargetExpList(oldLv, newLv) },
					{ "oldHp", hp }, { "newHp", hp }, { "oldAtk", atk }, { "newAtk", atk }, { "oldDef", def }, { "newDef", def },
					{ "learningSkills", new Dictionary<string, object>() }, { "mainParty", member.Value == null ? 1L : 0L } });
			}

			int userExp = (int)MasterData.Long(reward["userExp"]);
			int oldUserLv = u.Level, oldUserExp = u.Exp, oldStamina = MaxStamina(u);
			u.Exp += userExp;
			u.Level = LevelOf(u.Exp);
			Dictionary<string, object> castle = MasterData.Dict(config["castle"]);
			u.Gold += (int)MasterData.Long(reward["gold"]);

			List<object> rewards = new List<object>();
			List<object> newGets = new List<object>();
			Dictionary<string, object> weapons = MasterData.Dict(masters.Get("weaponMasterList").GetValueOrDefault("list"));
			Dictionary<string, object> costumes = MasterData.Dict(masters.Get("costumeMasterList").GetValueOrDefault("list"));
			Dictionary<string, object> units = MasterData.Dict(masters.Get("unitMasterList").GetValueOrDefault("list"));
			foreach (object o in MasterData.List(reward["drops"]))
			{
				Dictionary<string, object> d = MasterData.Dict(o);
				int typeId = (int)MasterData.Long(d["typeId"]), itemId = (int)MasterData.Long(d["itemId"]);
				Dictionary<string, object> item = MasterData.Dict((typeId == 0 ? weapons : costumes).GetValueOrDefault(itemId.ToString()));
				bool isNew = !u.Items.Exists(i => i.TypeId == typeId && i.Id == itemId);
				CarryItem got = new CarryItem { TypeId = typeId, Id = itemId, CarryId = u.NextCarryId++, ReceivedDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") };
				u.Items.Add(got);
				// A weapon's models are its own and its unit's; a new item's detail is its newGetList entry (newCnt: its index).
				List<object> models = new List<object> { item.GetValueOrDefault("modelId") ?? "" };
				Dictionary<string, object> unit = MasterData.Dict(units.GetValueOrDefault(MasterData.Long(item.GetValueOrDefault("unitId")).ToString()));
				if (typeId == 0) models.Add(unit.GetValueOrDefault("modelId") ?? "");
				rewards.Add(new Dictionary<string, object> { { "typeId", (long)typeId }, { "rewardType", 0L }, { "boxType", 0L }, { "itemId", (long)itemId },
					{ "rarity", MasterData.Long(item.GetValueOrDefault("rarity"), 1) }, { "rubyNum", 0L }, { "goldNum", 0L }, { "evoMaterialNum", 0L },
					{ "modelList", models }, { "newCnt", isNew ? newGets.Count.ToString() : "" } });
				if (!isNew) continue;
				Dictionary<string, object> detail = ItemDetail(got);
				detail["prevExp"] = 0L;
				Dictionary<string, object> newGet = new Dictionary<string, object> { { "typeId", (long)typeId }, { typeId == 0 ? "weapon" : "costume", detail } };
				if (typeId == 0) newGet["unit"] = unit;
				newGets.Add(newGet);
			}

			Section(reply, operate, new Dictionary<string, object> {
				{ "battleToken", token },
				{ "stage", new Dictionary<string, object> { { "age", age }, { "id", stageId } } },
				{ "quest", new Dictionary<string, object> { { "fEvent", 0L }, { "id", (long)battle.QuestId }, { "eventId", 0L }, { "difficulty", difficulty },
					{ "playType", (long)battle.PlayType }, { "firstClear", first ? 1L : 0L }, { "isPvpUnlock", 0L } } },
				{ "unlockGacha", "" },
				{ "rewardStars", new Dictionary<string, object> { { "win", 1L }, { "time", MasterData.Long(score.GetValueOrDefault("clearTime")) <= MasterData.Long(b["normaTime"]) ? 1L : 0L },
					{ "damage", MasterData.Long(score.GetValueOrDefault("lastCastleHp")) >= MasterData.Long(castle["hp"]) ? 1L : 0L } } },
				{ "characters", members },
				{ "castle", new Dictionary<string, object> { { "modelId", castle["modelId"] }, { "newModelId", "" }, { "oldLv", (long)oldUserLv },
					{ "maxLv", (long)MasterData.List(config["levelExp"]).Count }, { "baseExp", (long)oldUserExp }, { "lastExp", (long)u.Exp },
					{ "oldVar", (long)oldUserLv }, { "newVar", (long)u.Level }, { "oldHp", MasterData.Long(castle["hp"]) }, { "newHp", MasterData.Long(castle["hp"]) },
					{ "oldStamina", (long)oldStamina }, { "newStamina", (long)MaxStamina(u) }, { "targetExpList", TargetExpList(oldUserLv, u.Level) } } },
				{ "rewardList", rewards },
				{ "newGetList", newGets } });
		}

		// {battleToken, giveUp}: the kept battle is lost (or given up); the quest it was for.
		void BattleLose(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			string token = param.GetValueOrDefault("battleToken") as string;
			SavedBattle battle = EndBattle(u, token, operate, reply);
			if (battle == null)
			{
				return;
			}
			if (battle.PlayType == 1) u.MultiBattles++;
			else u.SoloBattles++;
			long stageId, age, difficulty;
			FindQuest(battle.QuestId, out stageId, out age, out difficulty);
			CountForChanceTime(u, operate, reply);
			Section(reply, operate, new Dictionary<string, object> {
				{ "battleToken", token },
				{ "stage", new Dictionary<string, object> { { "age", age }, { "id", stageId } } },
				{ "quest", new Dictionary<string, object> { { "fEvent", 0L }, { "id", (long)battle.QuestId }, { "eventId", 0L }, { "difficulty", difficulty },
					{ "playType", (long)battle.PlayType } } } });
		}

		// {battleToken}: a continue of the kept battle, paid with rubies (serviceStatus.json continueRubyPrice).
		void BattleContinueRuby(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			if (u.Battle == null || u.Battle.Token != (param.GetValueOrDefault("battleToken") as string))
			{
				Section(reply, operate, Error("a003-0003", "This battle is over."));
				return;
			}
			if (!Pay(u, true, (int)MasterData.Long(masters.Get("serviceStatus").GetValueOrDefault("continueRubyPrice"))))
			{
				Section(reply, operate, Error("a004-0001", "Not enough rubies."));
				return;
			}
			Dictionary<string, object> p = new Dictionary<string, object>();
			Wallet(u, p);
			Section(reply, operate, p);
		}
	}
}
