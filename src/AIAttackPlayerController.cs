/*
 * Waits frame by frame for SinglePlayerInput, calls Init, then installs an AIEnemyCharacter set to
 * the CharacterAttacker AI type.
 */
using UnityEngine;
using System.Collections;

public class AIAttackPlayerController : SingleEnemyController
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

		m_ai = new AIEnemyCharacter(multiBattleCharacterController, BaseParameter.AIType.CharacterAttacker);

		yield return null ;
	}
}
