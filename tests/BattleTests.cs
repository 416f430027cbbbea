using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The single battle from the party screen: a party and a helper confirmed, the battle loaded and played by touch, left
// mid-way and resumed from the title, then given up.
public class BattleTests
{
	// From the home (after atHome's steps there) to Market Street's party screen, the first character picked and confirmed,
	// the first helper, and the last confirmation's Decision; returns the battle once it has started (its opening camera move)
	// and its lessons, if any, have played (their stories added to lessons).
	internal static SceneSingleBattle ToBattle(string dir, System.Action atHome = null, List<string> lessons = null)
	{
		Play.AtHome(dir, AgeType.Present);
		atHome?.Invoke();
		Play.Tap("SelectStage");
		return FromStageSelect(lessons);
	}

	// From the stage select on, as ToBattle (on Market Street, or the quest of that button).
	internal static SceneSingleBattle FromStageSelect(List<string> lessons = null, string quest = "Quest_01")
	{
		Play.StepUntil(s => s.Contains("Title \"Arrival\"") && Object.FindObjectOfType<QuestAllUI>() != null
			&& Object.FindObjectOfType<QuestAllUI>().NowPopupState == QuestAllUI.PopupState.Open, 3000);
		Play.TapUntil("Quest_00/MenuBtn", s => s.Contains("Title \"Market Street\""), 3000);
		Play.TapUntil(quest + "/MenuBtn", s => s.Contains("SoloMultiMessegeBox"), 1200);
		Play.TapUntil("Mode/Single", s => s.StartsWith("scene SceneSingleSelectCharacter  screen ScreenSingleSelectCharacter") && s.Contains("Chara_01"), 3000);
		Play.Tap("Chara_01/Chara");
		// Confirm turns on once every character's models have loaded.
		GarbezaUIButton confirm = GameObject.Find("Confirm").GetComponent<GarbezaUIButton>();
		Play.StepUntil(s => confirm.IsEnableBtn, 3000, 10);
		Assert.True(confirm.IsEnableBtn);
		Play.TapUntil("Confirm", s => s.Contains("UserName \"Helper A\"") && GameObject.Find("ReloadBtn") != null, 3000);
		// The helper list takes a tap once every helper's models have loaded (its Reload button turns on).
		GarbezaUIButton reload = GameObject.Find("ReloadBtn").GetComponent<GarbezaUIButton>();
		Play.StepUntil(s => reload.IsEnableBtn, 3000, 10);
		Play.TapUntil("FriendList_01/FrameBtn", s => s.StartsWith("scene SceneSelectFriendLastConf  screen ScreenLastConfirmation") && s.Contains("UserName \"Helper A\""), 3000);
		// Decision turns on once its sprite has played in.
		GarbezaUIButton decision = GameObject.Find("PlayerAll/Decision").GetComponent<GarbezaUIButton>();
		Play.StepUntil(s => decision.IsEnableBtn, 3000, 10);
		Play.TapUntil("PlayerAll/Decision", s => s.StartsWith("scene SceneSingleBattle  screen ScreenBattle"), 3000);
		SceneSingleBattle battle = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
		Assert.NotNull(battle);
		// A returning player's first battles hold their lessons (the server's tutorial states), each a story that pauses the
		// fight once it has started.
		for (int i = 0; i < 3900 && (StaticGameVarbs.isTutorialAbility || StaticGameVarbs.isTutorialPandoraBox
			|| StaticGameVarbs.isTutorialSight || battle.GetGameState() != GameStatus.Battle); i++)
		{
			Player.Step(1);
			if (battle.GetGameState() == GameStatus.ConversationEvent && lessons != null
				&& (lessons.Count == 0 || lessons[lessons.Count - 1] != StoryEventManager.PlayStoryID))
			{
				lessons.Add(StoryEventManager.PlayStoryID);
			}
		}
		Assert.Equal(GameStatus.Battle, battle.GetGameState());
		return battle;
	}

	// Runs path and asserts that the game logged no exception meanwhile (the engine logs each on standard error, a line).
	internal static void NoExceptionLogged(System.Action path)
	{
		TextWriter error = System.Console.Error;
		StringWriter log = new StringWriter();
		System.Console.SetError(log);
		try
		{
			path();
		}
		finally
		{
			System.Console.SetError(error);
			error.Write(log.ToString());
		}
		Assert.DoesNotContain(log.ToString().Split('\n'), line => line.StartsWith("[Exception]"));
	}

