using System.Linq;
using Xunit;

// A story quest on the stage select: its story plays and ends, storyAlreadyRead goes to the server, and the quest after
// it opens; the user detail counts it in the story progress.
public class StoryPartyTests
{
	[Fact]
	public void ReadingAStoryQuestOpensTheNextQuest()
	{
		Play.InTempDir("story", dir =>
		{
			Play.AtHome(dir, AgeType.Present);

			Play.Tap("SelectStage");
			string stage = Play.StepUntil(s => s.StartsWith("scene SceneSelectStage  screen ScreenSelectStage") && s.Contains("Title \"Arrival\"")
				&& UnityEngine.Object.FindObjectOfType<QuestAllUI>().NowPopupState == QuestAllUI.PopupState.Open, 1200);
			Assert.Contains("NecessaryCondition \"???\"", stage);
			Assert.DoesNotContain("Market Street", stage);

			// The prologue quest "Arrival": its story plays, then storyAlreadyRead, and the next quest shows its name.
			string after = Play.TapUntil("Quest_00/MenuBtn", s => s.Contains("Title \"Market Street\""), 1200);
			Assert.Contains("Title \"Market Street\"", after);
			Assert.Equal(QuestState.ClearShow, QuestListMaster.GetQuestList(201)[QuestDifficulty.Normal][0].State);

			// The server kept it: the quest is among the user's cleared quests.
			Assert.Contains(20101, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("ClearedQuests").EnumerateArray().Select(e => e.GetInt32()));

			// Home again, the user detail shows the story progress: one of the present era's eight quests, one of all 28.
			Play.TapUntil("BackButtonAll/Home", s => s.StartsWith(Play.Home) && Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver, 1200);
			CharacterTests.Hold("CastleAll/HitRect");
			string detail = Play.StepUntil(s => s.Contains("Num \"12%\""), 600);
			Assert.Contains("CurrentAll\n                Num \"12%\"", detail);
			Assert.Contains("TotalAll\n                Num \"3%\"", detail);
		});
	}

	// Market Street (the battle quest after the prologue): Single opens the party screen with the user's characters;
	// picking the first puts it in the first slot.
	[Fact]
	public void SingleOnABattleQuestListsTheUsersCharacters()
	{
		Play.InTempDir("party", dir =>
		{
			Play.AtHome(dir, AgeType.Present);
			Play.Tap("SelectStage");
			Play.StepUntil(s => s.Contains("Title \"Arrival\"") && UnityEngine.Object.FindObjectOfType<QuestAllUI>().NowPopupState == QuestAllUI.PopupState.Open, 1200);
			Play.TapUntil("Quest_00/MenuBtn", s => s.Contains("Title \"Market Street\""), 1200);

			Assert.Contains("Mode\n", Play.TapUntil("Quest_01/MenuBtn", s => s.Contains("SoloMultiMessegeBox"), 300));
			string party = Play.TapUntil("Mode/Single", s => s.StartsWith("scene SceneSingleSelectCharacter  screen ScreenSingleSelectCharacter")
				&& s.Contains("Chara_01"), 600);
			Assert.StartsWith("scene SceneSingleSelectCharacter  screen ScreenSingleSelectCharacter", party);
			SceneSelectCharacter scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectCharacter;
			Assert.Equal(Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("Characters").EnumerateArray().Select(e => e.GetInt32()),
				scene.CharaDataList.Select(c => c.Status.Chara.Id));

			string picked = Play.TapUntil("Chara_01/Chara", s => s.Contains("Name \"Swordsman\""), 300);
			Assert.Contains("Name \"Swordsman\"", picked);
			Assert.Equal(scene.CharaDataList[0].Status.Chara.Id, scene.SelectCharaIds[0]);
		});
	}
}
