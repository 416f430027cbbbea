using Xunit;

// Home SelectStage → stageList/questList → SceneSelectStage / ScreenSelectStage with the stages of the player's era on
// its map and the quest list of the stage; closing the list and tapping the stage asks for its quests again.
public class StageTests
{
	[Fact]
	public void SelectStageShowsTheErasStagesAndAStagesQuests()
	{
		Play.InTempDir("stage", dir =>
		{
			Play.AtTitle(dir);
			Play.ReturningPlayer();
			// The era the player chose in the tutorial, with the game's own request: the present.
			Play.ChooseEra(AgeType.Present);
			Assert.Equal(AgeType.Present, PlayerPreference.SelectedAge);
			Play.HomeFromTitle();

			// SelectStage: the present's map with its first stage open and the next one locked (no name), and the open
			// stage's quests: its prologue new, the rest hidden.
			string stage = Play.TapUntil("SelectStage", s => s.StartsWith("scene SceneSelectStage  screen ScreenSelectStage") && s.Contains("Title \"Arrival\"")
				&& UnityEngine.Object.FindObjectOfType<QuestAllUI>().NowPopupState == QuestAllUI.PopupState.Open, 1200);
			Assert.StartsWith("scene SceneSelectStage  screen ScreenSelectStage", stage);
			Assert.Contains("MapAll [button]\n          Present\n            StageAll\n              Point1\n                Stage_1 [button]", stage);
			Assert.Contains("Label \"Old Town\"", stage);
			Assert.DoesNotContain("Harbour", stage);
			Assert.DoesNotContain("Green Plains", stage);
			Assert.Contains("TitleText \"Old Town\"", stage);
			Assert.Contains("NecessaryCondition \"???\"", stage);
			Assert.Equal(201, StaticGameVarbs.SelectStageData.StageId);
			Assert.Equal(4, QuestListMaster.GetQuestList(201)[QuestDifficulty.Normal].Count);
			QuestAllUI quests = UnityEngine.Object.FindObjectOfType<QuestAllUI>();
			Assert.Equal(QuestAllUI.PopupState.Open, quests.NowPopupState);

			// Close the quest list, then tap the stage on the map: its quests come again and the list opens.
			string closed = Play.TapUntil("Close", s => quests.NowPopupState == QuestAllUI.PopupState.Close && Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver, 300);
			Assert.Equal(QuestAllUI.PopupState.Close, quests.NowPopupState);
			// The stage on the map keeps its name.
			Assert.Contains("Stage_1 [button]\n                  Root\n                    Sprite \"\"\n                    Label \"Old Town\"", closed);
			string again = Play.TapUntil("Stage_1", s => quests.NowPopupState == QuestAllUI.PopupState.Open, 600);
			Assert.Equal(QuestAllUI.PopupState.Open, quests.NowPopupState);
			Assert.Contains("Title \"Arrival\"", again);
		});
	}
}
