using System;
using System.IO;
using Xunit;

// Home SelectStage → stageList/questList → SceneSelectStage / ScreenSelectStage with the stages of the player's era on
// its map and the quest list of the stage; closing the list and tapping the stage asks for its quests again.
public class StageTests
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

	[Fact]
	public void SelectStageShowsTheErasStagesAndAStagesQuests()
	{
		string dir = Path.Combine(Path.GetTempPath(), "stage-" + Guid.NewGuid().ToString("N"));
		Player.Start(new Player.Options { DataDir = dir });
		try
		{
			string title = "scene SceneTitle  screen ScreenTitle";
			Assert.StartsWith(title, StepUntil(s => s.StartsWith(title), 200));
			PlayerPreference.FirstUser = false;
			Tutorial.progress = Tutorial.Progress.End;
			// The era the player chose in the tutorial, with the game's own request: the present.
			StaticGameVarbs.SelectAgeData = AgeType.Present;
			Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UserAgeDone, string.Empty);
			Player.Step(60);
			Assert.Equal(AgeType.Present, PlayerPreference.SelectedAge);
			Assert.StartsWith("tapped", Player.Tap("TapToStartButton"));
			StepUntil(s => s.StartsWith("scene SceneHome  screen ScreenHome") && s.Contains("WebViewControlUI"), 100);
			Assert.StartsWith("tapped", Player.Tap("UIButton_Back"));
			StepUntil(s => s.Contains("OKButton"), 20);
			Assert.StartsWith("tapped", Player.Tap("OKButton"));
			SceneHome sceneHome = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			StepUntil(s => sceneHome.HomeShowProcess == SceneHome.ShowProcess.Completed, 20);

			// SelectStage: the present's map with its first stage open and the next one locked (no name), and the open
			// stage's quests: its prologue new, the rest hidden.
			Assert.StartsWith("tapped", Player.Tap("SelectStage"));
			string stage = StepUntil(s => s.StartsWith("scene SceneSelectStage  screen ScreenSelectStage") && s.Contains("Title \"Arrival\"")
				&& UnityEngine.Object.FindObjectOfType<QuestAllUI>().NowPopupState == QuestAllUI.PopupState.Open, 40);
			Assert.StartsWith("scene SceneSelectStage  screen ScreenSelectStage", stage);
			Assert.Contains("MapAll [button]\n          Present\n            StageAll\n              Point1\n                Stage_1 [button]", stage);
			Assert.Contains("Label \"Old Town\"", stage);
			Assert.DoesNotContain("Harbour", stage);
			Assert.DoesNotContain("Green Plains", stage);
			Assert.Contains("TitleText \"Old Town\"", stage);
			Assert.Contains("NecessaryCondition \"???\"", stage);
			Assert.Equal(201, StaticGameVarbs.SelectStageData.StageId);
			Assert.Equal(4, QuestListMaster.GetQuestList(201)[QuestDifficulty.Normal].Count);
			QuestAllUI quests = UnityEngine.Object.FindObjectOfType<QuestAllUI>();
			Assert.Equal(QuestAllUI.PopupState.Open, quests.NowPopupState);

			// Close the quest list, then tap the stage on the map: its quests come again and the list opens.
			Assert.StartsWith("tapped", Player.Tap("Close"));
			StepUntil(s => quests.NowPopupState == QuestAllUI.PopupState.Close && Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver, 10);
			Assert.Equal(QuestAllUI.PopupState.Close, quests.NowPopupState);
			Assert.StartsWith("tapped", Player.Tap("Stage_1"));
			string again = StepUntil(s => quests.NowPopupState == QuestAllUI.PopupState.Open, 20);
			Assert.Equal(QuestAllUI.PopupState.Open, quests.NowPopupState);
			Assert.Contains("Title \"Arrival\"", again);
		}
		finally
		{
			Player.Stop();
			Directory.Delete(dir, true);
		}
	}
}
