using System.Text.Json;
using Xunit;

// The mailbox from the home: Post (updatePost) opens ScenePost with the new user's welcome gifts (ruby, gold, a weapon);
// receiving one and then the rest (postChangeMailState) takes them off the list and gives their rewards; the history tab
// pages back through them (updatePost, received only).
public class PostTests
{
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
		Play.InTempDir("post", dir =>
		{
			Play.AtHome(dir);
			// The home's Post badge counts the welcome gifts, unread.
			Assert.Contains("NewAll\n              Text \"3\"", Part(Player.Screen(), "Post [button]", "Mission [button]"));

			// The mailbox holds the three welcome gifts; the user has 50 rubies.
			string post = Play.TapUntil("Post", s => s.StartsWith("scene ScenePost  screen ScreenPost") && s.Contains("TitleText"), 1800);
			string box = Lists(post);
			Assert.Contains("TitleText \"Welcome\"", box);
			Assert.Contains("TitleText \"Starter gold\"", box);
			Assert.Contains("TitleText \"A weapon for the road\"", box);
			Assert.Contains("Num \"50\"", Part(post, "UserRubyAll", "UserCoinAll"));
			int rubyBefore = Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("FreeRuby").GetInt32();
			int goldBefore = Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Gold").GetInt32();

			// Open the first (100 rubies) and receive it: it leaves the list and the rubies count up to 150.
			Play.Tap("MailButton", 30);
			Assert.Contains("Title \"Welcome\"", Part(Player.Screen(), "AnchorPostFront", "RecieveMessageAll"));
			string one = Play.TapUntil("ReceiveButton", s => s.Contains("Num \"150\""), 300);
			Assert.DoesNotContain("\"Welcome\"", Lists(one));
			Assert.Contains("Num \"150\"", Part(one, "UserRubyAll", "UserCoinAll"));
			Play.Tap("OKButton", 30);

			// Receive the rest at once: the list empties, the gold arrives.
			string all = Play.TapUntil("AllReceiveButton", s => !Lists(s).Contains("TitleText"), 300);
			Assert.DoesNotContain("TitleText", Lists(all));
			Assert.Equal(6000, StaticGameVarbs.PlayerUserStatus.Gold);
			Play.Tap("OKButton", 30);

			// Back home and in again: the server now sends no gifts and a history of three, its first page two long;
			// the previous-page button reads the older one (updatePost, received only).
			Play.TapUntil("UIButton_Back", s => s.StartsWith(Play.Home) && Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver, 1200);
			string again = Play.TapUntil("Post", s => s.StartsWith("scene ScenePost  screen ScreenPost") && Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver, 1800);
			Assert.StartsWith("scene ScenePost  screen ScreenPost", again);
			Assert.DoesNotContain("TitleText", Lists(again));
			string page = Play.TapUntil("ReceiveOFFAll", s => Lists(s).Contains("MailTabOFFAll"), 300);
			Assert.Equal(2, Count(Lists(page), "TitleText"));
			// Its rows are filled while the history is still hidden: their texts show.
			Assert.Contains("TitleText \"Starter gold\"", Lists(page));
			Assert.DoesNotContain("ItenName_Number \"\"", Lists(page));
			string history = Play.TapUntil("PrevButton", s => Count(Lists(s), "TitleText") == 3, 300);
			Assert.Equal(3, Count(Lists(history), "TitleText"));
			Assert.Contains("TitleText \"Welcome\"", Lists(history));

			// The server's user got the rewards (100 rubies, 5000 gold and the weapon 1002) and keeps every gift as received.
			JsonElement user = Play.ServerUser(dir, PlayerPreference.WoSID);
			Assert.Equal(rubyBefore + 100, user.GetProperty("FreeRuby").GetInt32());
			Assert.Equal(goldBefore + 5000, user.GetProperty("Gold").GetInt32());
			Assert.Contains(user.GetProperty("Items").EnumerateArray(), it => it.GetProperty("Id").GetInt32() == 1002);
			Assert.All(user.GetProperty("Mails").EnumerateArray(), m => Assert.Equal(2, m.GetProperty("State").GetInt32()));
		});
	}

	static int Count(string text, string word)
	{
		int n = 0;
		for (int i = text.IndexOf(word); i >= 0; i = text.IndexOf(word, i + 1)) n++;
		return n;
	}
}
