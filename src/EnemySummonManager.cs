/*
 * Abstract base for timing enemy summons. Subclasses start Init as a coroutine, which waits a
 * frame at a time until a StageManager is registered, then reads the summon span and turn order
 * from the stage info and registers itself. UpdateSummonProc, called once per tick, fires every
 * summonSpanFrame calls and steps summonCharaNo through the numbers from 1 to living plus dead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class EnemySummonManager : MonoBehaviour
{
	protected StageInfo stageInfo;
	protected StageManager stageManager;
	protected EnemyManager enemyManager;

	protected bool isEnableSummon = true;
	protected int summonSpanFrame = 90;
	protected int summonSpanCounter = 1;
	protected int[] summonTurn;
	protected int turnIndex = 0;
	//リスポーンする番号。マルチ時に敵兵数値が鯖から送られる前に稼働するので、初期値はIsDeadEnemy( 0 )が戻らないようにしておく。
	protected int summonCharaNo = 1;
	
	protected void InitManager()
	{
		stageManager = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>();
		enemyManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>();
	}

	protected IEnumerator Init()
	{
		InitManager();
		
		while( stageManager == null ) {
			yield return 0;
			stageManager = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>();
		}

		//StageInfo setting
		stageInfo = stageManager.GetGridMap().GetStageInfo();
		summonSpanFrame = stageInfo.GetEnemySummonSpanFrame();
		summonTurn = stageInfo.GetEnemySummonTurn();
		
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
	}

	protected void UpdateSummonProc()
	{
		// With a span of 90 the counter reaches 90 on the 90th call and resets to 1. A dead number
		// is skipped but still advanced, and with 3 living and 1 dead, number 5 wraps back to 1.
		if (summonSpanCounter % summonSpanFrame == 0) {
			summonSpanCounter = 1;
			var controllers = enemyManager.GetEnemyControllerDictionary();
			var deadCtrls = enemyManager.GetDeadEnemyControllerDictionary();
			if( controllers.ContainsKey( summonCharaNo ) ) {
				controllers[summonCharaNo].RunSummon( (int)VoiceFrequencyType.SUMMON );
			}

			summonCharaNo++;
			// 初期値+Alive+Dead数以上になるとループを止める
			if( controllers.Count + deadCtrls.Count < summonCharaNo ) {
				summonCharaNo = 1;
			}
		}
		else {
			summonSpanCounter ++;
		}
	}
	
	protected void IncrementTurnIndex()
	{
		turnIndex ++;
		if (turnIndex + 1 > summonTurn.Length) {
			turnIndex = 0;
		}
	}

	/// <summary>
	/// 敵兵の召喚機能を無効化する
	/// </summary>
	public void DisableSummon()
	{
		isEnableSummon = false;
	}
}