	// A touch on the map where the camera shows that ground.
	internal static void TouchGround(float x, float z)
	{
		Vector3 screen = GameObject.Find("Main Camera").GetComponent<Camera>().WorldToScreenPoint(new Vector3(x, 0f, z));
		Assert.StartsWith("touched", Player.Touch(screen.x, screen.y, "PlayerMoveRect"));
	}

	// A touch where the screen shows that world object (its line "NAME CONTROLLER at X Y"), as a user reads it.
	internal static void TouchShown(string name)
	{
		Match at = Regex.Match(Player.Screen(), "^" + Regex.Escape(name) + " \\w+ at (\\d+) (\\d+)$", RegexOptions.Multiline);
		Assert.True(at.Success, name + " is not in view");
		Assert.StartsWith("touched", Player.Touch(float.Parse(at.Groups[1].Value), float.Parse(at.Groups[2].Value), "PlayerMoveRect"));
	}

	[Fact]
	public void ThePartyAndAHelperGoToBattleWhereItsLessonsPlayATouchMovesASummonTakesEffectAndLeftMidWayItResumesAndIsGivenUp()
	{
		Play.InTempDir("battle", dir =>
		{
			// The player's first battle holds the ability lesson and, its quest having a box list, the Pandora box's: each
			// story plays to its end, then the fight goes on.
			List<string> lessons = new List<string>();
			SceneSingleBattle battle = ToBattle(dir, null, lessons);
			Assert.Equal(new[] { "story_tutorial05B_Past_01", "story_tutorial06B_Past_01", "story_tutorial06B_Past_02" }, lessons);
			// The server charged the quest's stamina and keeps the battle; the player's side is the party and the helper.
			System.Text.Json.JsonElement user = Play.ServerUser(dir, PlayerPreference.WoSID);
			Assert.Equal(StaticGameVarbs.InBattleToken, user.GetProperty("Battle").GetProperty("Token").GetString());
			Assert.Equal(2, StaticGameVarbs.BattleInObjects.Player.Characters.Count);
			Assert.Equal("Helper A", StaticGameVarbs.BattleInObjects.Player.Characters[1].User.Name);

			PlayerController first = battle.Get<PlayerManager>().GetPlayerController(1);
			Assert.Equal(new Vector3(3.5f, 1.6f, -5.5f).ToString(), first.transform.position.ToString());
			TouchGround(8.5f, -5.5f);
			Play.StepUntil(s => first.transform.position.x > 8f && first.GetStatus() == BaseStatus.Idle, 300, 10);
			Assert.Equal(new Vector3(8.5f, 1.6f, -5.5f).ToString(), first.transform.position.ToString());

			// In order mode (the message button) a touch on the ground sends the others there: the helper walks to it, the
			// controlled character stays where it is.
			PlayerController helper = battle.Get<PlayerManager>().GetPlayerController(2);
			Play.Tap("MsgBaseBtnAll/MsgBaseBtn", 30);
			TouchGround(6.5f, -5.5f);
			Play.StepUntil(s => helper.transform.position.x > 6f && helper.GetStatus() == BaseStatus.Idle, 600, 10);
			Assert.Equal(new Vector3(8.5f, 1.6f, -5.5f).ToString(), first.transform.position.ToString());
			Assert.Equal(BaseStatus.Idle, first.GetStatus());
			Assert.Equal(new Vector3(6.5f, 1.6f, -5.5f).ToString(), helper.transform.position.ToString());
			Play.Tap("MsgBaseBtnAll/MsgBaseBtn", 30);

			IndividualUnitManager units = first.GetIndividualUnitManager();
			Play.Tap("Character_01/CharaBase/UnitIconAll/UnitIcon", 90);
			Assert.Equal(1, units.unitNum);
			// The side's units weigh against its limit by size: the small unit counts 1.
			Assert.Matches("UnitAll[^\\n]*\\n\\s*Num \"1\"", Player.Screen());

			// Left mid-way (the start quits), the battle resumes from the title: resumeBattlePlay answers the kept battle.
			string token = StaticGameVarbs.InBattleToken;
			Assert.Equal(token, PlayerPreference.BattleToken);
			Player.Stop();
			Play.AtTitle(dir);
			// The title takes taps once its intro has played.
			Player.Step(60);
			Assert.Contains("Text \"ResumeBattle_001\"", Play.TapUntil("TapToStartButton", s => s.Contains("Text \"ResumeBattle_001\""), 1500));
			Play.TapUntil("DoubleBtnAll/Btn_2", s => s.StartsWith("scene SceneSingleBattle  screen ScreenBattle"), 3000);
			battle = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
			Play.StepUntil(s => battle.GetGameState() == GameStatus.Battle, 3000);
			Assert.Equal(GameStatus.Battle, battle.GetGameState());
			Assert.Equal(token, StaticGameVarbs.InBattleToken);
			Assert.Equal(20102, StaticGameVarbs.BattleInObjects.Quest.Id);

			// Given up from the exit menu: battleLose ends the kept battle, the stage select comes back.
			Play.TapUntil("ExitAll/Exit", s => s.Contains("Text \"txt_continue_010\""), 300);
			string stage = Play.TapUntil("DoubleBtnAll/Btn_2", s => s.StartsWith("scene SceneSelectStage  screen ScreenSelectStage"), 3000);
			Assert.StartsWith("scene SceneSelectStage  screen ScreenSelectStage", stage);
			user = Play.ServerUser(dir, PlayerPreference.WoSID);
			Assert.Equal(System.Text.Json.JsonValueKind.Null, user.GetProperty("Battle").ValueKind);
			Assert.Equal(1, user.GetProperty("SoloBattles").GetInt32());
			Assert.DoesNotContain(20102, user.GetProperty("ClearedQuests").EnumerateArray().Select(e => e.GetInt32()));

			// The next battle holds no lesson: the server gives each once.
			lessons.Clear();
			FromStageSelect(lessons);
			Assert.Empty(lessons);
		});
	}

