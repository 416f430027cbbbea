using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// The equipment menu: equip, reinforce, evolve and convert materials, sell, lock and the catalogue.
public class EquipmentTests
{
	// A press held for a second, as a finger does for a long tap.
	static void Hold(string name)
	{
		GameObject go = GameObject.Find(name);
		Assert.NotNull(go);
		go.SendMessage("OnPress", true);
		Player.Step(60);
		go.SendMessage("OnPress", false);
	}

	// From the home: Equipment, then one of its buttons; returns the screen once the list or screen it opens shows.
	internal static string Open(string button, string screen, int frames = 900)
	{
		Play.Tap("Equipment");
		Play.StepUntil("scene SceneEquipment  screen ScreenEquipment", 600);
		Player.Step(30);
		return Play.TapUntil(button, s => s.StartsWith(screen), frames);
	}

	static JsonElement Item(string dir, int carryId)
	{
		return Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Items").EnumerateArray().First(i => i.GetProperty("CarryId").GetInt32() == carryId);
	}

	// ChangeEquipment lists the six characters; the first one's weapon button opens the item list of weapons, the
	// spare staff there opens the compare pop-up, and its decision sends changeEquipItem. After a relaunch the character's
	// detail (a long press on it in ChangeEquipment) shows the staff's range and attack type.
	[Fact]
	public void ChangingAWeaponIsKeptAcrossARelaunch()
	{
		Play.InTempDir("equip", dir =>
		{
			Play.AtHome(dir);
			Open("ChangeEquipment", "scene SceneChangeEquipment  screen ScreenChangeEquipment");
			string rows = Play.StepUntil(s => s.Contains("Neme \"Mage\""), 300);
			Assert.Contains("Neme \"Swordsman\"", rows);

			Play.TapUntil("Character_1/UIAll/ChangePanel/WeaponAll/ChangeButtan",
				s => s.StartsWith("scene SceneItemList  screen ScreenItemList") && s.Contains("IconAll_Weapon_"), 900);
			ItemData spare = StaticGameVarbs.CarryItems[ItemType.Weapon].Values.First(i => i.EquipId == 0 && i.Id == 1003);
			string popup = Play.TapUntil(IconButton("Weapon", spare.CarryId), s => s.Contains("EquipPopUpAll"), 300);
			Assert.Contains("ResultUP\n                  Name \"Oak Staff\"", popup);
			Play.Tap("EquipPopUpAll/Btn1");
			Play.StepUntil(s => Item(dir, spare.CarryId).GetProperty("Equip").GetInt32() == 1, 600);
			Assert.Equal(1, Item(dir, spare.CarryId).GetProperty("Equip").GetInt32());
			Assert.Equal(0, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Items").EnumerateArray().Count(i => i.GetProperty("TypeId").GetInt32() == 0
				&& i.GetProperty("Equip").GetInt32() == 1 && i.GetProperty("CarryId").GetInt32() != spare.CarryId));

			// A relaunch: the character's detail shows the staff.
			Player.Stop();
			Play.AtTitle(dir);
			Player.Step(60);
			Play.TapUntil("TapToStartButton", s => s.StartsWith(Play.Home) && !s.Contains("ProgressBarAll"), 3000);
			SceneHome home = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			Play.StepUntil(s => home.HomeShowProcess == SceneHome.ShowProcess.Completed, 600);
			Open("ChangeEquipment", "scene SceneChangeEquipment  screen ScreenChangeEquipment");
			Play.StepUntil(s => s.Contains("Neme \"Swordsman\""), 300);
			Hold("Character_1/ModelAll/PlayerAll/InputParts");
			string detail = Play.StepUntil(s => s.StartsWith("scene SceneCharacterStatus  screen ScreenCharacterStatus") && s.Contains("RangeNum"), 900);
			Assert.Contains("RangeNum \"2\"", detail);
			Assert.Contains("AttackTypeNum \"AttackTypeNumber005", detail);
		});
	}

	// Reinforce lists the items; the first character's weapon, its detail's reinforce button, the material window,
	// two whetstones (listed first once worn items are not put in front) and Reinforce: enhancementSend plays the
	// production and shows the result; the server has the weapon's new level and EXP, less gold, and no whetstones.
	[Fact]
	public void ReinforcingUsesUpTheMaterials()
	{
		Play.InTempDir("reinforce", dir =>
		{
			Play.AtHome(dir);
			JsonElement user = Play.ServerUser(dir, PlayerPreference.WoSID);
			int gold = user.GetProperty("Gold").GetInt32();
			int baseId = user.GetProperty("Items").EnumerateArray().First(i => i.GetProperty("TypeId").GetInt32() == 0 && i.GetProperty("Equip").GetInt32() == 1).GetProperty("CarryId").GetInt32();
			int[] stones = user.GetProperty("Items").EnumerateArray().Where(i => i.GetProperty("Id").GetInt32() == 1004).Select(i => i.GetProperty("CarryId").GetInt32()).Take(2).ToArray();

			Open("Reinforce", "scene SceneItemList  screen ScreenItemList");
			Play.StepUntil(s => s.Contains("IconAll_Weapon_" + baseId), 900);
			Play.TapUntil(IconButton("Weapon", baseId), s => s.Contains("DetailUI"), 300);
			Play.TapUntil("DetailUI/RightButton", s => s.StartsWith("scene SceneReinforce  screen ScreenReinforce") && s.Contains("Button_Reinforce"), 900);
			Player.Step(30);
			Play.TapUntil("MaterialWindowAll", s => s.StartsWith("scene SceneItemList  screen ScreenItemList") && s.Contains("ReinforceMaterialReinforce"), 900);
			Play.TapUntil("ToggleButton", s => s.Contains("IconAll_Weapon_" + stones[1]), 300);
			Play.Tap(IconButton("Weapon", stones[0]), 30);
			string chosen = Play.TapUntil(IconButton("Weapon", stones[1]), s => s.Contains("GetEXP_Num") || s.Contains("EXP \"720\""), 60);
			Assert.Contains("EXP \"720\"", chosen);
			Play.TapUntil("ReinforceMaterialReinforce", s => s.StartsWith("scene SceneReinforce  screen ScreenReinforce") && s.Contains("GetEXP_Num \"720\""), 900);
			Player.Step(30);

			string result = Play.TapUntil("Button_Reinforce", s => s.Contains("ReinforceWeaponResult"), 1200);
			Assert.Contains("ReinforceWeaponResult", result);
			Assert.Equal(4, StaticGameVarbs.EnhancedItem.Weapon.Level);
			JsonElement after = Item(dir, baseId);
			Assert.Equal(4, after.GetProperty("Lv").GetInt32());
			Assert.Equal(720, after.GetProperty("Exp").GetInt32());
			Assert.Equal(gold - 200, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Gold").GetInt32());
			Assert.DoesNotContain(Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Items").EnumerateArray(), i => stones.Contains(i.GetProperty("CarryId").GetInt32()));

			Play.TapUntil("ReinforceWeaponResult/DetailUI/LeftButton", s => s.StartsWith("scene SceneEquipment  screen ScreenEquipment"), 900);
		});
	}

	// BoxSell with only weapons shown (the filter): a whetstone locked in its detail is dimmed and a tap on it chooses
	// nothing; the spare staff and another whetstone are sold (itemSaleSend: gold up, both gone, the owned count
	// refreshed); leaving stores the lock (changeLockItem); Cyclopedia lists the catalogue (libraryUpdate).
	[Fact]
	public void SellingLockingAndTheCatalogue()
	{
		Play.InTempDir("sell", dir =>
		{
			Play.AtHome(dir);
			JsonElement user = Play.ServerUser(dir, PlayerPreference.WoSID);
			int gold = user.GetProperty("Gold").GetInt32();
			int count = user.GetProperty("Items").GetArrayLength();
			int[] stones = user.GetProperty("Items").EnumerateArray().Where(i => i.GetProperty("Id").GetInt32() == 1004).Select(i => i.GetProperty("CarryId").GetInt32()).ToArray();
			int staff = user.GetProperty("Items").EnumerateArray().First(i => i.GetProperty("Id").GetInt32() == 1003 && i.GetProperty("Equip").GetInt32() == 0).GetProperty("CarryId").GetInt32();

			Open("BoxSell", "scene SceneItemList  screen ScreenItemList");
			Play.StepUntil(s => s.Contains("BoxSell [button]") && s.Contains("IconAll_Weapon_"), 900);
			Play.TapUntil("Filter", s => s.Contains("AllWeaponButton [button]"), 120);
			Play.Tap("AllWeaponButton", 10);
			Play.TapUntil("FilterMenu/OKButton", s => s.Contains("IconAll_Weapon_" + stones[0]) && !s.Contains("IconAll_Costume_"), 120);

			Hold(IconButton("Weapon", stones[0]));
			Play.TapUntil("DetailUI/LockButton", s => s.Contains("Name \"Whetstone Blade\""), 60);
			Play.Tap("DetailUI/CenterButton", 60);
			string locked = Play.TapUntil(IconButton("Weapon", stones[0]).Replace("/Btn", "/Dim"), s => true, 10);
			Assert.Contains("SellNumNum \"0/50\"", locked);

			Play.Tap(IconButton("Weapon", staff), 5);
			string chosen = Play.TapUntil(IconButton("Weapon", stones[1]), s => s.Contains("SellNumNum \"2/50\""), 30);
			Assert.Contains("Gold \"80\"", chosen);
			Play.TapUntil("BoxAll/BoxSell", s => s.Contains("SaleConfirmationUI\n              WindowAll"), 120);
			string sold = Play.TapUntil("SaleConfirmationUI/WindowAll/ButtonAll/YesButton", s => s.Contains("NewGoldAll"), 300);
			Assert.Contains("SellGoldAll\n                  Gold \"80\"", sold);
			JsonElement after = Play.ServerUser(dir, PlayerPreference.WoSID);
			Assert.Equal(gold + 80, after.GetProperty("Gold").GetInt32());
			Assert.Equal(count - 2, after.GetProperty("Items").GetArrayLength());
			Assert.Contains("Num \"" + (count - 2) + "/100\"", Play.TapUntil("SaleResultUI/WindowAll/ButtonAll/YesButton", s => s.Contains("Num \"" + (count - 2) + "/100\""), 120));

			Play.TapUntil("BackButtonAll/UIButton", s => s.StartsWith("scene SceneEquipment  screen ScreenEquipment"), 900);
			Assert.Equal(1, Item(dir, stones[0]).GetProperty("Lock").GetInt32());
			Player.Step(30);
			string catalogue = Play.TapUntil("Cyclopedia", s => s.StartsWith("scene SceneItemList  screen ScreenItemList") && s.Contains("Num \"2003\""), 900);
			Assert.Contains("Num \"1004\"", catalogue);
			// The owned count: 7 of the 8 entries carried, counted once although the list is built with a partly filled row.
			Assert.Contains("Num \"7/8\"", catalogue);
		});
	}

	// EvolutionItem: the Evolution Stone, its check window and Yes: evoMaterialConversion turns five stones into a
	// crystal (the server's and the screen's counts change). Then Evolution with only weapons shown: the spare sword at its
	// max level, its detail's evolve button and EvolutionButton: evoSend plays the production and returns to the
	// equipment menu; the server has the sword as its evolved form and the materials used up.
	[Fact]
	public void ConvertingAMaterialAndEvolvingAnItem()
	{
		Play.InTempDir("evolve", dir =>
		{
			Play.AtHome(dir);
			int sword = Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Items").EnumerateArray().First(i => i.GetProperty("Lv").GetInt32() == 20).GetProperty("CarryId").GetInt32();
			Open("EvolutionItem", "scene SceneEvolutionItem  screen ScreenEvolutionItem");
			Play.StepUntil(s => s.Contains("Name \"Evolution Stone\""), 300);
			Play.TapUntil("CommonAll/Item_S/EvolutionMaterialItemUI/IconPoint/EvolutuionItemIconUI/IconAll", s => s.Contains("Name \"Evolution Crystal\"\n                    m_bitmapFont\n                  Number"), 120);
			Play.TapUntil("YesButton", s => s.Contains("Text \"txt_evolution_item_0005\""), 300);
			Assert.Equal(5, StaticGameVarbs.CarryEvoMaterialItems[1].CarryNum);
			Assert.Equal(2, StaticGameVarbs.CarryEvoMaterialItems[2].CarryNum);
			Assert.Equal("{\"1\":5,\"2\":2,\"3\":1}", Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("EvoMaterials").GetRawText().Replace(" ", "").Replace("\n", ""));
			Play.Tap("Btn_1", 30);
			Play.TapUntil("BackButtonAll/BackButton", s => s.StartsWith("scene SceneEquipment  screen ScreenEquipment"), 900);
			Player.Step(30);

			Play.TapUntil("Evolution", s => s.StartsWith("scene SceneItemList  screen ScreenItemList") && s.Contains("IconAll_Weapon_"), 900);
			Play.TapUntil("Filter", s => s.Contains("AllWeaponButton [button]"), 120);
			Play.Tap("AllWeaponButton", 10);
			Play.TapUntil("FilterMenu/OKButton", s => s.Contains("IconAll_Weapon_" + sword), 120);
			Play.TapUntil(IconButton("Weapon", sword), s => s.Contains("DetailUI"), 300);
			Play.TapUntil("DetailUI/RightButton", s => s.StartsWith("scene SceneEvolution  screen ScreenEvolution") && s.Contains("ItemName \"Steel Sword\""), 900);
			Player.Step(60);
			Play.TapUntil("EvolutionButton", s => s.StartsWith("scene SceneEvolution  screen ScreenEvolutionProduction"), 900);
			Play.StepUntil(s => s.Contains("LeftButton [button]") && s.Contains("Name \"Steel Sword\""), 1800);
			Play.TapUntil("DetailUI/LeftButton", s => s.StartsWith("scene SceneEquipment  screen ScreenEquipment"), 900);
			JsonElement after = Item(dir, sword);
			Assert.Equal(1005, after.GetProperty("Id").GetInt32());
			Assert.Equal(1, after.GetProperty("Lv").GetInt32());
			Assert.Equal("{\"1\":3,\"2\":0,\"3\":0}", Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("EvoMaterials").GetRawText().Replace(" ", "").Replace("\n", ""));
		});
	}

	// The list's button for a carried item (its icon is named after its kind and carry id; a slot's name is unique in its row).
	internal static string IconButton(string kind, int carryId)
	{
		Transform t = GameObject.Find("IconAll_" + kind + "_" + carryId).transform;
		while (t.name != "Btn") t = t.parent;
		return t.parent.parent.name + "/" + t.parent.name + "/Btn";
	}
}
