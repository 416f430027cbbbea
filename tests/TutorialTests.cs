using Xunit;

// The new-player tutorial, in-process: the terms are accepted, a name is typed and sent (UserNameSign), the battles
// are skipped, an era is chosen (UserAgeDone); each server answer moves Tutorial.progress on; the prologue's story
// plays in its window (the layout shipped in src/Resources) and ends (FirstUpdateHome), and the home's story ends
// with the tutorial gacha next.
public class TutorialTests
{
	[Fact]
	public void AgreementNameSkipEraAndStoriesReachTheTutorialGacha()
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
		});
	}

	// Steps until the screen starts with that scene and screen (bounded), then lets it settle so it takes taps.
	static void Reach(string sceneAndScreen)
	{
		Assert.StartsWith(sceneAndScreen, Play.StepUntil(sceneAndScreen, 2000, 10));
		Player.Step(100);
	}
}
