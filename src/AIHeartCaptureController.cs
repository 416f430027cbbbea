/*
 * Waits frame by frame for SinglePlayerInput, calls Init, then gives an AIEnemyPatrol a list of
 * four grid points.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AIHeartCaptureController : SingleEnemyController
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

		// Points go in as (5,8), (8,8), (8,5), (5,5), the corners of a square, and the list is
		// passed to AIEnemyPatrol in that order.
		List<Point> point = new List<Point>();

		point.Add(new Point(5, 8));
		point.Add(new Point(8, 8));
		point.Add(new Point(8, 5));
		point.Add(new Point(5, 5));

		m_ai = new AIEnemyPatrol(multiBattleCharacterController, point);

		yield return null ;
	}
}
