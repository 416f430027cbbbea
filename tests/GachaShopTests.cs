using System.IO;
using System.Text.Json;
using Xunit;

// Home GachaShop → gachaUpdate → SceneGacha / ScreenGacha; a draw button → the final confirm → gachaSend → SceneGachaResult,
// paid from the server's stored rubies.
public class GachaShopTests
{
	[Fact]
	public void GachaDrawPaysAndShowsTheItems()
	{
		Play.InTempDir("gacha", dir =>
		{
			Play.AtHome(dir);
			int itemsBefore = Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Items").GetArrayLength();

			// The gacha list from gacha.json: its name, its two buttons (5 rubies, 300 gold) and the user's 50 rubies.
			string gacha = Play.TapUntil("GachaShop", s => s.StartsWith("scene SceneGacha  screen ScreenGacha") && s.Contains("WallGachaID_1"), 1200);
			Assert.Contains("Label \"Standard Draw\"", gacha);
			Assert.Contains("Label \"Draw 1\"", gacha);
			Assert.Contains("Num \"300\"", gacha);
			Assert.Contains("Num \"50\"", gacha);

			// The one-ruby-draw button opens the final confirm with the price and the rubies held; buying sends the draw.
			string confirm = Play.TapUntil("Button_0_1", s => s.Contains("Before \"50\""), 300);
			Assert.Contains("Number \"5\"", confirm);
			// The result and its animation (a weapon's unit plays its idle clip, a costume its model) log no exception.
			TextWriter stderr = System.Console.Error;
			StringWriter log = new StringWriter();
			System.Console.SetError(TextWriter.Synchronized(log));
			string result;
			try
			{
				result = Play.TapUntil("PurchaseButton", s => s.StartsWith("scene SceneGachaResult  screen ScreenGachaResult"), 1200);
				// A tap on the waiting draw plays the opening, then the drawn item's model and animation.
				Play.StepUntil(s => s.Contains(" Input [button]"), 600);
				Play.Tap("Input", 600);
			}
			finally
			{
				System.Console.SetError(stderr);
			}
			Assert.StartsWith("scene SceneGachaResult  screen ScreenGachaResult", result);
			Assert.DoesNotContain("[Exception]", log.ToString());

			// The server took the price and carried the drawn item; the game holds the new balance and the item.
			Assert.Equal(45, StaticGameVarbs.PlayerUserStatus.Ruby);
			Assert.Single(StaticGameVarbs.GachaResultList);
			ItemData drawn = StaticGameVarbs.GachaResultList[0];
			JsonElement user = Play.ServerUser(dir, PlayerPreference.WoSID);
			Assert.Equal(45, user.GetProperty("FreeRuby").GetInt32());
			JsonElement items = user.GetProperty("Items");
			Assert.Equal(itemsBefore + 1, items.GetArrayLength());
			JsonElement last = items[items.GetArrayLength() - 1];
			Assert.Equal(drawn.Id, last.GetProperty("Id").GetInt32());
			Assert.Equal(drawn.CarryId, last.GetProperty("CarryId").GetInt32());
			Assert.Equal((int)drawn.Type, last.GetProperty("TypeId").GetInt32());
		});
	}

	[Fact]
	public void ShopBuyPaysGoldAndCarriesTheItem()
	{
		Play.InTempDir("shop", dir =>
		{
			Play.AtHome(dir);

			// The gacha's toShop opens the shop.
			Play.TapUntil("GachaShop", s => s.StartsWith("scene SceneGacha  screen ScreenGacha"), 1200);
			string shop = Play.TapUntil("toShop", s => s.StartsWith("scene SceneShop  screen ScreenShop") && s.Contains("Label \"Leather Armor\""), 1200);
			Assert.Contains("Label \"Iron Sword\"", shop);
			int goldBefore = StaticGameVarbs.PlayerUserStatus.Gold;
			int itemsBefore = Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Items").GetArrayLength();

			// The first lineup (Iron Sword, 500 gold): pay with gold, confirm; the shop reports the purchase.
			Play.Tap("ShopLineupUI", 30);
			Play.Tap("GoldButton", 30);
			string bought = Play.TapUntil("FinalConfirmAll/PurchaseButton", s => s.Contains("Text \"txt_shop_0036\""), 300);
			Assert.Contains("Text \"txt_shop_0036\"", bought);
			Assert.Equal("Iron Sword", StaticGameVarbs.ShopBuyFinishInfo.SingleProductData.Name);
			Assert.Equal(goldBefore - 500, StaticGameVarbs.PlayerUserStatus.Gold);
			JsonElement user = Play.ServerUser(dir, PlayerPreference.WoSID);
			Assert.Equal(goldBefore - 500, user.GetProperty("Gold").GetInt32());
			JsonElement items = user.GetProperty("Items");
			Assert.Equal(itemsBefore + 1, items.GetArrayLength());
			Assert.Equal(1001, items[items.GetArrayLength() - 1].GetProperty("Id").GetInt32());
		});
	}
}
