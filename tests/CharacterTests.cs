using System;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

// The home's user profile (J28) and character detail (J22).
public class CharacterTests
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

	// A returning player at the home with its daily pop-ups closed.
	static void ToHome()
	{
		string title = "scene SceneTitle  screen ScreenTitle";
		Assert.StartsWith(title, StepUntil(s => s.StartsWith(title), 200));
		PlayerPreference.FirstUser = false;
		Tutorial.progress = Tutorial.Progress.End;
		Player.Step(60);
		Assert.StartsWith("tapped", Player.Tap("TapToStartButton"));
		StepUntil(s => s.StartsWith("scene SceneHome  screen ScreenHome") && !s.Contains("ProgressBarAll"), 100);
		SceneHome sceneHome = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
		Assert.StartsWith("tapped", Player.Tap("UIButton_Back"));
		StepUntil(s => s.Contains("OKButton"), 20);
		Assert.StartsWith("tapped", Player.Tap("OKButton"));
		StepUntil(s => sceneHome.HomeShowProcess == SceneHome.ShowProcess.Completed, 20);
	}

	// A press held for a second, as a finger on the castle does (its button answers a long press).
	static void Hold(string name)
	{
		GameObject go = GameObject.Find(name);
		Assert.NotNull(go);
		go.SendMessage("OnPress", true);
		Player.Step(60);
		go.SendMessage("OnPress", false);
	}

	static JsonElement ServerUser(string file)
	{
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
		{
			return doc.RootElement[0].Clone();
		}
	}

	// J28: a long press on the castle asks for the user log and opens the user detail (id, login days, rank); the name
	// (empty: the tutorial was skipped) is edited there, and closing the detail signs the new name on the server.
	[Fact]
	public void CastleOpensTheUserProfile()
	{
		string dir = Path.Combine(Path.GetTempPath(), "chara-" + Guid.NewGuid().ToString("N"));
		Player.Start(new Player.Options { DataDir = dir });
		try
		{
			ToHome();
			ScreenHome screenHome = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenHome;
			string users = Path.Combine(dir, "serverdata", "users.json");
			string userId = ServerUser(users).GetProperty("UserId").GetString();
			Assert.False(screenHome.IsUserDetailAcitve);

			Hold("CastleAll/HitRect");
			string detail = StepUntil(s => s.Contains("IDNum \"" + userId + "\""), 20);
			Assert.True(screenHome.IsUserDetailAcitve);
			Assert.Contains("IDNum \"" + userId + "\"", detail);
			Assert.Contains("LoginNum \"1\"", detail);
			Assert.Contains("Num \"Rank 1\"", detail);
			Assert.Contains("Name \"\"\n              EditButton", detail);

			Assert.StartsWith("tapped", Player.Tap("EditButton"));
			Player.Step(30);
			Assert.StartsWith("typed", Player.TypeText("NameAll/Name", "Rowan"));
			Player.Step(10);
			Assert.StartsWith("tapped", Player.Tap("DetailAll/Shield"));
			string signed = StepUntil(s => s.Contains("Btn_1 [button]") && s.Contains("UserAll\n          Name \"Rowan\""), 20);
			Assert.False(screenHome.IsUserDetailAcitve);
			Assert.Equal("Rowan", ServerUser(users).GetProperty("Name").GetString());
			Assert.Equal("Rowan", StaticGameVarbs.PlayerUserStatus.Name);
			Assert.Contains("UserAll\n          Name \"Rowan\"", signed);
			Assert.StartsWith("tapped", Player.Tap("Btn_1"));
			StepUntil(s => !Toolbox.Get<MessageBoxManager>().IsOpen, 10);
			Assert.False(Toolbox.Get<MessageBoxManager>().IsOpen);
		}
		finally
		{
			Player.Stop();
			Directory.Delete(dir, true);
		}
	}
}
