// Stand-in for the game server's party answers: questCharaList (the user's characters to form a party from) and
// sendCharaHelper (the party chosen; the helpers offered, from helpers.json, with their PvP rank and battle points).
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameApi
	{
		partial void RegisterParty()
		{
			handlers["questCharaList"] = QuestCharaList;
			handlers["sendCharaHelper"] = SendCharaHelper;
		}

		// {playType}: the user's characters, as characterDetails gives them.
		void QuestCharaList(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Section(reply, operate, new Dictionary<string, object> { { "nice", 0L }, { "characters", CharacterEntries(req.User) } });
		}

		// {playType, list}: the party must be the user's own characters; each helper of helpers.json lends one character.
		void SendCharaHelper(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			foreach (object id in MasterData.List(param.GetValueOrDefault("list")))
			{
				if (!req.User.Characters.Contains((int)MasterData.Long(id)))
				{
					Section(reply, operate, Error("a003-0001", "This character is not yours."));
					return;
				}
			}
			List<object> helpers = new List<object>();
			foreach (object o in MasterData.List(masters.Get("helpers").GetValueOrDefault("list")))
			{
				Dictionary<string, object> h = MasterData.Dict(o);
				List<object> entries = CharacterEntries(new User { Characters = new List<int> { (int)MasterData.Long(h["charaId"]) } });
				if (entries.Count == 0) continue;
				Dictionary<string, object> helper = MasterData.Dict(entries[0]);
				helper["uId"] = h["uId"];
				helper["uLv"] = MasterData.Long(h["uLv"]);
				helper["uName"] = h["uName"];
				helper["nice"] = MasterData.Long(h["nice"]);
				helper["pvpRankId"] = MasterData.Long(h.GetValueOrDefault("pvpRankId"), 1);
				helper["nowBp"] = MasterData.Long(h.GetValueOrDefault("nowBp"));
				helpers.Add(helper);
			}
			Section(reply, operate, new Dictionary<string, object> { { "helpers", helpers } });
		}

		// The characterDetails entries (chara, unit, weapon, costume, skill) of a user's characters.
		List<object> CharacterEntries(User u)
		{
			List<object> reply = new List<object>();
			CharacterDetails(new Request { User = u }, "characterDetails", new Dictionary<string, object>(), reply);
			return MasterData.List(MasterData.Dict(MasterData.Dict(reply[0])["params"])["characters"]);
		}
	}
}