	[Fact]
	public void AHeartBuildASkillAndAUnitsHitsOnTheEnemyCastleTakeEffectAndTheEnemyActs()
	{
		Play.InTempDir("battleskill", dir => NoExceptionLogged(() =>
		{
			SceneSingleBattle battle = ToBattle(dir);
			PlayerController first = battle.Get<PlayerManager>().GetPlayerController(1);
			EnemyManager enemies = battle.Get<EnemyManager>();
			EnemysHeartMachineManager enemyMachines = battle.Get<EnemysHeartMachineManager>();
			int enemyMachinesAtStart = enemyMachines.GetHeartMachinesCount();

			// Next to the stray heart at grid (9, 5), a touch on it builds a heart machine there for the heart cost.
			TouchGround(8.5f, -5.5f);
			Play.StepUntil(s => first.transform.position.x > 8f && first.GetStatus() == BaseStatus.Idle, 300, 10);
			PlayerHeartMachineManager machines = battle.Get<PlayerHeartMachineManager>();
			PlayerHeartManager hearts = battle.Get<PlayerHeartManager>();
			int heartsBefore = hearts.GetCurrentHeart();
			TouchGround(9.5f, -5.5f);
			Player.Step(10);
			Assert.Equal(BaseStatus.Building, first.GetStatus());
			// The cost is spent (less what the machines made meanwhile).
			int cost = StaticGameVarbs.BattleInObjects.Player.Heart.BuildCost;
			Assert.InRange(heartsBefore - hearts.GetCurrentHeart(), cost - 10, cost);
			HeartMachineParameter built = machines.GetHeartMachineParameter(machines.GetHeartMachinesIdOnGridPosition(new Point(9, 5)));
			Play.StepUntil(s => built.BuildState == HeartMachineController.State.Completed, 600, 10);
			Assert.Equal(HeartMachineController.State.Completed, built.BuildState);
			Assert.Equal(BaseStatus.Idle, first.GetStatus());

			// The enemy acts on its thinking: its characters left their castle's side, and it set up a heart machine of
			// its own.
			Assert.All(enemies.GetEnemyControllerDictionary().Values, e => Assert.True(e.transform.position.x < 21f));
			Assert.True(enemyMachines.GetHeartMachinesCount() > enemyMachinesAtStart);

			// A swipe on the character's icon opens its skill (Skill 1: 100 damage on every enemy); its clip's events
			// deal it, and once the clip has played the character goes on.
			EnemyController[] targets = enemies.GetEnemyControllerDictionary().Values.ToArray();
			Assert.Equal(2, targets.Length);
			Assert.StartsWith("dragged", Player.Drag(100f, 100f, 100f, 300f, "Character_01/CharaBase/CharIconAll/CharIcon"));
			Assert.Equal(BaseStatus.OpenSkill, first.GetStatus());
			Play.StepUntil(s => first.GetStatus() != BaseStatus.OpenSkill, 300, 10);
			Assert.Equal(BaseStatus.Idle, first.GetStatus());
			Assert.All(targets, e => Assert.True(e.isDead()));

			// A summoned unit goes with its character to the enemy castle and hits it as the player's unit (its leader among
			// the player's, none among the fallen enemies): the castle (100 HP, about 60 a hit of the character's) falls at
			// the unit's hit, well within the second before the character's next (the castle's HP as the game keeps it: the
			// screen's EnemyNum counts down to it).
			Play.Tap("Character_01/CharaBase/UnitIconAll/UnitIcon", 90);
			Assert.Equal(1, first.GetIndividualUnitManager().unitNum);
			Vector3 castle = battle.Get<CastleManager>().GetCastlePosition(BattleSide.Enemys);
			TouchGround(castle.x, castle.z);
			CastleParameter theirs = battle.Get<CastleManager>().GetCastleParameter(BattleSide.Enemys);
			Play.StepUntil(s => theirs.GetCurrentHp() < theirs.GetMaxHp(), 900, 1);
			Assert.InRange(theirs.GetCurrentHp(), 1, theirs.GetMaxHp() - 1);
			Play.StepUntil(s => theirs.GetCurrentHp() == 0, 20, 1);
			Assert.Equal(0, theirs.GetCurrentHp());
		}));
	}

