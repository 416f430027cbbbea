/*
 * Holds the shared steps for restoring a battle to a fresh state. Start looks up the scene's
 * stage, heart, unit, castle and camera managers and the battle screen and scene, then registers
 * itself. Each public method resets one part, such as input, unit positions and states, HP, dead
 * units or heart machines, and the choice and order of calls are left to derived classes. Every
 * method relies on Start having run, and the screen and scene casts give null when the current
 * ones are not battle types.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ContinueManager : MonoBehaviour
{
    /// <summary>
    /// Used as the HP amount added when refilling players, enemies and the player castle.
    /// </summary>
    protected const int MAX_HP_NUM = 99999999;

    protected BaseSceneBattle currentScene;
    protected ScreenBattle currentScreen;

    protected PlayerHeartMachineManager playerHeartMachineManager;
    protected EnemysHeartMachineManager enemyHeartMachineManager;

    protected CameraManager cameraManager;
    protected HeartObjManager heartObjManager;
    protected StageManager stageManager;

    protected PlayerHeartManager playerHeartManager;
    protected EnemyManager enemyManager;
    protected PlayerManager playerManager;
    protected CastleManager castleManager;

    private void Start()
    {
		stageManager			= Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>();
		heartObjManager			= Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>();
		playerHeartMachineManager	= Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartMachineManager>();
		enemyHeartMachineManager	= Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>();
		playerHeartManager		= Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>();
	    enemyManager			= Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>();
		playerManager			= Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>();
		castleManager			= Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>();
		cameraManager			= Toolbox.Get<SceneManager>().CurrentScene.Get<CameraManager>();

		currentScreen			= Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
		currentScene			= Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
    }

	// Inputのレイヤーを再アクティブ
	public void ReActiveInput()
	{
		// Turns the input rectangles and pinch zoom back on together.
		currentScreen.SetAllInputRectActive( true );
		cameraManager.SetActivePinchEvent( true );
	}

	public void RemoveHeartMachineEffect()
	{
		Dictionary<int, HeartMachineController> playerHeartMachineControllerDict
		   = playerHeartMachineManager.GetHeartMachineChontrollers();

		foreach (KeyValuePair<int, HeartMachineController> pair in playerHeartMachineControllerDict)
		{
			pair.Value.StopEffectAbsorption();
		}

		Dictionary<int, HeartMachineController> enemyHeartMachineControllerDict
		   = enemyHeartMachineManager.GetHeartMachineChontrollers();

		foreach (KeyValuePair<int, HeartMachineController> pair in enemyHeartMachineControllerDict)
		{
			pair.Value.StopEffectAbsorption();
		}
	}

	// 自陣のキャラをフォーカス状態にする
	public void SetCameraForcus(int no)
	{
		// The position is read before the current player changes and is handed to ChasePlayer as
		// its first argument.
		Vector3 lookTargetPosition	= playerManager.GetPlayer(no).transform.position;
		playerManager.SetCurrentPlayer(no, true, false);
		cameraManager.ChasePlayer(lookTargetPosition);
	}

	public void ChangePlayerStateToIdle()
	{
		Dictionary<int, BaseController>	playerControllerDictionary	= playerManager.GetBaseControllerDictionary();

		foreach (KeyValuePair<int, BaseController> pair in playerControllerDictionary)
		{
			pair.Value.ChangeStateToIdle();
		}
	}

	public void ChangeEnemyStateToIdle()
	{
		Dictionary<int, BaseController>	enemyControllerDictionary	= enemyManager.GetBaseControllerDictionary();

		foreach (KeyValuePair<int, BaseController> pair in enemyControllerDictionary)
		{
			pair.Value.ChangeStateToIdle();
		}
	}

	public void ResetHeartMachine()
	{
		// Existing machines are removed and the cached heart and heart-machine models deactivated
		// before the heart objects are reinitialised and new machines are built; the minimap is
		// refreshed last.
		currentScene.RemoveAllHeartMachines();
		Toolbox.Get<ModelCreator>().InactiveCacheHeart();
		Toolbox.Get<ModelCreator>().InactiveCacheHeartMachines();

		heartObjManager.Init();
		currentScene.MakeHeartMachine();

		currentScreen.UpdateMiniMapHeartDefault();
	}

	public void ResetEnemyPosition()
	{
		StageInfo					stageInfo		= stageManager.GetGridMap().GetStageInfo();
		Dictionary<int, BaseParameter>	baseParamDict	= enemyManager.GetBaseParameterDictionary();

		foreach (KeyValuePair<int, BaseParameter> pair in baseParamDict)
		{
			// The start grid is looked up by the enemy's key, which must exist in the stage's
			// start dictionary or the indexer throws; the previous grid is then set to (0, 0).
			pair.Value.SetGridPosition(stageInfo.GetEnemyStartGridDictionary()[pair.Key]);
			pair.Value.SetPrevGridPosition( new Point( 0, 0 ) );

			float x = stageManager.GetGridMap().GetGridCenterPositionX(pair.Value.GetGridPosition().x);
			float y = stageManager.GetGridMap().GetGridCenterPositionY(pair.Value.GetGridPosition().y);

			GameObject	enemy	= enemyManager.GetEnemy(pair.Key);
			// The object is deactivated before the move and reactivated after it. Grid x becomes
			// world x and grid y becomes world z at height 0, and enemies face yaw -90 while
			// players face +90.
			enemy.SetActive(false);
			enemy.transform.position 		= new Vector3(x, 0, y);
			enemy.transform.rotation		= Quaternion.Euler(new Vector3(0, -90, 50));
			enemy.SetActive(true);
		}
	}

	public void ResetPlayerPosition()
	{
		StageInfo					stageInfo		= stageManager.GetGridMap().GetStageInfo();
		Dictionary<int, BaseParameter>	baseParamDict	= playerManager.GetBaseParameterDictionary();

		foreach(KeyValuePair<int, BaseParameter> pair in baseParamDict)
		{
			pair.Value.SetGridPosition(stageInfo.GetPlayerStartGridDictionary()[pair.Key]);
			pair.Value.SetPrevGridPosition( new Point( 0, 0 ) );

			float x = stageManager.GetGridMap().GetGridCenterPositionX(pair.Value.GetGridPosition().x);
			float y = stageManager.GetGridMap().GetGridCenterPositionY(pair.Value.GetGridPosition().y);

			GameObject player = playerManager.GetPlayer(pair.Key);
			player.SetActive(false);
			player.transform.position = new Vector3(x, 0, y);
			player.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 50));
			player.SetActive(true);
		}
	}

	public void ResetSkillFlag()
	{
		// Clears the used-skill flag on every player controller.
		Dictionary<int, PlayerController> playerControllerDictionary = playerManager.GetPlayerControllerDictionary();

		foreach(KeyValuePair<int, PlayerController> pair in playerControllerDictionary)
		{
			pair.Value.ResetUsedSkillFlag();
		}
	}

	public void InitBothHeart()
	{
		currentScene.InitHeartNum();
	}

    public void RemoveAllPlayerUnit()
    {
        Dictionary<int, PlayerController> playerControllerDictionary = playerManager.GetPlayerControllerDictionary();

        foreach (KeyValuePair<int, PlayerController> pair in playerControllerDictionary)
        {
            pair.Value.RemoveAllUnit();
        }
    }

    public void RemoveAllEnemyUnit()
    {
        Dictionary<int, EnemyController> enemyControllerDict = enemyManager.GetEnemyControllerDictionary();

        foreach (KeyValuePair<int, EnemyController> pair in enemyControllerDict)
        {
            pair.Value.RemoveAllUnit();
        }
    }

    public void ReviveAllPlayer()
    {
         // The keys are copied into a list first, so the loop does not enumerate the dead
         // dictionary itself while Revive runs.
         List<int> removeKey = new List<int>(playerManager.GetDeadPlayerControllerDictionary().Keys);

         for (int i = 0; i < removeKey.Count; i++)
         {
                playerManager.GetDeadPlayerController(removeKey[i]).Revive();
         }
    }

	public void ReviveAllEnemy()
    {
         // Uses the same copy-first loop for enemies.
         List<int> removeKey = new List<int>(enemyManager.GetDeadEnemyControllerDictionary().Keys);

         for (int i = 0; i < removeKey.Count; i++)
         {
                enemyManager.GetDeadEnemyController(removeKey[i]).Revive();
          }
    }

    public void ResetPlayerHp()
    {
        playerManager.PlusHpToAll(MAX_HP_NUM);
    }

	public void ResetEnemyHp()
	{
		enemyManager.PlusHpToAll(MAX_HP_NUM);
	}

    public void ResetPlayerCastleHp()
    {
        castleManager.RevivePlayerCastle(MAX_HP_NUM);
    }

	public void ResetHeartMachineActiveList()
	{
		// Resets the active grid position lists of both sides together.
		playerHeartMachineManager.InitActiveGridPosList();
		enemyHeartMachineManager.InitActiveGridPosList();
	}

	public void InitHeartMachineObjectsDict()
	{
		playerHeartMachineManager.HmSubManager.InitObjectsDict();
		enemyHeartMachineManager.HmSubManager.InitObjectsDict();
	}
}
