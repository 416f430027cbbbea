using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// Co-op and PvP with two players: the host is the game in the test process, the guest a second start of the game
// (stubs/Player --no-servers) on the host's servers and its own data folder, driven by typed commands.
public class MultiTests
{
	// Co-op: the host opens a room for a quest (SelectStage → Multi → party → room), the guest finds it from the
	// home (MultiSelectCharacter → party → SceneMultiParticipation) and joins; both see both in the room's slots; the
	// host starts and both enter SceneMultiBattle, where the guest's summon and move act on the host, and the enemies
	// act on both until the battle is lost on both, and the host's give-up ends it on both.
	[Fact]
	public void CoopHostOpensARoomAGuestJoinsAndTheyBattleTogether()
	{
		ToCoopBattle("coop", (guest, battle, guestDir) =>
		{
			// The guest leads characters 3 and 4: its summon appears on the host, and its unit follows the guest's move there.
			Assert.False(PhotonManager.Instance.IsMyCharacter(3));
			PlayerController guestLeader = battle.Get<PlayerManager>().GetPlayerController(3);
			IndividualUnitManager units = guestLeader.GetIndividualUnitManager();
			guest.Run("tap Character_03/CharaBase/UnitIconAll/UnitIcon");
			guest.Until(s => units.unitNum == 1, 300);
			Assert.Equal(1, units.unitNum);
			Transform unit = units.GetUnitObject(units.GetActiveIndexList()[0]).transform;
			float unitX = unit.position.x;
			// Each side's camera looks down on its own first character: the guest's touch 4 cells right of its leader is
			// where the host's camera shows the ground 4 cells right of the host's leader.
			Vector3 hostLeader = battle.Get<PlayerManager>().GetPlayerController(1).transform.position;
			Vector3 ground = GameObject.Find("Main Camera").GetComponent<Camera>().WorldToScreenPoint(hostLeader + new Vector3(4f, 0f, 0f));
			Assert.StartsWith("touched", guest.Run("touch " + ground.x + " " + ground.y + " PlayerMoveRect"));
			guest.Until(s => guestLeader.transform.position.x > 6f && unit.position.x > unitX + 2f, 600);
			Assert.True(guestLeader.transform.position.x > 6f);
			Assert.True(unit.position.x > unitX + 2f);

			// The enemies, moved by the master, bring the players' castle down on both sides; the guest's loss reaches the
			// master, whose side then offers to continue.
			CastleParameter castle = battle.Get<CastleManager>().GetCastleParameter(BattleSide.Player);
			string guestScreen = guest.Until(s => castle.GetCurrentHp() < castle.GetMaxHp() && s.Contains("PlayerNum \"" + castle.GetCurrentHp() + "\""), 3600);
			Assert.True(castle.GetCurrentHp() < castle.GetMaxHp());
			Assert.Contains("PlayerNum \"" + castle.GetCurrentHp() + "\"", guestScreen);
			guest.Until(s => Player.Screen().Contains("GiveupButton"), 3600);
			Assert.Equal(0, castle.GetCurrentHp());
			Assert.True(PhotonManager.Instance.IsAllGuestLoseGame());
			Assert.Contains("PlayerNum \"0\"", guest.Run("screen"));

			// The master gives up: each side ends its battle on the server (battleLose) and leaves it, the host to the
			// stage select (home on a new login-bonus day), the guest home.
			DateTime newDay = DateTime.Parse(PlayerPreference.NextLoginBonusDate);
			Play.Tap("GiveupButton");
			string guestHome = guest.Until(s => s.StartsWith(Play.Home) && AtHostsEnd(newDay), 900);
			Assert.StartsWith(Play.Home, guestHome);
			Assert.True(AtHostsEnd(newDay), Player.Screen());
			using (System.Text.Json.JsonDocument users = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(guestDir, "serverdata", "users.json"))))
			{
				Assert.Equal(2, users.RootElement.GetArrayLength());
				foreach (System.Text.Json.JsonElement u in users.RootElement.EnumerateArray())
				{
					Assert.Equal(System.Text.Json.JsonValueKind.Null, u.GetProperty("Battle").ValueKind);
					Assert.Equal(1, u.GetProperty("MultiBattles").GetInt32());
				}
			}
		});
	}

	// The co-op win: right after the start (the players' characters fall early), the host's swipe brings the enemy castle
	// into view, and its touch where the screen shows it sends its first character there; its hits, through the master,
	// bring the castle down on both sides, each sends battleWinResult and shows the result.
	[Fact]
	public void CoopHostsTouchOnTheEnemyCastleWinsOnBothSides()
	{
		ToCoopBattle("coopwin", (guest, battle, guestDir) =>
		{
			Assert.StartsWith("dragged", Player.Drag(900f, 300f, 300f, 300f, "PlayerMoveRect"));
			BattleTests.TouchShown("EnemysCastle_Lv1");
			string guestWin = guest.Until(s => s.Contains("NextPhaseButton [button]") && Player.Screen().Contains("NextPhaseButton [button]"), 2400);
			Assert.Equal(GameStatus.BattleWin, battle.GetGameState());
			Assert.Contains("NextPhaseButton [button]", guestWin);
			// Each side goes on to its result: battleWinResult with its own battle's token, then SceneResult.
			Play.TapUntil("NextPhaseButton", s => s.Contains("NiceWindowAll"), 300);
			Play.TapUntil("NiceWindowAll/ConfirmButton", s => s.StartsWith("scene SceneResult"), 3000);
			Assert.StartsWith("tapped", guest.Tap("NextPhaseButton", 60));
			guest.Until(s => s.Contains("NiceWindowAll"), 300);
			Assert.StartsWith("tapped", guest.Tap("NiceWindowAll/ConfirmButton", 60));
			string guestResult = guest.Until(s => s.StartsWith("scene SceneResult  screen ScreenResult") && s.Contains("Item01"), 3000);
			Assert.StartsWith("scene SceneResult  screen ScreenResult", guestResult);
			Assert.StartsWith("scene SceneResult  screen ScreenResult", Player.Screen());
			// Taps skip the result's steps; then the host goes to the stage select (home on a new login-bonus day), the
			// guest home.
			DateTime newDay = DateTime.Parse(PlayerPreference.NextLoginBonusDate);
			string input = "AnchorResultFront/AnchorCenter/UIScaler/Input";
			string home = guestResult;
			for (int i = 0; i < 12 && !(home.StartsWith(Play.Home) && AtHostsEnd(newDay)); i++)
			{
				Player.Tap(input);
				guest.Run("tap " + input);
				home = guest.Until(s => s.StartsWith(Play.Home) && AtHostsEnd(newDay), 60);
			}
			Assert.StartsWith(Play.Home, home);
			Assert.True(AtHostsEnd(newDay), Player.Screen());
			// Each player's win ends its battle, counts as a co-op win and gives its own characters their experience, once.
			using (System.Text.Json.JsonDocument users = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(guestDir, "serverdata", "users.json"))))
			{
				foreach (System.Text.Json.JsonElement u in users.RootElement.EnumerateArray())
				{
					Assert.Equal(System.Text.Json.JsonValueKind.Null, u.GetProperty("Battle").ValueKind);
					Assert.Equal(150, u.GetProperty("CharaExp").GetProperty("1").GetInt32());
					Assert.Equal(150, u.GetProperty("CharaExp").GetProperty("2").GetInt32());
					Assert.Equal(1, u.GetProperty("MultiWins").GetInt32());
				}
			}
		});
	}

	// A co-op passcode must be four digits: two are refused with the game's dialog, and the party screen stays; its edit
	// button then opens the keypad for a right one.
	[Fact]
	public void CoopPasscodeOfTwoDigitsIsRefused()
	{
		Play.InTempDir("coop-pass", dir =>
		{
			PastTutorial(dir, "Guest");
			Play.HomeFromTitle();
			Play.TapUntil("MultiSelectCharacter", s => s.StartsWith("scene SceneMultiSelectCharacter") && s.Contains("Chara_01") && s.Contains("Lock [button]"), 900);
			Player.Step(30);
			Play.Tap("Lock", 30);
			Assert.StartsWith("typed", Player.TypeText("Lock", "12"));
			Player.Step(30);
			Assert.Contains("PassNum \"12\"", Player.Screen());
			FillParty();
			string refused = TapConfirm(s => s.Contains("Text \"txt_sys_0026\""));
			Assert.Contains("Text \"txt_sys_0026\"", refused);
			Player.Step(120);
			Assert.StartsWith("scene SceneMultiSelectCharacter", Player.Screen());
			Assert.Equal(PlayType.MultiCoop, StaticGameVarbs.NowPlayType);
			// The locked passcode's edit button opens the keypad again: the code is put right.
			Play.Tap("SingleBtnAll/Btn_1", 30);
			Play.Tap("EditButton", 30);
			Assert.StartsWith("typed", Player.TypeText("EditButton", "1234"));
			Player.Step(30);
			Assert.Contains("PassNum \"1234\"", Player.Screen());
		});
	}

	// A guest who leaves the room by its back button goes to its home, and the host's room shows its slot empty again,
	// the start button off.
	[Fact]
	public void CoopGuestWhoLeavesTheRoomIsGoneFromTheHostsRoom()
	{
		ToCoopBattle("coopleave", null, guest =>
		{
			GarbezaUIButton decision = GameObject.Find("Decision").GetComponent<GarbezaUIButton>();
			Assert.True(decision.IsEnableBtn);
			guest.Run("tap BackButtonAll/Home");
			string guestHome = guest.Until(s => s.StartsWith(Play.Home) && !Player.Screen().Contains("UserName \"Guest\""), 900);
			Assert.StartsWith(Play.Home, guestHome);
			string room = Player.Screen();
			Assert.StartsWith("scene SceneMultiRoomLastConfirmation", room);
			Assert.Contains("UserName \"Host\"", room);
			Assert.DoesNotContain("UserName \"Guest\"", room);
			Assert.False(decision.IsEnableBtn);
		});
	}

	// A guest whose game quits during the battle is announced on the host's battle: the disconnect window of each of the
	// guest's characters opens, the host's own stay closed, and the battle goes on.
	[Fact]
	public void CoopGuestWhoQuitsTheBattleIsAnnounced()
	{
		ToCoopBattle("coopquit", (guest, battle, guestDir) =>
		{
			Func<int, Transform> window = no => GameObject.Find("CharacterUIAll/Character_0" + no + "/ConnectBreakAll").transform;
			Assert.Equal(Vector3.zero, window(3).localScale);
			guest.Dispose();
			Play.StepUntil(s => window(3).localScale == Vector3.one && window(4).localScale == Vector3.one, 600);
			Assert.Equal(Vector3.one, window(3).localScale);
			Assert.Equal(Vector3.one, window(4).localScale);
			Assert.Equal(Vector3.zero, window(1).localScale);
			Assert.Equal(GameStatus.Battle, battle.GetGameState());
		});
	}

	// Heart gifts: the host taps the heart button on the guest's character, twice; each time the master moves a gift's five
	// hearts, the host's count drops and the guest's rises, and each screen shows the other's count as its own screen
	// does. Both sides gain the same hearts meanwhile, so the gifts show in the difference of the two counts. Then the
	// host gives up from the exit menu, and each goes where the game sends it.
	[Fact]
	public void CoopHeartButtonSendsHeartsToTheOtherPlayer()
	{
		ToCoopBattle("coopheart", (guest, battle, guestDir) =>
		{
			Func<int, bool> moved = hearts =>
			{
				for (int i = 0; i < 600; i++)
				{
					Player.Step(1);
					guest.Run("step 1");
					string host = Player.Screen(), other = guest.Run("screen");
					int hostOwn = Shown(host, "HeartAll", "Num \""), guestOwn = Shown(other, "HeartAll", "Num \"");
					if (guestOwn - hostOwn == hearts && Shown(host, "Character_03", "MultiHeart [button]", "Label \"") == guestOwn
						&& Shown(other, "Character_01", "MultiHeart [button]", "Label \"") == hostOwn)
					{
						return true;
					}
				}
				return false;
			};
			Assert.True(moved(0));
			Play.Tap("Character_03/CharaBase/MultiHeartAll/MultiHeart");
			Assert.True(moved(10));
			// The first gift's answer has freed the sender for the next.
			Play.Tap("Character_03/CharaBase/MultiHeartAll/MultiHeart");
			Assert.True(moved(20));

			// The master gives up from the exit menu: it ends its battle on the server (battleLose) and leaves for the
			// stage select; the guest, its master gone, gets the disconnect dialog, whose OK takes it home.
			DateTime newDay = DateTime.Parse(PlayerPreference.NextLoginBonusDate);
			Play.TapUntil("ExitAll/Exit", s => s.Contains("Text \"txt_continue_009\""), 300);
			Play.Tap("DoubleBtnAll/Btn_2");
			Assert.Contains("Text \"txt_common_multi_003\"", guest.Until(s => s.Contains("Text \"txt_common_multi_003\"") && AtHostsEnd(newDay), 900));
			Assert.True(AtHostsEnd(newDay), Player.Screen());
			Assert.StartsWith("tapped", guest.Tap("SingleBtnAll/Btn_1", 300));
			Assert.StartsWith(Play.Home, guest.Until(Play.Home, 900));
		});
	}

	// The number a screen's label shows after the given parts, in order.
	static int Shown(string screen, params string[] parts)
	{
		int at = 0;
		foreach (string part in parts)
		{
			at = screen.IndexOf(part, at) + part.Length;
		}
		return int.Parse(screen.Substring(at, screen.IndexOf('"', at) - at));
	}

	// A co-op strategy skill: the guest's swipe on its character's icon opens its skill (Skill 1: 100 damage on every
	// enemy); its damage goes to the master, which hands it on to all and ends the enemies it kills: they fall on the host.
	[Fact]
	public void CoopGuestsSkillTakesEffectOnBothSides()
	{
		ToCoopBattle("coopskill", (guest, battle, guestDir) =>
		{
			EnemyController[] targets = battle.Get<EnemyManager>().GetEnemyControllerDictionary().Values.ToArray();
			Assert.NotEmpty(targets);
			BattleTests.NoExceptionLogged(() =>
			{
				Assert.StartsWith("dragged", guest.Run("drag 100 100 100 300 Character_03/CharaBase/CharIconAll/CharIcon"));
				guest.Until(s => targets.All(e => e.isDead()), 600);
			});
			Assert.All(targets, e => Assert.True(e.isDead()));
			// Nor on the guest's side, from its start through its battle's load and its skill.
			Assert.DoesNotContain("[Exception]", guest.Errors);
		});
	}

	// Two starts to a co-op battle: the guest's account and the host's past the tutorial, the host's room for a quest,
	// the guest's join from the home, the host's start; then fight runs on both battles, started (with no fight, inRoom
	// runs in the room instead).
	internal static void ToCoopBattle(string name, Action<Guest, SceneMultiBattle, string> fight, Action<Guest> inRoom = null)
	{
		string guestDir = Play.TempDir(name + "-guest");
		Play.InTempDir(name + "-host", dir =>
		{
			// The guest's account first (its first launch), on the servers this start launches; then the host's.
			PastTutorial(guestDir, "Guest");
			PastTutorial(dir, "Host");
			using (Guest guest = new Guest(guestDir))
			{
				guest.Home();

				Play.HomeFromTitle();
				Play.Tap("SelectStage");
				Play.StepUntil(s => s.Contains("Title \"Arrival\"") && UnityEngine.Object.FindObjectOfType<QuestAllUI>().NowPopupState == QuestAllUI.PopupState.Open, 1200);
				Play.TapUntil("Quest_00/MenuBtn", s => s.Contains("Title \"Market Street\""), 1200);
				Play.TapUntil("Quest_01/MenuBtn", s => s.Contains("SoloMultiMessegeBox"), 300);
				Play.TapUntil("Mode/Multi", s => s.StartsWith("scene SceneMultiSelectCharacter") && s.Contains("Chara_01"), 600);
				FillParty();
				string room = TapConfirm(s => s.StartsWith("scene SceneMultiRoomLastConfirmation") && s.Contains("UserName \"Host\""));
				Assert.Contains("UserName \"Host\"", room);

				guest.Run("tap MultiSelectCharacter");
				guest.Until(s => s.StartsWith("scene SceneMultiSelectCharacter") && s.Contains("Chara_01"), 600);
				guest.Run("tap Chara_01/Chara");
				guest.Until(s => s.Contains("Name \"Swordsman\""), 300);
				guest.Run("tap PU_All_02/HitRect");
				guest.Run("step 30");
				guest.Run("tap Chara_02/Chara");
				guest.Until(s => s.Contains("Name \"Swordswoman\""), 300);
				string rooms = "";
				for (int i = 0; i < 8 && !rooms.StartsWith("scene SceneMultiParticipation"); i++)
				{
					// Confirm takes input once the party's models have loaded; a tap before that is lost: tap again.
					guest.Run("step 30");
					guest.Run("tap Confirm");
					rooms = guest.Until(s => s.StartsWith("scene SceneMultiParticipation") && s.Contains("MultiRoom_001"), 300);
				}
				Assert.Contains("QuestName \"Market Street\"", rooms);

				// The guest joins: both rooms show both players.
				guest.Run("tap MultiRoom_001/UserData");
				string guestRoom = guest.Until(s => s.StartsWith("scene SceneMultiRoomLastConfirmation") && s.Contains("UserName \"Host\"") && s.Contains("UserName \"Guest\""), 900);
				Assert.Contains("UserName \"Guest\"", guestRoom);
				Assert.Contains("UserName \"Host\"", guestRoom);
				room = Play.StepUntil(s => s.Contains("UserName \"Guest\""), 300);
				Assert.Contains("UserName \"Guest\"", room);
				if (fight == null)
				{
					inRoom(guest);
				}
				else
				{
					// The host starts: both go to the battle.
					Play.Tap("Decision");
					string guestBattle = guest.Until(s => s.StartsWith("scene SceneMultiBattle"), 1200);
					Assert.StartsWith("scene SceneMultiBattle", guestBattle);
					Assert.StartsWith("scene SceneMultiBattle", Play.StepUntil("scene SceneMultiBattle", 600));
					SceneMultiBattle battle = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;

					// Both battle screens report ready (events 32/33) and the master starts the game on both. The start comes
					// over Photon in real time, so the guest's opening may end after the host's: its battle screen takes input
					// once the opening has ended, as its move area shows. The guest alone steps to it and on as long as the
					// host's battle has run, so both battles have run as long (their cameras alike) when fight starts.
					string guestStart = guest.Until(s => battle.GetGameState() == GameStatus.Battle && s.Contains("Character_03"), 1800);
					Assert.Equal(GameStatus.Battle, battle.GetGameState());
					for (int i = 0; i < 300 && !guestStart.Contains("PlayerMoveRect [button]"); i++)
					{
						guest.Run("step 1");
						guestStart = guest.Run("screen");
					}
					Assert.Contains("PlayerMoveRect [button]", guestStart);
					guest.Run("step " + (int)Math.Round(StaticGameVarbs.BattlePlayTime / Time.deltaTime));

					fight(guest, battle, guestDir);
				}
			}
			// The next test's game starts with no Photon connection, as a new process would.
			PhotonManager.Instance.Disconnect();
			Player.Step(30);
		});
		if (Directory.Exists(guestDir))
		{
			Directory.Delete(guestDir, true);
		}
	}

	// Fills the party's empty slots (the party screen keeps the last party chosen): each slot, then a character not yet
	// in the party.
	internal static void FillParty()
	{
		SceneSelectCharacter scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectCharacter;
		for (int slot = 0; slot < scene.SelectCharaIds.Count; slot++)
		{
			if (scene.SelectCharaIds[slot] != 0)
			{
				continue;
			}
			Play.Tap("PU_All_0" + (slot + 1) + "/HitRect", 30);
			int k = scene.CharaDataList.FindIndex(c => !scene.SelectCharaIds.Contains(c.Status.Chara.Id));
			Play.TapUntil("Chara_0" + (k + 1) + "/Chara", s => scene.SelectCharaIds[slot] != 0, 300);
		}
		Player.Step(30);
	}

	// Taps the party's Confirm once it takes input (once every character's models have loaded), then steps until done
	// holds for the screen.
	internal static string TapConfirm(Func<string, bool> done)
	{
		GarbezaUIButton confirm = UnityEngine.GameObject.Find("Confirm").GetComponent<GarbezaUIButton>();
		Play.StepUntil(s => confirm.IsEnableBtn, 1200);
		return Play.TapUntil("Confirm", done, 1800);
	}

	// Where the master goes after a co-op battle: the stage select; or, once the login bonus's next date (newDay, the
	// host's home gave it) has come, home for the new day's bonus (the game's CheckLoginBonusDate, at midnight here).
	internal static bool AtHostsEnd(DateTime newDay)
	{
		string screen = Player.Screen();
		return screen.StartsWith("scene SceneSelectStage") || (DateTime.Now >= newDay && screen.StartsWith(Play.Home));
	}

	// Starts the game on dir (keeping the servers already running) to the title, past the tutorial: named, its era
	// chosen, with the game's own requests.
	internal static void PastTutorial(string dir, string name)
	{
		Play.AtTitle(dir);
		Play.ReturningPlayer();
		StaticGameVarbs.EditedUserName = name;
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UserNameSign, string.Empty);
		Player.Step(60);
		Play.ChooseEra(AgeType.Present);
	}

	// The second player: the start as its own process, one typed command a line; each answer ends with its frame line.
	internal class Guest : IDisposable
	{
		readonly Process process;
		readonly StringBuilder errors = new StringBuilder();

		public Guest(string dir)
		{
			string root = AppContext.BaseDirectory;
			for (DirectoryInfo d = new DirectoryInfo(root); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj")))
				{
					root = d.FullName;
					break;
				}
			}
			DirectoryInfo framework = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
			ProcessStartInfo info = new ProcessStartInfo("dotnet");
			info.ArgumentList.Add(Path.Combine(root, "stubs", "Player", "bin", framework.Parent.Name, "net10.0", "Player.dll"));
			info.ArgumentList.Add("--no-servers");
			info.Environment["GAME_DATA_DIR"] = dir;
			info.Environment["GAME_HOSTS"] = Environment.GetEnvironmentVariable("GAME_HOSTS");
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.UseShellExecute = false;
			process = Process.Start(info);
			process.ErrorDataReceived += (s, e) =>
			{
				if (e.Data != null && !e.Data.StartsWith("[Log]"))
				{
					lock (errors)
					{
						errors.Append(e.Data).Append('\n');
					}
				}
			};
			process.BeginErrorReadLine();
		}

		public string Errors { get { lock (errors) { return errors.ToString(); } } }

		// Sends one command and returns its answer.
		public string Run(string command)
		{
			process.StandardInput.WriteLine(command);
			if (!command.StartsWith("step"))
			{
				process.StandardInput.WriteLine("step 0");
			}
			StringBuilder answer = new StringBuilder();
			string line;
			while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("frame "))
			{
				answer.Append(line).Append('\n');
			}
			if (line == null)
			{
				process.WaitForExit();
				throw new Exception("the guest stopped: " + errors);
			}
			return answer.ToString();
		}

		// Taps name once it takes a tap (a widget still scaling in, or a screen with its input off, takes none yet), trying
		// a frame later each time, for at most maxFrames.
		public string Tap(string name, int maxFrames)
		{
			string answer = Run("tap " + name);
			for (int i = 0; i < maxFrames && !answer.StartsWith("tapped"); i++)
			{
				Run("step 1");
				answer = Run("tap " + name);
			}
			return answer;
		}

		// Steps the guest and the host (so both sides' messages move) until the guest's screen satisfies done.
		public string Until(Func<string, bool> done, int maxFrames)
		{
			string screen = Run("screen");
			for (int i = 0; i < maxFrames && !done(screen); i += 30)
			{
				Run("step 30");
				Player.Step(30);
				screen = Run("screen");
			}
			return screen;
		}

		// From the title to the home, past its daily pop-ups.
		public void Home()
		{
			Until(Play.Title, 6000);
			Run("tap TapToStartButton");
			Until(s => s.StartsWith(Play.Home) && s.Contains("UIButton_Back"), 3000);
			Run("tap UIButton_Back");
			Until(s => s.Contains("OKButton"), 300);
			Run("tap OKButton");
			Until(s => !s.Contains("OKButton"), 300);
		}

		public string Until(string want, int maxFrames)
		{
			return Until(s => s.StartsWith(want), maxFrames);
		}

		public void Dispose()
		{
			try
			{
				process.StandardInput.WriteLine("quit");
				if (!process.WaitForExit(10000))
				{
					process.Kill(true);
				}
			}
			catch (Exception)
			{
			}
			process.Dispose();
		}
	}
}