	[Fact]
	public void ALongPressNextToThePandoraBoxOpensItAndItsGradesEffectTakesHold()
	{
		Play.InTempDir("battlebox", dir => NoExceptionLogged(() =>
		{
			SceneSingleBattle battle = ToBattle(dir);
			PlayerController first = battle.Get<PlayerManager>().GetPlayerController(1);
			// The quest's box stands at grid (13, 5); the character goes next to it, then a long press (half a second) opens it.
			Assert.True(battle.Get<PandoraBoxManager>().IsExists(1));
			TouchGround(12.5f, -5.5f);
			Play.StepUntil(s => first.transform.position.x > 12f && first.GetStatus() == BaseStatus.Idle, 600, 10);
			Assert.StartsWith("pressed", Player.Press(100f, 100f, 40, "PlayerMoveRect"));
			Assert.Equal(BaseStatus.OpenPandoraBox, first.GetStatus());
			// Once it has opened (5 s, then its result's 3 s), the first grade's attack up (1.5) holds on the party's living
			// characters: the helper by the castle (the opener, out in the field, may have fallen to the enemy meanwhile).
			Play.StepUntil(s => !battle.Get<PandoraBoxManager>().IsExists(1), 900, 10);
			Assert.False(battle.Get<PandoraBoxManager>().IsExists(1));
			Assert.Equal(1.5f, battle.Get<PlayerManager>().GetPlayerController(2).PandoraAttackRate);
		}));
	}
}

// The first tutorial battle, from a first launch that does not skip it: its guide, the partner, and the guided move.
public class TutorialBattleTests
{
	// The guide's text on the screen, or "" when none shows.
	static string Guide(string screen)
	{
		int i = screen.IndexOf("ExplainAll \"");
		return i < 0 ? "" : screen.Substring(i + 12, screen.IndexOf('"', i + 12) - i - 12);
	}

	static void TouchGrid(int x, int y)
	{
		BattleTests.TouchGround(x + 0.5f, -y - 0.5f);
	}

	// The battle screen's button of that part of a party member's slot.
	static void TapMember(int player, string part)
	{
		ScreenBattle screen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
		Play.Tap("Character_0" + (screen.GetPlayerIndexWithEmpty(player - 1) + 1) + "/CharaBase/" + part);
	}

	// The enemy each guide marks ("... enemy": the one the last lesson asks to defeat).
	static readonly Dictionary<string, int> GuideEnemy = new Dictionary<string, int> { { "TutorialDirection102", 1 }, { "TutorialDirection105", 2 },
		{ "TutorialDirection208", 3 }, { "TutorialDirection210", 3 }, { "TutorialDirection307", 1 }, { "TutorialDirection402", 1 },
		{ "TutorialDirection406 enemy", 2 } };

