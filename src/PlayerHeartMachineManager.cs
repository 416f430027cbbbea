/*
 * Sets up the player side on Start: sets Side, binds heart reading and spending to
 * PlayerHeartManager, empties the placed-grid list and registers the manager with the scene.
 */
using UnityEngine;

public class PlayerHeartMachineManager : HeartMachineManager
{
	
	void Start()
	{
        /* 親クラス初期化 */
        Side = BattleSide.Player;
        GetMyHeart   = () => Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().GetCurrentHeart();
        ConsumeHeart = ( cost ) => Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().MinusHeart( cost );

        /* 空白状態にする */
		InitActiveGridPosList();

		// SceneをBattleSceneに登録
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
	}
}
