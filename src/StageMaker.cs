/*
 * Builds battle and map-viewer stages and places their characters, models and grid data into the
 * current scene. For battles, MultiBattleSharedLogic builds the stage and the characters from
 * StaticGameVarbs.BattleInObjects. This class then creates the Unity models, colors their
 * silhouettes, places and turns them on the grid, attaches controllers and registers everything
 * with the scene's player, enemy and unit managers. The viewer path fills a StageInfo by hand from
 * StaticGameVarbs.ViewMapId, with grid cells written here as JSON text and parsed back into Grid
 * objects. A stage must exist before the player and enemy makers run, since they read characters
 * and start cells from it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


/// <summary>
/// Singleton reached only through Instance; the private constructor stops other code from creating
/// a second instance.
/// </summary>
public class StageMaker
{
	private StageMaker()
	{
	}
	
	/// <summary>
	/// The single shared instance; it stays null until Instance is first read.
	/// </summary>
	private static StageMaker instance;

	public static StageMaker Instance {
		get {
			// Creates the instance lazily on first access; every later read returns that same
			// object.
			if( instance == null )
			{
				instance = new StageMaker();
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Returns the battle stage built from the current StaticGameVarbs battle data; see
	/// MakeBattleStage for how its grids are loaded.
	/// </summary>
	public StageInfo MakeStage()
	{
		StageInfo stageInfo = null;
		
		stageInfo = MakeBattleStage();
		
		return stageInfo;
	}
	
	/// <summary>
	/// Builds the map-viewer stage; MakeMapViewerStage chooses its size, grid and start cells from
	/// StaticGameVarbs.ViewMapId.
	/// </summary>
	public StageInfo MakeStage( int stageId )
	{
		StageInfo stageInfo = null;
		
		stageInfo = MakeMapViewerStage();

		return stageInfo;
	}

	/// <summary>
	/// Turns a map id into a field model name by adding a two-digit suffix to the fixed prefix.
	/// </summary>
	public string GetMapName(int mapId)
	{
		string mapName = "protomap";

		switch (mapId)
		{
		// Case 1 shares the default branch, so 1, 0, negative ids and any id above 3 all give
		// "protomap01"; 2 gives "protomap02" and 3 gives "protomap03".
		case 1:
		default:
			mapName += "01";
			break;
		case 2:
			mapName += "02";
			break;
		case 3:
			mapName += "03";
			break;
		}

		return mapName;
	}

    /// <summary>
    /// Reads a one-digit number from the part of a map model name that follows its first
    /// underscore.
    /// </summary>
    public static int GetVarDiff(string mapModelName)
    {
        var spritter = new string[]{ "_" };

        // StringSplitOptions.None keeps empty pieces, so "a__b" splits into three parts with an
        // empty second part.
        var data = mapModelName.Split(spritter, StringSplitOptions.None);

        // With no underscore the split yields one piece and the result is 1, e.g. "fld1080"
        // returns 1.
        if (data.Length < 2)
        {
            return 1;
        }
        else
        {
            // Only the first character after the first underscore is parsed: "fld1080_21" splits
            // into "fld1080" and "21" and returns 2. An empty second piece makes Substring throw
            // ArgumentOutOfRangeException, and a non-digit there makes int.Parse throw
            // FormatException.
            return int.Parse(data[1].Substring(0, 1));
        }
    }

    /// <summary>
    /// Forwards to MultiBattleSharedLogic, which holds the rule for deriving this value.
    /// </summary>
    public static int GetMapDiff(string mapModelName)
    {
        return MultiBattleSharedLogic.GetMapDiff(mapModelName);
    }

    /// <summary>
    /// Forwards the model name to MultiBattleSharedLogic, which converts it to a route id.
    /// </summary>
    public string GetConvertRouteId(string mapModelName)
    {
        return MultiBattleSharedLogic.GetConvertRouteId(mapModelName);
    }

    public string GetConvertGridInfoId(string mapModelName)
    {
        // A grid info id is the converted route id with "_g" appended, so a route id R gives
        // "R_g".
        return string.Format("{0}_g", this.GetConvertRouteId(mapModelName));
    }

    private StageInfo MakeBattleStage()
    {
        // The shared logic gets a loader lambda. Given an asset name, the lambda loads that text
        // asset, decrypts it with MakeGridInfoWithDecrypt and parses the result into a JsonNode.
        return MultiBattleSharedLogic.MakeBattleStage(StaticGameVarbs.BattleInObjects, StaticGameVarbs.BattleMode, (assetName) =>
        {
            return JsonNode.Parse(this.MakeGridInfoWithDecrypt(assetName));
        });
    }

    /// <summary>
    /// Converts one CharaStatusData into a stage character for the given mode; the viewer stage
    /// uses it for both its player and its enemy.
    /// </summary>
    private StageInfo.StageCharacter MakeCharacterSet(CharaStatusData a_characterStatusData, BattleMode battleMode)
    {
        return MultiBattleSharedLogic.MakeCharacterSet(a_characterStatusData, battleMode);
    }

    /// <summary>
    /// Forwards to MultiBattleSharedLogic so skill conversion lives in one place.
    /// </summary>
    public CharacterSkill SkillSetter(SkillData skillData)
    {
        return MultiBattleSharedLogic.SkillSetter(skillData);
    }

    /// <summary>
    /// Forwards to MultiBattleSharedLogic so ability conversion lives in one place.
    /// </summary>
    public CharacterAbility AbilitySetter(AbilityData abilityData)
    {
        return MultiBattleSharedLogic.AbilitySetter(abilityData);
    }

    /// <summary>
    /// Creates one battle player. The shared logic fills the character and unit managers, then this
    /// method builds the model, colors it, places it on the grid, attaches a controller, registers
    /// it with the player manager and initializes its unit. Sight is added last, and only in scenes
    /// that use it. The number no is 1-based and must exist in BattleInObjects.Player.Characters.
    /// </summary>
    private void MakeBasicBattlePlayer(StageInfo.StageCharacter chara, StageInfo stageInfo, BaseGridMap gridMap, int no, BattleMode battleMode)
    {
        // Both managers come from the current scene, so a battle scene must already be active when
        // this runs.
        var playerManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>();
        var playerUnitManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerUnitManager>();

        // The shared logic runs first, with the player side's character and unit managers;
        // everything after it adds the Unity-side objects.
        MultiBattleSharedLogic.MakeBasicBattlePlayer(StaticGameVarbs.BattleInObjects, chara, stageInfo, gridMap, no, playerManager.GetMultiBattleCharacterManager(), playerUnitManager.GetMultiBattleUnitManager(), battleMode);

        var playerParam = (CharacterParameter)chara.GetParameter();
        // Player numbers start at 1 while the Characters list starts at 0, so player 1 reads index
        // 0 and player 4 reads index 3.
        var chara1 = StaticGameVarbs.BattleInObjects.Player.Characters[no - 1].Chara;
        var costume1 = StaticGameVarbs.BattleInObjects.Player.Characters[no - 1].Costume;
        var weapon1 = StaticGameVarbs.BattleInObjects.Player.Characters[no - 1].Weapon;

        // The weapon type comes from the weapon's model id and is passed into the shader model
        // below.
        var weaponType = ModelStaticData.GetWeaponType(weapon1.ModelId);

        //暫定、全体スキルを取得したらここで全プレイヤーにセットしておく。
        var skillData = StaticGameVarbs.BattleInObjects.Player.Characters[no - 1].Skill;
        var skillAnimName = string.Empty;
        // Without skill data the animation name stays empty and is passed that way to model
        // creation and the animation player.
        if (skillData != null)
        {
            skillAnimName = skillData.AnimeId;
        }

        ModelBean model;
        ModelBean playerShaderModel;
        CharacterAnimationPlayer animationPlayer;
        // Multi and PvP build through the multi cache path and take the attack pattern from
        // StaticGameVarbs.AttackPatternNo; other modes take the cache path and a random pattern.
        if (battleMode == BattleMode.Multi || battleMode == BattleMode.PvP)
        {
            model = Toolbox.Get<ModelCreator>().CreateMultiCacheCharacter(chara1.Id, chara1.ModelId, costume1.ModelId, weapon1.ModelId, skillAnimName);
            // The shader model points at the "_mdl" child of the body and head objects: a body
            // named B must have a child named "B_mdl". If that child is missing, FindChild returns
            // null and reading .gameObject throws.
            playerShaderModel = new ModelBean(model.GenderType, weaponType, model.Body.transform.FindChild(model.Body.name + "_mdl").gameObject, model.Head.transform.FindChild(model.Head.name + "_mdl").gameObject, model.WeaponR, model.WeaponL, IdleAnimType.None);
            animationPlayer = new CharacterAnimationPlayer(model, skillAnimName, StaticGameVarbs.AttackPatternNo);
        }
        else
        {
            model = Toolbox.Get<ModelCreator>().CreateCacheCharacter(chara1.Id, chara1.ModelId, costume1.ModelId, weapon1.ModelId, skillAnimName);
            playerShaderModel = new ModelBean(model.GenderType, weaponType, model.Body.transform.FindChild(model.Body.name + "_mdl").gameObject, model.Head.transform.FindChild(model.Head.name + "_mdl").gameObject, model.WeaponR, model.WeaponL, IdleAnimType.None);
            // UnityEngine.Random.Range with int arguments excludes the upper bound, so the pattern
            // is one of 1 through 6.
            animationPlayer = new CharacterAnimationPlayer(model, skillAnimName, UnityEngine.Random.Range(1, 7));
        }
        // Resets attack animations to normal speed (factor 1) for every mode.
        animationPlayer.SetAttackAnimationSpeed(1f);

        // Reading Renderer.material gives this renderer its own material instance, so the
        // silhouette color set here affects only this unit. The color comes from the player's
        // parameter.
        playerShaderModel.BodyRenderer.material.SetColor("_SilhouetteColor", playerParam.GetSilhouetteColor());
        playerShaderModel.HeadRenderer.material.SetColor("_SilhouetteColor", playerParam.GetSilhouetteColor());
        playerShaderModel.WeaponRRenderer.material.SetColor("_SilhouetteColor", playerParam.GetSilhouetteColor());
        // A left-hand weapon is optional; the right-hand weapon renderer is colored without a
        // check.
        if (model.WeaponL != null)
        {
            playerShaderModel.WeaponLRenderer.material.SetColor("_SilhouetteColor", playerParam.GetSilhouetteColor());
        }

        GameObject unitObject = model.Body;
        // Names the object after its player number, e.g. "Player2".
        unitObject.name = "Player" + no;

        // The grid's x becomes world x and the grid's y becomes world z, using the centre of the
        // cell; the unit stands at height 0.
        float characterPositionX = gridMap.GetGridCenterPositionX( playerParam.GetGridPosition().x );
        float characterPositionZ = gridMap.GetGridCenterPositionY( playerParam.GetGridPosition().y );
        float scale = 1f;
        unitObject.transform.position = new Vector3( characterPositionX, 0, characterPositionZ );
        unitObject.transform.localScale = new Vector3( scale, scale, scale );
        // Players normally face +90 degrees around the Y axis; enemies face -90.
        unitObject.transform.rotation = Quaternion.Euler( new Vector3( 0, 90, 0 ) );

        // When StaticGameVarbs.IsMultiPvPGest is true both sides are mirrored: players turn to -90
        // here and enemies to +90 in MakeBasicBattleEnemy.
        if( StaticGameVarbs.IsMultiPvPGest == true )
        {
            unitObject.transform.rotation = Quaternion.Euler( new Vector3( 0, -90, 0 ) );
        }

        // Parents the unit under the current scene's object.
        unitObject.transform.parent = Toolbox.Get<SceneManager>().CurrentSceneObject.transform;

        //▼プレイヤーのコントローラーをセット
        PlayerController playerController;
        // The component type must match the mode. If the prefab lacks it, GetComponent returns
        // null and the next line throws.
        if (battleMode == BattleMode.Multi || battleMode == BattleMode.PvP)
        {
            playerController = unitObject.GetComponent<MultiPlayerController>();
        }
        else
        {
            playerController = unitObject.GetComponent<SinglePlayerController>();
        }
        // Links the Unity controller to the shared-logic character controller kept under the same
        // player number.
        playerController.multiBattleCharacterController = playerManager.GetMultiBattleCharacterManager().GetCharacterController(no);
        playerController.SetAnimationPlayer(animationPlayer);
        //▲プレイヤーのコントローラーをセット

        playerManager.SetPlayerShaderModel(no, playerShaderModel);
        // The shader model, controller and object are all stored under the same number used for
        // Characters[no - 1].
        playerManager.SetPlayerController(no, playerController);
        playerManager.SetPlayer(no, unitObject);

        //▼ユニットセット
        UnitManager unitManager = playerUnitManager;
        // The unit manager is asked for the unit with the same number as the player.
        IndividualUnitManager individualUnit = unitManager.GetIndividualUnitManager(no);

        // The unit is initialized only after the model and controller have been registered with
        // the player manager.
        individualUnit.Initialize();
        //▲ユニットセット

        BaseSceneBattle sceneBattle = Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;
        // Sight setup is skipped when the current scene is not a BaseSceneBattle or has sight
        // turned off. The player is already fully built and registered by this point either way.
        if (sceneBattle == null) return;
        if (sceneBattle.isSight == false) return;

        // Gives SetSightObject the unit's transform and the value 5, and sets outLook to the same
        // 5.
        playerController.SetSight(sceneBattle.SetSightObject(unitObject.transform, 5f));
        playerController.outLook = 5f;
        playerController.SetSightVisible(true);

        // Registers the controller with the scene so the sight objects it holds include this
        // player.
        sceneBattle.AddSightObject(playerController);
	}
	
	/// <summary>
	/// Builds every player in the stage's player dictionary, then applies ability rates to the
	/// player side once.
	/// </summary>
	public void MakeBattlePlayers( StageInfo stageInfo, BaseGridMap gridMap, BattleMode battleMode )
	{
		Dictionary<int, StageInfo.StageCharacter> playerDictionary = stageInfo.GetStagePlayerDictionary();
		foreach( var playerPair in playerDictionary )
		{
			// The dictionary key is the player number that MakeBasicBattlePlayer uses for indexing
			// and naming.
			MakeBasicBattlePlayer( playerPair.Value, stageInfo, gridMap, playerPair.Key, battleMode );
		}

        var playerManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>();
        var playerUnitManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerUnitManager>();

        // Runs once, after every player has been built; an empty dictionary still reaches this
        // call.
        MultiBattleSharedLogic.SetAbilityRate(playerManager.GetMultiBattleCharacterManager(), playerUnitManager.GetMultiBattleUnitManager());

        return;
	}
	
	/// <summary>
	/// Creates one battle enemy. It mirrors MakeBasicBattlePlayer, but takes its start cell from
	/// the stage, uses a fixed enemy silhouette color, an EnemyController and enemy managers, and
	/// has no sight step.
	/// </summary>
	public void MakeBasicBattleEnemy( StageInfo.StageCharacter chara, StageInfo stageInfo, BaseGridMap gridMap, int no, BattleMode battleMode )
	{
        var enemyManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>();
        var enemyUnitManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyUnitManager>();

        MultiBattleSharedLogic.MakeBasicBattleEnemy(StaticGameVarbs.BattleInObjects, chara, stageInfo, gridMap, no, enemyManager.GetMultiBattleCharacterManager(), enemyUnitManager.GetMultiBattleUnitManager(), battleMode);

        var enemyParam = (CharacterParameter)chara.GetParameter();

        // The start cell is looked up by enemy number; a number missing from the start dictionary
        // throws KeyNotFoundException.
        enemyParam.SetGridPosition(stageInfo.GetEnemyStartGridDictionary()[no]);
        // The previous cell is set one column to the right of the start: a start of (23, 5)
        // records (24, 5).
        enemyParam.SetPrevGridPosition(new Point(enemyParam.GetGridPosition().x + 1, enemyParam.GetGridPosition().y));

        // Enemy numbers start at 1 and the Characters list at 0, so enemy 1 reads index 0.
        var chara1 = StaticGameVarbs.BattleInObjects.Enemys.Characters[no - 1].Chara;
        var costume1 = StaticGameVarbs.BattleInObjects.Enemys.Characters[no - 1].Costume;
        var weapon1 = StaticGameVarbs.BattleInObjects.Enemys.Characters[no - 1].Weapon;

        var weaponType = ModelStaticData.GetWeaponType(weapon1.ModelId);

        //暫定、敵スキル取得したらここで全エネミーにセットしておく。
        var skillData = StaticGameVarbs.BattleInObjects.Enemys.Characters[no - 1].Skill;
        var skillAnimName = string.Empty;
        if (skillData != null)
        {
            skillAnimName = skillData.AnimeId;
        }

		// The AI type from the character data is handed to model creation in both branches.
		BaseParameter.AIType aiType = chara1.AiType;
        ModelBean model;
        ModelBean enemyShaderModel;
        CharacterAnimationPlayer animationPlayer;
		// As for players, Multi and PvP use the shared attack pattern and the multi model path;
		// other modes pick a random pattern from 1 to 6.
		if (battleMode == BattleMode.Multi || battleMode == BattleMode.PvP)
		{
            model = Toolbox.Get<ModelCreator>().CreateMultiEnemy(chara1.ModelId, costume1.ModelId, weapon1.ModelId, aiType, skillAnimName);
            enemyShaderModel = new ModelBean(model.GenderType, weaponType, model.Body.transform.FindChild(model.Body.name + "_mdl").gameObject, model.Head.transform.FindChild(model.Head.name + "_mdl").gameObject, model.WeaponR, model.WeaponL, IdleAnimType.None);
            animationPlayer = new CharacterAnimationPlayer(model, skillAnimName, StaticGameVarbs.AttackPatternNo);
        }
        else
        {
            model = Toolbox.Get<ModelCreator>().CreateEnemy(chara1.ModelId, costume1.ModelId, weapon1.ModelId, aiType, skillAnimName);
            enemyShaderModel = new ModelBean(model.GenderType, weaponType, model.Body.transform.FindChild(model.Body.name + "_mdl").gameObject, model.Head.transform.FindChild(model.Head.name + "_mdl").gameObject, model.WeaponR, model.WeaponL, IdleAnimType.None);
            animationPlayer = new CharacterAnimationPlayer(model, skillAnimName, UnityEngine.Random.Range(1, 7));
        }

        // All enemies share GameConst.E_SILHOUETTE_COLOR instead of a per-character color.
        enemyShaderModel.BodyRenderer.material.SetColor( "_SilhouetteColor", GameConst.E_SILHOUETTE_COLOR );
        enemyShaderModel.HeadRenderer.material.SetColor( "_SilhouetteColor", GameConst.E_SILHOUETTE_COLOR );
        enemyShaderModel.WeaponRRenderer.material.SetColor( "_SilhouetteColor", GameConst.E_SILHOUETTE_COLOR );
        if( model.WeaponL != null )
        {
            enemyShaderModel.WeaponLRenderer.material.SetColor( "_SilhouetteColor", GameConst.E_SILHOUETTE_COLOR );
        }

        //▼キャラクター生成
        GameObject unitObject = model.Body;
        // Names the object after its enemy number, e.g. "Enemy3".
        unitObject.name = "Enemy" + no;

        float characterPositionX = gridMap.GetGridCenterPositionX( enemyParam.GetGridPosition().x );
        float characterPositionZ = gridMap.GetGridCenterPositionY( enemyParam.GetGridPosition().y );
        float scale = 1f;

        unitObject.transform.position = new Vector3( characterPositionX, 0, characterPositionZ );
        unitObject.transform.localScale = new Vector3( scale, scale, scale );
        // Enemies face -90 degrees around the Y axis, opposite to the players' +90.
        unitObject.transform.rotation = Quaternion.Euler( new Vector3( 0, -90, 0 ) );

        if (StaticGameVarbs.IsMultiPvPGest == true)
        {
            // For a multi PvP guest the enemy turns to +90, mirroring the player flip in
            // MakeBasicBattlePlayer.
            unitObject.transform.rotation = Quaternion.Euler( new Vector3( 0, 90, 0 ) );
        }

        unitObject.transform.parent = Toolbox.Get<SceneManager>().CurrentSceneObject.transform;
        //▲キャラクター生成

        //▼プレイヤーのコントローラーをセット
        EnemyController enemyController = unitObject.GetComponent<EnemyController>();
        // Links to the shared-logic character controller kept under the same enemy number. A
        // missing EnemyController component makes this line throw.
        enemyController.multiBattleCharacterController = enemyManager.GetMultiBattleCharacterManager().GetCharacterController(no);
        enemyController.SetAnimationPlayer( animationPlayer );
        //▲プレイヤーのコントローラーをセット

        enemyManager.SetEnemyController( no, enemyController );
        // The controller, object and shader model are stored under the same enemy number.
        enemyManager.SetEnemy( no, unitObject );
        enemyManager.SetEnemyShaderModel( no, enemyShaderModel );

        //▼ユニットセット
        UnitManager unitManager = enemyUnitManager;
        // The unit manager is asked for the unit with the same number as the enemy.
        IndividualUnitManager individualUnit = unitManager.GetIndividualUnitManager(no);

        // Initialization comes after the enemy is registered, matching the order used for players.
        individualUnit.Initialize();
        //▲ユニットセット
	}

    /// <summary>
    /// Builds every enemy in the stage's enemy dictionary, then applies ability rates to the enemy
    /// side once.
    /// </summary>
    public void MakeBattleEnemies(StageInfo stageInfo, BaseGridMap gridMap, BattleMode battleMode)
    {
	    Dictionary<int, StageInfo.StageCharacter> enemyDictionary = stageInfo.GetStageEnemyDictionary();
	    foreach( var enemyPair in enemyDictionary )
	    {
		    // The dictionary key is the enemy number used for the start cell, indexing and naming.
		    MakeBasicBattleEnemy( enemyPair.Value, stageInfo, gridMap, enemyPair.Key, battleMode );
	    }

        var enemyManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>();
        var enemyUnitManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyUnitManager>();
        
        // Runs once after the loop; with no enemies it still runs, on empty managers.
        MultiBattleSharedLogic.SetAbilityRate(enemyManager.GetMultiBattleCharacterManager(), enemyUnitManager.GetMultiBattleUnitManager());

    	return;
    }

    /// <summary>
    /// Loads an encrypted grid text asset by name and returns its decrypted text; MakeBattleStage
    /// parses that text as JSON.
    /// </summary>
    public string MakeGridInfoWithDecrypt(string a_assetName)
    {
        TextAsset textAsset = Toolbox.Get<ModelCreator>().CreateTextAsset(a_assetName);
        // The whole asset text goes through Encryptor.DecryptStringToBase64 in one call.
        string decryptStr = Encryptor.DecryptStringToBase64(textAsset.text, true);

        // デバッグ用に暗号化なしのJSONを表示
        BattleConsole.Log("MakeGridInfoWithDecrypt: \n" + decryptStr, true);

		// The decrypted text is returned unchanged after being logged.
		return decryptStr;
    }

    /// <summary>
    /// Builds a complete viewer stage without battle data. ViewMapId picks one of four field
    /// families or the default, which set the grid size, map offset, grid cells and start cells.
    /// Shared settings, one player and one enemy come after the switch.
    /// </summary>
    private StageInfo MakeMapViewerStage()
    {
        StageInfo stageInfo = new StageInfo();
        // The viewer always uses stage id 17 and map id 1; the stage name is the requested view id
        // itself.
        stageInfo.SetStageId(17);
        stageInfo.SetStageName(StaticGameVarbs.ViewMapId);
        stageInfo.SetMapId(1);

        // Each family covers six ids that differ only in the last two digits; any other id uses
        // the default branch.
        switch (StaticGameVarbs.ViewMapId)
        {
            case "fld1080_11":
            case "fld1080_12":
            case "fld1080_13":
            case "fld1080_21":
            case "fld1080_22":
            case "fld1080_23":
                // These dimensions must match the grid generator used below (26 by 12), because
                // the cell list is built separately from the size settings.
                stageInfo.SetGridHeight(12);
                stageInfo.SetGridWidth(26);
                // The map offset is half the width on x and minus half the height on z: 26 / 2 =
                // 13 and 12 / 2 = 6.
                stageInfo.SetMapPosition(new Vector3(13, -5, -6));
                stageInfo.SetPlayerCastleModelName("obj1010_01");
                stageInfo.SetEnemyCastleModelName("obj1010_01");

                List<string> dummyFld1080GridJson = MakeDummyFld1080GridJson();
                // The generated JSON strings are parsed into Grid objects; the list holds one cell
                // per position, 312 for 26 by 12.
                List<Grid> gridList1080 = MakeGridList(dummyFld1080GridJson);
                stageInfo.SetMapGridList(gridList1080);

                Dictionary<int, Point> playerPos1 = new Dictionary<int, Point>();
                // Every family starts player 1 at cell (3, 4); only the enemy start differs.
                playerPos1.Add(1, new Point(3, 4));
                stageInfo.SetPlayerStartGridDictionary(playerPos1);

                Dictionary<int, Point> enemyPos = new Dictionary<int, Point>();
                // The enemy start is also copied later into the enemy's single patrol cell.
                enemyPos.Add(1, new Point(23, 5));
                stageInfo.SetEnemyStartGridDictionary(enemyPos);

                break;
            case "fld1040_11":
            case "fld1040_12":
            case "fld1040_13":
            case "fld1040_21":
            case "fld1040_22":
            case "fld1040_23":
                // 22 by 12, matching MakeDummyFld1040GridJson; the offset is 22 / 2 = 11 on x and
                // -6 on z.
                stageInfo.SetGridHeight(12);
                stageInfo.SetGridWidth(22);
                stageInfo.SetMapPosition(new Vector3(11, -5, -6));
                stageInfo.SetPlayerCastleModelName("obj1010_01");
                stageInfo.SetEnemyCastleModelName("obj1010_01");

                List<string> dummyFld1040GridJson = MakeDummyFld1040GridJson();
                List<Grid> gridList1040 = MakeGridList(dummyFld1040GridJson);
                stageInfo.SetMapGridList(gridList1040);

                Dictionary<int, Point> playerPos2 = new Dictionary<int, Point>();
                playerPos2.Add(1, new Point(3, 4));
                stageInfo.SetPlayerStartGridDictionary(playerPos2);

                Dictionary<int, Point> enemyPos2 = new Dictionary<int, Point>();
                // The enemy starts at (19, 5), two columns in front of its castle at x 20 and 21.
                enemyPos2.Add(1, new Point(19, 5));
                stageInfo.SetEnemyStartGridDictionary(enemyPos2);

                break;
            case "fld1030_11":
            case "fld1030_12":
            case "fld1030_13":
            case "fld1030_21":
            case "fld1030_22":
            case "fld1030_23":
                // 20 by 18, matching MakeDummyFld1030GridJson; the offset is 20 / 2 = 10 on x and
                // -18 / 2 = -9 on z.
                stageInfo.SetGridHeight(18);
                stageInfo.SetGridWidth(20);
                stageInfo.SetMapPosition(new Vector3(10, -5, -9));
                stageInfo.SetPlayerCastleModelName("obj1010_01");
                stageInfo.SetEnemyCastleModelName("obj1010_01");

                List<string> dummyFld1030GridJson = MakeDummyFld1030GridJson();
                List<Grid> gridList1030 = MakeGridList(dummyFld1030GridJson);
                stageInfo.SetMapGridList(gridList1030);

                Dictionary<int, Point> playerPos3 = new Dictionary<int, Point>();
                playerPos3.Add(1, new Point(3, 4));
                stageInfo.SetPlayerStartGridDictionary(playerPos3);

                Dictionary<int, Point> enemyPos3 = new Dictionary<int, Point>();
                // The enemy starts at (17, 5), one column in front of its castle at x 18 and 19.
                enemyPos3.Add(1, new Point(17, 5));
                stageInfo.SetEnemyStartGridDictionary(enemyPos3);

                break;
            case "fld1060_11":
            case "fld1060_12":
            case "fld1060_13":
            case "fld1060_21":
            case "fld1060_22":
            case "fld1060_23":
                // 28 by 18, matching MakeDummyFld1060GridJson; the offset is 14 on x and -9 on z.
                stageInfo.SetGridHeight(18);
                stageInfo.SetGridWidth(28);
                stageInfo.SetMapPosition(new Vector3(14, -5, -9));
                stageInfo.SetPlayerCastleModelName("obj1010_01");
                stageInfo.SetEnemyCastleModelName("obj1010_01");

                List<string> dummyFld1060GridJson = MakeDummyFld1060GridJson();
                List<Grid> gridList1060 = MakeGridList(dummyFld1060GridJson);
                stageInfo.SetMapGridList(gridList1060);

                Dictionary<int, Point> playerPos4 = new Dictionary<int, Point>();
                playerPos4.Add(1, new Point(3, 4));
                stageInfo.SetPlayerStartGridDictionary(playerPos4);

                Dictionary<int, Point> enemyPos4 = new Dictionary<int, Point>();
                // The enemy starts at (22, 5), two columns in front of its castle at x 24 and 25.
                enemyPos4.Add(1, new Point(22, 5));
                stageInfo.SetEnemyStartGridDictionary(enemyPos4);

                break;
            default:
                // Same size and offset as the fld1080 family, but uses its own generator, whose
                // enemy castle sits at x 24 and 25.
                stageInfo.SetGridHeight(12);
                stageInfo.SetGridWidth(26);
                stageInfo.SetMapPosition(new Vector3(13, -5, -6));
                stageInfo.SetPlayerCastleModelName("obj1010_01");
                stageInfo.SetEnemyCastleModelName("obj1010_01");

                List<string> dummyFldOtherGridJson = MakeDummyFldOtherGridJson();
                List<Grid> gridListOther = MakeGridList(dummyFldOtherGridJson);
                stageInfo.SetMapGridList(gridListOther);

                Dictionary<int, Point> playerPos = new Dictionary<int, Point>();
                playerPos.Add(1, new Point(3, 4));
                stageInfo.SetPlayerStartGridDictionary(playerPos);

                Dictionary<int, Point> enemyPos5 = new Dictionary<int, Point>();
                // The default enemy starts at (22, 5).
                enemyPos5.Add(1, new Point(22, 5));
                stageInfo.SetEnemyStartGridDictionary(enemyPos5);

                break;
        }

		// The settings from here on are the same for every family.
		stageInfo.SetAgeType( AgeType.Past );
        stageInfo.SetRespawn(false);
		stageInfo.SetHeartMachineModelName(GameConst.HEART_MACHINE_MODEL);
		stageInfo.SetHeartMachineBuildCost(30);
		stageInfo.SetHeartMachineBuildTime(15);
		stageInfo.SetHeartMachineMaxHp(1000);
		stageInfo.SetHeartMachineDefense(0);
        stageInfo.SetPlayerStartHeartNum(0);
        // Enemies start with 400 hearts and the player with 0; with 0 hearts gained per second
        // (set below) the player gains none over time.
        stageInfo.SetEnemyStartHeartNum(400);

        Dictionary<int, StageInfo.StageCharacter> playerDictionary = new Dictionary<int, StageInfo.StageCharacter>();
        // The viewer player uses fixed model ids with run speed 2; MakeCharacterSet turns this
        // into the stage character.
        CharaStatusData character = new CharaStatusData();
        character.Chara = new CharacterData();
        character.Chara.Id = 1;
        character.Chara.ModelId = "cha_f_001";
        character.Chara.RunSpeed = 2f;
        character.Costume = new CostumeData();
        character.Costume.ModelId = "cos_f_0011";
        character.Weapon = new WeaponData();
        character.Weapon.ModelId = "wep_s_0011";
        character.Unit = new UnitData();
        character.Unit.ModelId = "uni_l_003";

        // Uses the current StaticGameVarbs.BattleMode even though this stage is built for the
        // viewer.
        StageInfo.StageCharacter playerChara = MakeCharacterSet(character, StaticGameVarbs.BattleMode);
        playerDictionary.Add(1, playerChara);
        stageInfo.SetStagePlayerDictionary(playerDictionary);
        // The player count is taken from the dictionary, which holds one entry here.
        stageInfo.SetPlayerNum(playerDictionary.Count);

        Dictionary<int, StageInfo.StageCharacter> enemyDictionary = new Dictionary<int, StageInfo.StageCharacter>();

        // The enemy uses the same model ids as the player but is marked as on the Enemys side.
        CharaStatusData character2 = new CharaStatusData();

        character2.Chara = new CharacterData();
        character2.Chara.Id = 1;
        character2.Chara.ModelId = "cha_f_001";
        character2.Chara.BattleSide = BattleSide.Enemys;
        character2.Costume = new CostumeData();
        character2.Costume.ModelId = "cos_f_0011";
        character2.Weapon = new WeaponData();
        character2.Weapon.ModelId = "wep_s_0011";
        character2.Unit = new UnitData();
        character2.Unit.ModelId = "uni_l_003";

        GridPosFormat lpos = new GridPosFormat();
        // Key 1 exists because every branch of the switch added enemy 1's start cell.
        lpos.x = stageInfo.GetEnemyStartGridDictionary()[1].x;
        lpos.y = stageInfo.GetEnemyStartGridDictionary()[1].y;

        character2.Chara.PatrolGrid = new List<GridPosFormat>();

        // The patrol list holds only the start cell, e.g. (23, 5) for the fld1080 family.
        character2.Chara.PatrolGrid.Add(lpos);

        StageInfo.StageCharacter enemyChara = MakeCharacterSet(character2, StaticGameVarbs.BattleMode);

		// Set after MakeCharacterSet, so ProtoWait replaces whatever AI type the conversion gave.
		enemyChara.SetAiType( BaseParameter.AIType.ProtoWait );
        enemyDictionary.Add( 1, enemyChara );
        stageInfo.SetStageEnemyDictionary( enemyDictionary );
        stageInfo.SetEnemyNum( enemyDictionary.Count );

        // Enemy respawn uses a span of 300 frames and a cost of 50.
        stageInfo.SetEnemyRespawnSpanFrame(300);
        stageInfo.SetEnemyRespawnCost(50);

        stageInfo.SetPlayerCastleHp(2000);
        // The player castle gets 2000 hp and the enemy castle 1999999999, which still fits in an
        // int.
        stageInfo.SetEnemyCastleHp(1999999999);

        stageInfo.SetEnemySummonSpanFrame(90);
        // Summoning uses a 90-frame span and a single summon turn, 4.
        stageInfo.SetEnemySummonTurn(new int[] { 4 });

        // Zero hearts are gained per second; CreateHeartMachineData copies this into
        // OneSecPlusHearts.
        stageInfo.SetIncrementHeartNumPerSec(0);

        stageInfo.SetPandoraSpawnNum(1);
        // One pandora spawn at rate 100.
        stageInfo.SetPandoraSpawnRate(100);

        Dictionary<int, int> enemySummonMaxDictionary = new Dictionary<int, int>();
        // The summon maximum is keyed by turn 4, the only summon turn set above, and its value is
        // 0.
        enemySummonMaxDictionary.Add(4, 0);
        stageInfo.SetEnemySummonMaxNumDictionary(enemySummonMaxDictionary);

        return stageInfo;
    }

    /**
     * キャラクター作ってます。
     */
    private void MakeCharacterParameter( int id, BaseParameter param, ParamType type )
    {
        // ▼ここで戦闘用パラメータをセットする
        switch (id)
        {
            // Applies a preset for ids 1 to 4: attack, defense 0, max hp, current hp equal to max
            // hp, run speed, attack range, attack span and the matching slot's colors. Any other
            // id changes nothing here, apart from the enemy silhouette override below.
            case 1:
                param.SetId(1);
                param.SetAttack(140);
                param.SetDefense(0);
                param.SetMaxHp(1600);
                // Current hp is read back from max hp, so the character starts at full health
                // (1600 for id 1).
                param.SetCurrentHp(param.GetMaxHp());
                param.SetRunSpeed(1.5f);
                param.SetAttackRange(1f);
				param.SetAttackSpanFrame( 50 );
				param.SetSilhouetteColor( GameConst.P1_SILHOUETTE_COLOR );
				param.SetRimColor(GameConst.P1_RIM_COLOR);
				param.SetUiColor(GameConst.P1_UI_COLOR);
				param.SetUiBackColor(GameConst.P1_UI_BACK_COLOR);
				param.SetUiMiniMapColor(GameConst.P1_UI_MINIMAP_COLOR);

                break;
            // Id 2 hits harder (240) with more range (2) but is slower (run 1, span 80) and has
            // less hp (1400).
            case 2:
                param.SetId(2);
                param.SetAttack(240);
                param.SetDefense(0);
                param.SetMaxHp(1400);
                param.SetCurrentHp(param.GetMaxHp());
                param.SetRunSpeed(1f);
                param.SetAttackRange(2f);
				param.SetAttackSpanFrame( 80 );

				param.SetSilhouetteColor(GameConst.P2_SILHOUETTE_COLOR);
				param.SetRimColor(GameConst.P2_RIM_COLOR);
				param.SetUiColor(GameConst.P2_UI_COLOR);
				param.SetUiBackColor(GameConst.P2_UI_BACK_COLOR);
				param.SetUiMiniMapColor(GameConst.P2_UI_MINIMAP_COLOR);
                break;
            // Ids 3 and 4 have the same stats (attack 100, hp 1200, run 1.2, range 3, span 65) and
            // differ only in their colors.
            case 3:
                param.SetId(3);
                param.SetAttack(100);
                param.SetDefense(0);
                param.SetMaxHp(1200);
                param.SetCurrentHp(param.GetMaxHp());
                param.SetRunSpeed(1.2f);
                param.SetAttackRange(3f);
				param.SetAttackSpanFrame( 65 );
				param.SetSilhouetteColor(GameConst.P3_SILHOUETTE_COLOR);
				param.SetRimColor(GameConst.P3_RIM_COLOR);
				param.SetUiColor(GameConst.P3_UI_COLOR);
				param.SetUiBackColor(GameConst.P3_UI_BACK_COLOR);
				param.SetUiMiniMapColor(GameConst.P3_UI_MINIMAP_COLOR);
                break;
            case 4:
                param.SetId(4);
                param.SetAttack(100);
                param.SetDefense(0);
                param.SetMaxHp(1200);
                param.SetCurrentHp(param.GetMaxHp());
                param.SetRunSpeed(1.2f);
                param.SetAttackRange(3f);
				param.SetAttackSpanFrame( 65 );
				param.SetSilhouetteColor(GameConst.P4_SILHOUETTE_COLOR);
				param.SetRimColor(GameConst.P4_RIM_COLOR);
				param.SetUiColor(GameConst.P4_UI_COLOR);
				param.SetUiBackColor(GameConst.P4_UI_BACK_COLOR);
				param.SetUiMiniMapColor(GameConst.P4_UI_MINIMAP_COLOR);
                break;
        }
        
        // An enemy replaces only the silhouette color; the rim, UI and minimap colors from the
        // id's preset stay.
        if (type == ParamType.Enemy)
        {
            param.SetSilhouetteColor(GameConst.E_SILHOUETTE_COLOR);
        }
        //▲ここで戦闘用パラメータをセットする
    }

    /**
     * なんか入力したら、戦闘用パラメータオブジェクト返してくれる
     */
    private BaseParameter CreateParameterInstance( ParamType type )
    {	
		// Returns a new CharacterParameter for either ParamType, so each stage character gets its
		// own parameter object.
		return new CharacterParameter();
    }

    private StageInfo.StageCharacter MakeCharacterSet01(ParamType type)
    {
        StageInfo.StageCharacter stageCharacter = new StageInfo.StageCharacter();

        // The id is set first because MakeCharacterParameter reads it back through GetId.
        stageCharacter.SetId(1);

        BaseParameter param = CreateParameterInstance(type);
        MakeCharacterParameter(stageCharacter.GetId(), param, type);
        stageCharacter.SetParameter(param);
        // Set 01 pairs the sword preset with a middle unit size.
        stageCharacter.SetWeaponParameter(GetSwordParameter());
        stageCharacter.SetUnitSize(UnitData.SIZE.MIDDLE);

        return stageCharacter;
    }

    private StageInfo.StageCharacter MakeCharacterSet02(ParamType type)
    {
        StageInfo.StageCharacter stageCharacter = new StageInfo.StageCharacter();

        stageCharacter.SetId(2);

        BaseParameter param = CreateParameterInstance(type);
        MakeCharacterParameter(stageCharacter.GetId(), param, type);
        stageCharacter.SetParameter(param);
        // Set 02 pairs the gun preset with the LAEGE unit size.
        stageCharacter.SetWeaponParameter(GetGunParameter());
        stageCharacter.SetUnitSize(UnitData.SIZE.LAEGE);

        return stageCharacter;
    }

    private StageInfo.StageCharacter MakeCharacterSet03(ParamType type)
    {
        StageInfo.StageCharacter stageCharacter = new StageInfo.StageCharacter();

        stageCharacter.SetId(3);

        BaseParameter param = CreateParameterInstance(type);
        MakeCharacterParameter(stageCharacter.GetId(), param, type);
        stageCharacter.SetParameter(param);
        // Set 03 pairs the bow preset with a small unit size.
        stageCharacter.SetWeaponParameter(GetBowParameter());
        stageCharacter.SetUnitSize(UnitData.SIZE.SMALL);

        return stageCharacter;
    }

    private StageInfo.StageCharacter MakeCharacterSet04(ParamType type)
    {
        StageInfo.StageCharacter stageCharacter = new StageInfo.StageCharacter();

        stageCharacter.SetId(4);

        BaseParameter param = CreateParameterInstance(type);
        MakeCharacterParameter(stageCharacter.GetId(), param, type);
        stageCharacter.SetParameter(param);
        // Set 04 matches set 03 apart from its id, so only the id 4 colors differ.
        stageCharacter.SetWeaponParameter(GetBowParameter());
        stageCharacter.SetUnitSize(UnitData.SIZE.SMALL);

        return stageCharacter;
    }

    /**
     * 戦闘用パラメータを返してくれる。
     */
    private WeaponParameter GetSwordParameter()
    {
        // A new object is built on every call, so changing one character's weapon never affects
        // another's. The sword has attack 100, range 2, simultaneous attacks, luck 1 and unit 2.
        WeaponParameter weapon = new WeaponParameter();

        weapon.SetWeaponId( "wep_s_0011" );
        weapon.SetWeaponType( WeaponType.Sword );
        weapon.SetAttack( 100 );
        weapon.SetAttackRange( 2f );
        weapon.SetAttackType( WeaponParameter.AttackType.Simultaneous );
        weapon.SetLuck( 1 );
        weapon.SetUnit(2);

        return weapon;
    }

    /**
     * 戦闘用パラメータを返してくれる。
     */
    private WeaponParameter GetTripleSwordParameter()
    {
        // Identical to GetSwordParameter except for the Triple attack type.
        WeaponParameter weapon = new WeaponParameter();

        weapon.SetWeaponId("wep_s_0011");
        weapon.SetWeaponType(WeaponType.Sword);
        weapon.SetAttack( 100 );
        weapon.SetAttackRange( 2f );
        weapon.SetAttackType(WeaponParameter.AttackType.Triple);
        weapon.SetLuck( 1 );
		
        weapon.SetUnit(2);

        return weapon;
    }

    /**
     * 戦闘用パラメータを返してくれる。
     */
    private WeaponParameter GetGunParameter()
    {
        // The gun preset matches the sword in attack, range, attack type and luck, but has its own
        // id and type and unit 3.
        WeaponParameter weapon = new WeaponParameter();

        weapon.SetWeaponId( "wep_g_0021" );
        weapon.SetWeaponType( WeaponType.Gun );
        weapon.SetAttack( 100 );
        weapon.SetAttackRange( 2f );
        weapon.SetAttackType( WeaponParameter.AttackType.Simultaneous );
        weapon.SetLuck( 1 );
        weapon.SetUnit(3);

        return weapon;
    }

    /**
     * 戦闘用パラメータを返してくれる。
     */
    private WeaponParameter GetBowParameter()
    {
        // The bow preset matches the others in attack, range, attack type and luck, but has unit
        // 1.
        WeaponParameter weapon = new WeaponParameter();

        weapon.SetWeaponId( "wep_b_0021" );
        weapon.SetWeaponType( WeaponType.Bow );
        weapon.SetAttack( 100 );
        weapon.SetAttackRange( 2f );
        weapon.SetAttackType( WeaponParameter.AttackType.Simultaneous );
        weapon.SetLuck( 1 );
        weapon.SetUnit(1);

        return weapon;
    }

    /**
     * キャラクターの強さのランクからレベルを算出する
     */
    private int CharacterLevel( Strength a_rank )
    {
        // Maps a strength rank to a character level: Weak 1, Moderate 10, Strong 20, PrettyStrong
        // 999; any other value gives 1.
        switch ( a_rank )
        {
        case Strength.Weak:
            return 1;
        case Strength.Moderate:
            return 10;
        case Strength.Strong:
            return 20;
        case Strength.PrettyStrong:
            return 999;
        default:
            return 1;
        }
    }

    /**
     * 装備品の強さのランクからレベルを算出する
     */
    private int EquipLevel( Strength a_rank )
    {
        // Maps a strength rank to an equipment level: Weak 1, Moderate 5, Strong 10, PrettyStrong
        // 99; any other value gives 1.
        switch ( a_rank )
        {
        case Strength.Weak:
            return 1;
        case Strength.Moderate:
            return 5;
        case Strength.Strong:
            return 10;
        case Strength.PrettyStrong:
            return 99;
        default:
            return 1;
        }
    }

	/// <summary>
	/// Creates a map model by id at the given position through the scene's StageManager.
	/// </summary>
	public GameObject CreateStage( string mapModelId, Vector3 stagePos )
	{
		// Every stage in this class is turned -180 degrees around Y.
		Quaternion stageRot = Quaternion.Euler( new Vector3( 0, -180, 0 ) );
		GameObject mapModel = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().CreateStage( mapModelId, stagePos, stageRot );
		return mapModel;
	}

	/// <summary>
	/// Creates the map named by GetMapName at GameConst.STAGE_POSITION and optionally adds a pond.
	/// Only the map object is returned.
	/// </summary>
	public GameObject CreateStage( int mapId, bool hasPond, bool loadFromPreIn )
    {
        // Instance is this same singleton; for example, a map id of 2 loads "protomap02".
        string fieldName = Instance.GetMapName(mapId);

        Vector3 stagePos = GameConst.STAGE_POSITION;
        Quaternion stageRot = Quaternion.Euler( new Vector3( 0, -180, 0 ) );
        GameObject mapModel = null;
        // loadFromPreIn selects StageManager's PreIn creation methods for both the map and the
        // pond.
        if ( loadFromPreIn == true )
        {
            mapModel = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().CreateStageFromPreIn(fieldName, stagePos, stageRot);
        }
        else
        {
            mapModel = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().CreateStage(fieldName, stagePos, stageRot);
        }
		if( hasPond == true )
		{
			// 池生成
			GameObject pond = null;
			if ( loadFromPreIn == true )
			{
              // The two paths load different pond assets: "proto_water" from PreIn and "obj4010"
              // otherwise.
              pond = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().CreateGimmickFromPreIn("proto_water", Vector3.zero, Quaternion.identity);
			}
			else
			{
              pond = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().CreateGimmick("obj4010", Vector3.zero, Quaternion.identity);
			}
            // The pond is moved to world (13, -5.05, -6) and turned -180 degrees like the map,
            // whatever position the map was given.
            pond.transform.position = new Vector3(13, -5.05f, -6);
            pond.transform.rotation = Quaternion.Euler(new Vector3(0, -180, 0));
		}
        
        return mapModel;
    }

	/// <summary>
	/// Viewer version of CreateStage: the caller chooses the stage name and position, and a pond is
	/// always loaded through the non-PreIn CreateGimmick.
	/// </summary>
	public GameObject CreateStageForViewer( string stageName, Vector3 stagePos, bool hasPond )
	{
		Quaternion stageRot = Quaternion.Euler( new Vector3( 0, -180, 0 ) );
		GameObject stageObj = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().CreateStage( stageName, stagePos, stageRot );

		if( hasPond == true )
		{
			// 池生成 固定なのでプロトを渡す
			GameObject pond = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().CreateGimmick("proto_water", Vector3.zero, Quaternion.identity);
			// Uses the same fixed pond position and rotation as the id-based CreateStage.
			pond.transform.position = new Vector3( 13, -5.05f, -6 );
			pond.transform.rotation = Quaternion.Euler( new Vector3( 0, -180, 0 ) );
		}

		return stageObj;
	}

    /// <summary>
    /// Copies the six heart machine settings from the stage into a new data object; BuildTimeSec
    /// comes from GetHeartMachineBuildTime and OneSecPlusHearts from the hearts-per-second setting.
    /// </summary>
    public HeartMachineData CreateHeartMachineData(StageInfo stageInfo)
    {
        return new HeartMachineData()
        {
			ModelId			= stageInfo.GetHeartMachineModelName(),
			BuildCost		= stageInfo.GetHeartMachineBuildCost(),
			BuildTimeSec	= stageInfo.GetHeartMachineBuildTime(),
			MaxHp			= stageInfo.GetHeartMachineMaxHp(),
			OneSecPlusHearts= stageInfo.GetIncrementHeartNumPerSec(),
			Defense			= stageInfo.GetHeartMachineDefense()
        };
    }

    /// <summary>
    /// Builds a player from the stage's own data rather than BattleInObjects. It places the player
    /// at its start cell, creates the model from fixed body and costume ids plus the stage
    /// character's weapon, gives the controller the parameter, weapon and skill, registers five
    /// entries with the player manager and initializes the unit at its grid index.
    /// </summary>
    private void MakeBasicPlayer( int no, StageInfo stageInfo, BaseGridMap gridMap, bool isMulti = false )
    {
		// The number must be a key in both the player dictionary and the start-cell dictionary, or
		// the lookup throws KeyNotFoundException.
		StageInfo.StageCharacter playerChara = stageInfo.GetStagePlayerDictionary()[ no ];
		CharacterParameter playerParam = (CharacterParameter)playerChara.GetParameter();

		playerParam.SetGridPosition( stageInfo.GetPlayerStartGridDictionary()[ no ] );
		// The previous cell is one column to the right of the start: a start of (3, 4) records (4,
		// 4).
		playerParam.SetPrevGridPosition( new Point( playerParam.GetGridPosition().x + 1, playerParam.GetGridPosition().y ) );

        // From this record only the body and costume model ids reach model creation; the weapon
        // model comes from the stage character below.
        CharaStatusData character = new CharaStatusData();
        character.Chara = new CharacterData();
        character.Chara.Id = 1;
        character.Chara.ModelId = "cha_f_001";
        character.Chara.RunSpeed = 20f;
        character.Costume = new CostumeData();
        character.Costume.ModelId = "cos_f_0011";
        character.Weapon = new WeaponData();
        character.Weapon.ModelId = "wep_s_0011";
        character.Unit = new UnitData();
        character.Unit.ModelId = "uni_l_003";

		// The weapon model id comes from the stage character's weapon parameter, e.g. "wep_b_0021"
		// for a bow preset.
		string weaponModelId = playerChara.GetWeaponParameter().GetWeaponId();

		var weaponType = ModelStaticData.GetWeaponType(weaponModelId);

		ModelBean model;
		ModelBean playerShaderModel;
		if (isMulti)
		{
            // The multi path passes the character skill's animation name; the single path below
            // passes an empty name.
            model = Toolbox.Get<ModelCreator>().CreateMultiCharacter(character.Chara.ModelId, character.Costume.ModelId, weaponModelId, playerChara.GetCharacterSkill().GetSkillAnimName());
            playerShaderModel = new ModelBean(model.GenderType, weaponType, model.Body.transform.FindChild(model.Body.name + "_mdl").gameObject, model.Head.transform.FindChild(model.Head.name + "_mdl").gameObject, model.WeaponR, model.WeaponL, IdleAnimType.None);
		}
		else
		{
            model = Toolbox.Get<ModelCreator>().CreateCharacter(character.Chara.ModelId, character.Costume.ModelId, weaponModelId, string.Empty);
            playerShaderModel = new ModelBean(model.GenderType, weaponType, model.Body.transform.FindChild(model.Body.name + "_mdl").gameObject, model.Head.transform.FindChild(model.Head.name + "_mdl").gameObject, model.WeaponR, model.WeaponL, IdleAnimType.None);
		}

		// The silhouette color comes from the player's parameter, so each player slot keeps its
		// preset color.
		Color silhouette = playerParam.GetSilhouetteColor();
        playerShaderModel.BodyRenderer.material.SetColor( "_SilhouetteColor", silhouette );
        playerShaderModel.HeadRenderer.material.SetColor( "_SilhouetteColor", silhouette );
        playerShaderModel.WeaponRRenderer.material.SetColor( "_SilhouetteColor", silhouette );
        if( model.WeaponL != null )
        {
	        playerShaderModel.WeaponLRenderer.material.SetColor( "_SilhouetteColor", silhouette );
        }

	    //▼キャラクター生成
	    GameObject playerUnitObject = model.Body;
	    playerUnitObject.name = "Player" + no;

	    float characterPositionX = gridMap.GetGridCenterPositionX( playerParam.GetGridPosition().x );
	    float characterPositionZ = gridMap.GetGridCenterPositionY( playerParam.GetGridPosition().y );
	    float scale = 1f;
	    playerUnitObject.transform.position = new Vector3( characterPositionX, 0, characterPositionZ );
	    playerUnitObject.transform.localScale = new Vector3( scale, scale, scale );
	    // Same facing rule as the battle path: +90 normally, -90 when IsMultiPvPGest is true.
	    playerUnitObject.transform.rotation = Quaternion.Euler( new Vector3( 0, 90, 0 ) );
        
        if( StaticGameVarbs.IsMultiPvPGest == true )
        {
            playerUnitObject.transform.rotation = Quaternion.Euler( new Vector3( 0, -90, 0 ) );
        }
        
        playerUnitObject.transform.parent = Toolbox.Get<SceneManager>().CurrentSceneObject.transform;
        //▲キャラクター生成

		var weaponParam = playerChara.GetWeaponParameter();
	    // This animation player is built from the model alone, with no skill name or attack
	    // pattern.
	    var animationPlayer = new CharacterAnimationPlayer( model );

		PlayerController playerController;
		// Both branches configure the controller the same way and differ only in the component
		// type they fetch.
		if (isMulti)
		{
			playerController = playerUnitObject.GetComponent<MultiPlayerController>();
			playerController.SetMyNo( no );
			playerController.SetCharacterParameter( playerParam );
			playerController.SetWeaponParameter( weaponParam );
			playerController.SetAnimationPlayer( animationPlayer );
		}
		else
		{
			playerController = playerUnitObject.GetComponent<SinglePlayerController>();
			playerController.SetMyNo( no );
			playerController.SetCharacterParameter( playerParam );
			playerController.SetWeaponParameter( weaponParam );
			playerController.SetAnimationPlayer( animationPlayer );
		}

        // The skill is set for both modes, after the rest of the controller setup.
        playerController.SetCharacterSkill(playerChara.GetCharacterSkill());

        // The parameter, shader model, controller, object and weapon are all stored under the same
        // player number.
        Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().SetPlayerParameter( no, playerParam );
		Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().SetPlayerShaderModel( no, playerShaderModel );
		Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().SetPlayerController( no, playerController );
		Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().SetPlayer( no, playerUnitObject );
		Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().SetPlayerWeapon( no, weaponParam );

		UnitManager unitManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerUnitManager>();
		IndividualUnitManager individualUnit = unitManager.GetIndividualUnitManager(no);
		// The unit's position is stored as the simple map's index for the start cell before the
		// unit is initialized.
		individualUnit.UpdataCharacterPositionGrid( gridMap.GetSimpleMap().GetIndex( playerParam.GetGridPosition().x, playerParam.GetGridPosition().y ) );

		// Each unit gets a fresh, empty UnitData, replacing any previous one, before Initialize
		// runs.
		individualUnit.unitData = new UnitData();
		
		individualUnit.Initialize();
    }

    /// <summary>
    /// Builds each player in the stage dictionary through the single-player path.
    /// </summary>
    public void MakeSinglePlayers( StageInfo stageInfo, BaseGridMap gridMap )
    {
	    Dictionary<int, StageInfo.StageCharacter> playerDictionary = stageInfo.GetStagePlayerDictionary();
	    foreach( var playerPair in playerDictionary )
	    {
		    MakeBasicPlayer( playerPair.Key, stageInfo, gridMap );
	    }
    }

    /// <summary>
    /// Builds each player in the stage dictionary through the multi path, which uses
    /// MultiPlayerController and passes the skill animation name.
    /// </summary>
    public void MakeMultiPlayers(StageInfo stageInfo, BaseGridMap gridMap)
    {
	    Dictionary<int, StageInfo.StageCharacter> playerDictionary = stageInfo.GetStagePlayerDictionary();
	    foreach( var playerPair in playerDictionary )
	    {
		    MakeBasicPlayer( playerPair.Key, stageInfo, gridMap, true );
	    }
    }
    
    /// <summary>
    /// Builds all enemies through the single-player model path.
    /// </summary>
    public void MakeSingleEnemies( StageInfo stageInfo, BaseGridMap gridMap )
    {
		MakeBasicEnemy( stageInfo, gridMap );
	}
	
    /// <summary>
    /// Builds all enemies through the multi model path.
    /// </summary>
    public void MakeMultiEnemies(StageInfo stageInfo, BaseGridMap gridMap)
    {
		MakeBasicEnemy( stageInfo, gridMap, true );
	}

	/// <summary>
	/// Builds every enemy in the stage dictionary in one loop. Each one gets its start cell, a
	/// model from fixed body and costume ids plus its own weapon, the fixed enemy silhouette color,
	/// a configured EnemyController, entries in the enemy manager and an initialized unit.
	/// </summary>
	public void MakeBasicEnemy( StageInfo stageInfo, BaseGridMap gridMap, bool isMulti = false )
	{
	    //▼個別
	    Dictionary<int, StageInfo.StageCharacter> enemyDictionary = stageInfo.GetStageEnemyDictionary();

	    foreach( var enemyPair in enemyDictionary )
	    {
		    int no = enemyPair.Key;
		    StageInfo.StageCharacter chara = enemyPair.Value;

		    var param = (CharacterParameter)chara.GetParameter();
		    // Every enemy number must also be a key in the start-cell dictionary; the previous
		    // cell is set one column to the right, as for players.
		    param.SetGridPosition( stageInfo.GetEnemyStartGridDictionary()[ no ] );
		    param.SetPrevGridPosition( new Point( param.GetGridPosition().x + 1, param.GetGridPosition().y ) );

			BaseParameter.AIType aiType = chara.GetAiType();

            CharaStatusData character = new CharaStatusData();
            character.Chara = new CharacterData();
            character.Chara.Id = 1;
            character.Chara.ModelId = "cha_f_001";
            character.Costume = new CostumeData();
            character.Costume.ModelId = "cos_f_0011";
            character.Weapon = new WeaponData();
            character.Weapon.ModelId = "wep_s_0011";
            character.Unit = new UnitData();
            character.Unit.ModelId = "uni_l_003";

		    // As for players, only the weapon model id comes from the stage character; body and
		    // costume come from the fixed record above.
		    string weaponModelId = chara.GetWeaponParameter().GetWeaponId();

			var weaponType = ModelStaticData.GetWeaponType(weaponModelId);

			ModelBean model;
			ModelBean enemyShaderModel;
			// Both model paths get an empty skill animation name and the character's own AI type.
			if ( isMulti )
			{	
                model = Toolbox.Get<ModelCreator>().CreateMultiEnemy(character.Chara.ModelId, character.Costume.ModelId, weaponModelId, aiType, string.Empty);
                enemyShaderModel = new ModelBean(model.GenderType, weaponType, model.Body.transform.FindChild(model.Body.name + "_mdl").gameObject, model.Head.transform.FindChild(model.Head.name + "_mdl").gameObject, model.WeaponR, model.WeaponL, IdleAnimType.None);
			}
			else
			{
                model = Toolbox.Get<ModelCreator>().CreateEnemy(character.Chara.ModelId, character.Costume.ModelId, weaponModelId, aiType, string.Empty);
                enemyShaderModel = new ModelBean(model.GenderType, weaponType, model.Body.transform.FindChild(model.Body.name + "_mdl").gameObject, model.Head.transform.FindChild(model.Head.name + "_mdl").gameObject, model.WeaponR, model.WeaponL, IdleAnimType.None);
			}

			// All enemies share one silhouette color, whatever their parameter's preset.
			Color silhouette = GameConst.E_SILHOUETTE_COLOR;
	        enemyShaderModel.BodyRenderer.material.SetColor( "_SilhouetteColor", silhouette );
	        enemyShaderModel.HeadRenderer.material.SetColor( "_SilhouetteColor", silhouette );
	        enemyShaderModel.WeaponRRenderer.material.SetColor( "_SilhouetteColor", silhouette );
	        if( model.WeaponL != null )
	        {
		        enemyShaderModel.WeaponLRenderer.material.SetColor( "_SilhouetteColor", silhouette );
	        }

		    //▼キャラクター生成
		    GameObject enemyUnitObject = model.Body;
		    enemyUnitObject.name = "Enemy" + no;

		    float characterPositionX = gridMap.GetGridCenterPositionX( param.GetGridPosition().x );
		    float characterPositionZ = gridMap.GetGridCenterPositionY( param.GetGridPosition().y );
		    float scale = 1f;

		    enemyUnitObject.transform.position = new Vector3( characterPositionX, 0, characterPositionZ );
		    enemyUnitObject.transform.localScale = new Vector3( scale, scale, scale );
            // Enemies face -90 degrees, or +90 when IsMultiPvPGest is true, mirroring the players.
            enemyUnitObject.transform.rotation = Quaternion.Euler( new Vector3( 0, -90, 0 ) );
            
            if( StaticGameVarbs.IsMultiPvPGest == true )
            {
                enemyUnitObject.transform.rotation = Quaternion.Euler( new Vector3( 0, 90, 0 ) );
            }
            
            enemyUnitObject.transform.parent = Toolbox.Get<SceneManager>().CurrentSceneObject.transform;
		    //▲キャラクター生成

			var weaponParam = chara.GetWeaponParameter();
		    // Built from the model alone, like the player version in MakeBasicPlayer.
		    var animationPlayer = new CharacterAnimationPlayer( model );

			var enemyController = enemyUnitObject.GetComponent<EnemyController>();
			enemyController.SetMyNo( no );
			enemyController.SetCharacterParameter( param );
			enemyController.SetWeaponParameter( weaponParam );
			enemyController.SetAnimationPlayer( animationPlayer );

			// Unlike the battle path, this one also stores the parameter and weapon in the enemy
			// manager.
			Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().SetCharacterParameter( no, param );
			Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().SetEnemyController( no, enemyController );
			Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().SetEnemy( no, enemyUnitObject );
			Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().SetEnemyShaderModel( no, enemyShaderModel );
			Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().SetEnemyWeapon( no, weaponParam );

			UnitManager unitManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyUnitManager>();
			IndividualUnitManager individualUnit = unitManager.GetIndividualUnitManager( no );
			// The enemy's grid position is stored as the simple map's index for its start cell.
			individualUnit.UpdataCharacterPositionGrid( gridMap.GetSimpleMap().GetIndex( param.GetGridPosition().x, param.GetGridPosition().y ) );
			// Each enemy unit gets its own new UnitData before Initialize runs.
			individualUnit.unitData = new UnitData();
			
			individualUnit.Initialize();
		}
    }

	//-------------------------------------

	private Grid ConvertGridClass( string json )
	{
		// Parses one cell's JSON from the generators below into a Grid. All eleven keys are read
		// and every number is read as long, then narrowed to int.
		JsonNode parsedJson = JsonNode.Parse( json );

		Grid param = new Grid();

		param.X = (int)parsedJson["x"].Get<long>();
		param.Y = (int)parsedJson["y"].Get<long>();
		// Castle and heart machine cells store the numeric value of their BattleSide; the other
		// builders write 2, which is cast to BattleSide the same way.
		param.BattleSide = (BattleSide)(int)parsedJson["side"].Get<long>();
		param.Level = (int)parsedJson["level"].Get<long>();
		// Each flag is true only when its value is exactly 1; 0 or any other number gives false.
		param.IsCastle = (int)parsedJson["castle"].Get<long>() == 1 ? true : false;
		param.IsCastleCenter = (int)parsedJson["center"].Get<long>() == 1 ? true : false;
		param.IsStair = (int)parsedJson["stair"].Get<long>() == 1 ? true : false;
		param.IsStrayHeart = (int)parsedJson["strayheart"].Get<long>() == 1 ? true : false;
		param.IsHeartMachine = (int)parsedJson["heartmachine"].Get<long>() == 1 ? true : false;
		param.IsPond = (int)parsedJson["pond"].Get<long>() == 1 ? true : false;
		param.IsPandoraSpawn = (int)parsedJson["pandora"].Get<long>() == 1 ? true : false;

		return param;
	}

	/// <summary>
	/// Parses each JSON string in order; the result has one Grid per input string, and an empty
	/// list gives an empty result.
	/// </summary>
	private List<Grid> MakeGridList( List<string> jsonList )
	{
		List<Grid> retList = new List<Grid>();
		foreach( string json in jsonList )
		{
			retList.Add( ConvertGridClass( json ) );
		}
		return retList;
	}

	private string GetGridBaseJson()
	{
		// Stored without outer braces because string.Format treats braces as placeholder markers;
		// AddPreSuf adds them after formatting. Placeholders 0 to 10 are x, y, side, level, then
		// the castle, center, stair, strayheart, heartmachine, pond and pandora flags.
		return "\"x\":{0}, \"y\":{1}, \"side\":{2}, \"level\":{3}, \"castle\":{4}, \"center\":{5}, \"stair\":{6}, \"strayheart\":{7}, \"heartmachine\":{8}, \"pond\":{9}, \"pandora\":{10}"; 
	}

	private string AddPreSuf( string json )
	{
		// Wraps the formatted fields in braces to make a complete JSON object.
		return "{" + json + "}";
	}

	private string GetGridPlnJson( int x, int y, int level, bool isPandoraSpawn )
	{
		string baseJson = string.Copy( GetGridBaseJson() );
		// A plain cell has side 2 and no flags apart from pandora. For example, (3, 4, 0, false)
		// gives {"x":3, "y":4, "side":2, "level":0, "castle":0, "center":0, "stair":0,
		// "strayheart":0, "heartmachine":0, "pond":0, "pandora":0}.
		string json = string.Format( baseJson, x, y, 2, level, 0, 0, 0, 0, 0, 0, isPandoraSpawn ? 1 : 0 );
		return AddPreSuf( json );
	}

	private string GetGridCslJson( int x, int y, BattleSide side, int level, bool isPandoraSpawn )
	{
		string baseJson = string.Copy( GetGridBaseJson() );
		// A castle cell belongs to the given side and sets only the castle flag.
		string json = string.Format( baseJson, x, y, (int)side, level, 1, 0, 0, 0, 0, 0, isPandoraSpawn ? 1 : 0 );
		return AddPreSuf( json );
	}

	private string GetGridCslCntJson( int x, int y, BattleSide side, int level, bool isPandoraSpawn )
	{
		string baseJson = string.Copy( GetGridBaseJson() );
		// A castle-center cell sets both the castle and center flags for the given side.
		string json = string.Format( baseJson, x, y, (int)side, level, 1, 1, 0, 0, 0, 0, isPandoraSpawn ? 1 : 0 );
		return AddPreSuf( json );
	}

	private string GetGridStrJson( int x, int y, int level, bool isPandoraSpawn )
	{
		string baseJson = string.Copy( GetGridBaseJson() );
		// A stair cell has side 2 and sets only the stair flag.
		string json = string.Format( baseJson, x, y, 2, level, 0, 0, 1, 0, 0, 0, isPandoraSpawn ? 1 : 0 );
		return AddPreSuf( json );
	}

	private string GetGridShrJson( int x, int y, int level, bool isPandoraSpawn )
	{
		string baseJson = string.Copy( GetGridBaseJson() );
		// A stray-heart cell has side 2 and sets only the strayheart flag.
		string json = string.Format( baseJson, x, y, 2, level, 0, 0, 0, 1, 0, 0, isPandoraSpawn ? 1 : 0 );
		return AddPreSuf( json );
	}

	private string GetGridHmnJson( int x, int y, BattleSide side, int level, bool isPandoraSpawn )
	{
		string baseJson = string.Copy( GetGridBaseJson() );
		// A heart machine cell belongs to the given side and sets only the heartmachine flag.
		string json = string.Format( baseJson, x, y, (int)side, level, 0, 0, 0, 0, 1, 0, isPandoraSpawn ? 1 : 0 );
		return AddPreSuf( json );
	}

	private string GetGridPndJson( int x, int y, int level, bool isPandoraSpawn )
	{
		string baseJson = string.Copy( GetGridBaseJson() );
		// A pond cell has side 2 and sets only the pond flag.
		string json = string.Format( baseJson, x, y, 2, level, 0, 0, 0, 0, 0, 1, isPandoraSpawn ? 1 : 0 );
		return AddPreSuf( json );
	}

	private int GetIndex( int x, int y, int width )
	{
		// Row-major index: with width 26, (21, 6) gives 21 + 6 * 26 = 177. Indexes are unique as
		// long as x stays below width.
		return x + y * width;
	}

	/// <summary>
	/// Fills every cell of a width by height grid with a level-0 plain cell keyed by its index; 26
	/// by 12 gives 312 entries.
	/// </summary>
	private Dictionary<int, string> MakeBaseGridDict( int width, int height )
	{
		Dictionary<int, string> output = new Dictionary<int, string>();

		for ( int x = 0; x < width; x++ )
		{
			for ( int y = 0; y < height; y++ )
			{
				// x runs in the outer loop and y in the inner one; each key is unique, so Add
				// never meets a duplicate.
				output.Add( GetIndex( x, y, width ), GetGridPlnJson( x, y, 0, false ) );
			}
		}

		return output;
	}

	/// <summary>
	/// Builds the fld1080 grid: 26 by 12 plain cells, with castles written over them. Assigning
	/// through the indexer replaces existing entries, so the list still holds 312 strings.
	/// </summary>
	private List<string> MakeDummyFld1080GridJson()
	{
		int width = 26;
		int height = 12;
		Dictionary<int, string> dict = MakeBaseGridDict( width, height );

		// ここは各ステージ固有の情報を記載する
		dict[GetIndex( 0,  5, width )] = GetGridCslJson( 0,  5, BattleSide.Player,  0, false );
		// The player castle fills the 2 by 2 block x 0 to 1, y 5 to 6.
		dict[GetIndex( 0,  6, width )] = GetGridCslJson( 0,  6, BattleSide.Player,  0, false );
		dict[GetIndex( 1,  5, width )] = GetGridCslJson( 1,  5, BattleSide.Player,  0, false );
		dict[GetIndex( 1,  6, width )] = GetGridCslJson( 1,  6, BattleSide.Player,  0, false );
		// (0, 6) was written as a castle cell just above; this later write replaces it with the
		// castle center, so the block has four castle cells and one center.
		dict[GetIndex( 0,  6, width )] = GetGridCslCntJson( 0,  6, BattleSide.Player,  0, false );
		// The enemy castle fills x 20 to 21, y 5 to 6 on this 26-wide grid.
		dict[GetIndex( 20,  5, width )] = GetGridCslJson( 20, 5, BattleSide.Enemys, 0, false );
		dict[GetIndex( 20,  6, width )] = GetGridCslJson( 20, 6, BattleSide.Enemys, 0, false );
		dict[GetIndex( 21,  5, width )] = GetGridCslJson( 21, 5, BattleSide.Enemys, 0, false );
		dict[GetIndex( 21,  6, width )] = GetGridCslJson( 21, 6, BattleSide.Enemys, 0, false );
		// Replaces the (21, 6) castle cell with the enemy castle center.
		dict[GetIndex( 21,  6, width )] = GetGridCslCntJson( 21,  6, BattleSide.Enemys, 0, false );
		// ここまで

		return new List<string>( dict.Values );
	}

	/// <summary>
	/// Builds the 22 by 12 fld1040 grid, 264 cells, with the same castle layout as fld1080.
	/// </summary>
	private List<string> MakeDummyFld1040GridJson()
	{
		int width = 22;
		int height = 12;
		Dictionary<int, string> dict = MakeBaseGridDict( width, height );

		// ここは各ステージ固有の情報を記載する
		dict[GetIndex( 0,  5, width )] = GetGridCslJson( 0,  5, BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslJson( 0,  6, BattleSide.Player,  0, false );
		dict[GetIndex( 1,  5, width )] = GetGridCslJson( 1,  5, BattleSide.Player,  0, false );
		dict[GetIndex( 1,  6, width )] = GetGridCslJson( 1,  6, BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslCntJson( 0,  6, BattleSide.Player,  0, false );
		// On this 22-wide grid x 20 and 21 are the last two columns, so the enemy castle sits on
		// the right edge.
		dict[GetIndex( 20,  5, width )] = GetGridCslJson( 20, 5, BattleSide.Enemys, 0, false );
		dict[GetIndex( 20,  6, width )] = GetGridCslJson( 20, 6, BattleSide.Enemys, 0, false );
		dict[GetIndex( 21,  5, width )] = GetGridCslJson( 21, 5, BattleSide.Enemys, 0, false );
		dict[GetIndex( 21,  6, width )] = GetGridCslJson( 21, 6, BattleSide.Enemys, 0, false );
		dict[GetIndex( 21,  6, width )] = GetGridCslCntJson( 21,  6, BattleSide.Enemys, 0, false );
		// ここまで

		return new List<string>( dict.Values );
	}

	/// <summary>
	/// Builds the 20 by 18 fld1030 grid, 360 cells; the player castle is at x 0 to 1, y 5 to 6.
	/// </summary>
	private List<string> MakeDummyFld1030GridJson()
	{
		int width = 20;
		int height = 18;
		Dictionary<int, string> dict = MakeBaseGridDict( width, height );

		// ここは各ステージ固有の情報を記載する
		dict[GetIndex( 0,  5, width )] = GetGridCslJson( 0,  5, BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslJson( 0,  6, BattleSide.Player,  0, false );
		dict[GetIndex( 1,  5, width )] = GetGridCslJson( 1,  5, BattleSide.Player,  0, false );
		dict[GetIndex( 1,  6, width )] = GetGridCslJson( 1,  6, BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslCntJson( 0,  6, BattleSide.Player,  0, false );
		// The enemy castle takes the last two columns, x 18 and 19, with its center at (19, 6).
		dict[GetIndex( 18,  5, width )] = GetGridCslJson( 18, 5, BattleSide.Enemys, 0, false );
		dict[GetIndex( 18,  6, width )] = GetGridCslJson( 18, 6, BattleSide.Enemys, 0, false );
		dict[GetIndex( 19,  5, width )] = GetGridCslJson( 19, 5, BattleSide.Enemys, 0, false );
		dict[GetIndex( 19,  6, width )] = GetGridCslJson( 19, 6, BattleSide.Enemys, 0, false );
		dict[GetIndex( 19,  6, width )] = GetGridCslCntJson( 19,  6, BattleSide.Enemys, 0, false );
		// ここまで

		return new List<string>( dict.Values );
	}

	/// <summary>
	/// Builds the 28 by 18 fld1060 grid, 504 cells.
	/// </summary>
	private List<string> MakeDummyFld1060GridJson()
	{
		int width = 28;
		int height = 18;
		Dictionary<int, string> dict = MakeBaseGridDict( width, height );

		// ここは各ステージ固有の情報を記載する
		dict[GetIndex( 0,  5, width )] = GetGridCslJson( 0,  5, BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslJson( 0,  6, BattleSide.Player,  0, false );
		dict[GetIndex( 1,  5, width )] = GetGridCslJson( 1,  5, BattleSide.Player,  0, false );
		dict[GetIndex( 1,  6, width )] = GetGridCslJson( 1,  6, BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslCntJson( 0,  6, BattleSide.Player,  0, false );
		// The enemy castle sits at x 24 to 25, leaving columns 26 and 27 beyond it; its center is
		// (25, 6).
		dict[GetIndex( 24,  5, width )] = GetGridCslJson( 24, 5, BattleSide.Enemys, 0, false );
		dict[GetIndex( 24,  6, width )] = GetGridCslJson( 24, 6, BattleSide.Enemys, 0, false );
		dict[GetIndex( 25,  5, width )] = GetGridCslJson( 25, 5, BattleSide.Enemys, 0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslJson( 25, 6, BattleSide.Enemys, 0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslCntJson( 25,  6, BattleSide.Enemys, 0, false );
		// ここまで

		return new List<string>( dict.Values );
	}

	/// <summary>
	/// Builds the default 26 by 12 grid, with the enemy castle at x 24 to 25 and its center at (25,
	/// 6).
	/// </summary>
	private List<string> MakeDummyFldOtherGridJson()
	{
		int width = 26;
		int height = 12;
		Dictionary<int, string> dict = MakeBaseGridDict( width, height );
		
		// ここは各ステージ固有の情報を記載する
		dict[GetIndex( 0,  5, width )] = GetGridCslJson( 0,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  5, width )] = GetGridCslJson( 1,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  6, width )] = GetGridCslJson( 1,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslCntJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 24,  5, width )] = GetGridCslJson( 24, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 24,  6, width )] = GetGridCslJson( 24, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  5, width )] = GetGridCslJson( 25, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslJson( 25, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslCntJson( 25,  6,  BattleSide.Enemys,  0, false );
		// ここまで

		return new List<string>( dict.Values );
	}

	/// <summary>
	/// Builds a 26 by 12 grid with the default castles plus a 2 by 2 block of pandora spawn cells.
	/// </summary>
	private List<string> MakeDummyStep01GridJson()
	{
		int width = 26;
		int height = 12;
		Dictionary<int, string> dict = MakeBaseGridDict( width, height );

		// ここは各ステージ固有の情報を記載する
		dict[GetIndex( 0,  5, width )] = GetGridCslJson( 0,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  5, width )] = GetGridCslJson( 1,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  6, width )] = GetGridCslJson( 1,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslCntJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 24,  5, width )] = GetGridCslJson( 24, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 24,  6, width )] = GetGridCslJson( 24, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  5, width )] = GetGridCslJson( 25, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslJson( 25, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslCntJson( 25,  6,  BattleSide.Enemys,  0, false );
		// The pandora cells are level-0 plain cells at x 1 to 2, y 0 to 1, written last.
		dict[GetIndex(  1,  0, width )] = GetGridPlnJson( 1,  0, 0, true );
		dict[GetIndex(  1,  1, width )] = GetGridPlnJson( 1,  1, 0, true );
		dict[GetIndex(  2,  0, width )] = GetGridPlnJson( 2,  0, 0, true );
		dict[GetIndex(  2,  1, width )] = GetGridPlnJson( 2,  1, 0, true );
		// ここまで
		
		return new List<string>( dict.Values );
	}

	/// <summary>
	/// Produces the same layout as MakeDummyStep01GridJson.
	/// </summary>
	private List<string> MakeDummyStep02GridJson()
	{
		int width = 26;
		int height = 12;
		Dictionary<int, string> dict = MakeBaseGridDict( width, height );
		
		// ここは各ステージ固有の情報を記載する
		dict[GetIndex( 0,  5, width )] = GetGridCslJson( 0,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  5, width )] = GetGridCslJson( 1,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  6, width )] = GetGridCslJson( 1,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslCntJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 24,  5, width )] = GetGridCslJson( 24, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 24,  6, width )] = GetGridCslJson( 24, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  5, width )] = GetGridCslJson( 25, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslJson( 25, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslCntJson( 25,  6,  BattleSide.Enemys,  0, false );
		dict[GetIndex(  1,  0, width )] = GetGridPlnJson( 1,  0, 0, true );
		dict[GetIndex(  1,  1, width )] = GetGridPlnJson( 1,  1, 0, true );
		dict[GetIndex(  2,  0, width )] = GetGridPlnJson( 2,  0, 0, true );
		dict[GetIndex(  2,  1, width )] = GetGridPlnJson( 2,  1, 0, true );
		// ここまで

		return new List<string>( dict.Values );
	}

	/// <summary>
	/// Produces the same layout as MakeDummyStep01GridJson.
	/// </summary>
	private List<string> MakeDummyStep03GridJson()
	{
		int width = 26;
		int height = 12;
		Dictionary<int, string> dict = MakeBaseGridDict( width, height );
		
		// ここは各ステージ固有の情報を記載する
		dict[GetIndex( 0,  5, width )] = GetGridCslJson( 0,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  5, width )] = GetGridCslJson( 1,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  6, width )] = GetGridCslJson( 1,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslCntJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 24,  5, width )] = GetGridCslJson( 24, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 24,  6, width )] = GetGridCslJson( 24, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  5, width )] = GetGridCslJson( 25, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslJson( 25, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslCntJson( 25,  6,  BattleSide.Enemys,  0, false );
		dict[GetIndex(  1,  0, width )] = GetGridPlnJson( 1,  0, 0, true );
		dict[GetIndex(  1,  1, width )] = GetGridPlnJson( 1,  1, 0, true );
		dict[GetIndex(  2,  0, width )] = GetGridPlnJson( 2,  0, 0, true );
		dict[GetIndex(  2,  1, width )] = GetGridPlnJson( 2,  1, 0, true );
		// ここまで

		return new List<string>( dict.Values );
	}

	/// <summary>
	/// Adds stray hearts, heart machines and a pond to the Step01 layout, all at level 0.
	/// </summary>
	private List<string> MakeDummyStep04GridJson()
	{
		int width = 26;
		int height = 12;
		Dictionary<int, string> dict = MakeBaseGridDict( width, height );
		
		// ここは各ステージ固有の情報を記載する
		dict[GetIndex( 0,  5, width )] = GetGridCslJson( 0,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  5, width )] = GetGridCslJson( 1,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  6, width )] = GetGridCslJson( 1,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslCntJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 24,  5, width )] = GetGridCslJson( 24, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 24,  6, width )] = GetGridCslJson( 24, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  5, width )] = GetGridCslJson( 25, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslJson( 25, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslCntJson( 25,  6,  BattleSide.Enemys,  0, false );
		// Stray hearts sit at (7, 6) and (18, 5), at level 0 in this step.
		dict[GetIndex(  7,  6, width )] = GetGridShrJson( 7,  6,  0, false );
		dict[GetIndex(  18,  5, width )] = GetGridShrJson( 18,  5,  0, false );
		// The player heart machine is at (3, 10) and the enemy one at (22, 1).
		dict[GetIndex(  3,  10, width )] = GetGridHmnJson( 3,  10,  BattleSide.Player,  0, false );
		dict[GetIndex( 22,  1, width )] = GetGridHmnJson( 22,  1,  BattleSide.Enemys,  0, false );
		// The pond covers x 10 to 11 for y 2 to 3, x 12 to 13 for y 2 to 9, and x 14 to 15 for y 8
		// to 9: 4 + 16 + 4 = 24 cells.
		dict[GetIndex( 10,  2, width )] = GetGridPndJson( 10,  2,  0, false );
		dict[GetIndex( 10,  3, width )] = GetGridPndJson( 10,  3,  0, false );
		dict[GetIndex( 11,  2, width )] = GetGridPndJson( 11,  2,  0, false );
		dict[GetIndex( 11,  3, width )] = GetGridPndJson( 11,  3,  0, false );
		dict[GetIndex( 12,  2, width )] = GetGridPndJson( 12,  2,  0, false );
		dict[GetIndex( 12,  3, width )] = GetGridPndJson( 12,  3,  0, false );
		dict[GetIndex( 12,  4, width )] = GetGridPndJson( 12,  4,  0, false );
		dict[GetIndex( 12,  5, width )] = GetGridPndJson( 12,  5,  0, false );
		dict[GetIndex( 12,  6, width )] = GetGridPndJson( 12,  6,  0, false );
		dict[GetIndex( 12,  7, width )] = GetGridPndJson( 12,  7,  0, false );
		dict[GetIndex( 12,  8, width )] = GetGridPndJson( 12,  8,  0, false );
		dict[GetIndex( 12,  9, width )] = GetGridPndJson( 12,  9,  0, false );
		dict[GetIndex( 13,  2, width )] = GetGridPndJson( 13,  2,  0, false );
		dict[GetIndex( 13,  3, width )] = GetGridPndJson( 13,  3,  0, false );
		dict[GetIndex( 13,  4, width )] = GetGridPndJson( 13,  4,  0, false );
		dict[GetIndex( 13,  5, width )] = GetGridPndJson( 13,  5,  0, false );
		dict[GetIndex( 13,  6, width )] = GetGridPndJson( 13,  6,  0, false );
		dict[GetIndex( 13,  7, width )] = GetGridPndJson( 13,  7,  0, false );
		dict[GetIndex( 13,  8, width )] = GetGridPndJson( 13,  8,  0, false );
		dict[GetIndex( 13,  9, width )] = GetGridPndJson( 13,  9,  0, false );
		dict[GetIndex( 14,  8, width )] = GetGridPndJson( 14,  8,  0, false );
		dict[GetIndex( 14,  9, width )] = GetGridPndJson( 14,  9,  0, false );
		dict[GetIndex( 15,  8, width )] = GetGridPndJson( 15,  8,  0, false );
		dict[GetIndex( 15,  9, width )] = GetGridPndJson( 15,  9,  0, false );
		// The pandora block at x 1 to 2, y 0 to 1 is written last, as in Step01.
		dict[GetIndex(  1,  0, width )] = GetGridPlnJson( 1,  0, 0, true );
		dict[GetIndex(  1,  1, width )] = GetGridPlnJson( 1,  1, 0, true );
		dict[GetIndex(  2,  0, width )] = GetGridPlnJson( 2,  0, 0, true );
		dict[GetIndex(  2,  1, width )] = GetGridPlnJson( 2,  1, 0, true );
		// ここまで

		return new List<string>( dict.Values );
	}

	/// <summary>
	/// Extends Step04 with two raised level-1 areas reached by stairs, and raises the stray hearts
	/// to level 1.
	/// </summary>
	private List<string> MakeDummyStep05GridJson()
	{
		int width = 26;
		int height = 12;
		Dictionary<int, string> dict = MakeBaseGridDict( width, height );
		
		// ここは各ステージ固有の情報を記載する
		dict[GetIndex( 0,  5, width )] = GetGridCslJson( 0,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  5, width )] = GetGridCslJson( 1,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  6, width )] = GetGridCslJson( 1,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslCntJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 24,  5, width )] = GetGridCslJson( 24, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 24,  6, width )] = GetGridCslJson( 24, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  5, width )] = GetGridCslJson( 25, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslJson( 25, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslCntJson( 25,  6,  BattleSide.Enemys,  0, false );
		// Both stray hearts are now level 1; each sits inside one of the raised areas below.
		dict[GetIndex(  7,  6, width )] = GetGridShrJson( 7,  6,  1, false );
		dict[GetIndex(  18,  5, width )] = GetGridShrJson( 18,  5,  1, false );
		dict[GetIndex(  3,  10, width )] = GetGridHmnJson( 3,  10,  BattleSide.Player,  0, false );
		dict[GetIndex( 22,  1, width )] = GetGridHmnJson( 22,  1,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 10,  2, width )] = GetGridPndJson( 10,  2,  0, false );
		dict[GetIndex( 10,  3, width )] = GetGridPndJson( 10,  3,  0, false );
		dict[GetIndex( 11,  2, width )] = GetGridPndJson( 11,  2,  0, false );
		dict[GetIndex( 11,  3, width )] = GetGridPndJson( 11,  3,  0, false );
		dict[GetIndex( 12,  2, width )] = GetGridPndJson( 12,  2,  0, false );
		dict[GetIndex( 12,  3, width )] = GetGridPndJson( 12,  3,  0, false );
		dict[GetIndex( 12,  4, width )] = GetGridPndJson( 12,  4,  0, false );
		dict[GetIndex( 12,  5, width )] = GetGridPndJson( 12,  5,  0, false );
		dict[GetIndex( 12,  6, width )] = GetGridPndJson( 12,  6,  0, false );
		dict[GetIndex( 12,  7, width )] = GetGridPndJson( 12,  7,  0, false );
		dict[GetIndex( 12,  8, width )] = GetGridPndJson( 12,  8,  0, false );
		dict[GetIndex( 12,  9, width )] = GetGridPndJson( 12,  9,  0, false );
		dict[GetIndex( 13,  2, width )] = GetGridPndJson( 13,  2,  0, false );
		dict[GetIndex( 13,  3, width )] = GetGridPndJson( 13,  3,  0, false );
		dict[GetIndex( 13,  4, width )] = GetGridPndJson( 13,  4,  0, false );
		dict[GetIndex( 13,  5, width )] = GetGridPndJson( 13,  5,  0, false );
		dict[GetIndex( 13,  6, width )] = GetGridPndJson( 13,  6,  0, false );
		dict[GetIndex( 13,  7, width )] = GetGridPndJson( 13,  7,  0, false );
		dict[GetIndex( 13,  8, width )] = GetGridPndJson( 13,  8,  0, false );
		dict[GetIndex( 13,  9, width )] = GetGridPndJson( 13,  9,  0, false );
		dict[GetIndex( 14,  8, width )] = GetGridPndJson( 14,  8,  0, false );
		dict[GetIndex( 14,  9, width )] = GetGridPndJson( 14,  9,  0, false );
		dict[GetIndex( 15,  8, width )] = GetGridPndJson( 15,  8,  0, false );
		dict[GetIndex( 15,  9, width )] = GetGridPndJson( 15,  9,  0, false );
		// Each raised area has two stair cells at level 1: (6, 8) and (9, 4) on the left, (16, 7)
		// and (19, 3) on the right.
		dict[GetIndex(  6,  8, width )] = GetGridStrJson( 6,  8,  1, false );
		dict[GetIndex(  9,  4, width )] = GetGridStrJson( 9,  4,  1, false );
		dict[GetIndex(  16,  7, width )] = GetGridStrJson( 16,  7,  1, false );
		dict[GetIndex(  19,  3, width )] = GetGridStrJson( 19,  3,  1, false );
		// The left area is the 4 by 5 block x 6 to 9, y 4 to 8: 17 plain cells, 2 stairs and the
		// stray heart at (7, 6) make 20.
		dict[GetIndex(  6,  4, width )] = GetGridPlnJson( 6,  4,  1, false );
		dict[GetIndex(  7,  4, width )] = GetGridPlnJson( 7,  4,  1, false );
		dict[GetIndex(  8,  4, width )] = GetGridPlnJson( 8,  4,  1, false );
		dict[GetIndex(  6,  5, width )] = GetGridPlnJson( 6,  5,  1, false );
		dict[GetIndex(  7,  5, width )] = GetGridPlnJson( 7,  5,  1, false );
		dict[GetIndex(  8,  5, width )] = GetGridPlnJson( 8,  5,  1, false );
		dict[GetIndex(  9,  5, width )] = GetGridPlnJson( 9,  5,  1, false );
		dict[GetIndex(  6,  6, width )] = GetGridPlnJson( 6,  6,  1, false );
		dict[GetIndex(  8,  6, width )] = GetGridPlnJson( 8,  6,  1, false );
		dict[GetIndex(  9,  6, width )] = GetGridPlnJson( 9,  6,  1, false );
		dict[GetIndex(  6,  7, width )] = GetGridPlnJson( 6,  7,  1, false );
		dict[GetIndex(  7,  7, width )] = GetGridPlnJson( 7,  7,  1, false );
		dict[GetIndex(  8,  7, width )] = GetGridPlnJson( 8,  7,  1, false );
		dict[GetIndex(  9,  7, width )] = GetGridPlnJson( 9,  7,  1, false );
		dict[GetIndex(  7,  8, width )] = GetGridPlnJson( 7,  8,  1, false );
		dict[GetIndex(  8,  8, width )] = GetGridPlnJson( 8,  8,  1, false );
		dict[GetIndex(  9,  8, width )] = GetGridPlnJson( 9,  8,  1, false );
		// The right area is x 16 to 19, y 3 to 7: 17 plain cells, 2 stairs and the stray heart at
		// (18, 5) make 20.
		dict[GetIndex( 16,  3, width )] = GetGridPlnJson( 16, 3,  1, false );
		dict[GetIndex( 17,  3, width )] = GetGridPlnJson( 17, 3,  1, false );
		dict[GetIndex( 18,  3, width )] = GetGridPlnJson( 18, 3,  1, false );
		dict[GetIndex( 16,  4, width )] = GetGridPlnJson( 16, 4,  1, false );
		dict[GetIndex( 17,  4, width )] = GetGridPlnJson( 17, 4,  1, false );
		dict[GetIndex( 18,  4, width )] = GetGridPlnJson( 18, 4,  1, false );
		dict[GetIndex( 19,  4, width )] = GetGridPlnJson( 19, 4,  1, false );
		dict[GetIndex( 16,  5, width )] = GetGridPlnJson( 16, 5,  1, false );
		dict[GetIndex( 17,  5, width )] = GetGridPlnJson( 17, 5,  1, false );
		dict[GetIndex( 19,  5, width )] = GetGridPlnJson( 19, 5,  1, false );
		dict[GetIndex( 16,  6, width )] = GetGridPlnJson( 16, 6,  1, false );
		dict[GetIndex( 17,  6, width )] = GetGridPlnJson( 17, 6,  1, false );
		dict[GetIndex( 18,  6, width )] = GetGridPlnJson( 18, 6,  1, false );
		dict[GetIndex( 19,  6, width )] = GetGridPlnJson( 19, 6,  1, false );
		dict[GetIndex( 17,  7, width )] = GetGridPlnJson( 17, 7,  1, false );
		dict[GetIndex( 18,  7, width )] = GetGridPlnJson( 18, 7,  1, false );
		dict[GetIndex( 19,  7, width )] = GetGridPlnJson( 19, 7,  1, false );
		dict[GetIndex(  1,  0, width )] = GetGridPlnJson( 1,  0, 0, true );
		dict[GetIndex(  1,  1, width )] = GetGridPlnJson( 1,  1, 0, true );
		dict[GetIndex(  2,  0, width )] = GetGridPlnJson( 2,  0, 0, true );
		dict[GetIndex(  2,  1, width )] = GetGridPlnJson( 2,  1, 0, true );
		// ここまで

		return new List<string>( dict.Values );
	}

	/// <summary>
	/// Same as Step05, except that (18, 5) becomes a level-1 enemy heart machine instead of a stray
	/// heart.
	/// </summary>
	private List<string> MakeDummyStep06GridJson()
	{
		int width = 26;
		int height = 12;
		Dictionary<int, string> dict = MakeBaseGridDict( width, height );
		
		// ここは各ステージ固有の情報を記載する
		dict[GetIndex( 0,  5, width )] = GetGridCslJson( 0,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  5, width )] = GetGridCslJson( 1,  5,  BattleSide.Player,  0, false );
		dict[GetIndex( 1,  6, width )] = GetGridCslJson( 1,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 0,  6, width )] = GetGridCslCntJson( 0,  6,  BattleSide.Player,  0, false );
		dict[GetIndex( 24,  5, width )] = GetGridCslJson( 24, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 24,  6, width )] = GetGridCslJson( 24, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  5, width )] = GetGridCslJson( 25, 5,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslJson( 25, 6,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 25,  6, width )] = GetGridCslCntJson( 25,  6,  BattleSide.Enemys,  0, false );
		dict[GetIndex(  7,  6, width )] = GetGridShrJson( 7,  6,  1, false );
		dict[GetIndex(  3,  10, width )] = GetGridHmnJson( 3,  10,  BattleSide.Player,  0, false );
		// The plain-cell writes later in this method skip (18, 5), so this heart machine stays;
		// the right raised area still totals 20 cells.
		dict[GetIndex( 18,  5, width )] = GetGridHmnJson( 18,  5,  BattleSide.Enemys,  1, false );
		dict[GetIndex( 22,  1, width )] = GetGridHmnJson( 22,  1,  BattleSide.Enemys,  0, false );
		dict[GetIndex( 10,  2, width )] = GetGridPndJson( 10,  2,  0, false );
		dict[GetIndex( 10,  3, width )] = GetGridPndJson( 10,  3,  0, false );
		dict[GetIndex( 11,  2, width )] = GetGridPndJson( 11,  2,  0, false );
		dict[GetIndex( 11,  3, width )] = GetGridPndJson( 11,  3,  0, false );
		dict[GetIndex( 12,  2, width )] = GetGridPndJson( 12,  2,  0, false );
		dict[GetIndex( 12,  3, width )] = GetGridPndJson( 12,  3,  0, false );
		dict[GetIndex( 12,  4, width )] = GetGridPndJson( 12,  4,  0, false );
		dict[GetIndex( 12,  5, width )] = GetGridPndJson( 12,  5,  0, false );
		dict[GetIndex( 12,  6, width )] = GetGridPndJson( 12,  6,  0, false );
		dict[GetIndex( 12,  7, width )] = GetGridPndJson( 12,  7,  0, false );
		dict[GetIndex( 12,  8, width )] = GetGridPndJson( 12,  8,  0, false );
		dict[GetIndex( 12,  9, width )] = GetGridPndJson( 12,  9,  0, false );
		dict[GetIndex( 13,  2, width )] = GetGridPndJson( 13,  2,  0, false );
		dict[GetIndex( 13,  3, width )] = GetGridPndJson( 13,  3,  0, false );
		dict[GetIndex( 13,  4, width )] = GetGridPndJson( 13,  4,  0, false );
		dict[GetIndex( 13,  5, width )] = GetGridPndJson( 13,  5,  0, false );
		dict[GetIndex( 13,  6, width )] = GetGridPndJson( 13,  6,  0, false );
		dict[GetIndex( 13,  7, width )] = GetGridPndJson( 13,  7,  0, false );
		dict[GetIndex( 13,  8, width )] = GetGridPndJson( 13,  8,  0, false );
		dict[GetIndex( 13,  9, width )] = GetGridPndJson( 13,  9,  0, false );
		dict[GetIndex( 14,  8, width )] = GetGridPndJson( 14,  8,  0, false );
		dict[GetIndex( 14,  9, width )] = GetGridPndJson( 14,  9,  0, false );
		dict[GetIndex( 15,  8, width )] = GetGridPndJson( 15,  8,  0, false );
		dict[GetIndex( 15,  9, width )] = GetGridPndJson( 15,  9,  0, false );
		dict[GetIndex(  6,  8, width )] = GetGridStrJson( 6,  8,  1, false );
		dict[GetIndex(  9,  4, width )] = GetGridStrJson( 9,  4,  1, false );
		dict[GetIndex(  16,  7, width )] = GetGridStrJson( 16,  7,  1, false );
		dict[GetIndex(  19,  3, width )] = GetGridStrJson( 19,  3,  1, false );
		dict[GetIndex(  6,  4, width )] = GetGridPlnJson( 6,  4,  1, false );
		dict[GetIndex(  7,  4, width )] = GetGridPlnJson( 7,  4,  1, false );
		dict[GetIndex(  8,  4, width )] = GetGridPlnJson( 8,  4,  1, false );
		dict[GetIndex(  6,  5, width )] = GetGridPlnJson( 6,  5,  1, false );
		dict[GetIndex(  7,  5, width )] = GetGridPlnJson( 7,  5,  1, false );
		dict[GetIndex(  8,  5, width )] = GetGridPlnJson( 8,  5,  1, false );
		dict[GetIndex(  9,  5, width )] = GetGridPlnJson( 9,  5,  1, false );
		dict[GetIndex(  6,  6, width )] = GetGridPlnJson( 6,  6,  1, false );
		dict[GetIndex(  8,  6, width )] = GetGridPlnJson( 8,  6,  1, false );
		dict[GetIndex(  9,  6, width )] = GetGridPlnJson( 9,  6,  1, false );
		dict[GetIndex(  6,  7, width )] = GetGridPlnJson( 6,  7,  1, false );
		dict[GetIndex(  7,  7, width )] = GetGridPlnJson( 7,  7,  1, false );
		dict[GetIndex(  8,  7, width )] = GetGridPlnJson( 8,  7,  1, false );
		dict[GetIndex(  9,  7, width )] = GetGridPlnJson( 9,  7,  1, false );
		dict[GetIndex(  7,  8, width )] = GetGridPlnJson( 7,  8,  1, false );
		dict[GetIndex(  8,  8, width )] = GetGridPlnJson( 8,  8,  1, false );
		dict[GetIndex(  9,  8, width )] = GetGridPlnJson( 9,  8,  1, false );
		dict[GetIndex( 16,  3, width )] = GetGridPlnJson( 16, 3,  1, false );
		dict[GetIndex( 17,  3, width )] = GetGridPlnJson( 17, 3,  1, false );
		dict[GetIndex( 18,  3, width )] = GetGridPlnJson( 18, 3,  1, false );
		dict[GetIndex( 16,  4, width )] = GetGridPlnJson( 16, 4,  1, false );
		dict[GetIndex( 17,  4, width )] = GetGridPlnJson( 17, 4,  1, false );
		dict[GetIndex( 18,  4, width )] = GetGridPlnJson( 18, 4,  1, false );
		dict[GetIndex( 19,  4, width )] = GetGridPlnJson( 19, 4,  1, false );
		dict[GetIndex( 16,  5, width )] = GetGridPlnJson( 16, 5,  1, false );
		dict[GetIndex( 17,  5, width )] = GetGridPlnJson( 17, 5,  1, false );
		dict[GetIndex( 19,  5, width )] = GetGridPlnJson( 19, 5,  1, false );
		dict[GetIndex( 16,  6, width )] = GetGridPlnJson( 16, 6,  1, false );
		dict[GetIndex( 17,  6, width )] = GetGridPlnJson( 17, 6,  1, false );
		dict[GetIndex( 18,  6, width )] = GetGridPlnJson( 18, 6,  1, false );
		dict[GetIndex( 19,  6, width )] = GetGridPlnJson( 19, 6,  1, false );
		dict[GetIndex( 17,  7, width )] = GetGridPlnJson( 17, 7,  1, false );
		dict[GetIndex( 18,  7, width )] = GetGridPlnJson( 18, 7,  1, false );
		dict[GetIndex( 19,  7, width )] = GetGridPlnJson( 19, 7,  1, false );
		dict[GetIndex(  1,  0, width )] = GetGridPlnJson( 1,  0, 0, true );
		dict[GetIndex(  1,  1, width )] = GetGridPlnJson( 1,  1, 0, true );
		dict[GetIndex(  2,  0, width )] = GetGridPlnJson( 2,  0, 0, true );
		dict[GetIndex(  2,  1, width )] = GetGridPlnJson( 2,  1, 0, true );
		// ここまで

		return new List<string>( dict.Values );
	}
	
	/// <summary>
	/// Chooses between player and enemy setup; MakeCharacterParameter checks only for Enemy, to
	/// replace the silhouette color.
	/// </summary>
	private enum ParamType
	{
		Player,
		Enemy,
	}

	/// <summary>
	/// Strength ranks mapped to levels by CharacterLevel and EquipLevel.
	/// </summary>
	private enum Strength
	{
		Weak,
		Moderate,
		Strong,
		PrettyStrong,
	}
}
