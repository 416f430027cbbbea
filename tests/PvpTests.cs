using System.IO;
using System.Linq;
using Xunit;

// PvP with two players: the host is the game in the test process, the guest a second start (MultiTests.Guest).
public class PvpTests
{
	// Both pick PvP from the home, their party and helper, then auto matching: the host finds no room and makes one,
	// the guest's random join finds it; both see both teams on the opponent confirmation; the PvP server takes the
	// host's begin parameters, gets the battle from the game server and hands it to both, and both enter the battle; the
	// guest's summon reaches the host as the enemy's;
	// the host gives up and both get the result with the battle points the game server keeps; the loser goes home.
	[Fact]
	public void TwoPlayersAutoMatchBattleAndGetTheResult()
	{
		ToMatching("pvp", guest =>
		{
			Play.Tap("AutoMatching", 60);
			guest.Run("step 60");
			guest.Run("tap AutoMatching");

			// Each sees both teams on the opponent confirmation, then the countdown takes both to the battle; once both
			// opening cameras have ended the PvP server starts the fight.
			SceneMultiBattle battle = BothToBattle(guest, "Name \"Host\"");

			// The guest's summon goes to the PvP server, which hands it on as a master does: on the host the guest's
			// character is an enemy, and the summon is that enemy's.
			System.Collections.Generic.IEnumerable<IndividualUnitManager> enemyUnits = battle.Get<EnemyManager>().GetEnemyControllerDictionary().Values.Select(e => e.GetIndividualUnitManager());
			Assert.Equal(0, enemyUnits.Sum(u => u.allUnitNum));
			// The guest's battle takes input once its own start has played.
			Assert.StartsWith("tapped", guest.Tap("Character_01/CharaBase/UnitIconAll/UnitIcon", 600));
			guest.Until(s => enemyUnits.Sum(u => u.allUnitNum) == 1, 300);
			Assert.Equal(1, enemyUnits.Sum(u => u.allUnitNum));
			Assert.Equal(0, battle.Get<PlayerManager>().GetPlayerControllerDictionary().Values.Sum(p => p.GetIndividualUnitManager().allUnitNum));

			// The host gives up from the exit menu: the server judges it, the game server keeps the battle points, and
			// both get the result.
			HostGivesUp(guest, "txt_common_pvp_004");
			Assert.Contains("ReMatchButton", Player.Screen());
			Assert.Equal(BattleSide.Enemys, PvP.StaticStatus.ResultData.WinSide);
			Assert.Equal(20, PvP.StaticStatus.ResultData.UserBPDict.Values.Sum(bp => bp.NewBp - bp.OldBp));

			// The winner has declined the rematch: the loser taps through its result and goes home; the winner through its
			// result and its like window.
			LoserGoesHome();
			WinnerGoesHome(guest);
		});
	}

	// The private room: the host locks a passcode, waits for an opponent and picks a map of its own era from the game
	// server's list; the guest with another passcode finds no room, with the host's passcode finds the host's room
	// and its map, and joins; both see both teams and the map on the opponent confirmation and enter the battle; the
	// host's give-up ends it with the private result, no battle points changed; the loser goes home.
	[Fact]
	public void PrivateRoomHostPicksAMapAndTheGuestJoinsWithThePasscode()
	{
		ToMatching("pvp-room", guest =>
		{
			Play.Tap("Lock", 30);
			Player.TypeText("Lock", "1234");
			Player.Step(30);
			string maps = Play.TapUntil("WaitOpponent", s => s.StartsWith("scene ScenePvPMapSelect") && s.Contains("MapName \"Ford\""), 600);
			Assert.Contains("Title \"Present\"", maps);
			Assert.Contains("MapName \"Plains\"", maps);
			Play.TapUntil("Parts_1/LeftPosition/MapDataAll/DownParts/CenterButton", s => s.StartsWith("scene ScenePvPOpponentConfirm"), 600);
			Player.Step(60);

			// Photon's lobby is picked by the passcode's last two digits: 5534 shares the host's, and the rooms of
			// another passcode are not listed.
			guest.Run("tap Lock");
			guest.Run("step 30");
			guest.Run("type Lock 5534");
			guest.Run("step 30");
			guest.Run("tap SerchOpponent");
			string rooms = guest.Until(s => s.StartsWith("scene ScenePvPOpponentSelect") && s.Contains("ReloadBtn"), 900);
			Assert.Contains("PassNum \"5534\"", rooms);
			// Photon's room list comes in real time: once Reload takes input (3 s), it lists the lobby as it is now.
			System.Threading.Thread.Sleep(500);
			guest.Run("step 240");
			guest.Run("tap ReloadBtn");
			rooms = guest.Until(s => s.Contains("UserName \"Host\""), 60);
			Assert.DoesNotContain("UserName \"Host\"", rooms);
			for (int i = 0; i < 10 && !rooms.StartsWith("scene ScenePvPSelectMatching"); i++)
			{
				// Back takes input once the screen has faded in: tap again until the matching choice.
				guest.Run("tap UIButton_Back");
				rooms = guest.Until(s => s.StartsWith("scene ScenePvPSelectMatching"), 90);
			}
			// The lock is on and its code kept: off and on again opens the keyboard for a new code.
			guest.Run("tap Lock");
			guest.Run("step 30");
			guest.Run("tap Lock");
			guest.Run("step 30");
			guest.Run("type Lock 1234");
			guest.Run("step 30");
			guest.Run("tap SerchOpponent");
			rooms = guest.Until(s => s.StartsWith("scene ScenePvPOpponentSelect") && s.Contains("ReloadBtn"), 900);
			for (int i = 0; i < 10 && !rooms.Contains("UserName \"Host\""); i++)
			{
				System.Threading.Thread.Sleep(300);
				guest.Run("step 240");
				guest.Run("tap ReloadBtn");
				rooms = guest.Until(s => s.Contains("UserName \"Host\""), 60);
			}
			Assert.Contains("Name \"Plains\"", rooms);

			guest.Run("tap PvPOpponentSelectScrollParts/Button");
			// The host gives up (the private room's own question): both get the private result, with no battle
			// points won or lost; the loser taps through it and goes home.
			SceneMultiBattle battle = BothToBattle(guest, "Plains");
			HostGivesUp(guest, "txt_common_pvp_008");
			Assert.True(PvP.StaticStatus.IsPrivateMatch);
			Assert.Equal(0, PvP.StaticStatus.ResultData.UserBPDict.Values.Sum(bp => System.Math.Abs(bp.NewBp - bp.OldBp)));
			LoserGoesHome();
		});
	}

