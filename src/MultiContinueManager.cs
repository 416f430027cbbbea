/*
 * Continue first revives each dead player and enemy locally, then resets HP, units, skill flags,
 * positions, heart machines, castle HP and hearts through base-class helpers; BattleRestart then
 * re-enables input, puts the scene back in the Battle state, clears the judge, focuses the camera
 * on myMinNo, idles players and enemies and resumes the fade.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiContinueManager : ContinueManager {

	#region Public Method

	/// <summary>
	/// コンテニューのメイン処理
	/// </summary>
	public void Continue()
	{
		ReviveAllPlayerForMulti();
		ReviveAllEnemyForMulti();
		ResetPlayerHp();
		ResetEnemyHp();
		RemoveAllPlayerUnit();
		RemoveAllEnemyUnit();
		// リプレイフラグ管理用の処理
		ResetSkillFlag();
		// リプレイに必要な初期化処理
		ResetPlayerPosition();
		ResetEnemyPosition();
		RemoveHeartMachineEffect();
		InitHeartMachineObjectsDict();
		ResetHeartMachineActiveList();
		ResetHeartMachine();
		ResetPlayerCastleHp();
		InitBothHeart();
	}

	public void BattleRestart(int myMinNo){
		ReActiveInput();
		currentScene.SetGameState(GameStatus.Battle);
		currentScene.SetExitButtonEnable(true);
		StaticGameVarbs.judge = BattleJudge.None;
		SetCameraForcus(myMinNo);
		ChangePlayerStateToIdle();
		ChangeEnemyStateToIdle();
		ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
	}

	#endregion
	
	
	#region Private Method

	// コンテニュー時に全プレイヤーを復活させる
	void ReviveAllPlayerForMulti()
	{
		// The keys are copied into a list so the loop does not enumerate the dead dictionary
		// itself while controllers are being revived.
		var keyList = new List<int>(playerManager.GetDeadPlayerControllerDictionary().Keys);
		
		for(var i = 0; i < keyList.Count; i++)
		{
			var player = playerManager.GetDeadPlayerController(keyList[i]) as MultiPlayerController;
			player.LocalRevive();
		}
	}
	
	// コンテニュー時に全敵を復活させる
	void ReviveAllEnemyForMulti()
	{
		var keyList = new List<int>(enemyManager.GetDeadEnemyControllerDictionary().Keys);
		
		for(var i = 0; i < keyList.Count; i++)
		{
			var enemy = enemyManager.GetDeadEnemyController(keyList[i]) as MultiEnemyController;
			enemy.LocalRevive();
		}
	}
	
	#endregion
}
