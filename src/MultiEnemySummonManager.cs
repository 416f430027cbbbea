/*
 * Runs enemy summoning each frame only on the Photon master client, once Init has finished,
 * summoning is enabled and the multi battle scene is in the Battle state.
 */
using UnityEngine;
using System.Collections;

public class MultiEnemySummonManager : EnemySummonManager {

	#region MonoBehaviour methods

	private SceneMultiBattle battleScene;

	IEnumerator Start()
	{
		//　初期化待ち
		yield return StartCoroutine(Init());
		// SceneBattleのインスタンス取得
		battleScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
	}

	void Update()
	{
		if(!isEnableSummon)	{ return; }

		if(battleScene == null || battleScene.GetGameState() != GameStatus.Battle){
			return;
		}
		if(!PhotonManager.Instance.IsMeMasterClient()){
			return;
		}
		UpdateSummonProc();
	}
	
	#endregion
}
