using System;
using System.IO;
using System.Text.Json;
using Xunit;

// The start, in-process: Boot runs through _System, the bundle index, sound and account start-up to the title,
// against the game server stand-in on loopback.
public class StartTests
{
	const string Title = "scene SceneTitle  screen ScreenTitle";

	// Steps (30 frames at a time, at most maxFrames) until the screen starts with want; returns the last screen.
	internal static string StepUntil(string want, int maxFrames)
	{
		string screen = Player.Screen();
		for (int i = 0; i < maxFrames && !screen.StartsWith(want); i += 30)
		{
			Player.Step(30);
			screen = Player.Screen();
		}
		return screen;
	}

	// The user record the game server stand-in keeps for this wosid (its users.json under the data folder).
	internal static JsonElement ServerUser(string dataDir, string wosid)
	{
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(dataDir, "serverdata", "users.json"))))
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

	// First launch: firstRun, warning, title. Second launch of the same user (same data, engine reset, servers
	// restarted on the same server data): signingRun, then the title; tapping start asks for the user and service
	// status and opens the tutorial's first scene.
	[Fact]
	public void FirstAndSecondLaunchReachTheTitleAndStartOpensTheTutorial()
	{
		string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		try
		{
			Player.Start(new Player.Options { DataDir = dir });
			Assert.StartsWith(Title, StepUntil(Title, 6000));
			string wosid = PlayerPreference.WoSID;
			Assert.NotEqual("", wosid);
			JsonElement first = ServerUser(dir, wosid);
			Assert.Equal("", first.GetProperty("LastAid").GetString());
			Assert.Equal(first.GetProperty("Token").GetString(), PlayerPreference.BfToken);
			Player.Stop();

			Player.Start(new Player.Options { DataDir = dir });
			Assert.StartsWith(Title, StepUntil(Title, 6000));
			Assert.Equal(wosid, PlayerPreference.WoSID);
			JsonElement second = ServerUser(dir, wosid);
			// The signing serial starts with the request id in hex; the reply handed out a new token and cleared the serial.
			Assert.StartsWith(((int)ReqID.SigningRun).ToString("x2"), second.GetProperty("LastAid").GetString());
			Assert.Equal(first.GetProperty("Token").GetString(), second.GetProperty("PrevToken").GetString());
			Assert.Equal(second.GetProperty("Token").GetString(), PlayerPreference.BfToken);
			Assert.Equal("", PlayerPreference.AidSerial);

			// The title takes taps once its intro has played.
			Player.Step(60);
			Assert.StartsWith("tapped", Player.Tap("TapToStartButton"));
			Assert.StartsWith("scene SceneAgreement", StepUntil("scene SceneAgreement", 3000));
		}
		finally
		{
			Player.Stop();
			Directory.Delete(dir, true);
		}
	}
}
