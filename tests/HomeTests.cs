using Xunit;

// Title start to home for a player who has finished the tutorial: FirstUpdateHome → SceneLoadResource → SceneHome / ScreenHome,
// its menus, and its daily pop-ups (news, login bonus board).
public class HomeTests
{
	[Fact]
	public void TitleStartReachesTheHome()
	{
		Play.InTempDir("home", dir =>
		{
			Play.AtTitle(dir);
			// A returning player: the state the game itself saves once its tutorial is over.
			Play.ReturningPlayer();
			Player.Step(60);
			Play.Tap("TapToStartButton");

			// The home loads its bundles behind the download bar, then starts: the bar is gone and the home BGM plays.
			string home = Play.StepUntil(s => s.StartsWith(Play.Home) && !s.Contains("ProgressBarAll")
				&& Toolbox.Get<SoundManager>().CurrentBgm == "bgm_004", 3000);
			Assert.StartsWith(Play.Home, home);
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
			string board = Play.TapUntil("UIButton_Back", s => s.Contains("LoginBonusPoint\n          LoginBonus\n"), 600);
			Assert.DoesNotContain("WebViewControlUI", board);
			Assert.Contains("ExpirationDate", board);
			Assert.Equal(SceneHome.ShowProcess.LoginBonus, sceneHome.HomeShowProcess);
			string after = Play.TapUntil("OKButton", s => sceneHome.HomeShowProcess == SceneHome.ShowProcess.Completed, 600);
			Assert.Equal(SceneHome.ShowProcess.Completed, sceneHome.HomeShowProcess);
			Assert.DoesNotContain("ExpirationDate", after);
			Assert.True(Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver);
		});
	}
}
