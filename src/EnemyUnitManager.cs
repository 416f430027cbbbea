/*
 * Enemy-side UnitManager. Heart reading and spending go through delegates that look up the scene's
 * EnemyHeartManager each time they run, and characters come from EnemyManager's living soldiers,
 * so a dead or unknown number gives null.
 */
using UnityEngine;

public class EnemyUnitManager : UnitManager
{
	public EnemyUnitManager()
	{
		battleSide = BattleSide.Enemys;
		GetHeart = () =>
		{
			return Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyHeartManager>().GetCurrentHeart();	
		};
		ConsumeHeart = (cost) =>
		{
			Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyHeartManager>().MinusHeart( cost );	
		};
	}

	protected override GameObject GetCharacter( int a_index )
	{
		return Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemy( a_index );
	}
	public override BaseController GetCharacterController( int a_index )
	{
		var enemy = GetCharacter( a_index );
		if( enemy == null )	return null;
		return enemy.GetComponent<EnemyController>();
	}
}
