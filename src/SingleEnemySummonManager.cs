/*
 * Runs enemy summon initialization once at start, then runs summon processing each frame only
 * while summoning is enabled.
 */
using UnityEngine;
using System.Collections;

public class SingleEnemySummonManager : EnemySummonManager
{
	IEnumerator Start ()
	{
		yield return StartCoroutine (Init ());
	}
	void Update ()
	{
		if (!isEnableSummon) {
			return;
		}
		UpdateSummonProc ();
	}
}
