// Stand-in for the game's API server: co-op and PvP's requests to it (the Photon lobbies to use, PvP maps) and the PvP
// server's own requests (a PvP battle's data, its result in battle points), answered plainly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using MiniJSON;

namespace GameServer
{
	public partial class GameApi
	{
		// The one open lobby (no passcode) that hosts make rooms in and guests browse; a passcode picks its own lobby
		// on the game's side.
		const string OpenLobby = "L0";
		const int WinBp = 20;
		const int LoseBp = 10;

		partial void RegisterMulti()
		{
			handlers["lobbyName"] = (req, operate, param, reply) => Section(reply, operate, new Dictionary<string, object> { { "name", OpenLobby } });
			handlers["lobbyNames"] = (req, operate, param, reply) => Section(reply, operate, new Dictionary<string, object> { { "names", new List<object> { OpenLobby } } });
			handlers["sendLobbyState"] = (req, operate, param, reply) => Section(reply, operate, new Dictionary<string, object>());
			handlers["pvpSelectMapList"] = PvpSelectMapList;
			handlers["pvpNiceUser"] = PvpNiceUser;
			handlers["insertRematchLog"] = InsertRematchLog;
		}

		// The PvP maps (mapList.json) by era ("1".."4"), each era's groups with their maps; all open.
		void PvpSelectMapList(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> ageList = new Dictionary<string, object>();
			for (int age = 1; age <= 4; age++)
			{
				ageList[age.ToString()] = new Dictionary<string, object> { { "groupList", new List<object>() } };
			}
			foreach (KeyValuePair<string, object> kv in MasterData.Dict(masters.Get("mapList").GetValueOrDefault("list")))
			{
				Dictionary<string, object> m = MasterData.Dict(kv.Value);
				List<object> groups = (List<object>)MasterData.Dict(ageList.GetValueOrDefault(MasterData.Long(m["age"]).ToString()))["groupList"];
				Dictionary<string, object> group = groups.ConvertAll(MasterData.Dict).Find(g => MasterData.Long(g["groupId"]) == MasterData.Long(m["groupId"]));
				if (group == null)
				{
					group = new Dictionary<string, object> { { "groupId", m["groupId"] }, { "groupName", m["groupName"] }, { "mapList", new List<object>() } };
					groups.Add(group);
				}
				((List<object>)group["mapList"]).Add(new Dictionary<string, object> { { "Id", m["Id"] }, { "mapModelId", m["mapModelId"] },
					{ "name", m["name"] }, { "diffName", m["diffName"] }, { "sizeText", m["sizeText"] }, { "unlocked", 1L } });
			}
			Section(reply, operate, new Dictionary<string, object> { { "ageList", ageList } });
		}

		// {nice: [userId]}: each opponent the player liked after a PvP battle gets a "nice".
		void PvpNiceUser(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			foreach (object id in MasterData.List(param.GetValueOrDefault("nice")))
			{
				User u = users.FindByUserId(Convert.ToString(id));
				if (u != null) u.Nice++;
			}
			Section(reply, operate, new Dictionary<string, object>());
		}

		// {winlose: [1 win / 2 lose], yesno: [1 rematch / 2 not]}: the player's rematch choices after its PvP results.
		void InsertRematchLog(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			List<object> winLose = MasterData.List(param.GetValueOrDefault("winlose"));
			List<object> yesNo = MasterData.List(param.GetValueOrDefault("yesno"));
			for (int i = 0; i < winLose.Count && i < yesNo.Count; i++)
			{
				req.User.RematchLog.Add(MasterData.Long(winLose[i]) + ":" + MasterData.Long(yesNo[i]));
			}
			Section(reply, operate, new Dictionary<string, object>());
		}

