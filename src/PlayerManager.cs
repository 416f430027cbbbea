/*
 * Tracks the player-side characters of a battle in two parallel sets of dictionaries keyed by
 * character number: one set for the living characters and one for the dead, holding game objects,
 * controllers and shader models. Parameters and weapons are stored in a
 * MultiBattleCharacterManager, reached through private forwarding properties. Die and Revive move
 * a number's entries between the two sets, mirror the move in that manager and update the minimap;
 * Die then runs the checkmate test that can start the loss sequence. Start must run before any
 * other member is used, because it creates every dictionary and the manager. Each frame, Update
 * hands the current player to the nested TargetEffectData, which shows or hides a marker effect on
 * that player's target.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlayerManager : MonoBehaviour
{

	public const int NumMax = 4;

	private const float playerScale = 2.5f; // おかしい
	private const float girlScale = 1.0f;

	/// <summary>
	/// Living characters' game objects by character number. The same number keys the controller and
	/// shader-model dictionaries below, and Die and Revive move all three together.
	/// </summary>
	private Dictionary<int, GameObject> playerObjectDict;
	private Dictionary<int, PlayerController> playerControllerDict;
	private Dictionary<int, ModelBean> playerShaderModelDict;

	/// <summary>
	/// Dead counterparts of the three dictionaries above. Die and Revive add a number to one set
	/// and remove it from the other.
	/// </summary>
	private Dictionary<int, GameObject> deadPlayerObjectDict;
	private Dictionary<int, PlayerController> deadPlayerControllerDict;
	private Dictionary<int, ModelBean> deadPlayerShaderModelDict;

    /// <summary>
    /// Selected character number, starting at 1. Update uses it for the target marker, and the
    /// camera-focus methods compare against it.
    /// </summary>
    private int currentPlayerNo = 1;
    private EffectManager m_effectManager;
    private PlayerHeartManager playerHeartManager;
    private HeartObjManager heartObjManager;
    private MultiBattleCharacterManager multiBattleCharacterManager;

    public MultiBattleCharacterManager GetMultiBattleCharacterManager()
    {
        return multiBattleCharacterManager;
    }

    #region マルチでmulitBattleCharacterManagerを二重管理してしまうのを防止

    /// <summary>
    /// These properties read and write the manager's own dictionaries, so the assignments in Start
    /// replace the manager's dictionaries. Any entry the manager stores is visible here. Used
    /// before Start creates the manager, they throw NullReferenceException.
    /// </summary>
    private Dictionary<int, CharacterParameter> playerParamDict
    {
        get { return multiBattleCharacterManager.paramDict; }
        set { multiBattleCharacterManager.paramDict = value; }
    }

    private Dictionary<int, WeaponParameter> playerWeaponDict
    {
        get { return multiBattleCharacterManager.weaponDict; }
        set { multiBattleCharacterManager.weaponDict = value; }
    }

    private Dictionary<int, CharacterParameter> deadPlayerParamDict
    {
        get { return multiBattleCharacterManager.deadParamDict; }
        set { multiBattleCharacterManager.deadParamDict = value; }
    }

    private Dictionary<int, WeaponParameter> deadPlayerWeaponDict
    {
        get { return multiBattleCharacterManager.deadWeaponDict; }
        set { multiBattleCharacterManager.deadWeaponDict = value; }
    }

    #endregion

    /// <summary>
    /// Needs a PlayerHeartManager and a HeartObjManager already in the current scene. It keeps both
    /// for the checkmate test and hands their multi-battle counterparts to the character manager,
    /// so it must run after that manager exists.
    /// </summary>
    void InitManager()
    {
        playerHeartManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>();
        heartObjManager = Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>();
        multiBattleCharacterManager.playerHeartManager = playerHeartManager.GetMultiBattleHeartManager();
        multiBattleCharacterManager.heartObjManager = heartObjManager.GetMultiBattleHeartObjManager();
    }

	void Start()
	{
        // Must come before the dictionary assignments below, because the parameter and weapon
        // properties write into this object.
        multiBattleCharacterManager = new MultiBattleCharacterManager();
		playerObjectDict = new Dictionary<int, GameObject>();
		playerControllerDict = new Dictionary<int, PlayerController>();
		playerParamDict = new Dictionary<int, CharacterParameter>();
		playerWeaponDict = new Dictionary<int, WeaponParameter>();
		playerShaderModelDict = new Dictionary<int, ModelBean>();

		deadPlayerObjectDict = new Dictionary<int, GameObject>();
		deadPlayerControllerDict = new Dictionary<int, PlayerController>();
		deadPlayerParamDict = new Dictionary<int, CharacterParameter>();
		deadPlayerWeaponDict = new Dictionary<int, WeaponParameter>();
		deadPlayerShaderModelDict = new Dictionary<int, ModelBean>();

        InitManager();
        // Registers this instance with the current scene. Other code, PlayerUnitManager among it,
        // finds it through CurrentScene.Get<PlayerManager>().
        Toolbox.Get<SceneManager>().CurrentScene.Set(this);

		m_targetEffect = new TargetEffectData();
	}

    /// <summary>
    /// When the current number is not among the living (for example right after that character
    /// died), null is passed, which hides the marker.
    /// </summary>
    void Update()
    {
        if (playerControllerDict.ContainsKey(currentPlayerNo))
        {
            m_targetEffect.Update(playerControllerDict[currentPlayerNo]);
        }
        else
        {
            m_targetEffect.Update(null);
        }
    }

    /// <summary>
    /// Only living controllers are switched to the wait-for-game-end state, and a controller whose
    /// status counts as an opening skill is left as it is.
    /// </summary>
    public void SetGameEndState()
    {
        foreach (var elem in playerControllerDict)
        {
            if (!BaseStatus.IsOpeningSkill(elem.Value.GetStatus()))
            {
                elem.Value.ChangeStateToWaitGameEnd();
            }
        }
    }

    EffectManager effectManager
    {
        // Lazily caches EffectManager.instance; the instance is read again on each access while
        // the cached value is still null.
        get { if (m_effectManager == null) { m_effectManager = EffectManager.instance; } return m_effectManager; }
    }

    /// <summary>
    /// Returns the live dictionary itself, so any change a caller makes alters this manager's
    /// state.
    /// </summary>
    public Dictionary<int, PlayerController> GetPlayerControllerDictionary()
    {
        return playerControllerDict;
    }

    public Dictionary<int, GameObject> GetPlayerObjectDictionary()
    {
        return playerObjectDict;
    }

    public Dictionary<int, CharacterParameter> GetPlayerParameterDictionary()
    {
        return playerParamDict;
    }

    public Dictionary<int, PlayerController> GetDeadPlayerControllerDictionary()
    {
        return deadPlayerControllerDict;
    }

    /// <summary>
    /// Builds a new dictionary on each call, so adding to or removing from it leaves this manager
    /// alone; the values are the same controller objects.
    /// </summary>
    public Dictionary<int, BaseController> GetBaseControllerDictionary()
    {
        var baseContollerDict = new Dictionary<int, BaseController>();
        foreach (var kvPair in playerControllerDict)
        {
            baseContollerDict.Add(kvPair.Key, kvPair.Value);
        }
        return baseContollerDict;
    }

    public Dictionary<int, CharacterParameter> GetCharacterParameterDictionary()
    {
        return playerParamDict;
    }

    public Dictionary<int, BaseParameter> GetBaseParameterDictionary()
    {
        return multiBattleCharacterManager.GetBaseParameterDictionary();
    }

    public Dictionary<int, WeaponParameter> GetWeaponParameterDictionary()
    {
        return playerWeaponDict;
    }

	/// <summary>
	/// Dictionary.Remove on a missing key does nothing, so removing an unknown number is harmless
	/// here. Die calls this after it has copied the entries to the dead set.
	/// </summary>
	public void RemovePlayer( int no )
	{
        multiBattleCharacterManager.RemoveCharacter_(no); 
		playerObjectDict.Remove( no );
		playerControllerDict.Remove( no );
        playerShaderModelDict.Remove(no);
	}

	public void RemoveDeadPlayer( int no )
	{
        multiBattleCharacterManager.RemoveDeadCharacter_(no);
		deadPlayerObjectDict.Remove( no );
		deadPlayerControllerDict.Remove( no );
        deadPlayerShaderModelDict.Remove(no);
	}

	/// <summary>
	/// Counts game objects, so only characters registered through SetPlayer are included.
	/// </summary>
	public int GetPlayerNum()
	{
		return playerObjectDict.Count;
	}

	public int GetDeadPlayerNum()
	{
		return deadPlayerObjectDict.Count;
	}

    public int GetCurrentPlayerNo()
    {
        return currentPlayerNo;
    }

    public void SetCurrentPlayerNo( int no )
    {
        currentPlayerNo = no;
    }

	public GameObject GetPlayer( int no )
	{
        if (!playerObjectDict.ContainsKey(no))
        {
            return null;
        }
		return playerObjectDict[no];
	}

	public GameObject GetDeadPlayer( int no )
	{
        if (!deadPlayerObjectDict.ContainsKey(no))
        {
            return null;
        }
		return deadPlayerObjectDict[no];
	}

	/// <summary>
	/// The first registration wins: a second call with the same number is ignored rather than
	/// replacing the object. SetPlayerController and the shader-model setters behave the same way.
	/// </summary>
	public void SetPlayer( int no, GameObject player )
	{
        if (!playerObjectDict.ContainsKey(no))
        {
            playerObjectDict.Add(no, player);
        }
	}

	public void SetPlayerParameter( int no, CharacterParameter param )
	{
        multiBattleCharacterManager.SetCharacterParameter(no, param);
	}

    public void SetPlayerWeapon(int no, WeaponParameter param)
    {
        multiBattleCharacterManager.SetCharacterWeapon(no, param);
    }

    public CharacterParameter GetPlayerParameter(int no)
    {
        return multiBattleCharacterManager.GetCharacterParameter(no);
    }

    public CharacterParameter GetDeadPlayerParameter(int no)
	{
        return multiBattleCharacterManager.GetDeadCharacterParameter(no);
	}

	// 生きているなら生きている側のパラメーターを
	// 死んでいるなら死んでいる側のパラメーターを
	// どちらでも無いならnullを返す

	public CharacterParameter ForceGetPlayerParameter( int no )
	{
		// The living side is tried first, so a number present on both sides yields its living
		// parameter.
		CharacterParameter param = null;
		param = GetPlayerParameter ( no );
		if ( param != null )
		{
			return param;
		}
		param = GetDeadPlayerParameter ( no );
		return param;
	}

    public List<int> ForceGetPlayerNo()
    {
        // The dead numbers are appended after the living ones, so living numbers come first in the
        // result.
        var aliveNoList = GetAliveNoList();
        var deadNoList = GetDeadNoList();
        aliveNoList.AddRange(deadNoList);
        return aliveNoList;
    }

    public List<int> GetAliveNoList()
    {
        return multiBattleCharacterManager.GetAliveNoList();
    }

    public List<int> GetDeadNoList()
    {
        return multiBattleCharacterManager.GetDeadNoList();
    }

    public WeaponParameter GetPlayerWeapon(int no)
    {
        return multiBattleCharacterManager.GetCharacterWeapon(no);
    }

    public WeaponParameter GetDeadPlayerWeapon(int no)
    {
        return multiBattleCharacterManager.GetDeadCharacterWeapon(no);
    }

	public PlayerController GetPlayerController( int no)
	{
        if (!playerControllerDict.ContainsKey(no))
        {
            return null;
        }
		return playerControllerDict[no];
	}

	public PlayerController GetDeadPlayerController( int no)
	{
        if (!deadPlayerControllerDict.ContainsKey(no))
        {
            return null;
        }
		return deadPlayerControllerDict[no];
	}

	public void SetPlayerController( int no, PlayerController controller)
	{
        // The dictionary keeps the first controller, but the manager is given the controller's
        // multiBattleCharacterController on every call. The controller is dereferenced, so it must
        // not be null.
        if (!playerControllerDict.ContainsKey(no))
        {
            playerControllerDict.Add(no, controller);
        }
        multiBattleCharacterManager.SetCharacterController(no, controller.multiBattleCharacterController);
	}

	public Dictionary<int, Point> GetPlayerGirdPosition()
	{
        return multiBattleCharacterManager.GetCharacterGirdPosition();
	}

    // シェーダーアニメ情報モデル
    public void SetPlayerShaderModel(int no, ModelBean player)
    {
        if (!playerShaderModelDict.ContainsKey(no))
        {
            playerShaderModelDict.Add(no, player);
        }
    }
    public ModelBean GetPlayerShaderModel(int no)
    {
        if (!playerShaderModelDict.ContainsKey(no))
        {
            return null;
        }
        return playerShaderModelDict[no];
    }
    
    public void SetDeadPlayerShaderModel(int no, ModelBean player)
    {
        if (!deadPlayerShaderModelDict.ContainsKey(no))
        {
            deadPlayerShaderModelDict.Add(no, player);
        }
    }
    public ModelBean GetDeadPlayerShaderModel(int no)
    {
        if (!deadPlayerShaderModelDict.ContainsKey(no))
        {
            return null;
        }
        return deadPlayerShaderModelDict[no];
    }

    /// <summary>
    /// Sets _RimColor on the body, head and right-weapon materials, and on the left weapon only
    /// when WeaponL is present. An unknown number is ignored.
    /// </summary>
    public void SetRimColorPlayer(int no, Color color)
	{
        if (!playerShaderModelDict.ContainsKey(no))
        {
            return;
        }
        playerShaderModelDict[no].BodyRenderer.material.SetColor("_RimColor", color);
        playerShaderModelDict[no].HeadRenderer.material.SetColor("_RimColor", color);
        playerShaderModelDict[no].WeaponRRenderer.material.SetColor("_RimColor", color);
        if (playerShaderModelDict[no].WeaponL != null)
        {
            playerShaderModelDict[no].WeaponLRenderer.material.SetColor("_RimColor", color);
        }
	}

	/// <summary>
	/// Returns Color.clear for an unknown number. Only the body material is read, which matches the
	/// other parts after a SetRimColorPlayer call.
	/// </summary>
	public Color GetRimColorPlayer( int no)
	{
        if (!playerShaderModelDict.ContainsKey(no))
        {
            return Color.clear;
        }
        return playerShaderModelDict[no].BodyRenderer.material.GetColor("_RimColor");
	}

	public void SetRimPowerPlayer( int no, float power)
	{
        if (!playerShaderModelDict.ContainsKey(no))
        {
            return;
        }
        playerShaderModelDict[no].BodyRenderer.material.SetFloat("_RimPower", power);
        playerShaderModelDict[no].HeadRenderer.material.SetFloat("_RimPower", power);
        playerShaderModelDict[no].WeaponRRenderer.material.SetFloat("_RimPower", power);
        if (playerShaderModelDict[no].WeaponL != null)
        {
            playerShaderModelDict[no].WeaponLRenderer.material.SetFloat("_RimPower", power);
        }
	}

	/// <summary>
	/// -1 marks an unknown number; a valid rim power is read from the body material.
	/// </summary>
	public float GetRimPowerPlayer( int no)
	{
        if (!playerShaderModelDict.ContainsKey(no))
        {
            return -1;
        }
        return playerShaderModelDict[no].BodyRenderer.material.GetFloat("_RimPower");
	}

	public bool IsDeadPlayer( int no )
	{
		return deadPlayerObjectDict.ContainsKey( no );
	}

	public bool IsActivePlayer( int no )
	{
		return deadPlayerObjectDict[no].activeSelf;
	}

	/// <summary>
	/// Also true before any player has been registered.
	/// </summary>
	public bool IsAllPlayerDead()
	{
		return ( playerObjectDict.Count == 0 );
	}

	/// <summary>
	/// Focus is dropped first if the dying character is the selected one. Dictionary.Add throws
	/// ArgumentException if the number is already dead, and getters that find nothing store null
	/// entries.
	/// </summary>
	public void Die( int no )
	{
		if ( currentPlayerNo == no )
		{
			SetFocusNull();
		}
        multiBattleCharacterManager.Die_(no);
		GameObject deadPlayer = GetPlayer ( no );
		PlayerController deadController = GetPlayerController ( no );
        ModelBean deadModel = GetPlayerShaderModel(no);
		deadPlayerObjectDict.Add ( no, deadPlayer );
		deadPlayerControllerDict.Add ( no, deadController );
        deadPlayerShaderModelDict.Add(no, deadModel);
		RemovePlayer ( no );

		// Requires the current screen to be a ScreenBattle; otherwise the cast yields null and the
		// next line throws.
		ScreenBattle battleScreen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
		battleScreen.SetMiniMapPlayerActive( no, false );

		// プレイヤー側の負け判定
        if (IsPlayerSideCheckmate())
        {
            // In multiplayer only the master client acts, and it sends the loss event to everyone
            // only when HaveEnoughHeartToRevive returns false. Single play goes straight to
            // LoseProc.
            if (StaticGameVarbs.IsMultiPlay)
            {
                if (PhotonManager.Instance.IsMeMasterClient())
                {
                    if (PhotonManager.Instance.HaveEnoughHeartToRevive(true) == false)
                    {
                        PhotonManager.Instance.SendCheckmateLoseEventToAll();
                    }
                }
            }
            else
            {
                LoseProc();
            }
        }
	}

	public void Revive( int no )
	{
        // The parameter is read from the dead side before the move, because the voice key below
        // needs its model id.
        var param = GetDeadPlayerParameter(no);
        multiBattleCharacterManager.Revive_(no);
		GameObject revivedPlayer = GetDeadPlayer ( no );
		PlayerController revivedController = GetDeadPlayerController ( no );
        var revivedModel = GetDeadPlayerShaderModel(no);
		// Add throws ArgumentException if the number is already living.
		playerObjectDict.Add ( no, revivedPlayer );
		playerControllerDict.Add ( no, revivedController );
        playerShaderModelDict.Add(no, revivedModel);
		RemoveDeadPlayer ( no );

		ScreenBattle battleScreen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
		battleScreen.SetMiniMapPlayerActive( no, true );

        // Plays the revive effect on the revived character, then its revive voice and a sound
        // effect.
        effectManager.StartEffect ( "eff_0001_0", revivedPlayer.transform, false );
        var voiceKey = SoundNames.Instance.GetPlayerBattleVoiceEventName(param.GetModelId(), SoundNames.BattleVoiceType.Revive, 1, 1);
        revivedController.PlayVoice(voiceKey);
        revivedController.PlaySe("Play_se_0704");

	}

    // プレイヤー側全滅＆復活ハート無＆ハート装置
    // true:全滅判定
    public bool IsPlayerSideCheckmate()
    {
        // Any judge value other than 0 skips the test and reports no checkmate.
        if (StaticGameVarbs.judge != 0)
        {
            return false;
        }

        // プレイヤー生存数
        var characterNum = StaticGameVarbs.BattleInObjects.Player.Characters.Count;
        // The loop assumes characters are numbered 1 through the battle's character count. A
        // number counts as lost only if it is dead and the hearts cannot pay
        // GameConst.REVIVE_HEART_NUM. Example: with 3 characters, 2 dead and too few hearts, the
        // count is 2, which is not 3, so the result is false.
        var playerDeathNum = 0;
        int HeartCost = GameConst.REVIVE_HEART_NUM;
        // プレイヤー生死判定
        for (var no = 1; no <= characterNum; no++ )
        {
            var canUseRevive = playerHeartManager.CanUseHeart(HeartCost);
            if ( IsDeadPlayer( no ) &&
                 canUseRevive == false )
            {
                playerDeathNum++;
            }
        }

        // プレイヤー側全滅？
        if ( characterNum == playerDeathNum )
        {
            // ハート装置
            int hObjMax = heartObjManager.getHeartCountMax();
            // Even with every character lost, one completed player-side heart machine is enough to
            // prevent checkmate.
            int SideHeartNum = 0;
            for (var no = 0; no < hObjMax; no++)
            {
                var heartData = heartObjManager.GetHeartObjParameter(no);
                if (heartData.side == BattleSide.Player && heartData.MachineBuildState == HeartMachineController.State.Completed)
                {
                    SideHeartNum++;
                }
            }
            
            if (SideHeartNum == 0)
            {
                BattleConsole.Log("チェックメイト:プレイヤー側が全員死亡、復活ハート不足、ハート装置が無く、敗北...", true);
                // As a side effect, the enemies are recorded as the last winner before true is
                // returned.
                StaticGameVarbs.LastWinSide = BattleSide.Enemys;
                return true;
            }
        }

        
        return false;
    }

    public void PlayerCheckmate()
    {   
        // Re-runs the full test. Unlike Die, the multiplayer branch runs MultiLoseProc directly,
        // without the master-client or heart check.
        if (IsPlayerSideCheckmate())
        {
            if (StaticGameVarbs.IsMultiPlay)
            {
                MultiLoseProc();
            }
            else
            {
                LoseProc();
            }
            
        }
    }

    public void LoseProc()
    {
        // The battle is put into its finish state at once. The lose result, the disabled exit
        // button and the enemies' end state follow only in the callback, after the checkmate
        // animation has played. Requires the current scene to be a SceneSingleBattle.
        var sceneBattle = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
        sceneBattle.SetFinishBattleState();
        
        var battleScreen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
        battleScreen.PlayCheckmateSsAnime(() =>
                {
                    sceneBattle.SetBattleLose(JudgeType.Checkmate, sceneBattle.GetBattleJudgeRank( BattleSide.Enemys ));
                    sceneBattle.SetExitButtonEnable(false);
                    var enemyManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>();
                    enemyManager.SetGameEndState();
                }
            );
    }

    public void MultiLoseProc()
    {
        // Same sequence as LoseProc, for a SceneMultiBattle.
        var sceneBattle = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
        sceneBattle.SetFinishBattleState();

        var battleScreen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
        battleScreen.PlayCheckmateSsAnime(() =>
        {
            sceneBattle.SetBattleLose(JudgeType.Checkmate, sceneBattle.GetBattleJudgeRank(BattleSide.Enemys));
            sceneBattle.SetExitButtonEnable(false);
            var enemyManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>();
            enemyManager.SetGameEndState();
        }
        );
    }

    // 肉アニメストップ
	public void PauseAnimation()
	{
        // Dead characters are paused too, and so is every active individual unit each controller
        // owns. ResumeAnimation mirrors this below.
        foreach ( var elem in playerControllerDict )
        {
            elem.Value.PauseAnimation();

            // 歩兵
            var iunitManager = elem.Value.GetIndividualUnitManager();
            var ipIndexList = iunitManager.GetActiveIndexList();
            foreach (var elem1 in ipIndexList)
            {
                var iunit = iunitManager.GetUnitController(elem1);
                iunit.PauseAnimation();
            }
        }
        foreach ( var elem in deadPlayerControllerDict ) {
            elem.Value.PauseAnimation();

            // 歩兵
            var iunitManager = elem.Value.GetIndividualUnitManager();
            var ipIndexList = iunitManager.GetActiveIndexList();
            foreach (var elem1 in ipIndexList)
            {
                var iunit = iunitManager.GetUnitController(elem1);
                iunit.PauseAnimation();
            }
        }
	}

    // 肉アニメスタート
	public void ResumeAnimation()
	{
        foreach ( var elem in playerControllerDict ) 
        {
            elem.Value.ResumeAnimation();

            // 歩兵
            var iunitManager = elem.Value.GetIndividualUnitManager();
            var ipIndexList = iunitManager.GetActiveIndexList();
            foreach (var elem1 in ipIndexList)
            {
                var iunit = iunitManager.GetUnitController(elem1);
                iunit.ResumeAnimation();
            }
        }
        foreach ( var elem in deadPlayerControllerDict ) 
        {
            elem.Value.ResumeAnimation();

            // 歩兵
            var iunitManager = elem.Value.GetIndividualUnitManager();
            var ipIndexList = iunitManager.GetActiveIndexList();
            foreach (var elem1 in ipIndexList)
            {
                var iunit = iunitManager.GetUnitController(elem1);
                iunit.ResumeAnimation();
            }
        }
	}

    // 指定したキャラを回復
    public void MultiPlusTargetHp(string target, int plusHp)
    {
        // The target is a comma-separated list of numbers; for example "1,3" heals characters 1
        // and 3. int.Parse throws on text that is not a number, and the indexers throw
        // KeyNotFoundException for a number that is not living, because dead parameters sit in a
        // separate dictionary.
        string[] charaArray = target.Split(',');
        // 指定したキャラクター回復
        foreach (var elem in charaArray)
        {
            var par  = playerParamDict[int.Parse(elem)];
            // Example of the clamp: HP 80 out of 100 plus 30 gives 110, which is cut to 100.
            int hp = par.GetCurrentHp() + plusHp;
            // HP最大値オーバー分カット
            if (hp > par.GetMaxHp())
            {
                hp = par.GetMaxHp();
            }
            par.SetCurrentHp(hp);
            playerControllerDict[int.Parse(elem)].ProcDamageUI(healFlag:true);
        }
        // The sound parameter is updated once, after all the heals.
        UpdateHpSoundParamater();
    }

    // 指定したキャラを回復(マルチ用)
    public void MultiPlusHp(int no, int plusHp)
    {
        // Throws KeyNotFoundException when the number is not among the living.
        var par = playerParamDict[no];
        int hp = par.GetCurrentHp() + plusHp;
        // HP最大値オーバー分カット
        if (hp > par.GetMaxHp())
        {
            hp = par.GetMaxHp();
        }
        par.SetCurrentHp(hp);
        playerControllerDict[no].ProcDamageUI(healFlag: true);
        UpdateHpSoundParamater();
    }

    // 全キャラを回復
    public void PlusHpToAll(int plusHp)
    {
        // Heals living characters only; dead ones keep their HP.
        foreach (var elem in playerParamDict)
        {
            var par = elem.Value;

            int hp = par.GetCurrentHp() + plusHp;
            // HP最大値オーバー分カット
            if (hp > par.GetMaxHp())
            {
                hp = par.GetMaxHp();
            }
            par.SetCurrentHp(hp);
            playerControllerDict[elem.Key].ProcDamageUI(healFlag:true);
        }
        UpdateHpSoundParamater();
    }

    // 指定したキャラを回復
    public void PlusHp(int no, int plusHp)
    {
        var par = playerParamDict[no];
        int hp = par.GetCurrentHp() + plusHp;
        // HP最大値オーバー分カット
        if (hp > par.GetMaxHp())
        {
            hp = par.GetMaxHp();
        }
        par.SetCurrentHp(hp);
        playerControllerDict[no].ProcDamageUI(healFlag:true);
        UpdateHpSoundParamater();
    }

    private TargetEffectData m_targetEffect;
    /// <summary>
    /// Maximum HP sums the living and the dead, but current HP sums only the living, so each death
    /// lowers the ratio. Example: two characters with a maximum of 100 each, one dead and the other
    /// at 50, give 50/200 = 0.25, returned as 25. With no characters at all, the float division 0/0
    /// gives NaN.
    /// </summary>
    public float GetTotalPlayerHpRatio()
    {
        float maxHp = 0;
        float curHP = 0;
        foreach (var kvPair in playerParamDict)
        {
            maxHp += kvPair.Value.GetMaxHp();
        }
        foreach (var kvPair in deadPlayerParamDict)
        {
            maxHp += kvPair.Value.GetMaxHp();
        }
        foreach (var kvPair in playerParamDict)
        {
            curHP += kvPair.Value.GetCurrentHp();
        }
        var result = (curHP / maxHp);
        return result * 100;
    }

    /// <summary>
    /// A character, living or dead, has all of its target info cleared when its target, forced-move
    /// target or damaging enemy equals the given enemy number.
    /// </summary>
    public void ClearTargetEnemyNo( int enemyNo )
    {
        foreach ( var kvpair in playerParamDict )
        {
            var param = kvpair.Value;
            if ( param.GetTargetEnemyNo() == enemyNo || param.GetForceMoveToEnemyNo() == enemyNo || param.GetDamagedEnemyNo() == enemyNo ) { param.ClearAllTargetEnemyInfo(); }
        }

        foreach (var kvpair in deadPlayerParamDict)
        {
            var param = kvpair.Value;
            if (param.GetTargetEnemyNo() == enemyNo || param.GetForceMoveToEnemyNo() == enemyNo || param.GetDamagedEnemyNo() == enemyNo) { param.ClearAllTargetEnemyInfo(); }
        }

    }

    public void UpdateHpSoundParamater()
    {
        // Sends the percentage from GetTotalPlayerHpRatio to the sound system as the PlayerHP
        // parameter.
        Toolbox.Get<SoundManager>().SetRTPCParameter(SoundInfo.RtpcParameterType.PlayerHP, GetTotalPlayerHpRatio());
    }

	// プレイヤー全員のドラッグフラグ設定
	public void SetAllPlayerDragedFlag(bool draged)
	{
        // Dead characters' flags are set as well as the living ones'.
        foreach ( var elem in playerControllerDict ) 
        {
            elem.Value.IsDragedForSkill = draged;
        }
        foreach ( var elem in deadPlayerControllerDict ) 
        {
            elem.Value.IsDragedForSkill = draged;
        }
	}

    //カレントプレイヤーの番号をセットする関数
    public void SetCurrentPlayer(int a_index, bool a_isFocus = false, bool a_isSe = true)
    {
        //生きてないプレイヤーならリターン
        if (GetPlayer(a_index) == null)
        {
            // A number that is not living is ignored, with no camera change.
            return;
        }

        if (GetPlayerController(a_index) == null)
        {
            return;
        }

        // If the character is not this client's, or the battle screen refuses the change, the
        // camera may pan to it but focus is cleared and the selection stays. With no battle
        // screen, only the ownership check applies.
        ScreenBattle battleScreen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
        if (!GetPlayerController(a_index).IsMine() ||
            (battleScreen != null && !battleScreen.IsValidChangeCharacter(a_index)))
        {
            if ( a_isFocus )
            {
                PointCameraPlayer(a_index);
                SetFocusNull();
            }
            return;
        }

        // Pressing the already-selected character is handled differently from switching to a new
        // one.
        bool isPressSamePlayer = (currentPlayerNo == a_index);
        if ( !isPressSamePlayer )
        {
            // Switching passes a zero vector and the sound-effect flag to the controller, and
            // clears focus.
            GetPlayerController( a_index ).ChangeCurrentPlayer( Vector3.zero, a_isSe );
            SetFocusNull();
        }
        
        if ( isPressSamePlayer || a_isFocus )
        {
            // 戦場確認画面中はフォーカスさせない
            var cam = (Toolbox.Get<SceneManager>().CurrentScene.Get<CameraManager>());
            // Returns when MapViewFlag is false, the state that FocusCameraPlayer leaves after
            // focusing; SetFocusNull sets the flag back to true.
            if ( !cam.MapViewFlag ) { return; }

            SetFocusPlayer( a_index );
            // The sound effect plays only when the same character is pressed again.
            if ( isPressSamePlayer ) { Toolbox.Get<SoundManager>().PlaySe( "Play_se_0801", null ); }
        }
    }

    //現在選択しているキャラクターにフォーカスを移す関数
    public bool FocusCurrentPlayer()
    {
        // 戦場確認画面中はフォーカスさせない
        var cameraManager = (Toolbox.Get<SceneManager>().CurrentScene.Get<CameraManager>());
        // Returns false without moving the camera when MapViewFlag is false.
        if (!cameraManager.MapViewFlag)
        {
            return false;
        }
        SetFocusPlayer(currentPlayerNo);
        return true;
    }

    //指定したキャラクターにフォーカスを移す関数
    public void SetFocusPlayer(int a_index)
    {
        // Pans first, then decides whether to lock focus. This overload pans at speed 3 (see
        // PointCameraPlayer).
        PointCameraPlayer(a_index);
        FocusCameraPlayer(a_index);
    }

    //指定したキャラクターにフォーカスを移す関数
    public void SetFocusPlayer(int a_index, float a_speed)
    {
        PointCameraPlayer(a_index, a_speed);
        FocusCameraPlayer(a_index);
    }

    //カメラをキャラクターに向けるだけの関数
    private void PointCameraPlayer(int a_index)
    {
        // A number that is not living clears focus instead of panning.
        if (GetPlayer(a_index) == null)
        {
            SetFocusNull();
            return;
        }
        CameraManager cameraManager = (Toolbox.Get<SceneManager>().CurrentScene.Get<CameraManager>());
        Vector3 playerPos = GetPlayer(a_index).transform.position;
        cameraManager.ChasePlayer(playerPos, 3f);
    }

    private void PointCameraPlayer(int a_index, float a_speed)
    {
        if (GetPlayer(a_index) == null)
        {
            SetFocusNull();
            return;
        }
        CameraManager cameraManager = (Toolbox.Get<SceneManager>().CurrentScene.Get<CameraManager>());
        Vector3 playerPos = GetPlayer(a_index).transform.position;
        cameraManager.ChasePlayer(playerPos, a_speed);
    }

    //カメラで見ているプレイヤーか否かにってカメラ制御を分ける関数
    private void FocusCameraPlayer(int a_index)
    {
        //見るキャラが違うならリターン
        if (currentPlayerNo != a_index)
        {
            // Only the selected number can take focus; any other number clears it.
            SetFocusNull();
            return;
        }

        //コントローラーが無い、もしくは、マイではないならフォーカスしない
        if (GetPlayerController(a_index) == null)
        {
            SetFocusNull();
            return;
        }

        if (!GetPlayerController(a_index).IsMine())
        {
            SetFocusNull();
            return;
        }

        CameraManager cameraManager = (Toolbox.Get<SceneManager>().CurrentScene.Get<CameraManager>());
        // A false flag marks character-focus mode for SetCurrentPlayer and FocusCurrentPlayer.
        cameraManager.MapViewFlag = false;
    }
    
    //キャラフォーカスを無効化する関数
    public void SetFocusNull()
    {
        CameraManager cameraManager = (Toolbox.Get<SceneManager>().CurrentScene.Get<CameraManager>());
        cameraManager.MapViewFlag = true;
    }
    
    /// <summary>
    /// Shows a one-shot marker effect above the player's target. When its callback fires, it swaps
    /// to a looping effect, and it keeps the index so it can stop whichever one is running. Castles
    /// use their own effect names. The offset is 3 up, plus 0.5 forward for character targets.
    /// </summary>
    public class TargetEffectData
    {
        public enum Type
        {
            None,
            Character,
            Heart,
            Castle,
        }

        EffectManager m_effectManager;
        EffectManager effectManager
        {
            get { return m_effectManager ?? (m_effectManager = EffectManager.instance); }
        }

        string effectName { get { return m_type == Type.Castle ? "eff_0109_0" : "eff_0107_0"; } }
        string loopEffectName { get { return m_type == Type.Castle ? "eff_0110_0_l" : "eff_0108_0_l"; } }
        Vector3 offset { get { return Vector3.up*3 + (m_type == Type.Character ? Vector3.forward*0.5f : Vector3.zero); } }

        /// <summary>
        /// -1 means no effect is running.
        /// </summary>
        int m_effectIndex = -1;
        /// <summary>
        /// Tells HideEffect which effect name to pass to StopEffect.
        /// </summary>
        bool m_looping = false;
        Type m_type = Type.None;
        BaseController m_target = null;

        public TargetEffectData(){}

        public void Update(PlayerController a_player)
        {
            if (a_player == null)
            {
                HideEffect();
                return;
            }

            // The target is refreshed before any check below reads targetController or targetType.
            a_player.UpdateTargetEffect(); // ここで現在のターゲットを改めて設定できたり

            // 対象が死んだとき // 生死判定とターゲット判定ならターゲットが死んだときが正しいか
            if (a_player.targetController != null && a_player.targetController.isDead()) { a_player.ClearTargetEffect(); }

            if (a_player.targetController != null && a_player.IsTargetContradiction())
            {
                HideEffect();
            }
            // For a character target, targetController is dereferenced here. A target out of the
            // player's sight hides the marker and skips ShowEffect.
            if (a_player.targetType == Type.Character && !a_player.targetController.IsInPlayerSight())
            {
                HideEffect();
                return;
            }

            ShowEffect(a_player.targetType, a_player.targetController);
        }

        void ShowEffect(Type a_type, BaseController a_target)
        {
            // An unchanged type and target leave the running effect alone, so calling this every
            // frame keeps a single effect.
            if (m_type == a_type && m_target == a_target)
                return;

            // Any previous effect is stopped before switching to the new target.
            if (m_effectIndex > -1)
                HideEffect();
            m_type = a_type;
            m_target = a_target;

            if (m_type == Type.None)
                return;
            if (m_target == null)
                return;

            m_looping = false;
            // Starts the one-shot effect with EffectCallBack as its callback; the callback
            // replaces it with the looping effect.
            m_effectIndex = effectManager.StartEffect(effectName, offset, m_target.transform, 0.2f, EffectCallBack, true);
        }

        void HideEffect()
        {
            // Returns at once when nothing is running, so repeated calls are harmless.
            if (m_effectIndex == -1)
                return;
            if (m_looping)
                effectManager.StopEffect(loopEffectName, m_effectIndex);
            else
                effectManager.StopEffect(effectName, m_effectIndex);
            // Resetting the type and target makes a pending EffectCallBack skip starting the loop.
            m_effectIndex = -1;
            m_type = Type.None;
            m_target = null;
        }

        void EffectCallBack()
        {
            // The one-shot index is discarded. The loop starts only if a type and target are still
            // set, that is, if HideEffect has not run since ShowEffect.
            m_effectIndex = -1;
            if (m_type == Type.None)
                return;
            if (m_target == null)
                return;

            m_looping = true;
            m_effectIndex = effectManager.StartEffect(loopEffectName, offset, m_target.transform, true);
        }
    }
}
