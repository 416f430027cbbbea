/*
 * Polls each frame for SinglePlayerInput, then calls Init; no m_ai is assigned here.
 */
using UnityEngine;
using System.Collections;

public class AIAttackCastleTimerController : SingleEnemyController
{
	//! 初期化
	IEnumerator	Start()
	{
		playerInput = GetComponent< SinglePlayerInput >() ;
		while (playerInput == null) {
			playerInput = GetComponent< SinglePlayerInput >() ;
			yield return 0 ;
		}
		Init() ;

		yield return null ;
	}
}
