using UnityEngine;
using System;
using System.Collections.Generic;

public class MultiBattleCharacterManager
{
    /// <summary>
    /// Chooses which side Die_ tests for checkmate, and so which side onEndBattle reports as the
    /// loser.
    /// </summary>
    public BattleMode battleMode;
    public BattleSide battleSide;
    public Dictionary<int, MultiBattleCharacterController> controllerDict; // ゲーム登場キャラの辞書
    public Dictionary<int, CharacterParameter> paramDict; // ゲーム登場キャラパラメータの辞書
    public Dictionary<int, WeaponParameter> weaponDict; // ゲーム登場キャラ武器パラメータの辞書

    public Dictionary<int, MultiBattleCharacterController> deadControllerDict; // 死んだゲーム登場キャラの辞書
    public Dictionary<int, CharacterParameter> deadParamDict; // 死んだゲーム登場キャラパラメータの辞書
    public Dictionary<int, WeaponParameter> deadWeaponDict; // 死んだゲーム登場キャラ武器パラメータの辞書

    /// <summary>
    /// When false, SelectReviveCharacter returns null and ReviveTargetCharacter returns false
    /// without spending hearts.
    /// </summary>
    public bool m_validRespawn = true;                   // 復活の有効可否

	/// <summary>
	/// One slot per party member at index number - 1, so character numbers start at 1; a number
	/// below 1 or above GameConst.MAX_PARTY_NUM throws IndexOutOfRangeException. Die_ sets a slot
	/// back to null.
	/// </summary>
	private Point?[] gridArray;
    /// <summary>
    /// Called by PlayerCheckmate or EnemysCheckmate with the losing side; while null, a checkmate
    /// is detected but nobody is told.
    /// </summary>
    private Action<BattleSide, PvpLoseType> onEndBattle;
    /// <summary>
    /// Used by IsCheckmate for the player side without a null check, so it must be assigned before
    /// a player-side Die_.
    /// </summary>
    public MultiBattleHeartManager playerHeartManager;
    public MultiBattleHeartObjManager heartObjManager;

    /// <summary>
    /// ThinkingUpdate calls Run on this every update and returns its result, so it must be assigned
    /// before the first update.
    /// </summary>
    public ThinkingEnemyPlayer m_thinking;

    /// <summary>
    /// Maps a builder to the heart it is reserved to build. It stays null until
    /// SelectStrayHeartForBuild first runs, which is why every reader checks for null.
    /// </summary>
    public Dictionary<MultiBattleCharacterController, MultiBattleHeartObjController> m_buildingHeart;

    /// <summary>
    /// Pays for enemy revives, builds and summon checks, and decides whether the enemy side can
    /// still revive in IsCheckmate; none of these uses checks it for null.
    /// </summary>
    public MultiBattleHeartManager enemyHeartManager;    

    /// <summary>
    /// Priority list of character numbers. The selectors take the first eligible number, and
    /// SummonOrderToLast moves a number that just acted to the end, so the others are tried first
    /// next time.
    /// </summary>
    public List<int> m_summonOrder;

    /// <summary>
    /// Seconds accumulated by ThinkingUpdate, compared with m_defenseCount and m_limitCount in
    /// GetAppropriateMode.
    /// </summary>
    public float m_counter;

    public MultiBattleCharacterController.AIMode m_aiMode;

    /// <summary>
    /// Checked before m_defenseCount. With the defaults, a counter of 200 gives Defense and 301
    /// gives FinalSprint.
    /// </summary>
    public float m_limitCount = 300f;

    public float m_defenseCount = 180f;

    /// <summary>
    /// Returns the live array, so writes through it change this manager's grid.
    /// </summary>
    public Point?[] CharacterGrid
    {
        get { return gridArray; }
    }
    
    public void SetOnEndBattle(Action<BattleSide, PvpLoseType> onEndBattle)
    {
        this.onEndBattle = onEndBattle;
    }
	
