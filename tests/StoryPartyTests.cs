using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

// A story quest on the stage select: its story plays and ends, storyAlreadyRead goes to the server, and the quest after
// it opens.
public class StoryPartyTests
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

	static JsonElement ServerUser(string dir)
	{
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "serverdata", "users.json"))))
		{
			return doc.RootElement[0].Clone();
		}
	}

	[Fact]
	public void ReadingAStoryQuestOpensTheNextQuest()
	{
		string dir = Path.Combine(Path.GetTempPath(), "story-" + Guid.NewGuid().ToString("N"));
		Player.Start(new Player.Options { DataDir = dir });
		try
		{
			string title = "scene SceneTitle  screen ScreenTitle";
			Assert.StartsWith(title, StepUntil(s => s.StartsWith(title), 200));
			PlayerPreference.FirstUser = false;
			Tutorial.progress = Tutorial.Progress.End;
			StaticGameVarbs.SelectAgeData = AgeType.Present;
			Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UserAgeDone, string.Empty);
			Player.Step(60);
			Assert.StartsWith("tapped", Player.Tap("TapToStartButton"));
			StepUntil(s => s.StartsWith("scene SceneHome  screen ScreenHome") && s.Contains("WebViewControlUI"), 100);
			Assert.StartsWith("tapped", Player.Tap("UIButton_Back"));
			StepUntil(s => s.Contains("OKButton"), 20);
			Assert.StartsWith("tapped", Player.Tap("OKButton"));
			SceneHome sceneHome = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			StepUntil(s => sceneHome.HomeShowProcess == SceneHome.ShowProcess.Completed, 20);

			Assert.StartsWith("tapped", Player.Tap("SelectStage"));
			string stage = StepUntil(s => s.StartsWith("scene SceneSelectStage  screen ScreenSelectStage") && s.Contains("Title \"Arrival\"")
				&& UnityEngine.Object.FindObjectOfType<QuestAllUI>().NowPopupState == QuestAllUI.PopupState.Open, 40);
			Assert.Contains("NecessaryCondition \"???\"", stage);
			Assert.DoesNotContain("Market Street", stage);

			// The prologue quest "Arrival": its story plays, then storyAlreadyRead, and the next quest shows its name.
			Assert.StartsWith("tapped", Player.Tap("Quest_00/MenuBtn"));
			string after = StepUntil(s => s.Contains("Title \"Market Street\""), 40);
			Assert.Contains("Title \"Market Street\"", after);
			Assert.Equal(QuestState.ClearShow, QuestListMaster.GetQuestList(201)[QuestDifficulty.Normal][0].State);

			// The server kept it: the quest is among the user's cleared quests.
			Assert.Contains(20101, ServerUser(dir).GetProperty("ClearedQuests").EnumerateArray().Select(e => e.GetInt32()));
		}
		finally
		{
			Player.Stop();
			Directory.Delete(dir, true);
		}
	}
}
