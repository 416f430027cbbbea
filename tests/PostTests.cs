using System;
using System.IO;
using System.Text.Json;
using Xunit;

// The mailbox from the home: Post (updatePost) opens ScenePost with the new user's welcome gifts (ruby, gold, a weapon);
// receiving one and then the rest (postChangeMailState) takes them off the list and gives their rewards; the history tab
// pages back through them (updatePost, received only).
public class PostTests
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

	// The part of the screen between two lines that start a window (the post box, the history, …).
	static string Part(string screen, string from, string to)
	{
		int a = screen.IndexOf(from);
		int b = screen.IndexOf(to, a + 1);
		return a < 0 ? "" : screen.Substring(a, (b < 0 ? screen.Length : b) - a);
	}

	// The shown list (the post box or the history: the other one is hidden).
	static string Lists(string screen)
	{
		return Part(screen, "AnchorPost\n", "AnchorUserData");
	}

	[Fact]
	public void ReceiveGiftsFromTheMailbox()
	{
		string dir = Path.Combine(Path.GetTempPath(), "post-" + Guid.NewGuid().ToString("N"));
		Player.Start(new Player.Options { DataDir = dir });
		try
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

			// The mailbox holds the three welcome gifts; the user has 50 rubies.
			Assert.StartsWith("tapped", Player.Tap("Post"));
			string post = StepUntil(s => s.StartsWith("scene ScenePost  screen ScreenPost") && s.Contains("TitleText"), 60);
			string box = Lists(post);
			Assert.Contains("TitleText \"Welcome\"", box);
			Assert.Contains("TitleText \"Starter gold\"", box);
			Assert.Contains("TitleText \"A weapon for the road\"", box);
			Assert.Contains("Num \"50\"", Part(post, "UserRubyAll", "UserCoinAll"));
			string users = Path.Combine(dir, "serverdata", "users.json");
			int rubyBefore = ServerUser(users).GetProperty("FreeRuby").GetInt32();
			int goldBefore = ServerUser(users).GetProperty("Gold").GetInt32();

			// Open the first (100 rubies) and receive it: it leaves the list and the rubies count up to 150.
			Assert.StartsWith("tapped", Player.Tap("MailButton"));
			Player.Step(30);
			Assert.Contains("Title \"Welcome\"", Part(Player.Screen(), "AnchorPostFront", "RecieveMessageAll"));
			Assert.StartsWith("tapped", Player.Tap("ReceiveButton"));
			string one = StepUntil(s => s.Contains("Num \"150\""), 10);
			Assert.DoesNotContain("\"Welcome\"", Lists(one));
			Assert.Contains("Num \"150\"", Part(one, "UserRubyAll", "UserCoinAll"));
			Assert.StartsWith("tapped", Player.Tap("OKButton"));
			Player.Step(30);

			// Receive the rest at once: the list empties, the gold arrives.
			Assert.StartsWith("tapped", Player.Tap("AllReceiveButton"));
			string all = StepUntil(s => !Lists(s).Contains("TitleText"), 10);
			Assert.DoesNotContain("TitleText", Lists(all));
			Assert.Equal(6000, StaticGameVarbs.PlayerUserStatus.Gold);
			Assert.StartsWith("tapped", Player.Tap("OKButton"));
			Player.Step(30);

			// Back home and in again: the server now sends no gifts and a history of three, its first page two long;
			// the previous-page button reads the older one (updatePost, received only).
			Assert.StartsWith("tapped", Player.Tap("UIButton_Back"));
			StepUntil(s => s.StartsWith("scene SceneHome  screen ScreenHome") && Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver, 40);
			Assert.StartsWith("tapped", Player.Tap("Post"));
			string again = StepUntil(s => s.StartsWith("scene ScenePost  screen ScreenPost") && Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver, 60);
			Assert.StartsWith("scene ScenePost  screen ScreenPost", again);
			Assert.DoesNotContain("TitleText", Lists(again));
			Assert.StartsWith("tapped", Player.Tap("ReceiveOFFAll"));
			string page = StepUntil(s => Lists(s).Contains("MailTabOFFAll"), 10);
			Assert.Equal(2, Count(Lists(page), "TitleText"));
			Assert.StartsWith("tapped", Player.Tap("PrevButton"));
			string history = StepUntil(s => Count(Lists(s), "TitleText") == 3, 10);
			Assert.Equal(3, Count(Lists(history), "TitleText"));
			Assert.Contains("TitleText \"Welcome\"", Lists(history));

			// The server's user got the rewards (100 rubies, 5000 gold and the weapon 1002) and keeps every gift as received.
			JsonElement user = ServerUser(users);
			Assert.Equal(rubyBefore + 100, user.GetProperty("FreeRuby").GetInt32());
			Assert.Equal(goldBefore + 5000, user.GetProperty("Gold").GetInt32());
			Assert.Contains(user.GetProperty("Items").EnumerateArray(), it => it.GetProperty("Id").GetInt32() == 1002);
			Assert.All(user.GetProperty("Mails").EnumerateArray(), m => Assert.Equal(2, m.GetProperty("State").GetInt32()));
		}
		finally
		{
			Player.Stop();
			Directory.Delete(dir, true);
		}
	}

	// The one user the game server keeps (it saves after every request).
	static JsonElement ServerUser(string file)
	{
		return JsonDocument.Parse(File.ReadAllText(file)).RootElement[0].Clone();
	}

	static int Count(string text, string word)
	{
		int n = 0;
		for (int i = text.IndexOf(word); i >= 0; i = text.IndexOf(word, i + 1)) n++;
		return n;
	}
}
