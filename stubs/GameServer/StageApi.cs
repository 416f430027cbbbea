// Stand-in for the game server's stage answers: stageList, questList and eventList, from stages.json, quests.json and events.json
// with the user's progress (the quests cleared), and storyAlreadyRead (a story quest read: it counts as cleared).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public partial class GameApi
	{
		partial void RegisterStages()
		{
			handlers["stageList"] = StageList;
			handlers["questList"] = QuestList;
			handlers["eventList"] = EventList;
			handlers["storyAlreadyRead"] = StoryAlreadyRead;
		}

		// Every era's stages ("1".."4") with their state for this user (0 locked, 1 unlocked) and the campaign (none).
		void StageList(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> p = masters.Get("stages");
			for (int age = 1; age <= 4; age++)
			{
				foreach (object o in MasterData.List(p.GetValueOrDefault(age.ToString())))
				{
					Dictionary<string, object> stage = MasterData.Dict(o);
					stage["unlocked"] = StageUnlocked(req.User, age, MasterData.Long(stage["stageId"])) ? 1L : 0L;
				}
			}
			p["cpNormal"] = new Dictionary<string, object> { { "cpType", 0L }, { "cpTitle", "" }, { "cpLimit", 0L },
				{ "cpAgeType", new List<object>() }, { "cpDifficultyType", new List<object>() } };
			p["cpEvent"] = 0L;
			Section(reply, operate, p);
		}

		// A stage is open when it is the first of the user's era, or a cleared quest leads to it.
		bool StageUnlocked(User u, int age, long stageId)
		{
			List<object> stages = MasterData.List(masters.Get("stages").GetValueOrDefault(age.ToString()));
			if (age == u.MyAge && stages.Count > 0 && MasterData.Long(MasterData.Dict(stages[0])["stageId"]) == stageId) return true;
			foreach (KeyValuePair<string, object> s in masters.Get("quests"))
			{
				foreach (object q in MasterData.List(MasterData.Dict(s.Value).GetValueOrDefault("list0")))
				{
					Dictionary<string, object> quest = MasterData.Dict(q);
					if (MasterData.Long(quest["nextStageId"]) == stageId && u.ClearedQuests.Contains((int)MasterData.Long(quest["id"]))) return true;
				}
			}
			return false;
		}

		// {age, stageId, version, afterOrder, checkQuestId}: one stage's quests by difficulty (list0..2). A quest link's
		// checkQuestId asks for the stage holding that quest; stage 0 asks for the era's last open stage.
		void QuestList(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			int age = (int)MasterData.Long(param.GetValueOrDefault("age"));
			long stageId = MasterData.Long(param.GetValueOrDefault("stageId"));
			long checkQuestId = MasterData.Long(param.GetValueOrDefault("checkQuestId"));
			foreach (KeyValuePair<string, object> s in checkQuestId > 0 ? masters.Get("quests") : new Dictionary<string, object>())
			{
				for (int d = 0; d < 3; d++)
				{
					if (MasterData.List(MasterData.Dict(s.Value).GetValueOrDefault("list" + d)).Exists(q => MasterData.Long(MasterData.Dict(q)["id"]) == checkQuestId))
					{
						stageId = long.Parse(s.Key);
					}
				}
			}
			if (stageId == 0)
			{
				foreach (object o in MasterData.List(masters.Get("stages").GetValueOrDefault(age.ToString())))
				{
					long id = MasterData.Long(MasterData.Dict(o)["stageId"]);
					if (stageId == 0 || StageUnlocked(u, age, id)) stageId = id;
				}
			}
			Dictionary<string, object> p = MasterData.Dict(masters.Get("quests").GetValueOrDefault(stageId.ToString()));
			if (p.Count == 0)
			{
				Section(reply, operate, Error("a003-0001", "This stage is not known."));
				return;
			}
			bool open = StageUnlocked(u, (int)MasterData.Long(p["age"]), stageId);
			for (int d = 0; d < 3; d++)
			{
				SetQuestStates(u, MasterData.List(p.GetValueOrDefault("list" + d)), open);
			}
			p["stageId"] = stageId;
			p["unlockOrder"] = 0L;
			Section(reply, operate, p);
		}

		// In an open stage: cleared quests are shown cleared (3), the first one not cleared is new (2), the rest hidden (0).
		static void SetQuestStates(User u, List<object> quests, bool open)
		{
			bool next = open;
			foreach (object o in quests)
			{
				Dictionary<string, object> q = MasterData.Dict(o);
				long state = 0;
				if (open && u.ClearedQuests.Contains((int)MasterData.Long(q["id"]))) state = 3;
				else if (next)
				{
					state = 2;
					next = false;
				}
				q["state"] = state;
				q["IsGestClear"] = 0L;
			}
		}

		// {fSkip, fEvent, questId}: a story quest read (or skipped) is cleared, so the quest after it opens.
		void StoryAlreadyRead(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			int questId = (int)MasterData.Long(param.GetValueOrDefault("questId"));
			long fEvent = MasterData.Long(param.GetValueOrDefault("fEvent"));
			if (!u.ClearedQuests.Contains(questId)) u.ClearedQuests.Add(questId);
			Dictionary<string, object> stages = masters.Get("stages");
			Section(reply, operate, new Dictionary<string, object> {
				{ "fEvent", fEvent }, { "questId", (long)questId }, { "eventId", 0L }, { "carryItemNow", (long)u.Items.Count },
				{ "coopUnLock", (long)u.CoopUnLock }, { "pvpUnLock", (long)u.PvpUnLock }, { "gvgUnLock", 0L },
				{ "fTimeTravel", MasterData.Long(stages.GetValueOrDefault("fTimeTravel")) },
				{ "fLastAgeUnveil", MasterData.Long(stages.GetValueOrDefault("fLastAgeUnveil")) } });
		}

		// The events running now (events.json, between startDate and endDate) with the seconds left.
		void EventList(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			List<object> list = new List<object>();
			DateTime now = DateTime.Now;
			foreach (object o in MasterData.List(masters.Get("events").GetValueOrDefault("list")))
			{
				Dictionary<string, object> e = MasterData.Dict(o);
				DateTime start = DateTime.ParseExact((string)e["startDate"], "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
				DateTime end = DateTime.ParseExact((string)e["endDate"], "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
				if (now < start || now >= end) continue;
				e["leftTime"] = (long)(end - now).TotalSeconds;
				foreach (string d in new[] { "normal", "hard", "extreme" })
				{
					SetQuestStates(req.User, MasterData.List(e.GetValueOrDefault(d)), true);
				}
				list.Add(e);
			}
			Section(reply, operate, new Dictionary<string, object> { { "list", list } });
		}
	}
}