	/// <summary>
	/// The dictionaries must exist before anything is registered. InitEnemy creates an empty
	/// m_summonOrder, which the summon and revive selectors iterate.
	/// </summary>
	public MultiBattleCharacterManager()
	{
        controllerDict = new Dictionary<int, MultiBattleCharacterController>(); // ゲーム登場キャラの辞書を作る
        paramDict = new Dictionary<int, CharacterParameter>(); // ゲーム登場キャラパラメータの辞書を作る
        weaponDict = new Dictionary<int, WeaponParameter>(); // ゲーム登場キャラ武器パラメータの辞書を作る
        deadControllerDict = new Dictionary<int, MultiBattleCharacterController>(); // 死んだゲーム登場キャラの辞書を作る
        deadParamDict = new Dictionary<int, CharacterParameter>(); // 死んだゲーム登場キャラパラメータの辞書を作る
        deadWeaponDict = new Dictionary<int, WeaponParameter>(); // 死んだゲーム登場キャラ武器パラメータの辞書を作る

		this.gridArray = new Point?[GameConst.MAX_PARTY_NUM];
        InitPlayer();
        InitEnemy();
	}

    /// <summary>
    /// Builds a new upcast copy on every call. Keys come from a dictionary, so Add cannot collide.
    /// </summary>
    public Dictionary<int, MultiBattleBaseController> GetBaseControllerDictionary()
    {
        Dictionary<int, MultiBattleBaseController> bcDict = new Dictionary<int, MultiBattleBaseController>();

        foreach (KeyValuePair<int, MultiBattleCharacterController> kv in controllerDict)
        {
            bcDict.Add(kv.Key, (MultiBattleBaseController)kv.Value);
        }

        return bcDict;
    }

