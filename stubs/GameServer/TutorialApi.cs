// Stand-in for the game's API server: the new-player tutorial's requests (name, era, battle skip), answered from the stored user.
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameApi
	{
		partial void RegisterTutorial()
		{
			handlers["userNameSign"] = UserNameSign;
			handlers["userAgeSelectStatus"] = UserAgeSelectStatus;
			handlers["userAgeDone"] = UserAgeDone;
			handlers["tutorialBattleSkip"] = TutorialBattleSkip;
		}

		// {firstFlg, name}: the name is kept (trimmed); an empty one is refused.
		void UserNameSign(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			string name = (param.GetValueOrDefault("name") as string ?? "").Trim();
			if (name.Length == 0)
			{
				Section(reply, operate, Error("a002-0001", "Enter a name."));
				return;
			}
			req.User.Name = name;
			Section(reply, operate, new Dictionary<string, object> { { "name", name } });
		}

		// The characters each era ("1" past, "2" present, "3" future) shows, with their equipment's models;
		// the battle skip is offered once the user has a name.
		void UserAgeSelectStatus(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> weapons = MasterData.Dict(masters.Get("weaponMasterList").GetValueOrDefault("list"));
			Dictionary<string, object> costumes = MasterData.Dict(masters.Get("costumeMasterList").GetValueOrDefault("list"));
			List<object> charas = new List<object>();
			foreach (KeyValuePair<string, object> c in masters.Get("characters"))
			{
				Dictionary<string, object> d = MasterData.Dict(c.Value);
				Dictionary<string, object> w = MasterData.Dict(weapons.GetValueOrDefault(MasterData.Long(d.GetValueOrDefault("weaponId")).ToString()));
				Dictionary<string, object> a = MasterData.Dict(costumes.GetValueOrDefault(MasterData.Long(d.GetValueOrDefault("costumeId")).ToString()));
				charas.Add(new Dictionary<string, object> { { "Id", MasterData.Long(d["Id"]) }, { "name", d["name"] }, { "modelId", d["modelId"] },
					{ "wepModelId", w.GetValueOrDefault("modelId") ?? "" }, { "cosModelId", a.GetValueOrDefault("modelId") ?? "" } });
			}
			Dictionary<string, object> p = new Dictionary<string, object> { { "enabledSkipInfo", req.User.Name.Length > 0 ? 1L : 0L } };
			for (int age = 1; age <= 3; age++)
			{
				p[age.ToString()] = charas;
			}
			Section(reply, operate, p);
		}

		// {age: 1..4}: the chosen era is kept and echoed as myAge; the tutorial's choices are over, so co-op and PvP open.
		void UserAgeDone(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			long age = MasterData.Long(param.GetValueOrDefault("age"));
			if (age < 1 || age > 4)
			{
				Section(reply, operate, Error("a002-0002", "Choose an era."));
				return;
			}
			req.User.MyAge = (int)age;
			req.User.CoopUnLock = 1;
			req.User.PvpUnLock = 1;
			Section(reply, operate, new Dictionary<string, object> { { "myAge", age } });
		}

		void TutorialBattleSkip(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Section(reply, operate, new Dictionary<string, object>());
		}
	}
}