	// Does what the guide asks: a touch on the grid or enemy it marks, a swipe, a summon, a change of character, a skill,
	// an order to all; once a lesson's last guide has been followed (again), a touch on the enemy castle.
	static void FollowGuide(SceneTutorialBattleBase battle, string guide, bool again)
	{
		// The last lesson's point is on the way to the enemy that it asks to defeat.
		if (again && guide == "TutorialDirection406")
		{
			guide = "TutorialDirection406 enemy";
		}
		if (GuideEnemy.ContainsKey(guide))
		{
			GameObject enemy = battle.Get<EnemyManager>().GetEnemy(GuideEnemy[guide]);
			if (enemy != null)
			{
				BattleTests.TouchGround(enemy.transform.position.x, enemy.transform.position.z);
				return;
			}
			again = true;
		}
		switch (again && (guide == "TutorialDirection106" || guide == "TutorialDirection204" || guide == "TutorialDirection310"
			|| guide == "TutorialDirection406 enemy") ? "" : guide)
		{
			case "TutorialDirection101": TouchGrid(6, 2); break;
			case "TutorialDirection103": Assert.StartsWith("dragged", Player.Drag(900, 300, 300, 400, "PlayerMoveRect")); break;
			case "TutorialDirection104": case "TutorialDirection202": case "TutorialDirection401": TapMember(1, "UnitIconAll/UnitIcon"); break;
			case "TutorialDirection305": case "TutorialDirection405": TapMember(2, "UnitIconAll/UnitIcon"); break;
			// Away from the enemy it fights: a double tap.
			case "TutorialDirection209": TouchGrid(3, 2); TouchGrid(3, 2); break;
			case "TutorialDirection201": TouchGrid(5, 9); break;
			case "TutorialDirection203": case "TutorialDirection204": TouchGrid(16, 2); break;
			case "TutorialDirection301": case "TutorialDirection306": TapMember(2, "CharIconAll/CharIcon"); break;
			case "TutorialDirection303": TapMember(1, "CharIconAll/CharIcon"); break;
			case "TutorialDirection302": TouchGrid(4, 14); break;
			case "TutorialDirection304": TouchGrid(3, 13); break;
			// A skill opens by a drag on the character's icon.
			case "TutorialDirection308":
				ScreenBattle screen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
				Assert.StartsWith("dragged", Player.Drag(100, 100, 100, 400, "Character_0" + (screen.GetPlayerIndexWithEmpty(
					battle.Get<PlayerManager>().GetCurrentPlayerNo() - 1) + 1) + "/CharaBase/CharIconAll/CharIcon"));
				break;
			case "TutorialDirection309": Play.Tap("MsgBaseBtnAll/MsgBaseBtn"); break;
			case "TutorialDirection310": TouchGrid(7, 11); break;
			case "TutorialDirection404": Play.Tap("DamageIcon/Player2/BodyAll"); break;
			case "TutorialDirection406": TouchGrid(7, 8); break;
			default: TouchGrid(18, 7); break;
		}
	}

	// Plays the tutorial battle on screen by its guides to its win, each new guide read for pause frames before it is
	// followed, and goes on from the win (to the scene named).
	static void PlayLesson(string next = "scene SceneTutorial  screen ScreenTutorial", int pause = 0)
	{
		SceneTutorialBattleBase battle = Toolbox.Get<SceneManager>().CurrentScene as SceneTutorialBattleBase;
		Play.StepUntil(s => battle.GetGameState() == GameStatus.Battle, 3000);
		string last = null, read = null;
		// Between the guides the lesson's stories play (ConversationEvent).
		for (int f = 0, same = 0, shown = 0; f < 9000 && (battle.GetGameState() == GameStatus.Battle || battle.GetGameState() == GameStatus.ConversationEvent);
			f += 30, Player.Step(30))
		{
			string guide = Guide(Player.Screen());
			if (guide != read)
			{
				read = guide;
				shown = f;
			}
			if (battle.GetGameState() == GameStatus.Battle && f - shown >= pause && (guide != last || ++same == 10))
			{
				FollowGuide(battle, guide, guide == last);
				last = guide;
				same = 0;
			}
		}
		Play.StepUntil(s => s.Contains("NextPhaseButton [button]"), 900);
		Assert.StartsWith(next, Play.TapUntil("NextPhaseButton", s => s.StartsWith(next), 3000));
	}