    public Dictionary<int, BaseParameter> GetBaseParameterDictionary()
    {
        Dictionary<int, BaseParameter> bpDict = new Dictionary<int, BaseParameter>();

        foreach (KeyValuePair<int, CharacterParameter> kv in paramDict)
        {
            bpDict.Add(kv.Key, (BaseParameter)kv.Value);
        }

        return bpDict;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so a caller adding or removing entries changes this
    /// manager's alive set.
    /// </summary>
    public Dictionary<int, MultiBattleCharacterController> GetCharacterControllerDictionary_()
    {
        return controllerDict;
    }

    /**
     * キャラクターのパラメータを取得する
     */
    public CharacterParameter GetCharacterParameter(int no)
    {
        // Returns null for an unknown or dead number rather than throwing; Die_ relies on this
        // through its getters.
        if (!paramDict.ContainsKey(no))
        {
            return null;
        }
        return paramDict[no];
    }
    /// <summary>
    /// Looks only in the dead set, so an alive number returns null.
    /// </summary>
    public CharacterParameter GetDeadCharacterParameter(int no)
    {
        if (!deadParamDict.ContainsKey(no))
        {
            return null;
        }
        return deadParamDict[no];
    }

    /// <summary>
    /// Reads positions from the alive parameters rather than from gridArray, so dead characters are
    /// left out.
    /// </summary>
    public Dictionary<int, Point> GetCharacterGirdPosition()
    {
        Dictionary<int, Point> dict = new Dictionary<int, Point>();
        foreach (KeyValuePair<int, CharacterParameter> kv in paramDict)
        {
            dict.Add(kv.Key, kv.Value.GetGridPosition());
        }
        return dict;
    }

    /**
     * キャラクターのパラメータを登録する
     */
    public void SetCharacterParameter(int no, CharacterParameter param)
    {
        if (!paramDict.ContainsKey(no))
        {
            paramDict.Add(no, param);
            SetCharacterGrid(no, param.GetGridPosition());
        }
    }

    /// <summary>
    /// Markers the position of this unit on the grid array.
    /// </summary>
    /// <param name="no">Number.</param>
    public void SetCharacterGrid(int no, Point grid)
    {
        // Character number 1 writes slot 0.
        gridArray[no - 1] = grid;
    }

    /// <summary>
    /// Determines whether this instance is dead character the specified no.
    /// </summary>
    /// <returns><c>true</c> if this instance is dead character the specified no; otherwise, <c>false</c>.</returns>
    /// <param name="no">No.</param>
    public bool IsDeadCharacter(int no)
    {
        // A character counts as dead only when its controller is in the dead set; the parameter
        // and weapon entries are not checked.
        return deadControllerDict.ContainsKey(no);
    }

    public void SetCharacterWeapon(int no, WeaponParameter param)
    {
        // As with parameters, the first weapon registered for a number is kept and later ones are
        // ignored.
        if (!weaponDict.ContainsKey(no))
        {
            weaponDict.Add(no, param);
        }
    }

    public MultiBattleCharacterController GetCharacterController(int no)
    {
        if (!controllerDict.ContainsKey(no))
        {
            return null;
        }
        return controllerDict[no];
    }

    public MultiBattleCharacterController GetDeadCharacterController(int no)
    {
        if (!deadControllerDict.ContainsKey(no))
        {
            return null;
        }
        return deadControllerDict[no];
    }

    public void SetCharacterController(int no, MultiBattleCharacterController controller)
    {
        // A repeated number keeps the first controller.
        if (!controllerDict.ContainsKey(no))
        {
            controllerDict.Add(no, controller);
        }
    }

    public WeaponParameter GetCharacterWeapon(int no)
    {
        if (!weaponDict.ContainsKey(no))
        {
            return null;
        }
        return weaponDict[no];
    }

    public WeaponParameter GetDeadCharacterWeapon(int no)
    {
        if (!deadWeaponDict.ContainsKey(no))
        {
            return null;
        }
        return deadWeaponDict[no];
    }


    /// <summary>
    /// Positions come from each alive controller's position, keyed by character number.
    /// </summary>
    public Dictionary<int, Vector3> GetCharacterPosition()
    {
        Dictionary<int, Vector3> posDict = new Dictionary<int, Vector3>();
        foreach (KeyValuePair<int, MultiBattleCharacterController> kv in controllerDict)
        {
            posDict.Add(kv.Key, kv.Value.position);
        }
        return posDict;
    }


    /// <summary>
    /// Removes only alive entries and leaves gridArray alone; Die_ clears the grid slot itself
    /// before calling this.
    /// </summary>
    public void  RemoveCharacter_(int no)
    {
        controllerDict.Remove(no);
        paramDict.Remove(no);
        weaponDict.Remove(no);
    }

    public void RemoveDeadCharacter_(int no)
    {
        deadControllerDict.Remove(no);
        deadParamDict.Remove(no);
        deadWeaponDict.Remove(no);
    }

    public List<int> GetAliveNoList()
    {
        List<int> currentNoList = new List<int>(controllerDict.Keys);
        return currentNoList;
    }

    public List<int> GetDeadNoList()
    {
        List<int> currentNoList = new List<int>(deadControllerDict.Keys);
        return currentNoList;
    }

    /// <summary>
    /// Clamps at max HP: current 80, max 100, plusHp 30 gives 100. There is no lower clamp, so a
    /// negative plusHp lowers HP freely. A number missing from paramDict throws
    /// KeyNotFoundException.
    /// </summary>
    public void MultiPlusHp_(int no, int plusHp)
    {
        CharacterParameter param = paramDict[no];
        int hp = param.GetCurrentHp() + plusHp;
        if (hp > param.GetMaxHp())
        {
            hp = param.GetMaxHp();
        }
        param.SetCurrentHp(hp);
    }

    /// <summary>
    /// Copies the entries to the dead set, removes them from the alive set, then tests checkmate.
    /// The alive set must already be empty of this number, because IsCheckmate counts
    /// controllerDict.
    /// </summary>
    public void Die_(int no)
    {
        MultiBattleCharacterController controller = GetCharacterController(no);
        WeaponParameter weaponParam = GetCharacterWeapon(no);
        CharacterParameter param = GetCharacterParameter(no);

        // If the number is already dead, the earlier dead entries are kept, because Add would
        // otherwise throw.
        if (!deadControllerDict.ContainsKey(no))
        {
            deadControllerDict.Add(no, controller);
            deadParamDict.Add(no, param);
            deadWeaponDict.Add(no, weaponParam);
        }

        gridArray[no - 1] = null;
        RemoveCharacter_(no);
        
// 全滅判定
if (battleSide == BattleSide.Player)
{
    PlayerCheckmate();
}
else
{
    EnemysCheckmate();
}
        
    }

    /// <summary>
    /// Moves entries from the dead set back to the alive set. Add throws ArgumentException if the
    /// number is already alive. gridArray is not touched, so the slot stays null until
    /// SetCharacterGrid is called.
    /// </summary>
    public void Revive_(int no)
    {
        MultiBattleCharacterController controller = GetDeadCharacterController(no);
        WeaponParameter weaponParam = GetDeadCharacterWeapon(no);
        CharacterParameter param = GetDeadCharacterParameter(no);

        controllerDict.Add(no, controller);
        paramDict.Add(no, param);
        weaponDict.Add(no, weaponParam);

        RemoveDeadCharacter_(no);
    }
	
	    private void InitPlayer()
    {
    }

    /// <summary>
    /// Returns false as soon as any of these hold, in this order: a verdict already exists, the
    /// side can afford REVIVE_HEART_NUM, someone is alive, or the side owns a completed heart
    /// machine. Only when none hold does it log and return true.
    /// </summary>
    private bool IsCheckmate(BattleSide side)
    {
        if (MultiBattleStaticGameVarbs.judge != BattleJudge.None)
        {
            return false;
        }

        // Reassigns heartObjManager from the current scene on every call, replacing any value set
        // from outside.
        heartObjManager = Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>().GetMultiBattleHeartObjManager();

        // 復活ハート不足
        bool ret_UseHeart = (side == BattleSide.Player) ? playerHeartManager.CanUseHeart(GameConst.REVIVE_HEART_NUM) : enemyHeartManager.CanUseHeart(GameConst.REVIVE_HEART_NUM);
        if (ret_UseHeart)
        {
            // 復活ハート有り
            return false;
        }

        // キャラクターの生死
        int dictTotalNum = controllerDict.Count + deadControllerDict.Count;
        int deadNum = deadControllerDict.Count;
        if (dictTotalNum == deadNum)
        {
            // ハート装置生存数
            int maxHeartMachineNum = heartObjManager.getHeartCountMax();
            int completHeartMachineNum = 0;
            // Counts only machines of the given side in the Completed state; machines still
            // building or paused do not save the side.
            for (int i = 0; i < maxHeartMachineNum; i++)
            {
                HeartObjParameter heartParam = heartObjManager.GetHeartObjParameter(i);

                if (heartParam.side == side && heartParam.MachineBuildState == HeartMachineController.State.Completed)
                {
                    completHeartMachineNum++;
                }
            }
            // ハート装置生存数が0ならチェックメイト
            if (completHeartMachineNum == 0)
            {
                string sideStr = (side == BattleSide.Player) ? "プレイヤー側" : "エネミー側";
                BattleConsole.Log(string.Format("チェックメイト:{0}が全員死亡、復活ハート不足、ハート装置が無く、敗北...", sideStr), true);
                return true;
            }
        }
        return false;
    }

    public bool IsPlayerSideCheckmate()
    {
        return IsCheckmate(BattleSide.Player);
    }

    private void PlayerCheckmate()
    {
        if (IsPlayerSideCheckmate() && onEndBattle != null)
        {
            onEndBattle(BattleSide.Player, PvpLoseType.Checkmate);
        }
    }
	
	   /// <summary>
	   /// When true, stray-heart building, crisis and crunch summons, and build appointments are
	   /// refused, the AI mode is forced to Normal, and normal summons are restricted after they
	   /// succeed.
	   /// </summary>
	   public bool isTutoroalMode { get; set; }

    /// <summary>
    /// Forces Stay mode, but tutorial mode takes precedence.
    /// </summary>
    public bool isStayMode { get; set; }

    private void InitEnemy()
    {
        m_summonOrder = new List<int>();
    }

    public bool IsEnemysSideCheckmate()
    {
        return IsCheckmate(BattleSide.Enemys);
    }

    private void EnemysCheckmate()
    {
        if (IsEnemysSideCheckmate() && onEndBattle != null)
        {
            onEndBattle(BattleSide.Enemys, PvpLoseType.Checkmate);
        }
}




    /// <summary>
    /// Gets the build reserved heart.
    /// </summary>
    /// <returns>The build reserved heart.</returns>
    /// <param name="a_member">A member.</param>
    public MultiBattleHeartObjController GetBuildReservedHeart(MultiBattleCharacterController a_member)
    {
        if (m_buildingHeart == null)
        {
            return null;
        }
        if (!m_buildingHeart.ContainsKey(a_member))
        {
            return null;
        }
        return m_buildingHeart[a_member];
    }

    /// <summary>
    /// Removes the build reserved heart.
    /// </summary>
    /// <param name="a_member">A member.</param>
    public void RemoveBuildReservedHeart(MultiBattleCharacterController a_member)
    {
        if (m_buildingHeart == null)
        {
            return;
        }
        if (!m_buildingHeart.ContainsKey(a_member))
        {
            return;
        }
        m_buildingHeart.Remove(a_member);
    }

    /// <summary>
    /// Selects the stray heart for build.
    /// </summary>
    /// <returns>The stray heart for build.</returns>
    public MultiBattleCharacterController SelectStrayHeartForBuild()
    {
        if (isTutoroalMode)
        {
            return null;
        }

        if (m_buildingHeart == null)
        {
            m_buildingHeart = new Dictionary<MultiBattleCharacterController, MultiBattleHeartObjController>();
        }

        // ハート装置作成リクエストと送るか判断する
        if (!enemyHeartManager.CanUseHeart(GetBuildingHeartNum(m_buildingHeart.Count + 1)))
        {
            return null;
        }

        float minDistance = float.MaxValue;
        MultiBattleCharacterController nearMember = null;
        MultiBattleHeartObjController nearHeart = null;

        foreach (KeyValuePair<int, MultiBattleCharacterController> pair in controllerDict)
        {
            if (pair.Value.myParameter.GetAIType() == BaseParameter.AIType.CastleDefender)
            {
                continue;
            }

            if (m_buildingHeart.ContainsKey(pair.Value))
            {
                continue;
            }

            MultiBattleHeartObjController heart = pair.Value.SelectNearestBuildableHeart();
            if (heart == null)
            {
                continue;
            }

            if (m_buildingHeart.ContainsValue(heart))
            {
                continue;
            }

            // Distance uses only x and z, so height differences do not affect which pair is
            // closest.
            Vector2 pos = new Vector2(pair.Value.position.x, pair.Value.position.z);
            Vector2 heartPos = new Vector2(heart.position.x, heart.position.z);
            float distance = Vector2.Distance(pos, heartPos);
            // A strict comparison means that, on a tie, the member found first in dictionary order
            // is kept.
            if (distance < minDistance)
            {
                minDistance = distance;
                nearMember = pair.Value;
                nearHeart = heart;
            }
        }

        if (nearMember == null || nearHeart == null)
        {
            return null;
        }

        m_buildingHeart.Add(nearMember, nearHeart);
        return nearMember;
    }

    /// <summary>
    /// Determines whether this instance is building heart the specified heart.
    /// </summary>
    /// <returns><c>true</c> if this instance is building heart the specified heart; otherwise, <c>false</c>.</returns>
    /// <param name="a_heart">Heart.</param>
    public bool IsBuildingHeart(MultiBattleHeartObjController a_heart)
    {
        if (m_buildingHeart == null)
        {
            return false;
        }
        return m_buildingHeart.ContainsValue(a_heart);
    }

    /// <summary>
    /// Gets the building heart number.
    /// </summary>
    /// <returns>The building heart number.</returns>
    public int GetBuildingHeartNum()
    {
        // Returns 0 before any reservation has been made.
        if (m_buildingHeart == null)
        {
            return 0;
        }
        return GetBuildingHeartNum(m_buildingHeart.Count);
    }

    /// <summary>
    /// Sums the current build cost a_num times. For example, 3 builds at a cost of 30 give 90, and
    /// a_num of 0 or less gives 0.
    /// </summary>
    public int GetBuildingHeartNum(int a_num)
    {
        int retNum = 0;
        for (int buildNum = 0; buildNum < a_num; buildNum++)
        {
            retNum += Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>().getCost();
        }

        return retNum;
    }

    /// <summary>
    /// Returns the first number in m_summonOrder that is in the dead set and whose controller is
    /// inactive.
    /// </summary>
    public MultiBattleBaseController SelectReviveCharacter()
    {
        if (!m_validRespawn)
        {
            return null;
        }

        foreach (int indexNo in m_summonOrder)
        {
            if (!deadControllerDict.ContainsKey(indexNo))
            {
                continue;
            }
            if (!deadControllerDict[indexNo].activeSelf)
            {
                return deadControllerDict[indexNo];
            }
        }
        return null;
    }

    /// <summary>
    /// After the respawn and type checks it returns true whether or not hearts were enough. Only a
    /// successful UseHeart revives the controller and moves it to the end of the summon order.
    /// </summary>
    public bool ReviveTargetCharacter(MultiBattleBaseController a_TargetObject)
    {
        if (!m_validRespawn)
        {
            return false;
        }

        MultiBattleCharacterController controller = a_TargetObject as MultiBattleCharacterController;
        if (controller == null)
        {
            return false;
        }

        int reviveCost = controller.GetBaseParam().GetReviveCost();

        // 足りなかった場合。次に進む。
        if (!enemyHeartManager.CanUseHeart(reviveCost))
        {
            return true;
        }

        // 足りていた場合。ハートを使って復活。
        if (enemyHeartManager.UseHeart(reviveCost))
        {
            controller.Revive();
            SummonOrderToLast(controller.GetMyNo());
            return true;
        }

        return true;
    }

    private void SummonOrderToLast(int index)
    {
        // Numbers not in the order are ignored. Otherwise the number is moved to the end, so the
        // others are considered first next time.
        if (!m_summonOrder.Contains(index))
        {
            return;
        }
        m_summonOrder.Remove(index);
        m_summonOrder.Add(index);
        return;
    }

    /// <summary>
    /// Proceeds only if the enemy hearts cover every currently reserved build; with no reservations
    /// the required amount is 0. It then returns the first alive number in order that is still
    /// below its summon maximum.
    /// </summary>
    public MultiBattleBaseController SelectSummonNormal()
    {

        // ハート装置作成リクエストと送るか判断する
        if (!enemyHeartManager.CanUseHeart(GetBuildingHeartNum()))
        {
            return null;
        }

        foreach (int indexNo in m_summonOrder)
        {
            if (!controllerDict.ContainsKey(indexNo))
            {
                continue;
            }
            if (!controllerDict[indexNo].IsLessThanSummonMax())
            {
                continue;
            }
            return controllerDict[indexNo];
        }
        return null;
    }

    public bool SummonNormalTargetCharacter(MultiBattleBaseController a_TargetObject)
    {
        MultiBattleCharacterController controller = a_TargetObject as MultiBattleCharacterController;
        if (controller == null)
        {
            return false;
        }

        // A special summon is refused while no other alive character has any units on the field,
        // which includes having no other characters at all. The character is still moved to the
        // end so the next one gets a turn.
        if (controller.IsSummonSpecial())
        {
            bool isSummonedOthers = true;
            foreach (KeyValuePair<int, MultiBattleCharacterController> pair in controllerDict)
            {
                if (pair.Value == controller)
                {
                    continue;
                }

                if (pair.Value.GetIndividualUnitManager().allUnitNum == 0)
                {
                    continue;
                }

                isSummonedOthers = false;
                break;
            }

            if (isSummonedOthers)
            {
                SummonOrderToLast(controller.GetMyNo());
                return false;
            }
        }

        if (controller.SummonNormal())
        {
            SummonOrderToLast(controller.GetMyNo());
            // The tutorial restriction is applied only after a summon succeeds.
            if (isTutoroalMode)
            {
                controller.RestrictSummonInTutorial();
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first alive number in order that is below its summon maximum and reports crisis.
    /// </summary>
    public MultiBattleBaseController SelectSummonCrisis()
    {
        if (isTutoroalMode)
        {
            return null;
        }

        foreach (int indexNo in m_summonOrder)
        {
            if (!controllerDict.ContainsKey(indexNo))
            {
                continue;
            }
            if (!controllerDict[indexNo].IsLessThanSummonMax())
            {
                continue;
            }
            if (controllerDict[indexNo].IsCrisis())
            {
                return controllerDict[indexNo];
            }
        }
        return null;
    }

    /// <summary>
    /// Advances the counter and calls SwitchMode only when the chosen mode differs from the current
    /// one, so characters are not reset every update.
    /// </summary>
    public bool ThinkingUpdate(float timeDelta)
    {
        m_counter += timeDelta;
        MultiBattleCharacterController.AIMode mode = GetAppropriateMode();
        if (mode != m_aiMode)
        {
            SwitchMode(mode);
        }

        return m_thinking.Run();
    }

    /// <summary>
    /// Checks in priority order: tutorial, stay, the limit time, the defense time, the castle ratio
    /// (second term), any player character on the left side (forces Normal), then the first term.
    /// Anything else gives Normal.
    /// </summary>
    public MultiBattleCharacterController.AIMode GetAppropriateMode()
    {
        if (isTutoroalMode)
        {
            return MultiBattleCharacterController.AIMode.Normal;
        }

        if (isStayMode)
        {
            return MultiBattleCharacterController.AIMode.Stay;
        }

        // 一定時間経過してたら
        if (m_counter > m_limitCount)
        {
            return MultiBattleCharacterController.AIMode.FinalSprint;
        }

        // 一定時間経過してたら
        if (m_counter > m_defenseCount)
        {
            return MultiBattleCharacterController.AIMode.Defense;
        }

        // 本拠地の体力が一定割合を切ってたら
        MultiBattleCastleManager castleManager = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetMultiBattleCastleManager();
        if (castleManager == null)
        {
            return MultiBattleCharacterController.AIMode.Normal;
        }

        MultiBattleCastleController enemysCastle = castleManager.GetCastleController(BattleSide.Enemys);
        // Avoids dividing by zero in the ratio below.
        if (enemysCastle.GetBaseParam().GetMaxHp() == 0)
        {
            return MultiBattleCharacterController.AIMode.Normal;
        }
        // For example, 400 HP of 1000 gives 0.4.
        float castleRatio = (float)enemysCastle.GetBaseParam().GetCurrentHp() / (float)enemysCastle.GetBaseParam().GetMaxHp();
        if (ThinkingEnemyData.instance.IsDefenseModeSecondTermMeets(castleRatio))
        {
            return MultiBattleCharacterController.AIMode.Defense;
        }

        // キャラのいるマスの次のマスが、相手の陣地か
        List<bool> characterCloseToPlayer = new List<bool>();
        MultiBattleCharacterManager playerManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetMultiBattleCharacterManager();
        if (playerManager == null)
        {
            return MultiBattleCharacterController.AIMode.Normal;
        }

        // A single player character on the left side returns Normal before the first-term defense
        // check is reached.
        foreach (KeyValuePair<int, MultiBattleCharacterController> pair in playerManager.GetCharacterControllerDictionary_())
        {
            if (pair.Value.IsLeftSide())
            {
                return MultiBattleCharacterController.AIMode.Normal;
            }
        }

        // 本拠地の体力が一定割合を切ってたら
        if (ThinkingEnemyData.instance.IsDefenseModeFirstTermMeets(castleRatio, characterCloseToPlayer))
        {
            return MultiBattleCharacterController.AIMode.Defense;
        }

        return MultiBattleCharacterController.AIMode.Normal;
    }

    /// <summary>
    /// Switches the movement mode.
    /// </summary>
    /// <param name="a_mode">A mode.</param>
    public void SwitchMode(MultiBattleCharacterController.AIMode a_mode)
    {
        m_aiMode = a_mode;
        foreach (KeyValuePair<int, MultiBattleCharacterController> pair in controllerDict)
        {
            pair.Value.SwitchMode(GetAppropriateMode(pair.Value));
        }
    }

    public MultiBattleCharacterController.AIMode GetAppropriateMode(MultiBattleCharacterController a_member)
    {
        if (GetBuildReservedHeart(a_member) != null)
        {
            return MultiBattleCharacterController.AIMode.Building;
        }

        return m_aiMode;
    }

    public bool AppointmentBuildHeartMachine(MultiBattleBaseController a_TargetObject)
    {
        if (isTutoroalMode)
        {
            return false;
        }

        MultiBattleCharacterController controller = a_TargetObject as MultiBattleCharacterController;
        if (controller == null)
        {
            return false;
        }
        // The target is both the controller ordered to build and the argument passed to that
        // order.
        controller.OrderedBuildHeartMachine(a_TargetObject);
        return true;
    }

    /// <summary>
    /// Returns true in every case after the tutorial and type checks. Only a successful crisis
    /// summon moves the character to the end of the order.
    /// </summary>
    public bool SummonCrisisTargetCharacter(MultiBattleBaseController a_TargetObject)
    {
        if (isTutoroalMode)
        {
            return false;
        }

        MultiBattleCharacterController controller = a_TargetObject as MultiBattleCharacterController;
        if (controller == null)
        {
            return false;
        }
        if (controller.SummonCrisis())
        {
            SummonOrderToLast(controller.GetMyNo());
        }
        return true;
    }

    /// <summary>
    /// Returns the first alive number in order that is below its summon maximum and reports crunch.
    /// </summary>
    public MultiBattleBaseController SelectSummonCrunch()
    {
        if (isTutoroalMode)
        {
            return null;
        }

        foreach (int indexNo in m_summonOrder)
        {
            if (!controllerDict.ContainsKey(indexNo))
            {
                continue;
            }
            if (!controllerDict[indexNo].IsLessThanSummonMax())
            {
                continue;
            }
            if (controllerDict[indexNo].IsSummonCrunch())
            {
                return controllerDict[indexNo];
            }
        }
        return null;
    }

    /// <summary>
    /// Performs the crunch summon through SummonNormal and, like the crisis version, returns true
    /// whether or not it succeeded.
    /// </summary>
    public bool SummonCrunchTargetCharacter(MultiBattleBaseController a_TargetObject)
    {
        if (isTutoroalMode)
        {
            return false;
        }

        MultiBattleCharacterController controller = a_TargetObject as MultiBattleCharacterController;
        if (controller == null)
        {
            return false;
        }
        if (controller.SummonNormal())
        {
            SummonOrderToLast(controller.GetMyNo());
        }
        return true;
    }
}
