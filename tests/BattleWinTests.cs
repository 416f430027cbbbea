using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Xunit;

// The single battle's hits: the game deals damage from its attack clips' events (the clip data the asset server ships),
// so the enemies that walk to the player's castle bring it down, and the lost battle offers to continue: paid in rubies,
// the battle loads again; with too few, the ruby store.
public class BattleWinTests
{
	[Fact]
	public void TheEnemiesHitsBringThePlayersCastleDownAndTheLossOffersToContinue()
	{
		Play.InTempDir("battlehits", dir =>
		{
			SceneSingleBattle battle = BattleTests.ToBattle(dir);
			CastleParameter mine = battle.Get<CastleManager>().GetCastleParameter(BattleSide.Player);
			Assert.Equal(mine.GetMaxHp(), mine.GetCurrentHp());
			Play.StepUntil(s => mine.GetCurrentHp() < mine.GetMaxHp(), 2400);
			Assert.True(mine.GetCurrentHp() < mine.GetMaxHp());
			string screen = Play.StepUntil(s => s.Contains("ContinueButton"), 2400);
			Assert.Equal(0, mine.GetCurrentHp());
			Assert.Contains("GiveupButton", screen);

			// Continue: battleContinueRuby charges its rubies on the server's user, and the battle loads again with the
			// enemy castle's HP as the loss left it.
			int rubies = StaticGameVarbs.PlayerUserStatus.Ruby, price = StaticGameVarbs.ServiceStatus.ContinueRubyPrice;
			int theirs = battle.Get<CastleManager>().GetCastleParameter(BattleSide.Enemys).GetCurrentHp();
			Play.Tap("ContinueButton");
			SceneSingleBattle again = null;
			Play.StepUntil(s => (again = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle) != battle && again != null
				&& again.GetGameState() == GameStatus.Battle, 3000);
			Assert.NotSame(battle, again);
			Assert.Equal(GameStatus.Battle, again.GetGameState());
			Assert.True(StaticGameVarbs.BattleContinue.IsContinued);
			Assert.Equal(theirs, again.Get<CastleManager>().GetCastleParameter(BattleSide.Enemys).GetCurrentHp());
			mine = again.Get<CastleManager>().GetCastleParameter(BattleSide.Player);
			Assert.Equal(mine.GetMaxHp(), mine.GetCurrentHp());
			JsonElement user = Play.ServerUser(dir, PlayerPreference.WoSID);
			Assert.Equal(rubies - price, user.GetProperty("FreeRuby").GetInt32() + user.GetProperty("ChargeRuby").GetInt32());
			Assert.Equal(rubies - price, StaticGameVarbs.PlayerUserStatus.Ruby);
			Assert.Equal(StaticGameVarbs.InBattleToken, user.GetProperty("Battle").GetProperty("Token").GetString());
		});
	}