	[Fact]
	public void AFirstLaunchThatDoesNotSkipPlaysTheFourTutorialBattlesToTheEraChoice()
	{
		Play.InTempDir("tutorialbattle", dir => BattleTests.NoExceptionLogged(() =>
		{
			Play.AtTitle(dir);
			Player.Step(60);
			Play.TapUntil("TapToStartButton", s => s.StartsWith("scene SceneAgreement  screen ScreenTermsOfService"), 3000);
			Play.TapUntil("AgreeButton", s => s.StartsWith("scene SceneInputName  screen ScreenInputName"), 3000);
			Play.Tap("NameSpace/Root/Label", 2);
			Assert.StartsWith("typed", Player.TypeText("NameSpace/Root/Label", "Alice"));
			Player.Step(5);
			Play.TapUntil("NameEntryAll/ConfirmButton", s => s.StartsWith("scene SceneTutorial  screen ScreenTutorial"), 3000);
			Player.Step(100);
			// Not skipping: the first tutorial battle.
			string guide = Play.TapUntil("WindowAll/RightButton", s => s.StartsWith("scene SceneTutorialBattle  screen ScreenBattle")
				&& s.Contains("ExplainAll \"TutorialDirection101\""), 3000);
			Assert.Contains("ExplainAll \"TutorialDirection101\"", guide);
			Assert.Equal(GameConst.BattleTutorial1, StaticGameVarbs.BattleInObjects.Quest.Id);
			Assert.Equal("cha_f_001", StaticGameVarbs.BattleInObjects.Tutorial.PartnerCharaModelId);
			PlayLesson();
			Player.Step(100);
			Assert.Equal(Tutorial.Progress.BattleHeartMachine, PlayerPreference.TutorialProgress);

			// The second to fourth: heart machines, two characters with skills and orders, units of another kind; the last
			// win ends the tutorial's battles (its closing story) on the era choice. The fourth's guides are each read for three
			// seconds first, while its second enemy waits where the last guide sends the second character and its units.
			for (int lesson = 2; lesson <= 4; lesson++)
			{
				Player.Step(100);
				Play.TapUntil("WindowAll/RightButton", s => s.StartsWith("scene SceneTutorialBattle  screen ScreenBattle"), 3000);
				Assert.Equal(GameConst.BattleTutorial1 + lesson - 1, StaticGameVarbs.BattleInObjects.Quest.Id);
				PlayLesson(pause: lesson == 4 ? 90 : 0);
			}
			Assert.StartsWith("scene SceneSelectAge", Play.StepUntil("scene SceneSelectAge", 1500));
			Assert.Equal(Tutorial.Progress.SelectAge, PlayerPreference.TutorialProgress);
		}));
	}

	[Fact]
	public void TheMenusTutorialAndPrologueReplaysReturnToTheMenuWithTheSavedProgressUntouched()
	{
		Play.InTempDir("tutorialreplay", dir =>
		{
			Play.AtHome(dir);
			Play.Tap("SubMenuAll/Option");
			Assert.StartsWith("scene SceneMenu  screen ScreenMenu", Play.StepUntil("scene SceneMenu  screen ScreenMenu", 1200));
			// Tutorial: the first lesson's page, then its battle; won, it goes back to the menu.
			Play.Tap("Grid/Tutorial", 30);
			Play.Tap("ListAll/List1Button", 30);
			Play.TapUntil("WindowAll/RightButton", s => s.StartsWith("scene SceneTutorialBattle  screen ScreenBattle"), 3000);
			Assert.Equal(GameConst.BattleTutorial1, StaticGameVarbs.BattleInObjects.Quest.Id);
			PlayLesson("scene SceneMenu  screen ScreenMenu");
			Assert.Equal(Tutorial.Progress.End, PlayerPreference.TutorialProgress);

			// The prologue: its story plays and ends on the menu.
			Play.Tap("Grid/Tutorial", 30);
			Assert.StartsWith("scene ScenePrologue", Play.TapUntil("WindowAll/LeftButton2", s => s.StartsWith("scene ScenePrologue"), 3000));
			Assert.StartsWith("scene SceneMenu  screen ScreenMenu", Play.StepUntil("scene SceneMenu  screen ScreenMenu", 3000));
			Assert.Equal(Tutorial.Progress.End, PlayerPreference.TutorialProgress);
			Player.Stop();
			Play.AtTitle(dir);
			Assert.Equal(Tutorial.Progress.End, PlayerPreference.TutorialProgress);
		});
	}
}
