/*
 * Restarts a single-player battle after a continue by reviving and resetting both sides, clearing
 * units and heart machines, then returning the scene to battle with the judge cleared and both
 * sides idle.
 */
using UnityEngine;

public class SingleContinueManager : ContinueManager
{
	public void Continue ()
	{
		ReviveAllPlayer ();
		ReviveAllEnemy ();
		ResetPlayerHp ();
		ResetEnemyHp ();
		RemoveAllPlayerUnit ();
		RemoveAllEnemyUnit ();
		ResetSkillFlag ();
		ResetPlayerPosition ();
		ResetEnemyPosition ();
		RemoveHeartMachineEffect ();
		InitHeartMachineObjectsDict ();
		ResetHeartMachineActiveList ();
		ResetHeartMachine ();
		ResetPlayerCastleHp ();
		InitBothHeart ();
		ReActiveInput ();
		currentScene.SetGameState (GameStatus.Battle);
		currentScene.SetExitButtonEnable(true);
		StaticGameVarbs.judge = BattleJudge.None;
		SetCameraForcus (1);
		ChangePlayerStateToIdle ();
		ChangeEnemyStateToIdle ();
	}
}
