// Stand-in for the game server's character answers: characterDetails (the user's characters with their unit, weapon, costume
// and skill) and setSkill (the skill a character takes into battle).
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameApi
	{
		partial void RegisterCharacter()
		{
			handlers["characterDetails"] = CharacterDetails;
			handlers["setSkill"] = SetSkill;
		}

		// Each of the user's characters from characters.json, its base status and skills from characterStatus.json, its unit
		// and its equipment from the master lists (a carried item of the same Id gives its level and experience).
		void CharacterDetails(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			Dictionary<string, object> status = masters.Get("characterStatus");
			Dictionary<string, object> charas = masters.Get("characters");
			Dictionary<string, object> units = MasterData.Dict(masters.Get("unitMasterList").GetValueOrDefault("list"));
			Dictionary<string, object> weapons = MasterData.Dict(masters.Get("weaponMasterList").GetValueOrDefault("list"));
			Dictionary<string, object> costumes = MasterData.Dict(masters.Get("costumeMasterList").GetValueOrDefault("list"));
			List<object> characters = new List<object>();
			foreach (int id in u.Characters)
			{
				Dictionary<string, object> c = MasterData.Dict(charas.GetValueOrDefault(id.ToString()));
				if (c.Count == 0) continue;
				Dictionary<string, object> chara = new Dictionary<string, object>(MasterData.Dict(status["base"]));
				chara["Id"] = (long)id;
				chara["name"] = c["name"];
				chara["modelId"] = c["modelId"];
				List<object> unlock = MasterData.List(MasterData.Dict(status["skills"]).GetValueOrDefault(id.ToString()));
				int skillId;
				if (!u.CharaSkills.TryGetValue(id.ToString(), out skillId)) skillId = unlock.Count > 0 ? (int)MasterData.Long(unlock[0]) : 0;
				characters.Add(new Dictionary<string, object> {
					{ "chara", chara },
					{ "unit", MasterData.Dict(units.GetValueOrDefault(MasterData.Long(c["unitId"]).ToString())) },
					{ "weapon", Carried(u, 0, MasterData.Dict(weapons.GetValueOrDefault(MasterData.Long(c["weaponId"]).ToString()))) },
					{ "costume", Carried(u, 1, MasterData.Dict(costumes.GetValueOrDefault(MasterData.Long(c["costumeId"]).ToString()))) },
					{ "skill", new Dictionary<string, object> { { "id", (long)skillId }, { "unlockSkillIds", unlock } } } });
			}
			Section(reply, operate, new Dictionary<string, object> { { "bgId", status["bgId"] }, { "characters", characters } });
		}

		// The master entry, with the level and experience of the user's first carried item of that Id.
		static Dictionary<string, object> Carried(User u, int typeId, Dictionary<string, object> master)
		{
			Dictionary<string, object> d = new Dictionary<string, object>(master);
			CarryItem it = u.Items.Find(i => i.TypeId == typeId && i.Id == MasterData.Long(master.GetValueOrDefault("Id")));
			if (it != null)
			{
				d["lv"] = (long)it.Lv;
				d["nowExp"] = (long)it.Exp;
			}
			return d;
		}

		// {charaId, skillId}: kept when the skill is one the character has unlocked.
		void SetSkill(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			long charaId = MasterData.Long(param.GetValueOrDefault("charaId"));
			long skillId = MasterData.Long(param.GetValueOrDefault("skillId"));
			List<object> unlock = MasterData.List(MasterData.Dict(masters.Get("characterStatus")["skills"]).GetValueOrDefault(charaId.ToString()));
			if (!req.User.Characters.Contains((int)charaId) || !unlock.Exists(s => MasterData.Long(s) == skillId))
			{
				Section(reply, operate, Error("a003-0001", "This skill cannot be set."));
				return;
			}
			req.User.CharaSkills[charaId.ToString()] = (int)skillId;
			Section(reply, operate, new Dictionary<string, object>());
		}
	}
}
