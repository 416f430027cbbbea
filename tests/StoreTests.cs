using System.Text.Json;
using UnityEngine;
using Xunit;

// The ruby store, in-process from the home: the product list, from the header's "+" and the store (its purchase ends
// unpaid at the billing stand-in), the warehouse extensions and the stamina recovery, charged from the rubies the server
// keeps and kept after a relaunch;
// purchase data the server cannot verify, and an extension the user cannot pay for, get the game's error dialog; a stamina
// shortage on a quest opens the same stamina recovery.
public class StoreTests
{
	const string Ruby = "scene SceneRuby  screen ScreenRuby";

	[Fact]
	public void RubyStoreSellsWarehouseAndStaminaAndAPurchaseEndsUnpaid()
	{
		Play.InTempDir("store", dir =>
		{
			Play.AtHome(dir);
			string wosid = PlayerPreference.WoSID;
			UserStatusData status = StaticGameVarbs.PlayerUserStatus;
			int ruby = status.Ruby;
			int carryMax = status.CarryItemMax;
			// The header's ruby "+" opens the product list over the home.
			Assert.Contains("\"130 rubies 1200\"", Play.TapUntil("UserRubyAll/btn", s => s.Contains("Product3"), 300));
			Play.Tap("AnchorRubyFrontWindow/UIButton_Close", 60);
			Assert.StartsWith(Ruby, Play.TapUntil("MainMenuAll/Ruby", s => s.StartsWith(Ruby), 600));
			Player.Step(60);

			// A product, confirmed: the app store answers unpaid and nothing is added.
			Assert.Contains("\"130 rubies 1200\"", Play.TapUntil("RubyPurchaseButton", s => s.Contains("Product3"), 300));
			Play.Tap("ProductList/Product1", 30);
			Play.Tap("AnchorRubyTopWindow/UIButton_Yes", 100);
			Assert.Equal(ruby, StaticGameVarbs.PlayerUserStatus.Ruby);
			Assert.Equal(0, Play.ServerUser(dir, wosid).GetProperty("ChargeRuby").GetInt32());
			// Purchase data the server cannot verify (a test's own store answer) is refused with the game's "not verified" error.
			RubyPurchaseManager.BillingStandIn.TestPurchase = (product, payload) => "{\"productId\":\"" + product + "\"}";
			try
			{
				Play.Tap("ProductList/Product1", 30);
				Play.Tap("AnchorRubyTopWindow/UIButton_Yes");
				Play.StepUntil(s => Toolbox.Get<ServerConnectManager>().CatchErrorCode == "a001-0014", 300);
			}
			finally
			{
				RubyPurchaseManager.BillingStandIn.TestPurchase = null;
			}
			Assert.Equal("a001-0014", Toolbox.Get<ServerConnectManager>().CatchErrorCode);
			Play.Tap("SingleBtnAll/Btn_1", 100);
			Assert.Equal(ruby, StaticGameVarbs.PlayerUserStatus.Ruby);
			Assert.Equal(0, Play.ServerUser(dir, wosid).GetProperty("ChargeRuby").GetInt32());
			Play.Tap("AnchorRubyFrontWindow/UIButton_Close", 60);

			// The warehouse's first extension (+10 for 10 rubies), then the stamina recovery (5 rubies).
			Assert.Contains("\"Warehouse +10 10\"", Play.TapUntil("StockAddButton", s => s.Contains("Warehouse +10 10"), 300));
			Play.Tap("WarehouseList/Warehouse1", 100);
			Assert.Equal(ruby - 10, StaticGameVarbs.PlayerUserStatus.Ruby);
			Assert.Equal(carryMax + 10, StaticGameVarbs.PlayerUserStatus.CarryItemMax);
			Play.Tap("StaminaHealButton", 30);
			Play.Tap("AnchorWarehouseTopWindow/UIButton_Yes", 100);
			Assert.Equal(ruby - 15, StaticGameVarbs.PlayerUserStatus.Ruby);
			Assert.Equal(StaticGameVarbs.PlayerUserStatus.MaxStamina, StaticGameVarbs.PlayerUserStatus.NowStamina);

			// The large extension costs more than is left: the game's error dialog, nothing charged.
			Play.Tap("StockAddButton", 100);
			Assert.Contains("txt_error_02", Play.TapUntil("WarehouseList/Warehouse2", s => Toolbox.Get<ServerConnectManager>().CatchErrorCode == "a007-0002", 300));
			Assert.Equal("a007-0002", Toolbox.Get<ServerConnectManager>().CatchErrorCode);
			JsonElement user = Play.ServerUser(dir, wosid);
			Assert.Equal(ruby - 15, user.GetProperty("FreeRuby").GetInt32());

			// A relaunch keeps the rubies spent and the bigger warehouse.
			Player.Stop();
			Play.AtTitle(dir);
			Player.Step(60);
			Assert.StartsWith(Play.Home, Play.TapUntil("TapToStartButton", s => s.StartsWith(Play.Home), 3000));
			Assert.Equal(ruby - 15, StaticGameVarbs.PlayerUserStatus.Ruby);
			Assert.Equal(carryMax + 10, StaticGameVarbs.PlayerUserStatus.CarryItemMax);
		});
	}

