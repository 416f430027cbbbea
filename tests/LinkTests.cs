using System;
using Xunit;

// The home's banners (serviceStatus homeBanners), one a link code: each tap goes through LinkCommander to its screen
// (the gacha, the shop, the ruby store and its own banner, a quest's stage, the running event, the reinforce and evolution
// lists), then back home; the News and Support
// commands open the news view and the support dialog over the home.
public class LinkTests
{
	const string ItemList = "scene SceneItemList  screen ScreenItemList";

	[Fact]
	public void EachHomeBannerOpensItsScreen()
	{
		Play.InTempDir("links", dir =>
		{
			// The era the player chose in the tutorial, with the game's own request: the past, whose first stage holds quest 10101.
			Play.AtHome(dir, AgeType.Past);

			Follow("bannerBtn_0", "scene SceneGacha  screen ScreenGacha", "\"Standard Draw\"", "BackAll/UIButton_Back");
			Follow("bannerBtn_1", "scene SceneShop  screen ScreenShop", "", "BackAll/UIButton_Back");
			// The ruby store's own banner (rubyShopBanner) links to the gacha; back to the store, then home.
			Assert.StartsWith("scene SceneRuby", Play.TapUntil("bannerBtn_2", s => s.StartsWith("scene SceneRuby  screen ScreenRuby"), 900));
			Player.Step(100);
			Assert.StartsWith("scene SceneGacha", Play.TapUntil("WindowAll/BannerTexture", s => s.StartsWith("scene SceneGacha  screen ScreenGacha"), 900));
			Player.Step(100);
			Follow("BackAll/UIButton_Back", "scene SceneRuby  screen ScreenRuby", "StaminaHealButton", "BackAll/UIButton_Back");
			Follow("bannerBtn_3", "scene SceneSelectStage  screen ScreenSelectStage", "Title \"Setting Out\"", "BackButtonAll/Home");
			Assert.Equal(101, StaticGameVarbs.SelectStageData.StageId);
			Follow("bannerBtn_4", "scene SceneSelectStage  screen ScreenSelectStage", "TitleText \"Harvest Festival\"", "BackButtonAll/Home");
			// Reinforce and Evolution: the item list to choose from (enhancementItems, evoCarryItems), back through the
			// equipment menu.
			foreach (string banner in new[] { "bannerBtn_5", "bannerBtn_6" })
			{
				Assert.Contains("IconAll_Weapon_", Play.TapUntil(banner, s => s.StartsWith(ItemList) && s.Contains("IconAll_Weapon_"), 900));
				Assert.Equal(banner == "bannerBtn_5" ? ItemListType.SelectBase : ItemListType.SelectEvolution, StaticGameVarbs.ItListType);
				Player.Step(100);
				Follow("BackButtonAll/UIButton", "scene SceneEquipment  screen ScreenEquipment", "", "UIButton_Back");
			}

			Assert.Contains("WebViewControlUI", Play.TapUntil("bannerBtn_7", s => s.Contains("WebViewControlUI"), 300));
			Play.Tap("WebViewControlUI/BackButtonAll/UIButton_Back", 100);
			Assert.Contains("\"txt_inquiry_0001\"", Play.TapUntil("bannerBtn_8", s => s.Contains("txt_inquiry_0001"), 300));
		});
	}

	// Taps a home banner, steps until its screen shows what it should, then goes back home until it takes input.
	static void Follow(string banner, string screen, string shows, string back)
	{
		Func<string, bool> there = s => s.StartsWith(screen) && s.Contains(shows);
		Assert.True(there(Play.TapUntil(banner, there, 900)), banner + " did not open " + screen);
		Player.Step(100);
		Assert.StartsWith(Play.Home, Play.TapUntil(back, s => s.StartsWith(Play.Home) && Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver
			&& (Toolbox.Get<SceneManager>().CurrentScene as SceneHome).HomeShowProcess == SceneHome.ShowProcess.Completed, 900));
	}
}
