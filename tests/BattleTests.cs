using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The single battle from the party screen: a party and a helper confirmed, the battle loaded and played by touch.
public class BattleTests
{
	// From the home to Market Street's party screen, the first character picked and confirmed, the first helper, and the
	// last confirmation's Decision; returns the battle once it has started (its opening camera move done).
	static SceneSingleBattle ToBattle(string dir)
	{
		Play.AtTitle(dir);
		Play.ReturningPlayer();
		StaticGameVarbs.SelectAgeData = AgeType.Present;
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UserAgeDone, string.Empty);
		Player.Step(60);
		Play.HomeFromTitle();
		Play.Tap("SelectStage");
		Play.StepUntil(s => s.Contains("Title \"Arrival\"") && Object.FindObjectOfType<QuestAllUI>().NowPopupState == QuestAllUI.PopupState.Open, 1200);
		Play.TapUntil("Quest_00/MenuBtn", s => s.Contains("Title \"Market Street\""), 1200);
		Play.TapUntil("Quest_01/MenuBtn", s => s.Contains("SoloMultiMessegeBox"), 300);
		Play.TapUntil("Mode/Single", s => s.StartsWith("scene SceneSingleSelectCharacter  screen ScreenSingleSelectCharacter") && s.Contains("Chara_01"), 600);
		Play.Tap("Chara_01/Chara");
		// Confirm turns on once every character's models have loaded.
		GarbezaUIButton confirm = GameObject.Find("Confirm").GetComponent<GarbezaUIButton>();
		Play.StepUntil(s => confirm.IsEnableBtn, 1200);
		Assert.True(confirm.IsEnableBtn);
		Play.TapUntil("Confirm", s => s.Contains("UserName \"Helper A\""), 900);
		Play.TapUntil("FriendList_01/FrameBtn", s => s.StartsWith("scene SceneSelectFriendLastConf  screen ScreenLastConfirmation") && s.Contains("UserName \"Helper A\""), 900);
		Player.Step(90);
		Play.TapUntil("PlayerAll/Decision", s => s.StartsWith("scene SceneSingleBattle  screen ScreenBattle"), 1200);
		SceneSingleBattle battle = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
		Play.StepUntil(s => battle.GetGameState() == GameStatus.Battle, 2400);
		Assert.Equal(GameStatus.Battle, battle.GetGameState());
		return battle;
	}

	// A touch on the map where the camera shows that ground.
	static void TouchGround(float x, float z)
	{
		Vector3 screen = GameObject.Find("Main Camera").GetComponent<Camera>().WorldToScreenPoint(new Vector3(x, 0f, z));
		Assert.StartsWith("touched", Player.Touch(screen.x, screen.y, "PlayerMoveRect"));
	}

	[Fact]
	public void ThePartyAndAHelperGoToBattleWhereATouchMovesAndASummonTakesEffect()
	{
		Play.InTempDir("battle", dir =>
		{
			SceneSingleBattle battle = ToBattle(dir);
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

			IndividualUnitManager units = first.GetIndividualUnitManager();
			Play.Tap("Character_01/CharaBase/UnitIconAll/UnitIcon", 90);
			Assert.Equal(1, units.unitNum);
		});
	}
}