	// A PvP passcode must be four digits: with two, the search for an opponent is refused with the game's dialog; the
	// edit button then opens the keypad for a right one.
	[Fact]
	public void PvpPasscodeOfTwoDigitsIsRefused()
	{
		Play.InTempDir("pvp-pass", dir =>
		{
			MultiTests.PastTutorial(dir, "Host");
			HostToMatching();
			Play.Tap("Lock", 30);
			Player.TypeText("Lock", "12");
			Player.Step(30);
			Assert.Contains("PassNum \"12\"", Player.Screen());
			string refused = Play.TapUntil("SerchOpponent", s => s.Contains("Text \"txt_sys_0026\""), 300);
			Assert.Contains("Text \"txt_sys_0026\"", refused);
			Player.Step(120);
			Assert.StartsWith("scene ScenePvPSelectMatching", Player.Screen());
			// The locked passcode's edit button opens the keypad again: the code is put right.
			Play.Tap("SingleBtnAll/Btn_1", 30);
			Play.Tap("EditButton", 30);
			Assert.StartsWith("typed", Player.TypeText("EditButton", "1234"));
			Player.Step(30);
			Assert.Contains("PassNum \"1234\"", Player.Screen());
		});
	}

	// The guest from its home through PvP's party and helper to the matching choice.
	// Two starts past the tutorial (the host in the test process, the guest a second start), each from the home through
	// PvP's party and helper to the matching choice; then play; then both leave.
	static void ToMatching(string name, System.Action<MultiTests.Guest> play)
	{
		string guestDir = Play.TempDir(name + "-guest");
		Play.InTempDir(name + "-host", dir =>
		{
			MultiTests.PastTutorial(guestDir, "Guest");
			MultiTests.PastTutorial(dir, "Host");
			using (MultiTests.Guest guest = new MultiTests.Guest(guestDir))
			{
				guest.Home();
				GuestToMatching(guest);
				HostToMatching();
				play(guest);
			}
			PhotonManager.Instance.Disconnect();
			Player.Step(30);
		});
		if (Directory.Exists(guestDir))
		{
			Directory.Delete(guestDir, true);
		}
	}

	// Both step side by side (as two devices run) from the opponent confirmation, where each sees the other's team and
	// what else it must, to SceneMultiBattle, until the fight starts; the host's battle.
	static SceneMultiBattle BothToBattle(MultiTests.Guest guest, string sees)
	{
		string screen = "", host = "";
		bool hostSawGuest = false, guestSawHost = false;
		for (int frame = 0; frame < 2400 && !(screen.StartsWith("scene SceneMultiBattle") && host.StartsWith("scene SceneMultiBattle")); frame += 5)
		{
			guest.Run("step 5");
			Player.Step(5);
			host = Player.Screen();
			screen = guest.Run("screen");
			hostSawGuest |= host.StartsWith("scene ScenePvPOpponentConfirm") && host.Contains("Name \"Guest\"") && host.Contains(sees);
			guestSawHost |= screen.StartsWith("scene ScenePvPOpponentConfirm") && screen.Contains("Name \"Host\"") && screen.Contains(sees);
		}
		Assert.True(hostSawGuest && guestSawHost);
		Assert.StartsWith("scene SceneMultiBattle", screen);
		Assert.StartsWith("scene SceneMultiBattle", host);
		SceneMultiBattle battle = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
		guest.Until(s => battle.GetGameState() == GameStatus.Battle, 1800);
		return battle;
	}

