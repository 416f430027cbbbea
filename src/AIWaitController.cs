/*
 * Polls each frame for SinglePlayerInput, then calls Init without assigning any m_ai.
 */
using UnityEngine;
using System.Collections;

public class AIWaitController : SingleEnemyController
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
