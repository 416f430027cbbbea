/*
 * Waits frame by frame until a SinglePlayerInput is found on this object, calls Init, then hands
 * control to an AIEnemyCharacterDefender.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIAttackCastleController : SingleEnemyController
{
	//! 初期化
	IEnumerator	Start()
	{
		// The component can appear after this object starts, so it is polled once per frame and
		// Init runs only after it is found.
		playerInput = GetComponent< SinglePlayerInput >() ;
		while (playerInput == null) {
			playerInput = GetComponent< SinglePlayerInput >() ;
			yield return 0 ;
		}
		Init() ;

		m_ai = new AIEnemyCharacterDefender(multiBattleCharacterController, 1);

		yield return null ;
	}
}
