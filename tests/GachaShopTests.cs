using System;
using System.IO;
using System.Text.Json;
using Xunit;

// Home GachaShop → gachaUpdate → SceneGacha / ScreenGacha; a draw button → the final confirm → gachaSend → SceneGachaResult,
// paid from the server's stored rubies.
public class GachaShopTests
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

	static JsonElement ServerUser(string dir)
	{
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "serverdata", "users.json"))))
		{
			return doc.RootElement[0].Clone();
		}
	}

	[Fact]
	public void GachaDrawPaysAndShowsTheItems()
	{
		string dir = Path.Combine(Path.GetTempPath(), "gacha-" + Guid.NewGuid().ToString("N"));
		Player.Start(new Player.Options { DataDir = dir });
		try
		{
			string title = "scene SceneTitle  screen ScreenTitle";
			Assert.StartsWith(title, StepUntil(s => s.StartsWith(title), 200));
			PlayerPreference.FirstUser = false;
			Tutorial.progress = Tutorial.Progress.End;
			Player.Step(60);
			Assert.StartsWith("tapped", Player.Tap("TapToStartButton"));
			StepUntil(s => s.StartsWith("scene SceneHome  screen ScreenHome") && s.Contains("WebViewControlUI"), 100);
			Assert.StartsWith("tapped", Player.Tap("UIButton_Back"));
			StepUntil(s => s.Contains("OKButton"), 20);
			Assert.StartsWith("tapped", Player.Tap("OKButton"));
			SceneHome sceneHome = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			StepUntil(s => sceneHome.HomeShowProcess == SceneHome.ShowProcess.Completed, 20);
			int itemsBefore = ServerUser(dir).GetProperty("Items").GetArrayLength();

			// The gacha list from gacha.json: its name, its two buttons (5 rubies, 300 gold) and the user's 50 rubies.
			Assert.StartsWith("tapped", Player.Tap("GachaShop"));
			string gacha = StepUntil(s => s.StartsWith("scene SceneGacha  screen ScreenGacha") && s.Contains("WallGachaID_1"), 40);
			Assert.Contains("Label \"Standard Draw\"", gacha);
			Assert.Contains("Label \"Draw 1\"", gacha);
			Assert.Contains("Num \"300\"", gacha);
			Assert.Contains("Num \"50\"", gacha);

			// The one-ruby-draw button opens the final confirm with the price and the rubies held; buying sends the draw.
			Assert.StartsWith("tapped", Player.Tap("Button_0_1"));
			string confirm = StepUntil(s => s.Contains("Before \"50\""), 10);
			Assert.Contains("Number \"5\"", confirm);
			Assert.StartsWith("tapped", Player.Tap("PurchaseButton"));
			string result = StepUntil(s => s.StartsWith("scene SceneGachaResult  screen ScreenGachaResult"), 40);
			Assert.StartsWith("scene SceneGachaResult  screen ScreenGachaResult", result);

			// The server took the price and carried the drawn item; the game holds the new balance and the item.
			Assert.Equal(45, StaticGameVarbs.PlayerUserStatus.Ruby);
			Assert.Single(StaticGameVarbs.GachaResultList);
			ItemData drawn = StaticGameVarbs.GachaResultList[0];
			JsonElement user = ServerUser(dir);
			Assert.Equal(45, user.GetProperty("FreeRuby").GetInt32());
			JsonElement items = user.GetProperty("Items");
			Assert.Equal(itemsBefore + 1, items.GetArrayLength());
			JsonElement last = items[items.GetArrayLength() - 1];
			Assert.Equal(drawn.Id, last.GetProperty("Id").GetInt32());
			Assert.Equal(drawn.CarryId, last.GetProperty("CarryId").GetInt32());
		}
		finally
		{
			Player.Stop();
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void ShopBuyPaysGoldAndCarriesTheItem()
	{
		string dir = Path.Combine(Path.GetTempPath(), "shop-" + Guid.NewGuid().ToString("N"));
		Player.Start(new Player.Options { DataDir = dir });
		try
		{
			string title = "scene SceneTitle  screen ScreenTitle";
			Assert.StartsWith(title, StepUntil(s => s.StartsWith(title), 200));
			PlayerPreference.FirstUser = false;
			Tutorial.progress = Tutorial.Progress.End;
			Player.Step(60);
			Assert.StartsWith("tapped", Player.Tap("TapToStartButton"));
			StepUntil(s => s.StartsWith("scene SceneHome  screen ScreenHome") && s.Contains("WebViewControlUI"), 100);
			Assert.StartsWith("tapped", Player.Tap("UIButton_Back"));
			StepUntil(s => s.Contains("OKButton"), 20);
			Assert.StartsWith("tapped", Player.Tap("OKButton"));
			SceneHome sceneHome = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			StepUntil(s => sceneHome.HomeShowProcess == SceneHome.ShowProcess.Completed, 20);

			// The home's GachaShop opens the shop when the shop was the last one seen.
			PlayerPreference.InGachaShopMem = true;
			Assert.StartsWith("tapped", Player.Tap("GachaShop"));
			string shop = StepUntil(s => s.StartsWith("scene SceneShop  screen ScreenShop") && s.Contains("Label \"Leather Armor\""), 40);
			Assert.Contains("Label \"Iron Sword\"", shop);
			int goldBefore = StaticGameVarbs.PlayerUserStatus.Gold;
			int itemsBefore = ServerUser(dir).GetProperty("Items").GetArrayLength();

			// The first lineup (Iron Sword, 500 gold): pay with gold, confirm; the shop reports the purchase.
			Assert.StartsWith("tapped", Player.Tap("ShopLineupUI"));
			Player.Step(30);
			Assert.StartsWith("tapped", Player.Tap("GoldButton"));
			Player.Step(30);
			Assert.StartsWith("tapped", Player.Tap("FinalConfirmAll/PurchaseButton"));
			string bought = StepUntil(s => s.Contains("Text \"txt_shop_0036\""), 10);
			Assert.Contains("Text \"txt_shop_0036\"", bought);
			Assert.Equal("Iron Sword", StaticGameVarbs.ShopBuyFinishInfo.SingleProductData.Name);
			Assert.Equal(goldBefore - 500, StaticGameVarbs.PlayerUserStatus.Gold);
			JsonElement user = ServerUser(dir);
			Assert.Equal(goldBefore - 500, user.GetProperty("Gold").GetInt32());
			JsonElement items = user.GetProperty("Items");
			Assert.Equal(itemsBefore + 1, items.GetArrayLength());
			Assert.Equal(1001, items[items.GetArrayLength() - 1].GetProperty("Id").GetInt32());
		}
		finally
		{
			Player.Stop();
			Directory.Delete(dir, true);
		}
	}
}
