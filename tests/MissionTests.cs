using System.Text.Json;
using Xunit;

// Home Mission (MissionUpdate) → SceneMission / ScreenMission: a cleared mission's reward (MissionGetReward), then a
// mission's challenge jump (LinkCommander → StageList → SceneSelectStage).
public class MissionTests
{
	[Fact]
	public void ClearedMissionRewardIsReceived()
	{
		Play.InTempDir("mission", dir =>
		{
			// To the home as a returning player, past its daily pop-ups.
			Play.AtHome(dir);

			// A menu press locks input until the next scene starts (it takes input again, as the taps below show).
			Play.Tap("Mission");
			Assert.StartsWith("tap did not reach", Player.Tap("Post"));
			// The board lists the master's missions; the login mission (third row) is cleared for a new user.
			string board = Play.StepUntil(s => s.StartsWith("scene SceneMission  screen ScreenMission") && s.Contains("Item_3"), 1200);
			Assert.Contains("TitleText \"Log in\"", board);
			Assert.Contains("UserCoinAll\n          Icon\n          Num \"1,000\"", board);
			Assert.Equal(MissionState.Clear, StaticGameVarbs.MyMissionList.NormalList.Find(m => m.Id == 3).State);

			int goldBefore = Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Gold").GetInt32();

			// Open it and take its reward: it moves to the received tab and its 500 gold arrive.
			Play.Tap("Item_3", 30);
			string after = Play.TapUntil("ReceiveButton", s => s.Contains("Num \"1,500\"") && !s.Contains("TitleText \"Log in\""), 300);
			Assert.Contains("UserCoinAll\n          Icon\n          Num \"1,500\"", after);
			Assert.DoesNotContain("TitleText \"Log in\"", after);
			MissionData got = StaticGameVarbs.MyMissionList.ReceivedList.Find(m => m.Id == 3);
			Assert.Equal(MissionState.RewardReceived, got.State);
			Play.Tap("ReceiveTabOFFAll", 10);
			Assert.Contains("TitleText \"Log in\"", Player.Screen());
			// The server keeps the state and the gold.
			JsonElement user = Play.ServerUser(dir, PlayerPreference.WoSID);
			Assert.Equal((int)MissionState.RewardReceived, user.GetProperty("MissionStates").GetProperty("3").GetInt32());
			Assert.Equal(goldBefore + 500, user.GetProperty("Gold").GetInt32());

			// A mission not yet achieved offers its challenge: "Clear a quest" jumps to the stage select.
			Play.Tap("NormalTabOFFAll", 10);
			Play.Tap("Item_1", 30);
			string stages = Play.TapUntil("ChallengeButton", s => s.StartsWith("scene SceneSelectStage"), 1200);
			Assert.StartsWith("scene SceneSelectStage", stages);
		});
	}
}
