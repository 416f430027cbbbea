using System;
using System.IO;
using System.Text.Json;
using Xunit;

// Home Mission (MissionUpdate) → SceneMission / ScreenMission: a cleared mission's reward (MissionGetReward), then a
// mission's challenge jump (LinkCommander → StageList → SceneSelectStage).
public class MissionTests
{
	static string StepUntil(Func<string, bool> done, int tries)
	{
		string screen = Player.Screen();
		for (int i = 0; i < tries && !done(screen); i++)
		{
			Player.Step(30);
			screen = Player.Screen();
		}
		return screen;
	}

	// The user as the game server keeps it (its users file in the data folder).
	static JsonElement ServerUser(string dir)
	{
		using (JsonDocument users = JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "serverdata", "users.json"))))
		{
			return users.RootElement[0].Clone();
		}
	}

	[Fact]
	public void ClearedMissionRewardIsReceived()
	{
		string dir = Path.Combine(Path.GetTempPath(), "mission-" + Guid.NewGuid().ToString("N"));
		Player.Start(new Player.Options { DataDir = dir });
		try
		{
			// To the home as a returning player, past its daily pop-ups.
			string title = "scene SceneTitle  screen ScreenTitle";
			Assert.StartsWith(title, StepUntil(s => s.StartsWith(title), 200));
			PlayerPreference.FirstUser = false;
			Tutorial.progress = Tutorial.Progress.End;
			Player.Step(60);
			Assert.StartsWith("tapped", Player.Tap("TapToStartButton"));
			StepUntil(s => s.StartsWith("scene SceneHome  screen ScreenHome") && !s.Contains("ProgressBarAll"), 100);
			SceneHome sceneHome = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			StepUntil(s => sceneHome.HomeShowProcess == SceneHome.ShowProcess.News, 20);
			Player.Tap("UIButton_Back");
			StepUntil(s => sceneHome.HomeShowProcess == SceneHome.ShowProcess.LoginBonus, 20);
			Player.Tap("OKButton");
			StepUntil(s => sceneHome.HomeShowProcess == SceneHome.ShowProcess.Completed, 20);

			// The board lists the master's missions; the login mission (third row) is cleared for a new user.
			Assert.StartsWith("tapped", Player.Tap("Mission"));
			string board = StepUntil(s => s.StartsWith("scene SceneMission  screen ScreenMission") && s.Contains("Item_3"), 40);
			Assert.Contains("TitleText \"Log in\"", board);
			Assert.Contains("UserCoinAll\n          Icon\n          Num \"1,000\"", board);
			Assert.Equal(MissionState.Clear, StaticGameVarbs.MyMissionList.NormalList.Find(m => m.Id == 3).State);

			int goldBefore = ServerUser(dir).GetProperty("Gold").GetInt32();

			// Open it and take its reward: it moves to the received tab and its 500 gold arrive.
			Assert.StartsWith("tapped", Player.Tap("Item_3"));
			Player.Step(30);
			Assert.StartsWith("tapped", Player.Tap("ReceiveButton"));
			string after = StepUntil(s => s.Contains("Num \"1,500\"") && !s.Contains("TitleText \"Log in\""), 10);
			Assert.Contains("UserCoinAll\n          Icon\n          Num \"1,500\"", after);
			Assert.DoesNotContain("TitleText \"Log in\"", after);
			MissionData got = StaticGameVarbs.MyMissionList.ReceivedList.Find(m => m.Id == 3);
			Assert.Equal(MissionState.RewardReceived, got.State);
			Assert.StartsWith("tapped", Player.Tap("ReceiveTabOFFAll"));
			Player.Step(10);
			Assert.Contains("TitleText \"Log in\"", Player.Screen());
			// The server keeps the state and the gold.
			JsonElement user = ServerUser(dir);
			Assert.Equal((int)MissionState.RewardReceived, user.GetProperty("MissionStates").GetProperty("3").GetInt32());
			Assert.Equal(goldBefore + 500, user.GetProperty("Gold").GetInt32());

			// A mission not yet achieved offers its challenge: "Clear a quest" jumps to the stage select.
			Assert.StartsWith("tapped", Player.Tap("NormalTabOFFAll"));
			Player.Step(10);
			Assert.StartsWith("tapped", Player.Tap("Item_1"));
			Player.Step(30);
			Assert.StartsWith("tapped", Player.Tap("ChallengeButton"));
			string stages = StepUntil(s => s.StartsWith("scene SceneSelectStage"), 40);
			Assert.StartsWith("scene SceneSelectStage", stages);
		}
		finally
		{
			Player.Stop();
			Directory.Delete(dir, true);
		}
	}
}
