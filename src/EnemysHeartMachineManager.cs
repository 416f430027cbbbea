/*
 * Enemy-side HeartMachineManager. Start sets the side, binds heart reading and spending to the
 * scene's EnemyHeartManager, which is looked up at each call, then builds the active grid position
 * list and registers itself with the scene.
 */
using UnityEngine;
 
public class EnemysHeartMachineManager: HeartMachineManager
{
	// Use this for initialization
	public EnemysHeartMachineManager():base()
	{
	}
	void Start()
	{
		Side = BattleSide.Enemys;
		GetMyHeart = () =>
		{
			return Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyHeartManager>().GetCurrentHeart();
		};
		ConsumeHeart = (cost) =>
		{
			Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyHeartManager>().MinusHeart( cost );
		};
		InitActiveGridPosList();
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
	}

}
