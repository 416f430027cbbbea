using System;
using System.IO;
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
		string dir = Path.Combine(Path.GetTempPath(), "tutorial-" + Guid.NewGuid().ToString("N"));
		Player.Start(new Player.Options { DataDir = dir });
		try
		{
			Reach("scene SceneTitle  screen ScreenTitle");
			// The title takes taps once its intro has played.
			Player.Step(60);
			Assert.StartsWith("tapped", Player.Tap("TapToStartButton"));
			Reach("scene SceneAgreement  screen ScreenTermsOfService");
			Assert.StartsWith("tapped", Player.Tap("AgreeButton"));
			Reach("scene SceneInputName  screen ScreenInputName");
			Assert.Equal(Tutorial.Progress.InputName, Tutorial.progress);
			Assert.StartsWith("tapped", Player.Tap("NameSpace/Root/Label"));
			Player.Step(2);
			Assert.StartsWith("typed", Player.TypeText("NameSpace/Root/Label", "Alice"));
			Player.Step(5);
			Assert.StartsWith("tapped", Player.Tap("NameEntryAll/ConfirmButton"));
			Reach("scene SceneTutorial  screen ScreenTutorial");
			// The name's reply sets NameDone; the tutorial menu moves it on to the first battle.
			Assert.Equal(Tutorial.Progress.BattleBasic, Tutorial.progress);
			Assert.Equal("Alice", StaticGameVarbs.PlayerUserStatus.Name);
			// Skip the battles (BattleTutorialSkip), take the era the grid starts on (UserAgeDone), on to the prologue.
			Assert.StartsWith("tapped", Player.Tap("WindowAll/LeftButton"));
			Player.Step(100);
			Assert.StartsWith("tapped", Player.Tap("DoubleBtnAll/Btn_2"));
			Reach("scene SceneSelectAge  screen ScreenSelectAge");
			Assert.StartsWith("tapped", Player.Tap("FrontPartsAll/ConfirmButton"));
			Player.Step(100);
			Assert.StartsWith("tapped", Player.Tap("BaseAll/YesButton"));
			Reach("scene ScenePrologue");
			Assert.Equal(AgeType.Past, PlayerPreference.SelectedAge);
			// The prologue's story ends, FirstUpdateHome is answered, and the home plays its story.
			Reach("scene SceneHome  screen ScreenHome");
			for (int i = 0; i < 60 && Tutorial.progress != Tutorial.Progress.Gacha; i++)
			{
				Player.Step(10);
			}
			Assert.Equal(Tutorial.Progress.Gacha, Tutorial.progress);
		}
		finally
		{
			Player.Stop();
			Directory.Delete(dir, true);
		}
	}

	// Steps until the screen starts with that scene and screen (bounded), then lets it settle so it takes taps.
	static void Reach(string sceneAndScreen)
	{
		string screen = Player.Screen();
		for (int i = 0; i < 200 && !screen.StartsWith(sceneAndScreen); i++)
		{
			Player.Step(10);
			screen = Player.Screen();
		}
		Assert.StartsWith(sceneAndScreen, screen);
		Player.Step(100);
	}
}
