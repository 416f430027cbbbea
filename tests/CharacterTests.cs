using UnityEngine;
using Xunit;

// The home's user profile and character detail.
public class CharacterTests
{
	// A press held for a second, as a finger on the castle does (its button answers a long press).
	internal static void Hold(string name)
	{
		GameObject go = GameObject.Find(name);
		Assert.NotNull(go);
		go.SendMessage("OnPress", true);
		Player.Step(60);
		go.SendMessage("OnPress", false);
	}

	// A long press on the castle asks for the user log and opens the user detail (id, login days, rank); the name
	// (empty: the tutorial was skipped) is edited there, and closing the detail signs the new name on the server.
	[Fact]
	public void CastleOpensTheUserProfile()
	{
		Play.InTempDir("chara", dir =>
		{
			Play.AtHome(dir);
			ScreenHome screenHome = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenHome;
			string userId = Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("UserId").GetString();
			Assert.False(screenHome.IsUserDetailAcitve);

			Hold("CastleAll/HitRect");
			string detail = Play.StepUntil(s => s.Contains("IDNum \"" + userId + "\""), 600);
			Assert.True(screenHome.IsUserDetailAcitve);
			Assert.Contains("IDNum \"" + userId + "\"", detail);
			Assert.Contains("LoginNum \"1\"", detail);
			Assert.Contains("Num \"Rank 1\"", detail);
			Assert.Contains("Name \"\"\n              EditButton", detail);

			Play.Tap("EditButton", 30);
			Assert.StartsWith("typed", Player.TypeText("NameAll/Name", "Rowan"));
			Player.Step(10);
			string signed = Play.TapUntil("DetailAll/Shield", s => s.Contains("Btn_1 [button]") && s.Contains("UserAll\n          Name \"Rowan\""), 600);
			Assert.False(screenHome.IsUserDetailAcitve);
			Assert.Equal("Rowan", Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Name").GetString());
			Assert.Equal("Rowan", StaticGameVarbs.PlayerUserStatus.Name);
			Assert.Contains("UserAll\n          Name \"Rowan\"", signed);
			Play.TapUntil("Btn_1", s => !Toolbox.Get<MessageBoxManager>().IsOpen, 300);
			Assert.False(Toolbox.Get<MessageBoxManager>().IsOpen);
		});
	}

	// A long press on a home character opens its detail; ChangeAll opens the skill picker, another unlocked skill and
	// Decision send setSkill: the server keeps it and input is back on.
	[Fact]
	public void HomeCharacterDetailChangesTheSkill()
	{
		Play.InTempDir("skill", dir =>
		{
			Play.AtHome(dir);
			Hold("PS_All_01/HitRect");
			Play.StepUntil("scene SceneCharacterStatus  screen ScreenCharacterStatus", 900);
			Player.Step(60);
			SceneCharacterStatus scene = Toolbox.Get<SceneManager>().CurrentScene as SceneCharacterStatus;
			CharaStatusData chara = scene.CharaDataList[scene.SelectId].Status;
			int before = chara.Skill.Id;

			string picker = Play.TapUntil("ChangeAll", s => s.Contains("Grid\n") && s.Contains("Skill_01 [button]"), 300);
			Assert.Contains("Skill_00 [button]", picker);
			Play.Tap("Skill_00", 10);
			if (scene.SelectSkillId == before)
			{
				Play.Tap("Skill_01", 10);
			}
			int chosen = scene.SelectSkillId;
			Assert.NotEqual(before, chosen);
			Play.Tap("Decision");
			Play.StepUntil(s => Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver, 300);
			Assert.True(Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver);
			Assert.Equal(chosen, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("CharaSkills").GetProperty(chara.Chara.Id.ToString()).GetInt32());
		});
	}
}