		// The PvP server's requests: POST /pvp/<operate>, the params as plain JSON; the answer is the plain JSON list of
		// sections, as the game reads them when the PvP server hands them on.
		public async Task HandlePvp(HttpContext ctx)
		{
			string body;
			using (StreamReader reader = new StreamReader(ctx.Request.Body, Encoding.UTF8))
			{
				body = await reader.ReadToEndAsync();
			}
			string operate = (string)ctx.Request.RouteValues["operate"];
			Dictionary<string, object> param = MasterData.Dict(Json.Deserialize(body));
			List<object> reply = new List<object>();
			lock (users.Gate)
			{
				if (operate == "beginPvpBattlePlay") BeginPvpBattlePlay(operate, param, reply);
				else if (operate == "battleResult") PvpBattleResult(operate, param, reply);
				else Section(reply, "unknown", Error("a001-0001", "The server does not handle " + operate + "."));
				users.Save();
			}
			byte[] answer = Encoding.UTF8.GetBytes(Json.Serialize(reply));
			ctx.Response.ContentType = "application/json";
			await ctx.Response.Body.WriteAsync(answer, 0, answer.Length);
		}

		// {mapId, matchType, fPrivateRoom, host/guest UserId, HelperId, List, PhotonId}: one battle, each side a user's party
		// with its helper, as the single battle's player side; "host" and "guest" instead of "player" and "enemy".
		void BeginPvpBattlePlay(string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> p = null;
			foreach (string side in new[] { "host", "guest" })
			{
				User u = users.FindByUserId(param.GetValueOrDefault(side + "UserId") as string);
				if (u == null)
				{
					Section(reply, operate, Error("b001-0100", "This player is not known."));
					return;
				}
				SavedBattle battle = new SavedBattle { PlayType = 2, HelperId = param.GetValueOrDefault(side + "HelperId") as string ?? "" };
				List<object> list = MasterData.List(param.GetValueOrDefault(side + "List"));
				// The list ends with the helper's character when a helper was chosen, as beginBattlePlay's does.
				if (battle.HelperId.Length > 0 && list.Count > 0) list.RemoveAt(list.Count - 1);
				foreach (object id in list)
				{
					battle.Party.Add((int)MasterData.Long(id));
				}
				battle.Token = p == null ? users.NewToken() : (string)p["battleToken"];
				Dictionary<string, object> sideReply = BattleReply(u, battle);
				object player = sideReply["player"];
				foreach (object c in MasterData.List(MasterData.Dict(player)["characters"]))
				{
					MasterData.Dict(MasterData.Dict(c)["user"])["photonId"] = MasterData.Long(param.GetValueOrDefault(side + "PhotonId"));
				}
				if (p == null)
				{
					p = sideReply;
					p.Remove("enemy");
					p.Remove("player");
					Dictionary<string, object> listed = MasterData.Dict(MasterData.Dict(masters.Get("mapList").GetValueOrDefault("list")).GetValueOrDefault(Convert.ToString(param.GetValueOrDefault("mapId"))));
					Dictionary<string, object> map = MasterData.Dict(masters.Get("maps").GetValueOrDefault(listed.GetValueOrDefault("mapModelId") as string ?? ""));
					if (map.Count > 0) p["map"] = map["map"];
				}
				p[side] = player;
			}
			Section(reply, operate, p);
		}

		// {winnerUserId, loserUserId, loseType, matchType, fPrivateRoom}: the winner gains battle points, the loser loses
		// some (not below 0), except in a private room, whose result the game shows without them; the answer is what
		// the game's result reads.
		void PvpBattleResult(string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> p = new Dictionary<string, object> {
				{ "rematchCountDown", 10L }, { "rematchRuby", 0L }, { "loseType", MasterData.Long(param.GetValueOrDefault("loseType")) },
				{ "matchType", MasterData.Long(param.GetValueOrDefault("matchType")) }, { "fPrivateRoom", MasterData.Long(param.GetValueOrDefault("fPrivateRoom")) } };
			foreach (string side in new[] { "winner", "loser" })
			{
				User u = users.FindByUserId(param.GetValueOrDefault(side + "UserId") as string);
				if (u == null) continue;
				int old = u.Bp;
				if (MasterData.Long(param.GetValueOrDefault("fPrivateRoom")) == 0) u.Bp = Math.Max(0, u.Bp + (side == "winner" ? WinBp : -LoseBp));
				if (side == "winner") u.PvpWins++;
				u.PvpBattles++;
				p[side + "User"] = new Dictionary<string, object> { { "userId", u.UserId }, { "oldBp", (long)old }, { "newBp", (long)u.Bp } };
			}
			Section(reply, "battleResult", p);
		}
	}
}