	// The home's push step: the device's registration id (the GCM stand-in's, once GcmEvents registered) differs from the
	// saved token, so it is saved and sent (userPushNotifyToken); the server keeps it.
	[Fact]
	public void TheHomeSendsThePushTokenAndTheServerKeepsIt()
	{
		Play.InTempDir("push", dir =>
		{
			Play.AtHome(dir);
			string id = GCM.GetRegistrationId();
			Assert.NotEqual("", id);
			Assert.Equal(id, PlayerPreference.PushNotifyToken);
			Player.Step(30);
			Assert.Equal(id, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("PushToken").GetString());
		});
	}

	// A quest whose stamina cost is more than the user has opens the header's stamina recovery window; its Yes pays
	// the rubies (staminaRuby) and the quest then opens. The user plays the stamina down in one run: two battles of Market
	// Street's Extreme quest (9 of the 20 stamina each, a party of three), each given up, leave too little for a third.
	[Fact]
	public void AStaminaShortageOnAQuestOpensTheStaminaRecovery()
	{
		Play.InTempDir("stamina", dir =>
		{
			Play.AtHome(dir, AgeType.Present);
			int ruby = StaticGameVarbs.PlayerUserStatus.Ruby;
			Play.Tap("SelectStage");
			for (int i = 0; i < 3; i++)
			{
				Play.StepUntil(s => s.Contains("Title \"Arrival\"") && Object.FindObjectOfType<QuestAllUI>() != null
					&& Object.FindObjectOfType<QuestAllUI>().NowPopupState == QuestAllUI.PopupState.Open, 3000);
				Play.TapUntil("Quest_00/MenuBtn", s => s.Contains("Title \"Market Street\""), 3000);
				if (i == 0)
				{
					Play.TapUntil("UIScaler/QuestAll/LevelBtnAll/Extreme_OFF", s => s.Contains("Stamina \"9\""), 600);
				}
				if (i == 2)
				{
					break;
				}
				Play.TapUntil("Quest_01/MenuBtn", s => s.Contains("SoloMultiMessegeBox"), 1200);
				Play.TapUntil("Mode/Single", s => s.StartsWith("scene SceneSingleSelectCharacter  screen ScreenSingleSelectCharacter") && s.Contains("Chara_01"), 3000);
				// Extreme takes three characters: a slot, then its character.
				Play.Tap("Chara_01/Chara", 10);
				Play.Tap("PU_All_02/HitRect", 10);
				Play.Tap("Chara_02/Chara", 10);
				Play.Tap("PU_All_03/HitRect", 10);
				Play.Tap("Chara_03/Chara", 10);
				GarbezaUIButton confirm = GameObject.Find("Confirm").GetComponent<GarbezaUIButton>();
				Play.StepUntil(s => confirm.IsEnableBtn, 3000, 10);
				Play.TapUntil("Confirm", s => GameObject.Find("ReloadBtn") != null, 3000);
				GarbezaUIButton reload = GameObject.Find("ReloadBtn").GetComponent<GarbezaUIButton>();
				Play.StepUntil(s => reload.IsEnableBtn, 3000, 10);
				Play.TapUntil("FriendList_01/FrameBtn", s => s.StartsWith("scene SceneSelectFriendLastConf  screen ScreenLastConfirmation"), 3000);
				GarbezaUIButton decision = GameObject.Find("PlayerAll/Decision").GetComponent<GarbezaUIButton>();
				Play.StepUntil(s => decision.IsEnableBtn, 3000, 10);
				Play.TapUntil("PlayerAll/Decision", s => s.StartsWith("scene SceneSingleBattle  screen ScreenBattle"), 3000);
				SceneSingleBattle battle = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
				Play.StepUntil(s => battle.GetGameState() == GameStatus.Battle, 3000);
				Assert.Equal(9 * (i + 1), StaticGameVarbs.PlayerUserStatus.MaxStamina - StaticGameVarbs.PlayerUserStatus.NowStamina);
				// Given up from the exit menu (the second time with the first battle's closed give-up window behind).
				Play.TapUntil("ExitAll/Exit", s => Toolbox.Get<MessageBoxManager>().IsOpen, 300);
				Assert.StartsWith("scene SceneSelectStage", Play.TapUntil("DoubleBtnAll/Btn_2", s => s.StartsWith("scene SceneSelectStage  screen ScreenSelectStage"), 3000));
			}
			string shortage = Play.TapUntil("Quest_01/MenuBtn", s => s.Contains("AnchorWarehouseTopWindow") && s.Contains("UIButton_Yes"), 600);
			// The recovery window with its price (serviceStatus staminaRubyPrice), and not the play-mode choice.
			Assert.Contains("MessageLabel \"5\"", shortage.Substring(shortage.IndexOf("AnchorWarehouseTopWindow")));
			Assert.DoesNotContain("SoloMultiMessegeBox", shortage);
			Play.Tap("AnchorWarehouseTopWindow/UIButton_Yes", 100);
			Assert.Equal(ruby - 5, StaticGameVarbs.PlayerUserStatus.Ruby);
			Assert.Equal(StaticGameVarbs.PlayerUserStatus.MaxStamina, StaticGameVarbs.PlayerUserStatus.NowStamina);
			Assert.Equal(StaticGameVarbs.PlayerUserStatus.MaxStamina, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Stamina").GetInt32());
			Assert.Contains("SoloMultiMessegeBox", Play.TapUntil("Quest_01/MenuBtn", s => s.Contains("SoloMultiMessegeBox"), 1200));
		});
	}
}
