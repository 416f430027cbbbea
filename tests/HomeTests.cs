using System;
using System.IO;
using Xunit;

// Title start to home for a player who has finished the tutorial: FirstUpdateHome → SceneLoadResource → SceneHome / ScreenHome,
// its menus, and its daily pop-ups (news, login bonus board).
public class HomeTests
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
	public void TitleStartReachesTheHome()
	{
		string dir = Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"));
		Player.Start(new Player.Options { DataDir = dir });
		try
		{
			string title = "scene SceneTitle  screen ScreenTitle";
			Assert.StartsWith(title, StepUntil(s => s.StartsWith(title), 200));
			// A returning player: the state the game itself saves once its tutorial is over.
			PlayerPreference.FirstUser = false;
			Tutorial.progress = Tutorial.Progress.End;
			Player.Step(60);
			Assert.StartsWith("tapped", Player.Tap("TapToStartButton"));

			// The home loads its bundles behind the download bar, then starts: the bar is gone and the home BGM plays.
			string home = StepUntil(s => s.StartsWith("scene SceneHome  screen ScreenHome") && !s.Contains("ProgressBarAll")
				&& Toolbox.Get<SoundManager>().CurrentBgm == "bgm_004", 100);
			Assert.StartsWith("scene SceneHome  screen ScreenHome", home);
			Assert.DoesNotContain("ProgressBarAll", home);
			Assert.Equal("bgm_004", Toolbox.Get<SoundManager>().CurrentBgm);
			// The user's data (the server's new user: 50 rubies, full stamina) and the castle.
			Assert.Contains("Num \"50\"", home);
			Assert.NotNull(StaticGameVarbs.CastleResource);
			Assert.Equal(6, StaticGameVarbs.CharacterList.Count);
			// The title's parts ended with the title.
			Assert.DoesNotContain("AnchorTitle", home);
			Assert.StartsWith("no active object", Player.Tap("TapToStartButton"));
			// The main and sub menus.
			foreach (string name in new[] { "SelectStage", "MultiSelectCharacter", "PvPSelectCharacter", "Equipment", "GachaShop", "Ruby", "Guild", "Post", "Mission", "Option", "News" })
			{
				Assert.Contains(name + " [button]", home);
			}

			// The daily pop-ups: the news web view, closed with its back button, then the login bonus board, closed with OK;
			// then the home takes input.
			SceneHome sceneHome = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			Assert.Equal(SceneHome.ShowProcess.News, sceneHome.HomeShowProcess);
			Assert.Contains("WebViewControlUI", home);
			Assert.StartsWith("tapped", Player.Tap("UIButton_Back"));
			string board = StepUntil(s => s.Contains("LoginBonusPoint\n          LoginBonus\n"), 20);
			Assert.DoesNotContain("WebViewControlUI", board);
			Assert.Contains("ExpirationDate", board);
			Assert.Equal(SceneHome.ShowProcess.LoginBonus, sceneHome.HomeShowProcess);
			Assert.StartsWith("tapped", Player.Tap("OKButton"));
			string after = StepUntil(s => sceneHome.HomeShowProcess == SceneHome.ShowProcess.Completed, 20);
			Assert.Equal(SceneHome.ShowProcess.Completed, sceneHome.HomeShowProcess);
			Assert.DoesNotContain("ExpirationDate", after);
			Assert.True(Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver);
		}
		finally
		{
			Player.Stop();
			Directory.Delete(dir, true);
		}
	}
}