	// The host gives up from the exit menu, answering its question (the text id) yes; the guest shows it the winner's
	// result, the host the loser's.
	static void HostGivesUp(MultiTests.Guest guest, string question)
	{
		Play.TapUntil("ExitAll/Exit", s => s.Contains("Text \"" + question + "\""), 300);
		Play.Tap("DoubleBtnAll/Btn_2");
		string screen = guest.Until(s => s.Contains("Text \"txt_common_pvp_003\"") && Player.Screen().Contains("LoseAnimation"), 600);
		Assert.Contains("Text \"txt_common_pvp_003\"", screen);
	}

	// The loser (the host) taps through its result to the home.
	static void LoserGoesHome()
	{
		string home = Player.Screen();
		for (int i = 0; i < 10 && !home.StartsWith(Play.Home); i++)
		{
			TapResult(Player.Tap);
			home = Play.StepUntil(Play.Home, 60);
		}
		Assert.StartsWith(Play.Home, home);
	}

	// The winner (the guest) closes the give-up's notice, taps through its result to its like window, likes the loser and
	// confirms: it goes home.
	static void WinnerGoesHome(MultiTests.Guest guest)
	{
		Assert.StartsWith("tapped", guest.Tap("SingleBtnAll/Btn_1", 300));
		string liked = "";
		for (int i = 0; i < 10 && !liked.StartsWith("tapped"); i++)
		{
			TapResult(name => guest.Run("tap " + name));
			guest.Run("step 60");
			liked = guest.Run("tap NiceWindowAll/CharaAll/Chara_1");
		}
		Assert.StartsWith("tapped", liked);
		Assert.StartsWith("tapped", guest.Tap("NiceWindowAll/ConfirmButton", 300));
		Assert.StartsWith(Play.Home, guest.Until(Play.Home, 1200));
	}

	// A tap on the result: its shield takes the first (the points' animation's skip), the result's own input the next.
	static void TapResult(System.Func<string, string> tap)
	{
		if (!tap("PvPBattleResultAllUI/InputShield").StartsWith("tapped"))
		{
			tap("NormalResultUI/InputShield");
		}
	}

	static void GuestToMatching(MultiTests.Guest guest)
	{
		guest.Run("tap PvPSelectCharacter");
		guest.Until(s => s.StartsWith("scene ScenePvPSelectCharacter") && s.Contains("Chara_01"), 900);
		for (int slot = 1; slot <= 3; slot++)
		{
			guest.Run("tap PU_All_0" + slot + "/HitRect");
			guest.Run("step 30");
			guest.Run("tap Chara_0" + slot + "/Chara");
			guest.Run("step 30");
		}
		string screen = "";
		for (int i = 0; i < 8 && !screen.StartsWith("scene ScenePvPSelectMatching"); i++)
		{
			// Confirm and the helper take input once their models have loaded: tap again until the next screen.
			guest.Run("step 30");
			guest.Run(screen.StartsWith("scene SceneSelectFriendLastConf") ? "tap FriendList_01/FrameBtn" : "tap Confirm");
			screen = guest.Until(s => s.StartsWith("scene ScenePvPSelectMatching") || s.StartsWith("scene SceneSelectFriendLastConf") && s.Contains("FriendList_01") && !screen.StartsWith("scene SceneSelectFriendLastConf"), 300);
		}
		Assert.StartsWith("scene ScenePvPSelectMatching", screen);
	}

	// The host from the title through PvP's party and helper to the matching choice.
	static void HostToMatching()
	{
		Play.HomeFromTitle();
		Play.TapUntil("PvPSelectCharacter", s => s.StartsWith("scene ScenePvPSelectCharacter") && s.Contains("Chara_01"), 900);
		MultiTests.FillParty();
		MultiTests.TapConfirm(s => s.StartsWith("scene SceneSelectFriendLastConf"));
		GarbezaUIButton reload = UnityEngine.GameObject.Find("ReloadBtn").GetComponent<GarbezaUIButton>();
		Play.StepUntil(s => reload.IsEnableBtn, 3000, 10);
		Play.TapUntil("FriendList_01/FrameBtn", s => s.StartsWith("scene ScenePvPSelectMatching"), 3000);
		Player.Step(60);
	}
}
