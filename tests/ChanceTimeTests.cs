using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Chance time: every second reinforce gives the right (enhancementSend's count, chanceTime.json's grantEvery; a lost
// battle's is counted the same way). The reinforce result leads to the chance time; relaunched, the home asks to resume
// it: OK opens it, NO ends it (endChanceTime) and goes home; the next right's chance draw plays its result and goes home,
// the right used up.
public class ChanceTimeTests
{
	const string ChanceTime = "scene SceneChanceTime  screen ScreenChanceTime";

	// Reinforces the first character's weapon with one material (from the home, or again from the last result), to the
	// result once it takes taps.
	static string Reinforce(int baseId, int stone, bool again)
	{
		if (again)
		{
			Play.TapUntil("ReinforceWeaponResult/DetailUI/LeftButton", s => s.StartsWith("scene SceneEquipment  screen ScreenEquipment") && s.Contains("EvolutionItem [button]"), 900);
			Player.Step(30);
			Play.TapUntil("Reinforce", s => s.StartsWith("scene SceneItemList  screen ScreenItemList"), 900);
		}
		else
		{
			EquipmentTests.Open("Reinforce", "scene SceneItemList  screen ScreenItemList");
		}
		Play.StepUntil(s => s.Contains("IconAll_Weapon_" + baseId), 900);
		Play.TapUntil(EquipmentTests.IconButton("Weapon", baseId), s => s.Contains("DetailUI"), 300);
		Play.TapUntil("DetailUI/RightButton", s => s.StartsWith("scene SceneReinforce  screen ScreenReinforce") && s.Contains("Button_Reinforce"), 900);
		Player.Step(30);
		// The materials list puts the worn items first until its toggle is tapped (the toggle is kept).
		if (!Play.TapUntil("MaterialWindowAll", s => s.StartsWith("scene SceneItemList  screen ScreenItemList") && s.Contains("ReinforceMaterialReinforce"), 900).Contains("IconAll_Weapon_" + stone + "\n"))
		{
			Play.TapUntil("ToggleButton", s => s.Contains("IconAll_Weapon_" + stone + "\n"), 300);
		}
		Play.Tap(EquipmentTests.IconButton("Weapon", stone), 30);
		Play.TapUntil("ReinforceMaterialReinforce", s => s.StartsWith("scene SceneReinforce  screen ScreenReinforce"), 900);
		Player.Step(30);
		// The result's buttons take taps once its EXP has counted up (its explanation changes).
		return Play.TapUntil("Button_Reinforce", s => s.Contains("ReinforceWeaponResult") && s.Contains("\"txt_reinforce_0012\""), 1200);
	}

	// Relaunched, the home asks to resume the chance time the user holds; its OK opens it (chanceTimeInfo).
	static void ResumeFromTheHome(string dir)
	{
		Player.Stop();
		Play.AtTitle(dir);
		Player.Step(60);
		string prompt = Play.TapUntil("TapToStartButton", s => s.StartsWith(Play.Home) && s.Contains("\"ChanceTime_Home_Message_0002\""), 3000);
		Assert.Contains("\"ChanceTime_Home_Message_0002\"", prompt);
		Play.TapUntil("SingleBtnAll/Btn_1", s => s.StartsWith(ChanceTime) && s.Contains("PlayGachaButton [button]"), 900);
		Assert.True(StaticGameVarbs.ChanceTime.IsResume);
		Player.Step(60);
	}

	static int Right(string dir)
	{
		return Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("ChanceTimeRight").GetInt32();
	}

	[Fact]
	public void EverySecondReinforceGivesAChanceTimeThatTheHomeResumes()
	{
		Play.InTempDir("chancetime", dir =>
		{
			Play.AtHome(dir);
			JsonElement user = Play.ServerUser(dir, PlayerPreference.WoSID);
			JsonElement[] items = user.GetProperty("Items").EnumerateArray().ToArray();
			int baseId = items.First(i => i.GetProperty("TypeId").GetInt32() == 0 && i.GetProperty("Equip").GetInt32() == 1).GetProperty("CarryId").GetInt32();
			int[] materials = items.Where(i => i.GetProperty("Id").GetInt32() == 1004).Concat(items.Where(i => i.GetProperty("Lv").GetInt32() == 20))
				.Select(i => i.GetProperty("CarryId").GetInt32()).ToArray();

			// The first reinforce gives nothing; the second gives the right, and its result leads to the chance time.
			Assert.Contains("\"txt_reinforce_0008\"", Reinforce(baseId, materials[0], false));
			Assert.Contains("\"txt_reinforce_0018\"", Reinforce(baseId, materials[1], true));
			Assert.Equal(1, Right(dir));
			Assert.StartsWith(ChanceTime, Play.TapUntil("ReinforceWeaponResult/DetailUI/LeftButton", s => s.StartsWith(ChanceTime), 900));

			// Relaunched: the home's prompt, OK, and NO ends the chance time (endChanceTime) and goes home.
			ResumeFromTheHome(dir);
			Play.TapUntil("ContentsAll/NoButton", s => s.StartsWith(Play.Home), 1200);
			Assert.Equal(0, Right(dir));
			Assert.Null(StaticGameVarbs.ChanceTime);
			SceneHome home = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			Play.StepUntil(s => home.HomeShowProcess == SceneHome.ShowProcess.Completed, 600);

			// Two reinforces more give the right again; relaunched, OK, and the chance draw (3 rubies) plays its result,
			// then goes home with the right used up.
			Reinforce(baseId, materials[2], false);
			Reinforce(baseId, materials[3], true);
			Assert.Equal(1, Right(dir));
			ResumeFromTheHome(dir);
			int ruby = StaticGameVarbs.PlayerUserStatus.Ruby;
			Play.TapUntil("PlayGachaButton", s => s.Contains("Before \"" + ruby + "\""), 300);
			Play.TapUntil("PurchaseButton", s => s.StartsWith("scene SceneGachaResult  screen ScreenGachaResult"), 1200);
			Play.StepUntil(s => s.Contains(" Input [button]"), 600);
			Play.Tap("Input", 600);
			Assert.Equal(ruby - 3, StaticGameVarbs.PlayerUserStatus.Ruby);
			Assert.Equal(0, Right(dir));
			Assert.StartsWith(Play.Home, Play.TapUntil("CloseButtom", s => s.StartsWith(Play.Home), 1200));
			Assert.Null(StaticGameVarbs.ChanceTime);
		});
	}
}
