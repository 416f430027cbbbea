/*
 * Plays the prologue story event when the scene starts. When the event ends, it sends the player
 * to the menu or to the first home screen, depending on Tutorial.isFromMenu. Skips are counted by
 * story id before moving on.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// プロローグ
/// </summary>
public class ScenePrologue : SceneBase {
	private const string PrologueEventId = "story_prologue";

	protected override void OnCreate() {
		// 進行状況の設定
		Tutorial.progress = Tutorial.Progress.Prologue;
	}

	protected override bool OnInitialize() {
		return true;
	}

	protected override bool OnStart() {
		ScreenManager.SetEventReceiver(true);
		// EndPrologue receives the finish state, which tells it whether the event was skipped.
		StoryEventManager.EventPlay(PrologueEventId, false, true, EndPrologue, GarbezaScreenManager.Layer.FrontGUI);
		return true;
	}

	protected override void OnUpdate() {
	}

	protected override bool OnTerminate() {
		ScreenManager.ClearScreen();
		return true;
	}

	private void EndPrologue(StoryEventManager.StoryEventFinish a_finishState) {
		if (a_finishState == StoryEventManager.StoryEventFinish.Skip) {
			// スキップ回数をカウントする
			PvCountSetter.SetDictSkipStoryID(StoryEventManager.PlayStoryID);
		}

		if (Tutorial.isFromMenu == true) {
			GoMenu();
		} else {
			Tutorial.GoFirstHome();
		}
	}

	// メニューへシーンを移動
	void GoMenu() {
		SceneManager.SetScene(Tutorial.SceneMenu);
	}

	/// <summary>
	/// Builds a new stage selection that carries the selected age and marks the prologue as ended
	/// before it switches to the home scene.
	/// </summary>
	public void SceneGoToHome() {
		ScreenManager.SetEventReceiver(true);
		// データ設定
		StaticGameVarbs.SelectStageData = new StageQuestData();
		StaticGameVarbs.SelectStageData.Age = StaticGameVarbs.SelectAgeData;
		Tutorial.progress = Tutorial.Progress.PrologueEnd;
		Toolbox.Get<SceneManager>().SetScene(Tutorial.SceneHome);
	}
}
