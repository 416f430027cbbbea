using Xunit;

// The new-player tutorial, in-process: the terms are accepted, a name is typed and sent (UserNameSign), the battles
// are skipped, an era is chosen (UserAgeDone); each server answer moves Tutorial.progress on; the prologue's story
// plays in its window (the layout shipped in src/Resources) and ends (FirstUpdateHome), and the home's story ends
// with the tutorial gacha next: a free draw (the server's tutorial flag) and its result, the download offer, and the
// home with the tutorial over (End); a relaunch goes from the title to the home.
public class TutorialTests
{
	[Fact]
	public void FirstLaunchPlaysTheTutorialToTheHomeAndARelaunchGoesHome()
	{
		Play.InTempDir("tutorial", dir =>
		{
			Play.Start(dir);
			Reach(Play.Title);
			// The title takes taps once its intro has played.
			Player.Step(60);
			Play.Tap("TapToStartButton");
			Reach("scene SceneAgreement  screen ScreenTermsOfService");
			Play.Tap("AgreeButton");
			Reach("scene SceneInputName  screen ScreenInputName");
			Assert.Equal(Tutorial.Progress.InputName, Tutorial.progress);
			Play.Tap("NameSpace/Root/Label", 2);
			Assert.StartsWith("typed", Player.TypeText("NameSpace/Root/Label", "Alice"));
			Player.Step(5);
			Play.Tap("NameEntryAll/ConfirmButton");
			Reach("scene SceneTutorial  screen ScreenTutorial");
			// The name's reply sets NameDone; the tutorial menu moves it on to the first battle.
			Assert.Equal(Tutorial.Progress.BattleBasic, Tutorial.progress);
			Assert.Equal("Alice", StaticGameVarbs.PlayerUserStatus.Name);
			// Skip the battles (BattleTutorialSkip), take the era the grid starts on (UserAgeDone), on to the prologue.
			Play.Tap("WindowAll/LeftButton", 100);
			Play.Tap("DoubleBtnAll/Btn_2");
			Reach("scene SceneSelectAge  screen ScreenSelectAge");
			Play.Tap("FrontPartsAll/ConfirmButton", 100);
			Play.Tap("BaseAll/YesButton");
			Reach("scene ScenePrologue");
			Assert.Equal(AgeType.Past, PlayerPreference.SelectedAge);
			// The prologue's story ends, FirstUpdateHome is answered, and the home plays its story.
			Reach(Play.Home);
			Play.StepUntil(s => Tutorial.progress == Tutorial.Progress.Gacha, 600, 10);
			Assert.Equal(Tutorial.Progress.Gacha, Tutorial.progress);
			// The tutorial draw: its story, then the draw button; the result, then back to the gacha's second story.
			int ruby = StaticGameVarbs.PlayerUserStatus.Ruby;
			Play.Tap("MainMenuAll/GachaShop");
			Reach("scene SceneGacha  screen ScreenGacha");
			Player.Step(500);
			Play.Tap("ButtonAll/Button_0_1");
			Reach("scene SceneGachaResult  screen ScreenGachaResult");
			Assert.Equal(Tutorial.Progress.GachaResult, Tutorial.progress);
			Assert.Equal(ruby, StaticGameVarbs.PlayerUserStatus.Ruby);
			for (int i = 0; i < 3 && Player.Tap("Input").StartsWith("tapped"); i++) Player.Step(300);
			Play.Tap("CloseButtom");
			// The download offer: download, its end, and the home.
			Assert.Contains("TutorialDownLoad001", Play.StepUntil(s => s.Contains("TutorialDownLoad001"), 1500));
			Play.Tap("DoubleBtnAll/Btn_2");
			Assert.Contains("txt_download_0006", Play.StepUntil(s => s.Contains("txt_download_0006"), 1500));
			Play.Tap("SingleBtnAll/Btn_1");
			Reach(Play.Home);
			Assert.Equal(Tutorial.Progress.End, Tutorial.progress);
			string wosid = PlayerPreference.WoSID;
			Assert.Equal(1, Play.ServerUser(dir, wosid).GetProperty("DoneGachaTutorial").GetInt32());
			Assert.Equal(ruby, Play.ServerUser(dir, wosid).GetProperty("FreeRuby").GetInt32());
			// A relaunch on the same data: the title goes to the home.
			Player.Stop();
			Play.AtTitle(dir);
			Player.Step(60);
			Assert.StartsWith(Play.Home, Play.TapUntil("TapToStartButton", s => s.StartsWith(Play.Home), 3000));
			Assert.Equal(Tutorial.Progress.End, Tutorial.progress);
		});
	}

	// Steps until the screen starts with that scene and screen (bounded), then lets it settle so it takes taps.
	static void Reach(string sceneAndScreen)
	{
		Assert.StartsWith(sceneAndScreen, Play.StepUntil(sceneAndScreen, 2000, 10));
		Player.Step(100);
	}
}
