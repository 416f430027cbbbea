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

		// Each of the user's characters from characters.json, its base status and skills from characterStatus.json, the
		// weapon and costume it wears (EquipApi.cs) and its weapon's unit.
		void CharacterDetails(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			Dictionary<string, object> status = masters.Get("characterStatus");
			Dictionary<string, object> charas = masters.Get("characters");
			Dictionary<string, object> units = MasterData.Dict(masters.Get("unitMasterList").GetValueOrDefault("list"));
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
				Dictionary<string, object> weapon = ItemDetail(Worn(u, id, 0));
				characters.Add(new Dictionary<string, object> {
					{ "chara", chara },
					{ "unit", MasterData.Dict(units.GetValueOrDefault(MasterData.Long(weapon.GetValueOrDefault("unitId", c["unitId"])).ToString())) },
					{ "weapon", weapon },
					{ "costume", ItemDetail(Worn(u, id, 1)) },
					{ "skill", new Dictionary<string, object> { { "id", (long)skillId }, { "unlockSkillIds", unlock } } } });
			}
			Section(reply, operate, new Dictionary<string, object> { { "bgId", status["bgId"] }, { "characters", characters } });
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