	[Fact]
	public void DestroyingTheEnemyCastleWinsTheResultShowsRankDropsAndExpAndNextGoesToTheStageSelectWhereTheNextQuestPlaysTheSightLesson()
	{
		Play.InTempDir("battlewin", dir =>
		{
			SceneSingleBattle battle = BattleTests.ToBattle(dir);
			int items = Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Items").GetArrayLength();
			// A swipe brings the enemy castle into view; a touch where the screen shows it sends the first character there;
			// its hits bring the castle down.
			Assert.StartsWith("dragged", Player.Drag(900f, 300f, 300f, 300f, "PlayerMoveRect"));
			BattleTests.TouchShown("EnemysCastle_Lv1");
			Play.StepUntil(s => s.Contains("NextPhaseButton [button]"), 2400);
			Assert.Equal(GameStatus.BattleWin, battle.GetGameState());
			Play.TapUntil("NextPhaseButton", s => s.Contains("NiceWindowAll"), 300);
			// battleWinResult, then the result: the rank's stars, each member's luck (the helper's too) and the drop.
			string result = Play.TapUntil("NiceWindowAll/ConfirmButton", s => s.StartsWith("scene SceneResult  screen ScreenResult") && s.Contains("Item01"), 3000);
			Assert.Contains("Name \"Swordsman\"", result);
			Assert.Contains("Name \"Archer\"", result);
			Assert.Equal(1, StaticGameVarbs.ResultsInfo.RewardStars.WinStar);
			// A tap skips each step; the drop is new to this user (newGetList): its chest opens on its detail, the weapon
			// and its unit, which goes out again.
			string input = "AnchorResultFront/AnchorCenter/UIScaler/Input";
			string detail = result;
			for (int i = 0; i < 4 && !detail.Contains("WeaponName \"Steel Sword\""); i++) detail = Play.TapUntil(input, s => s.Contains("WeaponName \"Steel Sword\""), 90);
			Assert.Contains("UnitName \"Sword unit\"", detail);
			Assert.Equal("uni_s_001", (Toolbox.Get<SceneManager>().CurrentScene as SceneResult).NewItemModelList[0].UnitModel.name);
			// Then the level-up: the character's and the castle's EXP and new level.
			string levelUp = Play.TapUntil(input, s => !s.Contains("WeaponUnitStatusAll"), 300);
			for (int i = 0; i < 6 && !levelUp.Contains("AnchorLevelUp"); i++) levelUp = Play.TapUntil(input, s => s.Contains("AnchorLevelUp"), 90);
			levelUp = Play.StepUntil(s => s.Contains("EXPNum \"120/250\""), 600);
			Assert.Contains("Name \"Swordsman\"", levelUp);
			Assert.Contains("EXPNum \"150/250\"", levelUp);
			Assert.Contains("EXPNum \"120/250\"", levelUp);
			Assert.Contains("LvUPNum \"2\"", levelUp);
			// Next: the stage list again, and the server keeps the cleared quest, the EXP and the drop.
			string stage = levelUp;
			for (int i = 0; i < 6 && !stage.StartsWith("scene SceneSelectStage"); i++) stage = Play.TapUntil(input, s => s.StartsWith("scene SceneSelectStage  screen ScreenSelectStage"), 300);
			Assert.StartsWith("scene SceneSelectStage  screen ScreenSelectStage", stage);
			System.Text.Json.JsonElement user = Play.ServerUser(dir, PlayerPreference.WoSID);
			Assert.Contains(20102, System.Linq.Enumerable.Select(user.GetProperty("ClearedQuests").EnumerateArray(), e => e.GetInt32()));
			Assert.Equal(150, user.GetProperty("CharaExp").GetProperty("1").GetInt32());
			Assert.Equal(120, user.GetProperty("Exp").GetInt32());
			Assert.Equal(2, user.GetProperty("Level").GetInt32());
			Assert.Equal(items + 1, user.GetProperty("Items").GetArrayLength());

			// The next quest, The Old Wall, is the first with sight (its fog of war): its battle plays the sight lesson
			// alone, to its end, then the fight goes on: a touch moves the first character, the enemies move out.
			BattleTests.NoExceptionLogged(() =>
			{
				List<string> lessons = new List<string>();
				battle = BattleTests.FromStageSelect(lessons, "Quest_02");
				Assert.Equal(new[] { "story_tutorial07B_Past_01" }, lessons);
				Assert.True(StaticGameVarbs.BattleInObjects.Quest.SightEnabled);
				PlayerController first = battle.Get<PlayerManager>().GetPlayerController(1);
				BattleTests.TouchGround(6.5f, -5.5f);
				Play.StepUntil(s => first.transform.position.x > 6f && first.GetStatus() == BaseStatus.Idle, 300, 10);
				Assert.Equal(new UnityEngine.Vector3(6.5f, 1.6f, -5.5f).ToString(), first.transform.position.ToString());
				EnemyController[] enemies = battle.Get<EnemyManager>().GetEnemyControllerDictionary().Values.ToArray();
				Play.StepUntil(s => enemies.All(e => e.transform.position.x < 18f), 300, 10);
				Assert.All(enemies, e => Assert.True(e.transform.position.x < 18f));
			});
		});
	}

	// A user who spent the rubies (the store's two warehouse extensions) loses: the window shows the shortage text,
	// Continue opens the ruby store instead of continuing, and the window's Give up ends the battle.
	[Fact]
	public void ALossWithTooFewRubiesOffersTheRubyStoreAndGivingUpEndsIt()
	{
		Play.InTempDir("battleshort", dir =>
		{
			SceneSingleBattle battle = BattleTests.ToBattle(dir, () =>
			{
				Play.TapUntil("MainMenuAll/Ruby", s => s.StartsWith("scene SceneRuby  screen ScreenRuby"), 600);
				Play.TapUntil("StockAddButton", s => s.Contains("Large warehouse"), 300);
				Play.Tap("WarehouseList/Warehouse2", 100);
				Play.TapUntil("StockAddButton", s => s.Contains("Warehouse +10"), 300);
				Play.Tap("WarehouseList/Warehouse1", 100);
				Play.TapUntil("BackAll/UIButton_Back", s => s.StartsWith(Play.Home), 600);
			});
			Assert.Equal(0, StaticGameVarbs.PlayerUserStatus.Ruby);
			string screen = Play.StepUntil(s => s.Contains("ContinueButton"), 4800);
			Assert.Contains("Text \"txt_continue_013\"", screen);
			Assert.DoesNotContain("Ruby3Num", screen);
			string store = Play.TapUntil("ContinueButton", s => s.Contains("AnchorRubyFrontWindow"), 300);
			Assert.Contains("Product1", store);
			Assert.Same(battle, Toolbox.Get<SceneManager>().CurrentScene);
			Assert.Equal(StaticGameVarbs.InBattleToken, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Battle").GetProperty("Token").GetString());
			// The store closed, the window is back; its Give up ends the battle (battleLose) and goes to the stage select.
			Play.TapUntil("AnchorRubyFrontWindow/UIButton_Close", s => s.Contains("GiveupButton"), 300);
			Assert.StartsWith("scene SceneSelectStage", Play.TapUntil("GiveupButton", s => s.StartsWith("scene SceneSelectStage"), 3000));
			Assert.Equal(JsonValueKind.Null, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Battle").ValueKind);
		});
	}
}
