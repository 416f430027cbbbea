// Stand-in for the game server's mission answers: missionUpdate (the user's missions by state) and missionGetReward.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameApi
	{
		// The game's mission states.
		const int MissionNew = 0, MissionNotAchieved = 1, MissionClear = 2, MissionRewardReceived = 3;

		partial void RegisterMission()
		{
			handlers["missionUpdate"] = MissionUpdate;
			handlers["missionGetReward"] = MissionGetReward;
		}

		// How far the user is with a mission: the user's count that the master entry's "counter" names.
		static int MissionProgress(User u, Dictionary<string, object> m)
		{
			switch (m.GetValueOrDefault("counter") as string)
			{
				case "loginDays": return u.LoginDays;
				case "soloWins": return u.SoloWins;
				case "multiWins": return u.MultiWins;
				case "pvpWins": return u.PvpWins;
				default: return 0;
			}
		}

		// The user's state of a mission, brought up to date: Clear once the count reaches the target, New the first time it is shown.
		int MissionStateOf(User u, Dictionary<string, object> m)
		{
			string id = MasterData.Long(m["Id"]).ToString();
			int state;
			bool known = u.MissionStates.TryGetValue(id, out state);
			if (known && state == MissionRewardReceived) return state;
			if (MissionProgress(u, m) >= MasterData.Long(m["progressTarget"])) state = MissionClear;
			else state = known ? MissionNotAchieved : MissionNew;
			u.MissionStates[id] = state == MissionNew ? MissionNotAchieved : state;
			return state;
		}

		// Every mission of the master under "normal" or "received" (no limited offers here).
		void MissionUpdate(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			List<object> normal = new List<object>();
			List<object> received = new List<object>();
			foreach (KeyValuePair<string, object> e in MasterData.Dict(masters.Get("missionMasterList").GetValueOrDefault("list")))
			{
				Dictionary<string, object> m = MasterData.Dict(e.Value);
				int state = MissionStateOf(u, m);
				long target = MasterData.Long(m["progressTarget"]);
				Dictionary<string, object> entry = new Dictionary<string, object> {
					{ "Id", MasterData.Long(m["Id"]) }, { "uniqueId", 0L }, { "progressNow", Math.Min(MissionProgress(u, m), target) },
					{ "progressType", 0L }, { "state", (long)state }, { "leftTime", 0L }, { "forTime", "" }, { "forReceiveTime", "" },
					{ "action", MasterData.Dict(m.GetValueOrDefault("action")) } };
				(state == MissionRewardReceived ? received : normal).Add(entry);
			}
			Section(reply, operate, new Dictionary<string, object> {
				{ "limited", new List<object>() }, { "normal", normal }, { "received", received } });
		}

		// The rewards of a cleared mission are given (a ruby's or gold's amount is its price times its number) and it becomes received.
		void MissionGetReward(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			long id = MasterData.Long(param.GetValueOrDefault("getMissionId"));
			Dictionary<string, object> m = MasterData.Dict(MasterData.Dict(masters.Get("missionMasterList").GetValueOrDefault("list")).GetValueOrDefault(id.ToString()));
			if (m.Count == 0 || MissionStateOf(u, m) != MissionClear)
			{
				Section(reply, operate, Error("a024-0001", "This mission's reward cannot be received."));
				return;
			}
			foreach (object o in MasterData.List(m.GetValueOrDefault("rewards")))
			{
				Dictionary<string, object> r = MasterData.Dict(o);
				long type = MasterData.Long(r["itemType"]);
				long num = MasterData.Long(r.GetValueOrDefault("num"), 1);
				long price = MasterData.Long(r.GetValueOrDefault("price"));
				Give(u, new Dictionary<string, object> { { "type", type }, { "Id", MasterData.Long(r["Id"]) }, { "num", num },
					{ "price", type == 2 || type == 3 ? price * num : price } });
			}
			u.MissionStates[id.ToString()] = MissionRewardReceived;
			Section(reply, operate, new Dictionary<string, object> {
				{ "getMissionId", id }, { "getUniqueId", MasterData.Long(param.GetValueOrDefault("getUniqueId")) } });
		}
	}
}
