using System;
using System.IO;
using System.Text.Json;
using Xunit;

// The steps the in-process tests share: a temp data folder, stepping until the screen shows something, the returning
// player's way from the title to the home past its daily pop-ups, and the user the game server keeps.
public static class Play
{
	public const string Title = "scene SceneTitle  screen ScreenTitle";
	public const string Home = "scene SceneHome  screen ScreenHome";

	// A new data folder path under the temp folder (the game makes it when it starts).
	public static string TempDir(string name)
	{
		return Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
	}

	// Runs test on a new temp data folder, then stops the game and deletes the folder.
	public static void InTempDir(string name, Action<string> test)
	{
		string dir = TempDir(name);
		try
		{
			test(dir);
		}
		finally
		{
			Stop(dir);
		}
	}

	// Starts the game on that data folder.
	public static void Start(string dir)
	{
		Player.Start(new Player.Options { DataDir = dir });
	}

	// Stops the game and deletes its data folder.
	public static void Stop(string dir)
	{
		Player.Stop();
		if (Directory.Exists(dir))
		{
			Directory.Delete(dir, true);
		}
	}

	// Steps (step frames at a time, at most maxFrames) until done holds for the screen; returns the last screen.
	public static string StepUntil(Func<string, bool> done, int maxFrames, int step = 30)
	{
		string screen = Player.Screen();
		for (int i = 0; i < maxFrames && !done(screen); i += step)
		{
			Player.Step(step);
			screen = Player.Screen();
		}
		return screen;
	}

	// Steps until the screen starts with want.
	public static string StepUntil(string want, int maxFrames, int step = 30)
	{
		return StepUntil(s => s.StartsWith(want), maxFrames, step);
	}

	// Starts the game on dir and steps until the title shows.
	public static void AtTitle(string dir)
	{
		Start(dir);
		Assert.StartsWith(Title, StepUntil(Title, 6000));
	}

	// Makes the player a returning one: the state the game saves once its tutorial is over.
	public static void ReturningPlayer()
	{
		PlayerPreference.FirstUser = false;
		Tutorial.progress = Tutorial.Progress.End;
	}

	// The era the player chose in the tutorial, sent with the game's own request (UserAgeDone).
	public static void ChooseEra(AgeType age)
	{
		StaticGameVarbs.SelectAgeData = age;
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UserAgeDone, string.Empty);
		Player.Step(60);
	}

	// Taps the named object (it must be there and active) once it takes taps, as a user waits while input is off for an
	// animation (at most 300 frames), then steps settleFrames frames.
	public static void Tap(string name, int settleFrames = 0)
	{
		string tapped = Player.Tap(name);
		for (int i = 0; i < 300 && tapped.StartsWith("tap did not reach"); i++)
		{
			Player.Step(1);
			tapped = Player.Tap(name);
		}
		Assert.StartsWith("tapped", tapped);
		Player.Step(settleFrames);
	}

	// Taps the named object, then steps until done holds for the screen (at most maxFrames); returns the last screen.
	public static string TapUntil(string name, Func<string, bool> done, int maxFrames)
	{
		Tap(name);
		return StepUntil(done, maxFrames);
	}

	// From the title (its intro played): start, wait for the home to load and play its BGM, close the news web view
	// and the login bonus board; returns the home once it takes input.
	public static SceneHome HomeFromTitle()
	{
		string home = TapUntil("TapToStartButton", s => s.StartsWith(Home) && !s.Contains("ProgressBarAll")
			&& Toolbox.Get<SoundManager>().CurrentBgm == "bgm_004", 3000);
		Assert.StartsWith(Home, home);
		SceneHome sceneHome = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
		TapUntil("UIButton_Back", s => s.Contains("LoginBonusPoint\n          LoginBonus\n"), 600);
		TapUntil("OKButton", s => sceneHome.HomeShowProcess == SceneHome.ShowProcess.Completed, 600);
		Assert.Equal(SceneHome.ShowProcess.Completed, sceneHome.HomeShowProcess);
		return sceneHome;
	}

	// Starts the game on dir and goes to the home as a returning player (who chose era, if given, in the tutorial), past
	// its daily pop-ups.
	public static SceneHome AtHome(string dir, AgeType? era = null)
	{
		AtTitle(dir);
		ReturningPlayer();
		if (era.HasValue)
			ChooseEra(era.Value);
		else
			Player.Step(60);
		return HomeFromTitle();
	}

	// The user record the game server stand-in keeps for this wosid (its users.json under the data folder).
	public static JsonElement ServerUser(string dir, string wosid)
	{
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "serverdata", "users.json"))))
		{
			foreach (JsonElement u in doc.RootElement.EnumerateArray())
			{
				if (u.GetProperty("WoSID").GetString() == wosid)
				{
					return u.Clone();
				}
			}
		}
		throw new Xunit.Sdk.XunitException("the server keeps no user " + wosid);
	}
}
