using System.Text.Json;
using Xunit;

// The start, in-process: Boot runs through _System, the bundle index, sound and account start-up to the title,
// against the game server stand-in on loopback.
public class StartTests
{
	// First launch: firstRun, warning, title. Second launch of the same user (same data, engine reset, servers
	// restarted on the same server data): signingRun, then the title; tapping start asks for the user and service
	// status and opens the tutorial's first scene.
	[Fact]
	public void FirstAndSecondLaunchReachTheTitleAndStartOpensTheTutorial()
	{
		Play.InTempDir("start", dir =>
		{
			Play.AtTitle(dir);
			string wosid = PlayerPreference.WoSID;
			Assert.NotEqual("", wosid);
			JsonElement first = Play.ServerUser(dir, wosid);
			Assert.Equal("", first.GetProperty("LastAid").GetString());
			Assert.Equal(first.GetProperty("Token").GetString(), PlayerPreference.BfToken);
			Player.Stop();

			Play.AtTitle(dir);
			Assert.Equal(wosid, PlayerPreference.WoSID);
			JsonElement second = Play.ServerUser(dir, wosid);
			// The signing serial starts with the request id in hex; the reply handed out a new token and cleared the serial.
			Assert.StartsWith(((int)ReqID.SigningRun).ToString("x2"), second.GetProperty("LastAid").GetString());
			Assert.Equal(first.GetProperty("Token").GetString(), second.GetProperty("PrevToken").GetString());
			Assert.Equal(second.GetProperty("Token").GetString(), PlayerPreference.BfToken);
			Assert.Equal("", PlayerPreference.AidSerial);

			// The title takes taps once its intro has played.
			Player.Step(60);
			Play.Tap("TapToStartButton");
			Assert.StartsWith("scene SceneAgreement", Play.StepUntil("scene SceneAgreement", 3000));
		});
	}
}
