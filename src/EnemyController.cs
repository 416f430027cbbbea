/*
 * Runs one enemy-side battle character as a per-frame state machine keyed on integer status codes.
 * Most of its state and decisions live in a shared multiBattleCharacterController. Start waits
 * until a SinglePlayerInput component exists and then calls Init, which sets up grid helpers,
 * attack-effect locators and the AI, and registers this class's Run*, Damage* and Revive methods
 * as callbacks on that controller so the AI drives moves and attacks through them. DoUpdate
 * handles sight-based visibility and trail cancellation, then dispatches on currentStatus.
 * LateUpdate takes queued touch types once the route search has settled and starts running along
 * the found route. Damage comes either as per-hit calculation (DamageProc, DirectDamageProc) or as
 * a precomputed DamageInfoBean (ApplyDamage); at zero HP each path goes Die, then status 12
 * (WaitDead), then ProcDead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CielaSpike;

/// <summary>
/// 敵の親クラス
/// </summary>
public abstract class EnemyController : BaseController
{
    /// <summary>
    /// 追跡解除までの時間（プレイヤーがアイコンを離して追跡解除までの時間）
    /// </summary>
    const float CancelTrailTime = 3f;

    /// <summary>
    /// 追跡解除までの時間（プレイヤーがアイコンを離して追跡解除までの移動量）
    /// </summary>
    const float CancelTrailDistance = 3f;

    /// <summary>
    /// Chosen once in Init by ChoisePlayerCastlePoint from the spawn position for the enemy side;
    /// subclasses read it as the castle point to head for.
    /// </summary>
    protected Point playerCastlePosition;

    /// <summary>
    /// Child transform that self attack effects spawn at or attach to. When the model has neither
    /// locator node it stays null, and AttackEffectSelf and HideAttackEffectSelf then do nothing.
    /// </summary>
    private Transform m_attackEffectLocator;
    /// <summary>
    /// Result of IsAttackingPlayerSide from the previous UpdateBattleAlert call, kept so that an
    /// alert fires only on the frame the character moves from not attacking to attacking.
    /// </summary>
    private bool m_isAttacking;

    /// <summary>
    /// Like the properties below, this forwards to the same-named member on
    /// multiBattleCharacterController (or multiBattleBaseController), so values written here are
    /// exactly the ones that controller's own methods read and write.
    /// </summary>
    protected CharacterParameter myParameter
    {
        get { return multiBattleCharacterController.myParameter; }
        set { multiBattleCharacterController.myParameter = value; }
    }
    /// <summary>
    /// Idle period in frames. UpdateIdle runs the AI when waitTurnFrameCounter is a multiple of it,
    /// so it must be non-zero or the modulo throws DivideByZeroException.
    /// </summary>
    protected int waitTurnFrame
    {
        get { return multiBattleCharacterController.waitTurnFrame; }
        set { multiBattleCharacterController.waitTurnFrame = value; }
    }
    protected int waitTurnFrameCounter
    {
        get { return multiBattleCharacterController.waitTurnFrameCounter; }
        set { multiBattleCharacterController.waitTurnFrameCounter = value; }
    }
    /// <summary>
    /// Period in frames for re-checking the target's position while chasing in status 7 (see
    /// UpdateMove). Like waitTurnFrame, it is a modulo divisor and must not be zero.
    /// </summary>
    protected int searchTargetFrame
    {
        get { return multiBattleCharacterController.searchTargetFrame; }
        set { multiBattleCharacterController.searchTargetFrame = value; }
    }
    protected int searchTargetFrameCounter
    {
        get { return multiBattleCharacterController.searchTargetFrameCounter; }
        set { multiBattleCharacterController.searchTargetFrameCounter = value; }
    }

    /// <summary>
    /// Frames to stay in status 35 after a heart machine is destroyed;
    /// UpdateWaitDestructHeartMachine uses it as a modulo divisor together with
    /// waitDestructCounter.
    /// </summary>
    protected int waitDestructFrame
    {
        get { return multiBattleCharacterController.waitDestructFrame; }
        set { multiBattleCharacterController.waitDestructFrame = value; }
    }

    protected int waitDestructCounter
    {
        get { return multiBattleCharacterController.waitDestructCounter; }
        set { multiBattleCharacterController.waitDestructCounter = value; }
    }

    protected Action CommonSkillExpireProc
    {
        get { return multiBattleBaseController.CommonSkillExpireProc; }
        set { multiBattleBaseController.CommonSkillExpireProc = value; }
    }

    protected Action AddStatusIcon
    {
        get { return multiBattleBaseController.AddStatusIcon; }
        set { multiBattleBaseController.AddStatusIcon = value; }
    }

    /// <summary>
    /// AI object run by RunAction. While it is null, RunAction returns false and the idle and
    /// grid-change hooks do nothing.
    /// </summary>
    protected AIEnemyCharacter m_ai
    {
        get { return multiBattleCharacterController.m_ai; }
        set { multiBattleCharacterController.m_ai = value; }
    }
    /// <summary>
    /// Stay makes the attack and trail updates drop their target and go idle.
    /// OrderedBuildHeartMachine sets Building, and ReleaseOrderedBuildHeartMachine leaves Building.
    /// </summary>
    protected MultiBattleCharacterController.AIMode m_aiMode
    {
        get { return multiBattleCharacterController.m_aiMode; }
        set { multiBattleCharacterController.m_aiMode = value; }
    }
    /// <summary>
    /// Seconds spent trailing under the Time condition. CancelTrail adds deltaTime to it, and
    /// CancelTimeTrail puts it back to zero.
    /// </summary>
    private float cancelTrailTimer
    {
        get { return multiBattleCharacterController.cancelTrailTimer; }
        set { multiBattleCharacterController.cancelTrailTimer = value; }
    }
    /// <summary>
    /// Path length moved while trailing under the Distance condition, summed frame by frame in
    /// CancelTrail and cleared by CancelDistTrail.
    /// </summary>
    private float cancelTrailDistance
    {
        get { return multiBattleCharacterController.cancelTrailDistance; }
        set { multiBattleCharacterController.cancelTrailDistance = value; }
    }

    /// <summary> 追跡解除を判定するための開始位置 </summary>
    protected Vector3 trailStartPosition
    {
        // UpdateMove resets this to the current position on each frame before it moves.
        // CancelTrail's distance term is therefore the step moved since the previous frame, not
        // the distance from where the chase began.
        get { return multiBattleCharacterController.trailStartPosition; }
        set { multiBattleCharacterController.trailStartPosition = value; }
    }
    /// <summary>
    /// Picks which of the two branches in CancelTrail (Time or Distance) decides when a chase is
    /// given up.
    /// </summary>
    private MultiBattleCharacterController.CancelTrailCondition cancelTrailCondition
    {
        get { return multiBattleCharacterController.cancelTrailCondition; }
        set { multiBattleCharacterController.cancelTrailCondition = value; }
    }

    /// <summary>
    /// While true, the ChangeStatus override drops every status change, so the character stays
    /// frozen in whatever status it had when the flag was set.
    /// </summary>
    public bool IsPlayerGiveUp { get; set; }

    /// <summary>
    /// ゲーム中に出現する敵の生成、初期化
    /// </summary>
    protected void Init()
    {
        //managerを検索する
        InitManager();
        //パンドラゲージブースト率初期化
        InitPandoraRate();
        // アビリティ用効果割合初期化
        InitAbilityRate();
        //方向キューブ作成
        directionCube = MakeDirectionCube();
        //gridプロパティ
        gridConverter = stageManager.GetGridConverter();
        // The grid converter and grid map come from stageManager. Everything below that turns
        // positions into grid points depends on these two being set first.
        gridMap = stageManager.GetGridMap();
        //経路探索
        rooter = new Rooter();
        //移動先list初期化
        nodeList = new List<Node>();
        //ステータス(60:乾燥状態）
        currentStatus = 60;
        //現在地点取得
        lastTouchPosition = transform.position;
        // The three remembered positions all start at the spawn point, so the first trail distance
        // measured is zero.
        prevPlayerPosition = transform.position;
        trailStartPosition = transform.position;
        //ゴールポイント
        pGoal = gridConverter.ConvertGridPosition(lastTouchPosition);
        //力ーソール地点
        arrivalPosition = gridConverter.ConvertPosition(pGoal.x, pGoal.y);
        //グリッドポジションの初期化
        tempGridPosition = gridConverter.ConvertGridPosition(transform.position);
        //タッチ数の取得
        touchQueue = Queue.Synchronized(new Queue());

        //現在の画面を取得
        screenBattle = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
        //UnitManagerの作成
        indivUnitManager = enemyUnitManager.GetIndividualUnitManager(myNo);
        // Stores the individual unit manager for myNo on the controller as well, looked up through
        // the controller's own enemyUnitManager, so code on either side works on the same unit
        // list.
        multiBattleCharacterController.indivUnitManager = multiBattleCharacterController.enemyUnitManager.GetIndividualUnitManager(myNo);

        // Picks the player castle point from the spawn position for the enemy side.
        playerCastlePosition = ChoisePlayerCastlePoint(transform.position, GameSide.Enemy);

        //ChangeMaterialColorのセットアップ
        changeMaterialColor = this.GetComponent<ChangeMaterialColor>();
        // ChangeMaterialColor must be on the same GameObject; Setup is given this GameObject so
        // the colour changes (for example the damage rim colour) can find its renderers.
        changeMaterialColor.Setup(gameObject);

        // Applies the initial facing. It is a relative world-space rotation by rotateVector, not
        // an absolute one, so calling Init twice would turn the character twice.
        transform.Rotate(rotateVector, Space.World);

        animationPlayer.Play(AnimationType.Idle);

        // If the model has a weapon trail, it is switched off until StartAttackProc starts it.
        m_weaponTrail = WeaponTrail.GetWeaponTrail(transform);
        if (m_weaponTrail != null)
        {
            m_weaponTrail.Deactivate();
        }

        // Looks for the effect locator under reference/root/spine. It first tries wep_eff_01; if
        // the spine is missing, the locator is null.
        Transform rootTransform = transform.FindChild("reference/root/spine");
        if (rootTransform != null)
        {
            GameObject vfxNodeRef = Utility.FindGameObjectInChildren(rootTransform.gameObject, "wep_eff_01");
            m_attackEffectLocator = vfxNodeRef != null ? vfxNodeRef.transform : null;
        }
        else
        {
            m_attackEffectLocator = null;
        }
        WeaponData weaponData = GetMyWeapon().GetData();
        // Only for swords, and only when wep_eff_01 was not found under an existing spine,
        // swd_eff_01 is tried as a fallback locator.
        if (weaponData.WeaponType == WeaponType.Sword &&
            m_attackEffectLocator == null &&
            rootTransform != null)
        {
            GameObject vfxNodeRef = Utility.FindGameObjectInChildren(rootTransform.gameObject, "swd_eff_01");
            m_attackEffectLocator = vfxNodeRef != null ? vfxNodeRef.transform : null;
        }

        //set ai
        SetAI(myParameter.GetAIType(), myParameter.GetDefenseCharacterNo(), myParameter.GetPatrolGrids());
        // Every enemy starts in Normal mode once its AI has been built from the character
        // parameter's AI type, defence character number and patrol grids.
        m_aiMode = MultiBattleCharacterController.AIMode.Normal;

        //ポイズンダメージdelegateメソッドに追加
        base.PoisonDamageProc += PoisonDamageProc;

        // Binds the controller's callbacks to this instance's methods. Because the Run* methods
        // are virtual, the delegates call a subclass's overrides. Init must run only once, since
        // the += event subscriptions below would otherwise be added twice.
        multiBattleCharacterController.RunAttackTargetPlayerHeartMachine = RunAttackTargetPlayerHeartMachine;
        multiBattleCharacterController.RunAttackTargetPlayerCharacter = RunAttackTargetPlayerCharacter;
        multiBattleCharacterController.RunAttackTargetPlayerCastle = RunAttackTargetPlayerCastle;
        multiBattleCharacterController.RunMoveToCenterForStay = RunMoveToCenterForStay;
        multiBattleCharacterController.RunMoveToTargetPlayerHeartMachine = RunMoveToTargetPlayerHeartMachine;
        multiBattleCharacterController.RunMoveToTargetPlayerCharacter = RunMoveToTargetPlayerCharacter;
        multiBattleCharacterController.RunMoveToTargetPlayerCastle = RunMoveToTargetPlayerCastle;
        multiBattleCharacterController.RunMoveToTargetStartGrid = RunMoveToTargetStartGrid;
        multiBattleCharacterController.RunMoveToTargetPatrolPoint = RunMoveToTargetPatrolPoint;
        multiBattleCharacterController.RunBuildTargetHeart = RunBuildTargetHeart;
        multiBattleCharacterController.RunMoveToTargetCharacterForDefence = RunMoveToTargetCharacterForDefence;
        multiBattleCharacterController.RunMoveToTargetHeart = RunMoveToTargetHeart;
        multiBattleCharacterController.Revive = Revive;
        multiBattleCharacterController.RunSummon = RunSummon;
        multiBattleCharacterController.DamagePlayerCastle = DamagePlayerCastle;
        multiBattleCharacterController.DamagePlayerHeartMachine = DamagePlayerHeartMachine;
        multiBattleCharacterController.ApplyDamage = ApplyDamage;
        // Skill animation events are routed to the virtual DoOpenSkillEvent and DoSkillDamage*
        // handlers below.
        OpenSkillEvent += DoOpenSkillEvent;
        SkillDamageEvent01 += DoSkillDamageEvent01;
        SkillDamageEvent02 += DoSkillDamageEnvet02;
        SkillDamageEvent03 += DoSkillDamageEvent03;
        DoSkill009CameraWork += DoSkill009CameraWorkProc;
    }

    /// <summary>
    /// モードに応じて使用する経路を探索するメソッドを実行
    /// </summary>
    /// <param name="currentGrid">開始するグリッド座標</param>
    /// <param name="goal">目的地無いしはターゲットのいるグリッド座標</param>
    /// <param name="touchType">タッチの種類を表すパラメータ（シングルで探索）</param>
    protected void StartSearchEnemyRoute(Point currentGrid, Point goal, TouchType touchType)
    {
        // Nothing happens unless isEnableNsRoute is set. Both branches search with
        // TouchType.Single and without ignoring players, whatever touchType the caller passed.
        if (isEnableNsRoute)
        {
            //非同期
            if (isEnableAsyncSearch)
            {
                StartSearchEnemyNsRouteAsync(currentGrid, goal, TouchType.Single, false);
            }
            //同期
            else
            {
                StartSearchEnemyNsRouteSync(currentGrid, goal, TouchType.Single, false);
            }
        }
    }

    /// <summary>
    /// モードに応じて使用する経路を探索するメソッドを実行
    /// </summary>
    /// <param name="start">開始するグリッド座標</param>
    /// <param name="goal">目的地無いしはターゲットのいるグリッド座標</param>
    /// <param name="touchType">タッチの種類を表すパラメータ</param>
    protected void SearchEnemyRoute(Point start, Point goal, TouchType touchType)
    {
        // Unlike StartSearchEnemyRoute, this has no synchronous branch: when async search is off,
        // it does nothing.
        if (isEnableNsRoute)
        {
            if (isEnableAsyncSearch)
            {
                SearchEnemyNsRouteAsync(start, goal, touchType);
            }
        }
    }

    protected void SearchEnemyNsRouteAsync(Point start, Point goal, TouchType type)
    {
        // Reads the simple map's direction at the goal cell. A search starts only when that cell
        // has a direction other than None and pGoal is not the character's current grid position;
        // in every other case the call is dropped silently.
        var aiDir = gridMap.GetSimpleMap().GetDirection(gridMap.GetSimpleMap().GetIndex(goal.x, goal.y));
        if (aiDir != nsRouteSearch.Direction.None && pGoal != myParameter.GetGridPosition())
        {
            StartSearchEnemyNsRouteAsync(start, goal, type, false);
        }
    }

    /// <summary>
    /// ナビシステムを使用して同期状態で最短距離としての経路を探索し、プランナーに渡すメソッド
    /// </summary>
    /// <param name="start">開始地点のグリッド座標</param>
    /// <param name="goal">目的地無いしはターゲットのグリッド座標</param>
    /// <param name="type">タッチタイプを意味するパラメータ</param>
    protected void StartSearchEnemyNsRouteSync(Point start, Point goal, TouchType type, bool ignorePlayer = false)
    {
        // The synchronous search is done entirely by the controller, including its use of
        // ignorePlayer.
        multiBattleCharacterController.StartSearchEnemyNsRouteSync(start, goal, type, ignorePlayer);
    }

    /// <summary>
    /// ナビシステムを使用して非同期状態で最短距離としての経路を探索し、プランナーに渡すメソッド
    /// </summary>
    /// <param name="start">開始地点のグリッド座標</param>
    /// <param name="goal">目的地無いしはターゲットのグリッド座標</param>
    /// <param name="type">タッチタイプを意味するパラメータ</param>
    protected void StartSearchEnemyNsRouteAsync(Point start, Point goal, TouchType type, bool ignorePlayer = false)
    {
        // Unless ignorePlayer is set, pGoal is moved to the nearest grid from GetNearestEnemyGrid
        // for this start and goal, if there is one. Next, the touch type is queued for LateUpdate,
        // the route search runs on a worker thread through CielaSpike's StartCoroutineAsync, and
        // isSearchingRoot is set. DoUpdate clears that flag after searchWaitFrame frames: with the
        // counter restarting at 1 and searchWaitFrame 5, it clears on the fifth frame. Only after
        // that does LateUpdate dequeue the touch type and start moving.
        if (!ignorePlayer)
        {
            var nearestEnemy = GetNearestEnemyGrid(start.x, start.y, goal.x, goal.y);
            if (nearestEnemy != null)
            {
                pGoal = nearestEnemy.Value;
            }
        }

        //touchListにtypeを格納
        touchQueue.Enqueue(type);

        //敵側のキャラグリッドリストの取得
        var charaPointList = GetCharacterPointListFromEnemySide(true);
        //ナビシステムを使用して最短経路を探索するメソッドをスレッド上で実行
        this.StartCoroutineAsync(SearchNsRouteAsync(start, goal, charaPointList));
        //経路検索中をオン
        isSearchingRoot = true;
    }

    /// <summary>
    /// デバッグ用パンドラ発生確率を考慮したダメージ計算(通常)
    /// </summary>
    /// <returns>The damage.</returns>
    /// <param name="attackType">Attack type.</param>
    /// <param name="attack">Attack.</param>
    /// <param name="fromNo">From no.(攻撃ダメージを与えた敵方キャラのno)</param>
    /// <param name="fromParentNo">アタックダメージを与えた味方キャラのno</param>
    /// <param name="attackLevelBonusRate">レベルボーナス</param>
    /// <param name="attackSkillRate">スキルダメージ値</param>
    /// <param name="attackAbilityRate">アビリティ用補正値</param>
    /// <param name="specialAttackRate">特攻ダメージ値</param>
    /// <param name="attackUnitCompRate">ユニットの攻守補正値</param>
    /// <param name="attackPandoraRate">地形攻撃補正値（回避率が攻守補正値に統合されるため1.0固定）</param>
    /// <param name="attackFromSize">Attack from size.</param>
    public bool Damage(WeaponParameter.AttackType attackType, int attack, int fromNo, int fromParentNo, float attackLevelBonusRate, float attackSkillRate, float attackAbilityRate, float specialAttackRate, float attackUnitCompRate, float attackPandoraRate, params UnitData.SIZE[] attackFromSize)
    {
        // Single-hit overload: the same as the multi-hit version with attackNum set to 1.
        return Damage(attackType, attack, 1, fromNo, fromParentNo, attackLevelBonusRate, attackSkillRate, attackAbilityRate, specialAttackRate, attackUnitCompRate, attackPandoraRate, attackFromSize);
    }

    /// <summary>
    /// デバッグ用パンドラ発生確率を考慮したダメージ計算
    /// </summary>
    /// <returns>The damage.</returns>
    /// <param name="attackType">Attack type.</param>
    /// <param name="attack">Attack.</param>
    /// <param name="attackNum">Attack num.</param>
    /// <param name="fromNo">From no.(攻撃ダメージを与えた敵方キャラのno)</param>
    public bool Damage(WeaponParameter.AttackType attackType, int attack, int attackNum, int fromNo, int fromParentNo, float attackLevelBonusRate, float attackSkillRate, float attackAbilityRate, float specialAttackRate, float attackUnitCompRate, float attackPandoraRate, params UnitData.SIZE[] attackFromSize)
    {
        // All damage calculation and HP changes happen in DamageProc; the return value is true
        // only when this hit sequence killed the character.
        return DamageProc(attackType, attack, attackNum, fromNo, fromParentNo, attackLevelBonusRate, attackSkillRate, attackAbilityRate, specialAttackRate, attackUnitCompRate, attackPandoraRate, attackFromSize);
    }

    /// <summary>
    /// デバッグ用直接ダメージ計算
    /// </summary>
    /// <returns>The damage.</returns>
    /// <param name="damage">Damage.</param>
    public bool DirectDamage(int damage, int fromNo)
    {
        // Bypasses the unit manager and defence completely; see DirectDamageProc.
        return DirectDamageProc(damage, fromNo);
    }

    public void SetCharacterParameter(CharacterParameter param)
    {
        multiBattleCharacterController.SetCharacterParameter(param);
    }

    protected void ProcDeadUI(bool isDead)
    {
        // HP bars are indexed from zero, while enemy numbers start at 1. The bar is shown only for
        // a living, visible enemy.
        int index = myNo - 1;
        screenBattle.SetEnemyHpBerActive(index, !isDead && !this.isHidden);
    }

    public void ProcDamageUI()
    {
        int index = myNo - 1;
        // The casts give a float ratio instead of integer division: 30 current over 120 max gives
        // 0.25, where integer division would give 0.
        float per = (float)myParameter.GetCurrentHp() / (float)myParameter.GetMaxHp();
        screenBattle.SetEnemyHpBerFillAmount(index, per);
    }

    protected void ProcDamageUI(float per)
    {
        // Sets the fill amount as given, without reading HP. Die passes 0, and DoRevive passes
        // 100.
        int index = myNo - 1;
        screenBattle.SetEnemyHpBerFillAmount(index, per);
    }

    /// <summary>
    /// 攻撃エフェクトIDをゲットする
    /// </summary>
    /// <returns>The damage effect.</returns>
    /// <param name="a_kind">A kind.</param>
    private string GetDamageEffect(int a_kind)
    {
        // Returns an empty string when the weapon, its data or the effect entry is missing. With
        // AtkEffects of length 2, a_kind 2 gives an empty string and a_kind 1 gives the second
        // entry.
        WeaponParameter weaponParam = enemyManager.GetEnemyWeapon(myNo);
        if (weaponParam == null) return string.Empty;

        WeaponData weaponData = weaponParam.GetData();
        if (weaponData == null) return string.Empty;

        if ((weaponData.AtkEffects != null)
         && (weaponData.AtkEffects.Length > a_kind))
        {
            return weaponData.AtkEffects[a_kind];
        }

        return string.Empty;
    }


    /// <summary>
    /// 攻撃SE IDをゲットする
    /// </summary>
    /// <returns>The damage sound.</returns>
    /// <param name="a_kind">A kind.</param>
    private string GetDamageSound(int a_kind)
    {
        // Same lookup as GetDamageEffect, but over the weapon's AtkSounds array.
        WeaponParameter weaponParam = enemyManager.GetEnemyWeapon(myNo);
        if (weaponParam == null) return string.Empty;

        WeaponData weaponData = weaponParam.GetData();
        if (weaponData == null) return string.Empty;

        if ((weaponData.AtkSounds != null)
         && (weaponData.AtkSounds.Length > a_kind))
        {
            return weaponData.AtkSounds[a_kind];
        }

        return string.Empty;
    }

    /// <summary>
	/// 自分のエフェクトを出す
	/// </summary>
    private void AttackEffectSelf()
    {
        // Spawns the weapon's self effect only when a locator was found and SelfEffectId is not
        // empty. In every branch, nothing is spawned while the character is hidden by the sight
        // limit.
        WeaponParameter weaponParam = enemyManager.GetEnemyWeapon(myNo);
        if (weaponParam == null) return;

        WeaponData weaponData = weaponParam.GetData();
        if (weaponData == null) return;

        if ((m_attackEffectLocator != null) && (weaponData.SelfEffectId != string.Empty))
        {
            switch (weaponData.WeaponType)
            {
            case WeaponType.Wand:   // 発射位置が武器と異なる武器は以下を有効にし必要最低限の数値を設定すること
                // Wand effects start at the character's position, not at the locator. The
                // direction is forward with its vertical part removed, and the offset is the
                // configured offset plus that flat forward times the ratio. Forward (0.6, 0.8, 0)
                // with ratio 2 gives flatForward (0.6, 0, 0) and an added (1.2, 0, 0).
                Vector3 flatForward              = new Vector3(transform.forward.x, 0.0f, transform.forward.z);
                Vector3 newCharaWandEffOffset    = flatForward * charaWandEffectForwardRatio;
                Vector3 effectPositionOffset     = charaWandEffectPositionOffset + newCharaWandEffOffset;
                if (!isHidden) { effectManager.StartEffectToForward(weaponData.SelfEffectId, transform.position, flatForward, effectPositionOffset, Vector3.zero, false); }
                break;
            case WeaponType.Bow:
            case WeaponType.Gun:
                // Bow and gun effects are placed once at the locator's world position and
                // rotation, without being parented, so they do not follow later movement.
                if (!isHidden) { effectManager.SimpleStartEffect(weaponData.SelfEffectId, m_attackEffectLocator.position, m_attackEffectLocator.rotation); }
                break;
            default:
                // For all other weapon types, the effect is parented to the locator with no
                // offset, so it follows the weapon through the swing.
                if (!isHidden) { effectManager.StartEffectChild(weaponData.SelfEffectId, Vector3.zero, Quaternion.Euler(new Vector3(0f, 0f, 0f)), m_attackEffectLocator); }
                break;
            }
        }
    }
    /// <summary>
    /// 自分のエフェクトを消す
    /// </summary>
    protected void HideAttackEffectSelf()
    {
        // Uses the same locator and SelfEffectId checks as AttackEffectSelf, so it only tries to
        // stop an effect that could have been started.
        WeaponParameter weaponParam = GetMyWeapon();
        if (weaponParam == null) return;

        WeaponData weaponData = weaponParam.GetData();
        if (weaponData == null) return;

        if ((m_attackEffectLocator != null) && (weaponData.SelfEffectId != string.Empty))
        {
            effectManager.StopEffect(weaponData.SelfEffectId);
        }
    }

    /// <summary>
    /// Sets commonFlagStartPlaySwingSe, which lets ShowAttackEffect spawn the self effect.
    /// ChangeStateCommonProc clears the flag when the status leaves the attacking statuses.
    /// </summary>
    protected override void StartAttackProc()
    {
        //武器エフェクトの処理
        StartTrail();
        commonFlagStartPlaySwingSe = true;

        // The voice event is chosen from the model id and the attack animation currently playing,
        // so different attack animations can have different voices.
        string voiceEvent = SoundNames.Instance.GetEnemyBattleVoiceEventName(myParameter.GetModelId(), SoundNames.BattleVoiceType.Attack, animationPlayer.GetCurrentAttackAnimNo(), 1);
        PlayVoice(voiceEvent);

        PlaySe(GetSwingSEEventName());
    }

    protected override void ShowDamageEffect(int current, int a_kind)
    {
        // The hit effect is placed on the target, chosen by the current attack status: 25/26 for a
        // player character, 41/42 for the player castle, 32/33 for a player heart machine. In any
        // other status, only the hit sound at the end plays.
        switch (currentStatus)
        {
        case 25:
        case 26:
            // ダメージを与えているキャラクターにエフェクトを発生させるので本編とは逆になっています
            PlayerController player = playerManager.GetPlayerController(myParameter.GetTargetPlayerNo());
            // The effect is skipped when the targeted player no longer exists or is dead.
            if (player != null && !player.isDead())
            {
                player.DamageEffectRandom(GetDamageEffect(a_kind));    // キャラクタのエフェクト
            }
            break;

        case 41:
        case 42:
            // ダメージを与えているキャラクターにエフェクトを発生させるので本編とは逆になっています
            CastleController attackTarget = castleManager.GetCastleController(BattleSide.Player);
            AttackCastleEffect(BattleSide.Player, GetDamageEffect(a_kind));    // 基地のエフェクト
            attackTarget.PlaySe("Play_se_0717");
            break;

        case 32:
        case 33:
            // ダメージを与えているキャラクターにエフェクトを発生させるので本編とは逆になっています
            HeartMachineController targetMachine = playerHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartNo());
            // The heart-machine effects and sound are skipped when no controller exists for the
            // targeted heart number.
            if (targetMachine != null)
            {
                effectManager.StartEffect("eff_1101_0", targetMachine.transform.position, true);
                effectManager.StartEffect(GetDamageEffect(a_kind), targetMachine.transform.position, true);   // 施設にヒットエフェクト
                targetMachine.PlaySe("Play_se_0720");
            }
            break;
        }

        // キャラクターにヒットしている時のSE再生
        string sound = SoundNames.Instance.GetHitSEEventName(myParameter.GetModelId(), animationPlayer.GetCurrentAttackAnimNo(), ForceGetMyWeapon().GetWeaponType());
        PlaySe(sound);
    }

    protected override void ShowAttackEffect(string e)
    {
        // The self effect is shown only after StartAttackProc has set the swing flag, which ties
        // it to an attack this character actually started.
        if (commonFlagStartPlaySwingSe)
        {
            //プレイヤーの当たり判定のエフェクトを表示
            AttackEffectSelf();
        }
    }

    /// <summary>
    /// 状態変化時に行う処理を行う。
    /// </summary>
    protected void ChangeStateCommonProc()
    {
        // Two cleanups, only one of which runs per call. Leaving status 24 (building a heart)
        // before the machine is complete cancels the build and shows the weapon again. Otherwise,
        // moving from an enemy-side attacking status to a non-attacking one stops sounds and the
        // self effect. If both apply in the same frame, the attack cleanup waits for the next
        // call.
        if (currentStatus != 24 &&
            commonFlagStartBuilding &&
            !isCompletedBuildHeartMachine)
        {
            commonFlagStartBuilding = false;
            CancelBuildHeartMachine();
            SwitchShowWeapon(true, GameSide.Enemy);
        }
        else if (BaseStatus.IsAttackingEnemySide(tempCurrentStatus) && !BaseStatus.IsAttackingEnemySide(currentStatus)
            && commonFlagStartPlaySwingSe)
        {
            commonFlagStartPlaySwingSe = false;
            StopSound();
            HideAttackEffectSelf();
        }
    }

    /// <summary>
    /// ハートマシンの建設をキャンセルするメソッド
    /// </summary>
    protected virtual void CancelBuildHeartMachine()
    {
        // Subclasses can override how a cancelled build is handled; the default only pauses it.
        PauseBuildHeartMachine();
    }

    protected void PauseBuildHeartMachine()
    {
        // The controller pauses the build before the local building effect is removed.
        multiBattleCharacterController.PauseBuildHeartMachine();

        StopPlayerBuildingEffect();
    }

    protected void StopPlayerBuildingEffect()
    {
        // A building-effect index of -1 means no building effect is running; DoUpdate and
        // UpdateBuilding check for that value before starting or stopping one.
        effectManager.StopEffect(BuildEffect, myParameter.GetBuildingEffectIndex());
        myParameter.SetBuildingEffectIndex(-1);
    }

    /// <summary>
    /// 撤退ポイントに達した時のアニメーションを再生するメソッド
    /// </summary>
    public bool PlayGiveUpAnimation()
    {
        // The first call enters status 46, cross-fades to Lose1 and returns false. Later calls
        // return false while either lose animation plays; once both have stopped, the call starts
        // Lose2 and returns true. While IsPlayerGiveUp is set, the status change is dropped, so
        // every call replays the Lose1 cross-fade.
        if (currentStatus != 46)
        {
            ChangeStatus(46);
            animationPlayer.CrossFade(AnimationType.Lose1, 0.5f, 0.8f);
            return false;
        }
        else
        {
            if (!animationPlayer.IsPlaying(AnimationType.Lose1) && !animationPlayer.IsPlaying(AnimationType.Lose2))
            {
                animationPlayer.CrossFade(AnimationType.Lose2, 0.3f, 0.5f);
                return true;
            }
        }
        return false;
    }
    public void PlayWinAnimation()
    {
        //自軍勝利アニメーション
        ChangeStatus(46);
        // The win pose reuses status 46 with the Idle animation, so IsPlayGiveUpAnimationRun is
        // also true after this call.
        animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
    }
    /// <summary>
    /// 撤退ポイントに達した時のアニメーションを再生するメソッドが実行されているかを判定するメソッド
    /// </summary>
    public bool IsPlayGiveUpAnimationRun()
    {
        // True only while the status is 46, which both PlayGiveUpAnimation and PlayWinAnimation
        // set.
        if (currentStatus != 46)
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// 各グリッド座標と当該キャラクター間の距離を含んだリストを作成するメソッド
    /// </summary>
    /// <returns></returns>
    private Dictionary<int, float> MakeDistanceList(Vector2 a_position, IEnumerable<KeyValuePair<int, Point>> a_pointList, out float o_maxDistance, out float o_distanceRange)
    {
        // The controller builds the distance list and fills both out values.
        return multiBattleCharacterController.MakeDistanceList(a_position, a_pointList, out o_maxDistance, out o_distanceRange);
    }

    public void SetAI(BaseParameter.AIType a_type, int a_charaId, List<Point> a_grids)
    {
        multiBattleCharacterController.SetAI(a_type, a_charaId, a_grids);
    }

    /// <summary>
    /// 指定したグリッド座標まで移動を行うメソッド
    /// </summary>
    /// <param name="a_toPosition"></param>
    /// <param name="a_isSync"></param>
    public void DoMoveToTarget(Point a_toPosition, bool a_isSync)
    {
        //位置情報の取得と更新
        var current = gridConverter.ConvertGridPosition(transform.position);
        // UpdateStartAndGoalPosition sets pStart and pGoal from the current grid and the requested
        // point. The async path starts a search only if SearchEnemyNsRouteAsync's direction and
        // goal checks pass.
        UpdateStartAndGoalPosition(current, a_toPosition);

        if (a_isSync)
        {
            StartSearchEnemyNsRouteSync(pStart, pGoal, TouchType.Single);
        }
        else
        {
            SearchEnemyRoute(pStart, pGoal, TouchType.Single);
        }
    }

    public bool IsIdle()
    {
        return multiBattleCharacterController.IsIdle();
    }

    public bool IsIdleOrMoving()
    {
        return multiBattleCharacterController.IsIdleOrMoving();
    }

    private bool MoveToCenterForStay(Point a_current)
    {
        return multiBattleCharacterController.MoveToCenterForStay(a_current);
    }

    /// <summary>
    /// AI hook bound in Init. Subclasses can override it to change how a character returns to its
    /// stay position.
    /// </summary>
    protected virtual void RunMoveToCenterForStay()
    {
        this.DoMoveToCenterForStay();
    }

    public void DoMoveToCenterForStay()
    {
        multiBattleCharacterController.DoMoveToCenterForStay();
    }

    private IEnumerable<KeyValuePair<int, Point>> GetHeartPointList(BattleSide a_side)
    {
        return multiBattleCharacterController.GetHeartPointList(a_side);
    }

    /// <summary>
    /// Every movement hook in this class uses a synchronous search, so the route is ready before
    /// the AI's next decision.
    /// </summary>
    protected virtual void RunMoveToTargetPlayerHeartMachine(Point a_toPosition)
    {
        this.DoMoveToTarget(a_toPosition, true);
    }

    protected virtual void RunAttackTargetPlayerHeartMachine(int a_heartNo)
    {
        this.DoAttackTargetPlayerHeartMachine(a_heartNo);
    }

    public void DoAttackTargetPlayerHeartMachine(int a_heartNo)
    {
        // The heart-facility alert is raised only in multiplayer PvP; the attack itself is started
        // by the controller either way.
        if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
        {
            sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.HeartFacilityHasBeenAttack);
        }
        multiBattleCharacterController.DoAttackTargetPlayerHeartMachine(a_heartNo);
    }

    protected virtual void RunMoveToTargetPlayerCharacter(int a_playerNo, Point a_toPosition)
    {
        this.DoMoveToTargetPlayerCharacter(a_playerNo, a_toPosition, true);
    }

    /// <summary>
    /// If the character already stands on the target cell, it goes idle (status 1) and returns
    /// false. Otherwise it enters status 37 and stores the player number and trail point.
    /// LateUpdate turns 37 into the chase status 7 once a route exists and a Single touch type has
    /// been queued.
    /// </summary>
    public bool DoMoveToTargetPlayerCharacter(int a_playerNo, Point a_toPosition, bool a_isSync)
    {
        var current = gridConverter.ConvertGridPosition(transform.position);

        // already arrived
        if (current == a_toPosition)
        {
            ChangeStatus(1);
            return false;
        }

        ChangeStatus(37);
        myParameter.SetTargetPlayerNo(a_playerNo);
        myParameter.SetTrailTargetPoint(a_toPosition);

        UpdateStartAndGoalPosition(current, a_toPosition);

        if (a_isSync)
        {
            StartSearchEnemyNsRouteSync(pStart, pGoal, TouchType.Single);
        }
        else
        {
            SearchEnemyRoute(pStart, pGoal, TouchType.Single);
        }

        return true;
    }

    protected virtual void RunAttackTargetPlayerCharacter(int a_playerNo)
    {
        this.DoAttackTargetPlayerCharacter(a_playerNo);
    }

    public void DoAttackTargetPlayerCharacter(int a_playerNo)
    {
        multiBattleCharacterController.DoAttackTargetPlayerCharacter(a_playerNo);
    }

    protected virtual void RunMoveToTargetPlayerCastle(Point a_toPosition)
    {
        this.DoMoveToTarget(a_toPosition, true);
    }

    protected virtual void RunAttackTargetPlayerCastle()
    {
        this.DoAttackTargetPlayerCastle();
    }

    public void DoAttackTargetPlayerCastle()
    {
        if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
        {
            sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.CastleHasBeenAttack);
        }
        multiBattleCharacterController.DoAttackTargetPlayerCastle();
    }

    /// <summary>
    /// In Stay mode, the build reservation is dropped and the mode stays Stay; in any other mode,
    /// the character switches to Building.
    /// </summary>
    public void OrderedBuildHeartMachine(MultiBattleBaseController a_targetObject)
    {
        if (m_aiMode == MultiBattleCharacterController.AIMode.Stay)
        {
            // 滞在状態なら予約を解除するだけ
            this.enemyManager.RemoveBuildReservedHeart(this.multiBattleCharacterController);
            return;
        }

        this.SwitchMode(MultiBattleCharacterController.AIMode.Building);
    }

    public void ReleaseOrderedBuildHeartMachine()
    {
        // Does something only in Building mode: it drops the reservation and lets enemyManager
        // choose the next mode. DeathProcess calls this for every death, so a dead builder gives
        // up its reservation.
        if (m_aiMode == MultiBattleCharacterController.AIMode.Building)
        {
            this.enemyManager.RemoveBuildReservedHeart(this.multiBattleCharacterController);
            this.SwitchMode(this.enemyManager.GetAppropriateMode(this.multiBattleCharacterController));
        }
    }
    protected virtual void RunMoveToTargetHeart(Point a_toPosition)
    {
        this.DoMoveToTarget(a_toPosition, true);
    }

    protected virtual void RunBuildTargetHeart(Point a_haertGrid)
    {
        // AI-driven builds always pass isFree false.
        this.DoBuildTargetHeart(a_haertGrid, false);
    }

    public bool DoBuildTargetHeart(Point a_haertGrid, bool isFree)
    {
        // Builds from the current world position and grid. Only a successful build releases the
        // reservation, which leaves Building mode so the AI picks a new target; a failed build
        // keeps the character in Building.
        bool result = BuildOrResumeHeartMachineProc(transform.position, gridConverter.ConvertGridPosition(transform.position), a_haertGrid, GameSide.Enemy, isFree);
        
        if (!result)
        {
            return false;
        }
        // ハート建設に成功した場合は、SearchTargetを強制的に実行させるため、予約のみIdleに移行
        this.ReleaseOrderedBuildHeartMachine();
        return true;
    }

    protected virtual void RunMoveToTargetPatrolPoint(Point a_toPosition)
    {
        this.DoMoveToTarget(a_toPosition, true);
    }

    protected virtual void RunMoveToTargetStartGrid(Point a_toPosition)
    {
        this.DoMoveToTarget(a_toPosition, true);
    }

    protected virtual void RunMoveToTargetCharacterForDefence(Point a_toPosition)
    {
        this.DoMoveToTarget(a_toPosition, true);
    }

    public bool ChangeAI(ThinkingEnemyCharacter a_thinking)
    {
        return multiBattleCharacterController.ChangeAI(a_thinking);
    }

    public bool RestoreAI()
    {
        return multiBattleCharacterController.RestoreAI();
    }

    public void SwitchMode(MultiBattleCharacterController.AIMode a_mode)
    {
        multiBattleCharacterController.SwitchMode(a_mode);
    }

    /// <summary>
    /// Polls once per frame until a SinglePlayerInput component is present, so Init runs on the
    /// first frame it exists, which can be later than Start.
    /// </summary>
    private IEnumerator Start()
    {
        playerInput = this.GetComponent<SinglePlayerInput>();

        while (playerInput == null)
        {
            playerInput = this.GetComponent<SinglePlayerInput>();
            yield return 0;
        }
        DoStart();
        yield return null;
    }

    protected virtual void DoStart()
    {
        // Subclasses extend startup by overriding DoStart and calling or replacing Init.
        Init();
    }

    protected override void DoUpdate(float deltaTime)
    {
        //視界制限
        if (sceneBattle != null && sceneBattle.isSight)
        {
            // With the sight limit on, the character is hidden when its grid is outside the
            // player's sight. Only a change in visibility updates the renderers, the HP bar and
            // the building effect: a visible character in status 24 gets a building effect if it
            // has none, and any other change stops a running one.
            bool tmp = isHidden;
            if (gridConverter == null)
            {
                // The grid converter is fetched here if Init has not assigned it yet.
                gridConverter = stageManager.GetGridConverter();
            }
            isHidden = !sceneBattle.IsInSight(gridConverter.GetGridPosition(transform.position));
            if (isHidden != tmp)
            {
                SetVisible(!isHidden);
                screenBattle.SetEnemyHpBerActive(myNo - 1, !isHidden);
                if (currentStatus == 24 && !isHidden)
                {
                    if (myParameter.GetBuildingEffectIndex() == -1)
                    {
                        int effectIndex = effectManager.StartEffect(BuildEffect, transform, false);
                        baseParam.SetBuildingEffectIndex(effectIndex);
                    }
                }
                else
                {
                    if (myParameter.GetBuildingEffectIndex() != -1)
                    {
                        effectManager.StopEffect(BuildEffect, myParameter.GetBuildingEffectIndex());
                        myParameter.SetBuildingEffectIndex(-1);
                    }
                }
            }
        }

        // Trail cancellation and the status-change cleanup run before this frame's status handler,
        // so a chase given up now or an attack ended last frame is dealt with first.
        CancelTrail(deltaTime);
        ChangeStateCommonProc();

        //playerのタッチ判定を取得する
        bool isTouched = playerInput != null && playerInput.IsTouched();
        // 入力を取得する(今回はシングルタップしか取らない)
        TouchType touchType = playerInput != null ? playerInput.GetTouchType() : TouchType.None;
        // AIが自動で移動するのでユーザーの移動指示は無効とする
        isTouched = false;

        //playerがタッチしている場合で経路探索が停止中である場合
        if (isTouched && !isSearchingRoot)
        {
            //攻撃中にタッチ失敗を防ぐ
            if (currentStatus == 4 && touchType == TouchType.Single)
            {
                // Status 4 with a single tap only logs instead of moving.
                BattleConsole.Log("攻撃中のため移動操作は無効", true);
            }
            else
            {
                //位置情報の取得と更新
                UpdateStartAndGoalPosition((Vector2)playerInput.GetInput());

                //移動先の探索メソッドを実行
                StartSearchEnemyNsRouteSync(pStart, pGoal, touchType);
            }
        }

        //状態遷移
        switch (currentStatus)
        {
        // 60 is the status Init sets; no handler runs for it here.
        case 60:
            break;
        case 1:
            //待機
            this.UpdateIdle();
            break;
        case 14:
            //移動先を通過した場合は現在地に戻るまで後退する
            this.UpdateGoBackward(deltaTime);
            break;
        case 2:
        case 3:
            //移動先まで移動し、Idle状態になるまで次の地点を算出しない
            this.UpdateMove(deltaTime);
            break;
        // Status 7 is the chase movement; UpdateMove is told it is trailing, so it re-targets
        // instead of running the AI.
        case 7:
            this.UpdateMove(deltaTime, true);
            break;
        case 25:
            //敵キャラに攻撃しに行く
            this.UpdateAttackPlayer();
            break;
        case 26:
            // 敵キャラを攻撃する
            this.UpdateWaitAttackPlayer();
            break;
        case 32:
            //ハートマシンに攻撃しに行く
            this.UpdateAttackPlayerHeartMachine();
            break;
        case 33:
            // ハートマシンを攻撃する
            this.UpdateWaitAttackPlayerHeartMachine();
            break;
        // Status 35 is the pause after a heart machine is destroyed.
        case 35:
            this.UpdateWaitDestructHeartMachine();
            break;
        case 41:
            //基地に攻撃しに行く
            this.UpdateAttackPlayerCastle();
            break;
        case 42:
            //基地を攻撃する
            this.UpdateWaitAttackPlayerCastle();
            break;
        // Statuses 27 and 34 wait for the attack animation and then go idle; 43 waits the same way
        // but ends in 19, the victory status.
        case 27:
        case 34:
            //攻撃アニメーションが終了するまで待つ
            this.UpdateWaitFinishAttack();
            break;
        case 43:
            //ハートマシンシールド突破!! & 基地破壊!! -> 勝利ポーズのために待つ
            this.UpdateWaitFinishAttack(true);
            break;
        case 24:
            //ハートを生成中
            this.UpdateBuilding();
            break;
        case 20:
            this.UpdateTrailSearch();
            break;
        case 12:
            this.UpdateWaitDead();
            break;
        case 6:
            this.UpdateDead();
            break;
        case 50:
            this.UpdateOpenSkill();
            break;
        // Status 31 has no per-frame handler here. Status 37 waits for LateUpdate to start the
        // chase once the route is found.
        case 31:
            break;
        case 37:
            break;
        case 19:
            // 勝利アニメーションなので何もしない
            break;
        // All five of these statuses mean returning to the stay-center position.
        case 30:
        case 39:
        case 40:
        case 53:
        case 15:
            // 中央に戻る
            this.UpdateMoveToCenter(deltaTime);
            break;
        }

        //経路検索中の場合
        if (isSearchingRoot)
        {
            //指定カウンタが一定カウント分経過したら
            if (searchRootFrameCount % searchWaitFrame == 0)
            {
                //カウントをリセット
                searchRootFrameCount = 1;
                //探索完了とする
                isSearchingRoot = false;
            }
            else
            {
                //1より大きい整数
                searchRootFrameCount++;
            }
        }
        // 攻撃がキャンセルされた場合は武器トレイルを消す
        if (!animationPlayer.IsPlaying(AnimationType.Attack) &&
            m_weaponTrail != null && m_weaponTrail.IsActive())
        {
            // An attack animation that stopped early leaves the weapon trail on, so it is faded
            // out over 0.5 here.
            EndTrail(0.5f);
        }

        // Alerts are evaluated after the status switch, so they see this frame's final status.
        this.UpdateBattleAlert();
    }

    private void CancelTrail(float deltaTime)
    {
        // Applies only in trailing statuses, and never to CharacterAttacker AI. Time adds
        // deltaTime until 3 seconds; Distance adds the step moved since UpdateMove's last reset of
        // trailStartPosition. At 0.5 units per frame, the sum reaches 3 after six frames, and the
        // cancel happens on the following call.
        if (BaseStatus.IsTrailing(currentStatus))
        {
            if (myParameter.GetAIType() == BaseParameter.AIType.CharacterAttacker)
            {
                return;
            }

            switch (cancelTrailCondition)
            {
            case MultiBattleCharacterController.CancelTrailCondition.Time:
                // The cancel happens on the first call after the threshold has been reached. At 60
                // frames per second, that is about 180 frames of trailing.
                if (cancelTrailTimer >= CancelTrailTime)
                {
                    CancelTimeTrail();
                }
                else
                {
                    cancelTrailTimer += deltaTime;
                }
                break;
            case MultiBattleCharacterController.CancelTrailCondition.Distance:
                if (cancelTrailDistance >= CancelTrailDistance)
                {
                    CancelDistTrail();
                }
                else
                {
                    Vector2 startPosition = new Vector2(trailStartPosition.x, trailStartPosition.z);
                    Vector2 currentPosition = new Vector2(transform.position.x, transform.position.z);
                    float dist = Vector2.Distance(startPosition, currentPosition);
                    cancelTrailDistance += dist;
                }
                break;
            }
        }
    }

    /// <summary>
    /// The timer is reset before returning to the stay center, so the next chase starts counting
    /// from zero.
    /// </summary>
    protected virtual void CancelTimeTrail()
    {
        cancelTrailTimer = 0f;

        this.DoMoveToCenterForStay();
    }

    protected virtual void CancelDistTrail()
    {
        // Both the summed distance and its reference point are reset, so the next chase measures
        // from here.
        cancelTrailDistance = 0f;
        trailStartPosition = transform.position;

        this.DoMoveToCenterForStay();
    }

    protected virtual void UpdateIdle()
    {
        // Runs the AI when the counter is a multiple of waitTurnFrame and otherwise counts up.
        // With waitTurnFrame 30 and the counter at 1, it counts up to 30, and RunAction runs on
        // the frame it reads 30; the counter is not advanced on that frame.
        if (waitTurnFrameCounter % waitTurnFrame == 0)
        {
            RunAction();
        }
        else
        {
            waitTurnFrameCounter++;
        }
    }

    protected virtual bool RunAction()
    {
        if (m_ai != null)
        {
            return m_ai.Run();
        }
        return false;
    }

    /// <summary>
    /// 経路が無い場所に侵入し過ぎた場合に元の場所に戻る処理
    /// </summary>
    /// <param name="a_deltaTime"></param>
    private void UpdateGoBackward(float a_deltaTime)
    {
        // Turns 1.5 times faster than normal, then moves toward the fallback point. Arrival is
        // tested with Vector3 equality, so it depends on Move landing exactly on the target.
        RotateWithSlerp(goBackwardPosition, rotateSpeed * 1.5f);
        Move(goBackwardPosition, GetRunSpeed(), a_deltaTime);

        //到着した場合
        if (transform.position == goBackwardPosition)
        {
            var grid = gridConverter.ConvertGridPosition(transform.position);
            // An occupied grid triggers an escape move, so the character does not go idle on top
            // of someone.
            if (WhenSomeoneHad(grid, true)) { return; }

            ChangeStatus(1); //Viewの状態をIdleにする
            animationPlayer.CrossFade(AnimationType.Idle, 0.3f);   // idleアニメへクロスフェード
        }
    }

    /// <summary>
    /// Moves one step toward arrivalPosition. On arrival it either takes the next waypoint or ends
    /// the route: a chase goes to status 20, and any other move goes idle. It then lets the AI
    /// react to grid changes, or re-checks a chased target every searchTargetFrame frames.
    /// </summary>
    protected virtual void UpdateMove(float a_deltaTime, bool a_isTrail = false)
    {
        //グリッド位置
        var grid = UpdateGridPosition(transform.position);
        //グリッド位置は変化したかどうかの判定
        var isChangeGrid = IsChangeGrid(grid);

        // 追跡中は到着ポイントでは回転しない
        if (a_isTrail)
        {
            // While chasing, the character does not turn once it is on the goal grid, so it keeps
            // facing the way it came.
            if (grid != pGoal)
            {
                RotateWithSlerp(arrivalPosition, rotateSpeed);
            }
        }
        else
        {
            RotateWithSlerp(arrivalPosition, rotateSpeed);
        }

        // Reset on each frame before Move, which is what makes CancelTrail's Distance term the
        // per-frame step.
        trailStartPosition = transform.position;

        Move(arrivalPosition, GetRunSpeed(), a_deltaTime);

        //移動先のグリッドに誰かがいる場合は回避する
        if (WhenSomeoneHad(grid, isChangeGrid)) { return; }

        //到着した場合
        if (transform.position == arrivalPosition)
        {
            //経路が最終経路でないかつ経路探索中じゃなかったら
            if (ExistsRoot && !isSearchingRoot)
            {
                //到着地点を更新
                UpdateArraivalPosition();
            }
            else
            {
                //経路がなくなったら
                if (a_isTrail)
                {
                    // With the route used up while chasing, status 20 searches again for the
                    // chased player.
                    ChangeStatus(20); //20:追いかけて追いついてPlayerChara経路検索
                }
                else
                {
                    // Clears any stored input before going idle.
                    playerInput.Clear();
                    ChangeStatus(1); //1:idle状態
                }
                animationPlayer.CrossFade(AnimationType.Idle, 0.3f);   // idleアニメへクロスフェード
            }
        }

        if (!a_isTrail)
        {
            //グリッドが変化した場合はAIの行動を判定する
            if (isChangeGrid)
            {
                // On normal moves, the AI runs on every grid change, so it can switch targets in
                // the middle of a route.
                RunAction();
            }
        }
        // 追跡中は一定フレーム毎にターゲット位置を確認する
        else
        {
            // Only in status 7, every searchTargetFrame frames, the chased player's current trail
            // point is recomputed. A new route is requested only when that point differs from the
            // stored one and no search is pending. With searchTargetFrame 10, the counter counts
            // from 1 and the check runs when it reads 10.
            if (currentStatus == 7 && searchTargetFrameCounter % searchTargetFrame == 0)
            {
                var target = GetTrailTargetPoint(transform.position, grid, myParameter.GetTargetPlayerNo(), GetRangeType(), (int)GetAttackRange(), GameSide.Enemy);
                if (target != null && !isSearchingRoot && myParameter.GetTrailTargetPoint() != target.Value)
                {
                    RunMoveToTargetPlayerCharacter(myParameter.GetTargetPlayerNo(), target.Value);
                }
                searchTargetFrameCounter = 1;
            }
            else
            {
                searchTargetFrameCounter++;
            }
        }
    }

    protected virtual bool WhenSomeoneHad(Point a_currentGrid, bool a_isChangeGrid, bool checkIdle = false)
    {
        // Checks only when the grid has just changed and the cell is occupied from the enemy
        // side's view (checkIdle widens the check). It then picks an escape grid from the previous
        // grid position and interrupts the move; true tells the caller to stop this frame.
        if (a_isChangeGrid && IsSomeoneOnGridFromEnemySide(a_currentGrid, pGoal, checkIdle))
        {
            var interTargetPoint = GetTargetGridForEscape(transform.position, baseParam.GetPrevGridPosition(), GameSide.Enemy);
            MoveIntterpution(interTargetPoint, transform.position, a_currentGrid, GameSide.Enemy);
            return true;
        }
        return false;
    }

    private void UpdateMoveToCenter(float a_deltaTime)
    {
        // Turns only while not yet at the center, then moves there.
        if (transform.position != centerGridPosition)
        {
            RotateWithSlerp(centerGridPosition, rotateSpeed * 1.5f);
        }

        Move(centerGridPosition, GetRunSpeed(), a_deltaTime);

        // On exact arrival, an occupied cell triggers an escape first. Otherwise the character
        // goes idle and orders its own units to move to this same grid.
        if (transform.position == centerGridPosition)
        {
            var grid = gridConverter.ConvertGridPosition(transform.position);
            if (WhenSomeoneHad(grid, true)) { return; }

            ChangeStatus(1); //Viewの状態をIdleにする
            animationPlayer.CrossFade(AnimationType.Idle, 0.3f);   // idleアニメへクロスフェード
            OrderPlayerUnitToMove(grid, grid, TouchType.Single);
        }
    }

    protected virtual void UpdateAttackPlayer()
    {
        // Stay mode drops the target and goes idle before anything else.
        if (m_aiMode == MultiBattleCharacterController.AIMode.Stay)
        {
            myParameter.ClearTargetPlayerNo();
            ChangeStatus(1);
            return;
        }

        // 追跡中のプレイヤーが居ないも同然なら即終了
        var tmpPlayer = playerManager.GetPlayerController(myParameter.GetTargetPlayerNo());
        // A missing or dead target also ends the attack and returns to idle.
        if (tmpPlayer == null || tmpPlayer.isDead())
        {
            myParameter.ClearTargetPlayerNo();
            ChangeStatus(1);
            return;
        }

        var grid = gridConverter.ConvertGridPosition(transform.position);

        if (WhenSomeoneHad(grid, true, true)) { return; }

        // With a stored target, it only checks whether that player is in range. With none, it
        // takes the nearest player in range and stores that player's number.
        bool hasTarget = false;

        // 攻撃対象が決まっていれば射程内か確認
        if (myParameter.GetTargetPlayerNo() > 0)
        {
            if (IsTargetPlayerInAttackRange(transform.position, myParameter.GetGridPosition(), (int)GetAttackRange(), GetRangeType(), myParameter.GetTargetPlayerNo()))
            {
                hasTarget = true;
            }
        }
        else
        {
            int target = GetNearestPlayerId(transform.position, grid, (int)GetAttackRange(), GetRangeType());
            if (target > 0)
            {
                hasTarget = true;
                myParameter.SetTargetPlayerNo(target);
            }
        }

        if (hasTarget)
        {
            var player = playerManager.GetPlayer(myParameter.GetTargetPlayerNo());
            arrivalPosition = player.transform.position;

            // The attack animation and StartAttackProc start only when an attack is not already
            // playing, so re-entering status 25 in the middle of a swing does not restart it.
            if (!animationPlayer.IsBodyPlaying(AnimationType.Attack))
            {
                animationPlayer.CrossFade(AnimationType.Attack, 0.3f);   // 攻撃アニメへクロスフェード
                StartAttackProc();
            }
            ChangeStatus(26);  //26:WaitAttackPlayer (状態を待ち状態(攻撃のためのタメ)にする)
        }
        else
        {
            // Out of range: the units attacking players are set idle, and the character chases
            // toward the target's trail point if one is found.
            OrderAttackingPlayerUnitToIdle();
            var target = GetTrailTargetPoint(transform.position, grid, myParameter.GetTargetPlayerNo(), GetRangeType(), (int)GetAttackRange(), GameSide.Enemy);
            if (target != null)
            {
                RunMoveToTargetPlayerCharacter(myParameter.GetTargetPlayerNo(), target.Value);
            }
        }
    }

    protected virtual void UpdateWaitAttackPlayer()
    {
        // 追跡中のプレイヤーが居ないも同然なら即終了
        var tmpPlayer = playerManager.GetPlayerController(myParameter.GetTargetPlayerNo());
        // Losing the target here goes to 27, which lets the current swing finish before idling.
        if (tmpPlayer == null || tmpPlayer.isDead())
        {
            myParameter.ClearTargetPlayerNo();
            ChangeStatus(27);
            return;
        }

        var player = playerManager.GetPlayer(myParameter.GetTargetPlayerNo());
        var direction = player.transform.position;
        RotateWithSlerp(direction, rotateSpeed); //回転

        //攻撃アニメが終了していたら
        if (!animationPlayer.IsPlaying(AnimationType.Attack))
        {
            // After the swing, the extra range is reset and the range is checked again. Out of
            // range goes idle along with the units; in range goes back to 25, so attacks repeat as
            // a 25 to 26 cycle, one swing per cycle.
            var current = gridConverter.ConvertGridPosition(transform.position);
            ResetAdditionalRange();
            if (!IsTargetPlayerInAttackRange(transform.position, current, (int)GetAttackRange(), GetRangeType(), myParameter.GetTargetPlayerNo()))
            {
                animationPlayer.CrossFade(AnimationType.Idle, 0.3f);   // idleアニメへクロスフェード
                ChangeStatus(1);
                OrderUnitToIdle();
            }
            else
            {
                ChangeStatus(25);  //25:PlayerCharaAttacking (味方キャラに攻撃しに行く)
                OrderIdleUnitToAttackPlayer(myParameter.GetTargetPlayerNo());
            }
        }
    }


    //ハートマシン攻撃時
    protected virtual void UpdateAttackPlayerHeartMachine()
    {
        // Occupancy is checked with idle characters included before the attack starts.
        var grid = gridConverter.ConvertGridPosition(transform.position);
        if (WhenSomeoneHad(grid, true, true)) { return; }

        //攻撃アニメーション再生
        if (!animationPlayer.IsBodyPlaying(AnimationType.Attack))
        {
            animationPlayer.CrossFade(AnimationType.Attack, 0.3f);   // 攻撃アニメへクロスフェード
            StartAttackProc();
        }
        // Goes to 33 even while an earlier swing is still playing.
        ChangeStatus(33);
    }

    //ハートマシン攻撃待ち時
    protected virtual void UpdateWaitAttackPlayerHeartMachine()
    {
        // Stay mode and a destroyed machine are checked before turning toward the target; a
        // destroyed machine leads to the pause status 35.
        if (m_aiMode == MultiBattleCharacterController.AIMode.Stay)
        {
            myParameter.ClearTargetPlayerNo();
            ChangeStatus(1);
            return;
        }

        if (!IsPlayerHeartMachineAlive(myParameter.GetTargetHeartNo()))
        {
            ChangeStatus(35); //35:FlagDestruct
            return;
        }

        var target = playerHeartMachineManager.GetHeartMachine(myParameter.GetTargetHeartNo()).transform.position;
        RotateWithSlerp(target, rotateSpeed); //回転

        //攻撃アニメが終了していたら
        if (!animationPlayer.IsPlaying(AnimationType.Attack))
        {
            var current = gridConverter.ConvertGridPosition(transform.position);
            //追加分をリセットする
            ResetAdditionalRange();
            // Same range re-check as for players, ending either idle or back in 32 for another
            // swing.
            if (!IsTargetPlayerHeartMachineInAttackRange(transform.position, current, (int)GetAttackRange(), GetRangeType(), myParameter.GetTargetHeartNo()))
            {
                animationPlayer.CrossFade(AnimationType.Idle, 0.3f);   // idleアニメへクロスフェード
                ChangeStatus(1);
                OrderUnitToIdle();
            }
            else
            {
                ChangeStatus(32);  //32:PlayerMachineAttacking (ハートマシンに攻撃しに行く)
                OrderIdleUnitToAttackPlayerHeartMachine(myParameter.GetTargetHeartNo());
            }
        }
    }


    /// <summary>
    /// (追跡中のプレイヤーハートを壊した時の硬直)
    /// </summary>
    private void UpdateWaitDestructHeartMachine()
    {
        // Waits until waitDestructCounter is a multiple of waitDestructFrame, idling the animation
        // once the attack finishes; like UpdateIdle, the counter is not advanced on the matching
        // frame.
        if (waitDestructCounter % waitDestructFrame == 0)
        {
            //次の状態へ
            ChangeStatus(1);
        }
        else
        {
            //破壊しているアニメーションを終了する
            if (!animationPlayer.IsBodyPlaying(AnimationType.Attack))
            {
                animationPlayer.CrossFade(AnimationType.Idle, 0.3f);   // idleアニメへクロスフェード
            }

            waitDestructCounter++;
        }
    }


    /// <summary>
    /// 基地攻撃時
    /// </summary>
    protected virtual void UpdateAttackPlayerCastle()
    {
        // Stay mode drops the target and idles; otherwise the castle attack starts like the
        // heart-machine attack.
        if (m_aiMode == MultiBattleCharacterController.AIMode.Stay)
        {
            myParameter.ClearTargetPlayerNo();
            ChangeStatus(1);
            return;
        }

        var grid = gridConverter.ConvertGridPosition(transform.position);
        if (WhenSomeoneHad(grid, true, true)) { return; }

        //攻撃アニメーション再生
        if (!animationPlayer.IsBodyPlaying(AnimationType.Attack))
        {
            animationPlayer.CrossFade(AnimationType.Attack, 0.3f);   // 攻撃アニメへクロスフェード
            StartAttackProc();
        }
        ChangeStatus(42);
    }

    /// <summary>
    /// 基地Attack待ち時
    /// </summary>
    protected virtual void UpdateWaitAttackPlayerCastle()
    {
        //基地が破壊されていた場合
        if (!IsCastleAlive(BattleSide.Player))
        {
            // A destroyed castle leads to 43, which waits for the swing and then ends in the
            // victory status 19.
            ChangeStatus(43);
            return;
        }

        //基地の中心方向へ向く
        var target = castleManager.GetCastlePosition(BattleSide.Player);
        RotateWithSlerp(target, rotateSpeed); //回転

        //攻撃アニメが終了していたら
        if (!animationPlayer.IsPlaying(AnimationType.Attack))
        {
            var current = gridConverter.ConvertGridPosition(transform.position);
            //追加分をリセットする
            ResetAdditionalRange();
            // The castle range check uses the current grid and attack range only, with no range
            // type.
            if (!IsPlayerCastleInAttackRange(transform.position, current, (int)GetAttackRange()))
            {
                animationPlayer.CrossFade(AnimationType.Idle, 0.3f);   // idleアニメへクロスフェード
                ChangeStatus(1);
                OrderUnitToIdle();
            }
            else
            {
                ChangeStatus(41);  //41:PlayerCastleAttacking   (基地に攻撃しに行く)
                OrderIdleUnitToAttackCastle(BattleSide.Player);
            }
        }
    }

    /// <summary>
    /// 削除・消去を待つ時
    /// </summary>
    private void UpdateWaitFinishAttack(bool a_isGameEnd = false)
    {
        // Leaves only when no attack body animation is playing; a_isGameEnd picks the victory
        // status instead of idle.
        if (!animationPlayer.IsBodyPlaying(AnimationType.Attack))
        {
            ChangeStatus(a_isGameEnd ? 19 : 1);
            animationPlayer.CrossFade(AnimationType.Idle, 0.3f);   // idleアニメへクロスフェード
        }
    }

    /// <summary>
    /// 建設される時
    /// </summary>
    private void UpdateBuilding()
    {
        // Faces the heart being built. A completed machine ends the build and sets
        // isCompletedBuildHeartMachine, which stops ChangeStateCommonProc from cancelling it. A
        // missing heart parameter also stops building, but leaves that flag unchanged.
        RotateWithSlerp(myParameter.GetBuildingHeartPosition(), rotateSpeed);
        HeartMachineParameter heartMachine = enemysHeartMachineManager.GetHeartMachineParameter(myParameter.GetBuildingHeartNo());
        if (heartMachine != null)
        {
            //ハートマシンが完成した場合
            if (heartMachine.BuildState == HeartMachineController.State.Completed)
            {
                ChangeStatus(1);
                animationPlayer.CrossFade(AnimationType.Idle, 0.3f);   // idleアニメへクロスフェード
                SwitchShowWeapon(true, GameSide.Enemy);
                isCompletedBuildHeartMachine = true;

                effectManager.StopEffect(BuildEffect, myParameter.GetBuildingEffectIndex());
                myParameter.SetBuildingEffectIndex(-1);
            }
        }
        else
        {
            //一回止める
            ChangeStatus(1);
            animationPlayer.CrossFade(AnimationType.Idle, 0.3f);   // idleアニメへクロスフェード
            SwitchShowWeapon(true, GameSide.Enemy);

            effectManager.StopEffect(BuildEffect, myParameter.GetBuildingEffectIndex());
            myParameter.SetBuildingEffectIndex(-1);
        }
    }

    /// <summary>
    /// 徐々に見つける状態
    /// </summary>
    protected virtual void UpdateTrailSearch()
    {
        // Stay mode ends the chase before the periodic check.
        if (m_aiMode == MultiBattleCharacterController.AIMode.Stay)
        {
            myParameter.ClearTargetPlayerNo();
            ChangeStatus(1);
            return;
        }

        //指定回数到達したら
        if (trailSearchCount >= trailSearchFrame)
        {
            // Runs once every trailSearchFrame frames and restarts the count at 1. The chase ends
            // on a missing or dead target; a target in range starts the attack (status 25);
            // otherwise a new trail point is routed to when no search is pending.
            var grid = gridConverter.ConvertGridPosition(transform.position);

            //回数を初期化
            trailSearchCount = 1;

            // 追跡中のプレイヤーが居ないも同然なら即終了
            var target = playerManager.GetPlayerController(myParameter.GetTargetPlayerNo());
            if (target == null || target.isDead())
            {
                myParameter.ClearTargetPlayerNo();
                ChangeStatus(1);
                return;
            }

            //相手が射程に入ったら
            if (IsTargetPlayerInAttackRange(transform.position, myParameter.GetGridPosition(), (int)GetAttackRange(), GetRangeType(), myParameter.GetTargetPlayerNo()))
            {
                ChangeStatus(25);    //25:PlayerCharaAttacking (味方キャラに攻撃しに行く)
                animationPlayer.CrossFade(AnimationType.Idle, 0.17f);   // idleアニメへクロスフェード
                OrderUnitToAttackPlayer(myParameter.GetTargetPlayerNo());
            }
            //探索中でない場合
            else if (!isSearchingRoot)
            {
                var path = GetTrailTargetPoint(transform.position, grid, myParameter.GetTargetPlayerNo(), GetRangeType(), (int)GetAttackRange(), GameSide.Enemy);
                if (path != null)
                {
                    RunMoveToTargetPlayerCharacter(myParameter.GetTargetPlayerNo(), path.Value);
                }
            }
        }
        else
        {
            trailSearchCount++;
        }
    }

    /// <summary>
    /// 倒される時
    /// </summary>
    private void UpdateWaitDead()
    {
        //死亡アニメが終わったら
        if (!animationPlayer.IsBodyPlaying(AnimationType.Die))
        {
            // Once the death animation ends, the character waits deadWaitFrame more frames,
            // counting from deadWaitCount, before ProcDead.
            if (deadWaitCount >= deadWaitFrame)
            {
                //次の状態へ
                ProcDead();
            }
            else
            {
                deadWaitCount++;
            }
        }
    }

    /// <summary>
    /// 倒された時
    /// </summary>
    private void UpdateDead()
    {
        // Status 6 destroys the GameObject.
        Destroy(gameObject);
    }

    /// <summary>
    /// スキルを発動されている時
    /// </summary>
    private void UpdateOpenSkill()
    {
        // Leaves the skill status only when the looping skill animation reports its end.
        if (animationPlayer.IsLoopAnimationEnd(AnimationType.Skill))
        {
            // 現在のグリッドを取得
            var currentGrid = gridConverter.ConvertGridPosition(transform.position);
            FinishSkillProc();
        }
    }

    /// <summary>
    /// スキル終了時に共通で行う処理
    /// </summary>
    protected void FinishSkillProc()
    {
        //プレイヤーターゲット解除
        enemyManager.SetAllEnemyDragedFlag(false);
        SwitchShowWeapon(true, GameSide.Enemy);
        animationPlayer.CrossFade(AnimationType.Idle, 0.3f);   // idleアニメへクロスフェード
        ChangeStatus(1);
    }


    /// <summary>
    /// ハートマシン建設を「開始」する処理
    /// </summary>
    public bool BuildOrResumeHeartMachineProc(Vector3 position, Point grid, Point tapPoint, GameSide side, bool freeBuild = false)
    {
        //建築する
        return BuildHeartMachine(position, grid, tapPoint, side, freeBuild);
    }

    private void UpdateBattleAlert()
    {
        // An alert fires only on the transition into a player-side attacking status, chosen by
        // that status; leaving attack just records the change.
        bool isAttacking = BaseStatus.IsAttackingPlayerSide(currentStatus);
        if (m_isAttacking != isAttacking)
        {
            m_isAttacking = isAttacking;
            if (!m_isAttacking)
            {
                return;
            }

            switch (currentStatus)
            {
            case 25:
            case 26:
                sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.HasBeenAttack, myParameter.GetTargetPlayerNo());
                break;

            case 41:
            case 42:
                sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.CastleHasBeenAttack);
                break;

            case 32:
            case 33:
                sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.HeartFacilityHasBeenAttack);
                break;
            }
        }
    }

    private void LateUpdate()
    {
        // Touch types are taken only when no route search is pending, one per frame, so each
        // queued search is matched to its own result.
        if (!isSearchingRoot)
        {
            TouchType touchType = TouchType.None;
            // イベントが存在する場合はフレーム終了時に取り出す
            if (touchQueue.Count > 0)
            {
                // Enqueueしたタッチタイプを取得して
                touchType = (TouchType)touchQueue.Dequeue();
            }

            //状態遷移
            switch (currentStatus)
            {
            // From idle-like statuses (14, 24, 31, 1), a route and a queued touch start running:
            // Double goes to 3 and Single to 2, and the first waypoint is taken immediately.
            case 14:
            case 24:
            case 31:
            case 1:
                //アイドル状態
                if (touchType == TouchType.Double && ExistsRoot)
                {
                    //敵移動の指示を出す
                    OrderEnemyUnitToMove(myParameter.GetGridPosition(), pGoal, touchType);
                    ChangeStatus(3); //状態変更: -> 3(ダブルタッチ)
                    UpdateArraivalPosition();
                    animationPlayer.CrossFade(AnimationType.Run, 0.3f);   // 移動アニメへクロスフェード
                }
                else if (touchType == TouchType.Single && ExistsRoot)
                {
                    //敵移動の指示を出す
                    OrderEnemyUnitToMove(myParameter.GetGridPosition(), pGoal, touchType);
                    ChangeStatus(2); //状態変更: -> 2(シングルタッチ)
                    UpdateArraivalPosition();
                    animationPlayer.CrossFade(AnimationType.Run, 0.3f);   // 移動アニメへクロスフェード
                }
                break;
            // Status 37 was set by DoMoveToTargetPlayerCharacter; the finished route turns it into
            // the chase move 7.
            case 37:
                if (touchType == TouchType.Single && ExistsRoot)
                {
                    //敵移動の指示を出す
                    OrderEnemyUnitToMove(myParameter.GetGridPosition(), pGoal, touchType);
                    ChangeStatus(7); //状態変更: 37 -> 7(追跡移動)
                    UpdateArraivalPosition();
                    animationPlayer.CrossFade(AnimationType.Run, 0.3f);   // 移動アニメへクロスフェード
                }
                break;
            // A new Single route while in status 2 re-targets without changing the status.
            case 2:
                if (touchType == TouchType.Double && ExistsRoot)
                {
                    //敵移動の指示を出す
                    OrderEnemyUnitToMove(myParameter.GetGridPosition(), pGoal, touchType);
                    ChangeStatus(3); //状態変更: 2 -> 3(ダブルタッチ)
                    UpdateArraivalPosition();
                    animationPlayer.CrossFade(AnimationType.Run, 0.3f);   // 移動アニメへクロスフェード
                }
                else if (touchType == TouchType.Single && ExistsRoot)
                {
                    //敵移動の指示を出す
                    OrderEnemyUnitToMove(myParameter.GetGridPosition(), pGoal, touchType);
                    UpdateArraivalPosition();
                    animationPlayer.CrossFade(AnimationType.Run, 0.3f);   // 移動アニメへクロスフェード
                }
                break;
            // In status 3, a Single touch drops back to 2, while Double keeps 3; either way the
            // new route is taken.
            case 3:
                if (touchType != TouchType.None && ExistsRoot)
                {
                    if (touchType == TouchType.Single)
                    {
                        ChangeStatus(2); //状態変更: 3(ダブルタッチ) -> 2(シングルタッチ)
                    }

                    //敵移動の指示を出す
                    OrderEnemyUnitToMove(myParameter.GetGridPosition(), pGoal, touchType);
                    UpdateArraivalPosition();
                    animationPlayer.CrossFade(AnimationType.Run, 0.3f);   // 移動アニメへクロスフェード
                }
                break;
            // During a chase, any queued touch re-routes, and the units are always ordered with
            // Double.
            case 20:
            case 7:
                if (touchType != TouchType.None && ExistsRoot)
                {
                    //敵移動の指示を出す
                    OrderEnemyUnitToMove(myParameter.GetGridPosition(), pGoal, TouchType.Double);
                    UpdateArraivalPosition();
                    animationPlayer.CrossFade(AnimationType.Run, 0.3f);   // 移動アニメへクロスフェード
                }
                break;
            // In attacking statuses, only Double breaks off. It resets the three attack-span
            // counters to 1 so that a later attack starts its timing fresh.
            case 25:
            case 26:
            case 27:
            case 32:
            case 33:
            case 34:
            case 38:
            case 41:
            case 42:
            case 43:
                if (touchType == TouchType.Double && ExistsRoot)
                {
                    //リセット
                    attackEnemySpanFrameCount = 1;
                    attackCastleSpanFrameCount = 1;
                    attackHeartMachineSpanFrameCount = 1;

                    //敵移動の指示を出す
                    OrderEnemyUnitToMove(myParameter.GetGridPosition(), pGoal, touchType);
                    ChangeStatus(3); //状態変更:攻撃中 -> 3(ダブルタッチ)
                    UpdateArraivalPosition();
                    animationPlayer.CrossFade(AnimationType.Run, 0.3f);   // 移動アニメへクロスフェード
                }
                break;
            case 4:
                break;
            case 5:
                break;
            case 6:
                break;
            }
        }
        else
        {
            //最初の移動地点の発見(ReStart代用枠)
            switch (currentStatus)
            {
            // While a search is pending during a chase, the run animation is kept playing so the
            // character does not freeze.
            case 7:
                if (!animationPlayer.IsBodyPlaying(AnimationType.Run))
                {
                    animationPlayer.CrossFade(AnimationType.Run, 0.17f);   // 移動アニメへクロスフェード
                }
                break;
            }
        }
    }

    /// <summary>
    /// 通常攻撃
    /// </summary>
    protected override void Attack()
    {
        // Does nothing in PvP. Attacks on characters are handed to the controller; castle and
        // heart damage are computed here with all bonus multipliers set to 1 except level bonus,
        // skill power and Pandora attack rate.
        if (multiBattleCharacterController.battleMode == BattleMode.PvP)
        {
            return;
        }

        switch (currentStatus)
        {
        case 25:
        case 26:
            multiBattleCharacterController.DoAttack();
            break;

        case 41:
        case 42:
            var castleParam = castleManager.GetCastleParameter(BattleSide.Player);
            var attackLevelBonusRate = GetLevelAttackBonus(myParameter.GetGridPosition(), castleParam.GetGridPosition(), GetRangeType());
            var castleDamage = DamageCalculator.CalculateBaseDamage(
                GetAttack(),
                castleParam.Defense,
                attackLevelBonusRate,
                skillPowerRate,
                1f, 1f, 1f, 1f, 1f, 1f,
                PandoraAttackRate,
                1f);
            DamagePlayerCastle(castleDamage);
            break;

        case 32:
        case 33:
            var heartMachineParam = playerHeartMachineManager.GetHeartMachineParameter(myParameter.GetTargetHeartNo());
            var heartMachineAttackLevelBonusRate = GetLevelAttackBonus(myParameter.GetGridPosition(), heartMachineParam.GetGridPosition(), GetRangeType());
            var machineDamage = DamageCalculator.CalculateBaseDamage(
                GetAttack(),
                heartMachineParam.GetDefense(),
                heartMachineAttackLevelBonusRate,
                skillPowerRate,
                1f, 1f, 1f, 1f, 1f, 1f,
                PandoraAttackRate,
                1f
            );
            DamagePlayerHeartMachine(myParameter.GetTargetHeartNo(), machineDamage);
            break;
        }
    }

    /// <summary>
    /// Damage is applied through the player castle controller.
    /// </summary>
    protected virtual void DamagePlayerCastle(int a_damage)
    {
        //基地のパラメータ取得
        var castleController = castleManager.GetCastleController(BattleSide.Player);
        //ダメージ計算
        castleController.Damage(a_damage);
    }

    /// <summary>
    /// myNo is passed so the heart machine knows which enemy hit it.
    /// </summary>
    protected virtual void DamagePlayerHeartMachine(int a_heartNo, int a_damage)
    {
        //設置ハートマシンのパラメータ取得
        var heartMachineController = playerHeartMachineManager.GetHeartMachineController(a_heartNo);
        //ダメージ計算
        heartMachineController.Damage(a_damage, myNo);
    }

    /// <summary>
    /// Applies a bean built by CalculateDamage: unit damage first, then the wipe-out check, then
    /// character HP.
    /// </summary>
    private void ApplyDamage(DamageInfoBean damageBean)
    {
        indivUnitManager.multiBattleIndividualUnitManager.ApplyDamage(damageBean.UnitDamage);

        //ユニットが全滅した判定を行う
        indivUnitManager.multiBattleIndividualUnitManager.HpCheck();

        // HP 50 and CharacterDamage 60 give -10, so the character dies. With the base
        // DamageProcDead, the status is then 12, so the counter-attack check below does not fire
        // for a fatal hit.
        var nextHp = myParameter.GetCurrentHp() - damageBean.CharacterDamage;

        if (nextHp <= 0)
        {
            bool isDead = DamageProcDead();
        }
        else
        {
            myParameter.SetCurrentHp(nextHp);
        }
        ProcDamageUI();

        if (currentStatus == 1 || currentStatus == 24)
        {
            // An idle or building enemy turns on the attacker named in the bean.
            CounterAttack(damageBean.FromNo);
        }

        if (damageBean.CharacterDamage > 0 && isEnableDamageRimColor)
        {
            StartDamageRimColor(GameSide.Enemy);
        }
    }

    /// <summary>
    /// Runs up to attackNum hits. On each, the unit manager decides whether the character itself is
    /// hit, and only then is HP reduced. The loop stops at the first fatal hit, so with attackNum 3
    /// and death on the second, the third never runs.
    /// </summary>
    private bool DamageProc(WeaponParameter.AttackType attackType, int attack, int attackNum, int fromNo, int fromParentNo, float attackLevelBonusRate, float attackSkillRate, float attackAbilityRate, float specialAttackRate, float attackUnitCompRate, float attackPandoraRate, params UnitData.SIZE[] attackFromSize)
    {
        bool isDead = false;
        bool isDamage = false;

        for (var i = 0; i < attackNum; i++)
        {
            //ダメージ処理を行う
            var unitDamage = indivUnitManager.ProcessDamage(attackType, attack, attackLevelBonusRate, attackSkillRate, attackAbilityRate, specialAttackRate, attackUnitCompRate, attackPandoraRate, attackFromSize);

            //キャラクターが受けたダメージで処理を行う
            if (unitDamage.isCharacterDamage)
            {
                isDamage = true;

                // Difficulty multiplier, fixed at 1 here.
                float easyPowerRate = 1f;

            //敵から受けるダメージを計算
            var damage = DamageCalculator.CalculateAttackDamage(attackType, attack, unitDamage.characterOrder, GetDefense(), attackLevelBonusRate, attackSkillRate, skillDefenseRate, attackAbilityRate, easyPowerRate, 1f, 1f, 1f, attackPandoraRate, PandoraDefenseRate);
            var nextHp = myParameter.GetCurrentHp() - damage;

                //死亡した場合
                if (nextHp <= 0)
                {
                    isDead = DamageProcDead();
                    break;
                }
                else
                {
                    myParameter.SetCurrentHp(nextHp);
                    ProcDamageUI();
                }
            }
        }

        // After the hits, an idle or building enemy counter-attacks fromParentNo, not fromNo.
        if (currentStatus == 1 || currentStatus == 24)
        {
            CounterAttack(fromParentNo);
        }

        if (isDamage && isEnableDamageRimColor)
        {
            StartDamageRimColor(GameSide.Enemy);
        }
        return isDead;
    }

    public BaseController.DamageInfoBean CalculateDamage(WeaponParameter.AttackType attackType, int attack, int fromNo, float attackLevelBonusRate, float attackSkillRate, float attackAbilityRate, float specialAttackRate, float attackUnitCompRate, float attackPandoraRate, params UnitData.SIZE[] attackFromSize)
    {
        return this.CalculateDamage(attackType, attack, 1, fromNo, attackLevelBonusRate, attackSkillRate, attackAbilityRate, specialAttackRate, attackUnitCompRate, attackPandoraRate, attackFromSize);
    }

    /// <summary>
    /// Only calculates: it sums attackNum hits without reducing this character's HP. Unit damage is
    /// merged by key, so {2:10} then {2:5, 3:7} gives {2:15, 3:7}. The character damage of all
    /// character hits is added up, with no stop at death, for ApplyDamage to apply in one go.
    /// </summary>
    public BaseController.DamageInfoBean CalculateDamage(WeaponParameter.AttackType attackType, int attack, int attackNum, int fromNo, float attackLevelBonusRate, float attackSkillRate, float attackAbilityRate, float specialAttackRate, float attackUnitCompRate, float attackPandoraRate, params UnitData.SIZE[] attackFromSize)
    {
        int characterDamage = 0;
        var unitDamageDict = new Dictionary<int, int>();

        for (var i = 0; i < attackNum; i++)
        {
            //ダメージ処理を行う
            var db = indivUnitManager.CalcUnitDamage(attackType, attack, attackLevelBonusRate, attackSkillRate, attackAbilityRate, specialAttackRate, attackUnitCompRate, attackPandoraRate, attackFromSize);
            foreach (var info in db.unitDamageDict)
            {
                if (unitDamageDict.ContainsKey(info.Key))
                {
                    unitDamageDict[info.Key] += info.Value;
                }
                else
                {
                    unitDamageDict.Add(info.Key, info.Value);
                }
            }

            //キャラクターが受けたダメージで処理を行う
            if (db.isCharacterDamage)
            {
                float easyPowerRate = 1f;

                //敵から受けるダメージを計算
                characterDamage += DamageCalculator.CalculateAttackDamage(attackType, attack, db.characterOrder, GetDefense(), attackLevelBonusRate, attackSkillRate, skillDefenseRate, attackAbilityRate, easyPowerRate, 1f, 1f, 1f, attackPandoraRate, PandoraDefenseRate);
            }
        }

        return new BaseController.DamageInfoBean()
        {
            FromNo = fromNo,
            CharacterDamage = characterDamage,
            UnitDamage = unitDamageDict,
        };
    }

    /// <summary>
    /// Subtracts the damage directly, with no unit manager, defence or counter-attack.
    /// </summary>
    private bool DirectDamageProc(int damage, int fromNo)
    {
        var isDead = false;
        var nextHp = myParameter.GetCurrentHp() - damage;
        if (nextHp <= 0)
        {
            isDead = DamageProcDead();
        }
        else
        {
            myParameter.SetCurrentHp(nextHp);
            ProcDamageUI();
        }

        if (damage > 0 && isEnableDamageRimColor)
        {
            StartDamageRimColor(GameSide.Enemy);
        }
        return isDead;
    }

    /// <summary>
    /// Subclasses can override this to change what happens at zero HP; the base version always dies
    /// and returns true.
    /// </summary>
    protected virtual bool DamageProcDead()
    {
        Die();
        return true;
    }

    protected void Die()
    {
        // HP and the bar are set to zero before the death sequence, so a final hit that overshoots
        // never shows a negative value.
        myParameter.SetCurrentHp(0);     // 現在HPを0にする
        ProcDamageUI(0);     // 現在HPバーを0にする

        DeathProcess();
    }

    /// <summary>
    /// Enters WaitDead (12), plays the death animation, stops sounds and plays the death voice. It
    /// then clears units and reservations, clears player targeting of this enemy, drops any build
    /// reservation, and notifies enemyManager.
    /// </summary>
    protected void DeathProcess()
    {
        DeactivateBuffEffect();
        ChangeStatus(12); // 12:WaitDead  (倒される時)
        animationPlayer.CrossFade(AnimationType.Die, 0.3f);   // 死亡アニメをクロスフェード
        SwitchShowWeapon(true, GameSide.Enemy);   // クロスなどを隠す

        //SEを止める
        StopSound();

        string voiceEvent = SoundNames.Instance.GetEnemyBattleVoiceEventName(myParameter.GetModelId(), SoundNames.BattleVoiceType.Dead, 1, 1);
        PlayVoice(voiceEvent);

        // Pending unit reservations are cancelled before the units are removed, so nothing is
        // summoned after death.
        indivUnitManager.CancelAllReserve();
        indivUnitManager.RemoveAllUnit();

        ClearPlayerTargetting(myNo);
        ReleaseOrderedBuildHeartMachine();
        enemyManager.Die(myNo);
    }

    protected void ProcDead()
    {
        // Resets deadWaitCount for the next death, enters status 6 and deactivates the object
        // before hiding the HP bar.
        ShowDeadEffect("Play_se_0703", transform.position);
        deadWaitCount = 1;

        ChangeStatus(6); //6:Dead    (倒された時)
        gameObject.SetActive(false);
        ProcDeadUI(true);

        //ドロップアイテムの処理
        int dropId = enemyManager.GetDeadCharacterParameter(myNo).GetDropId();
        // A drop id of 0 means no drop. The id is recorded in the battle score and then set to 0
        // in the dead parameters, so a second ProcDead for the same character creates no second
        // item box.
        if (dropId != 0)
        {
            //原則の為初回撃破時報酬をここに追加
            StaticGameVarbs.BattleScore.DropPickupIds.Add(dropId);
            //重複生成を防ぐ為、ドロップアイテムを初期化
            enemyManager.GetDeadCharacterParameter(myNo).SetDropId(0);
            //敵のUIDを取得し、アイテムを生成
            int uid = enemyManager.GetDeadCharacterParameter(myNo).GetUid();
            itemBoxManager.CreateItemBoxObject(transform.position, uid, dropId, 1, true);
            //コンテニューした時のドロップアイテムUIDの処理
            if (StaticGameVarbs.BattleContinue != null)
            {
                // With a continue record present, the drop is also stored per enemy number.
                StaticGameVarbs.BattleContinue.DropPickupIds.Add(myNo, dropId);
            }
        }

        //視界外にいた場合の防止
        if (sceneBattle != null && sceneBattle.isSight && !isHidden)
        {
            isHidden = true;
            SetVisible(false);
        }

        battleMissionManager.IncrementKillEnemyCount();
    }

    private void ClearPlayerTargetting(int no)
    {
        playerManager.ClearTargetEnemyNo(no);
    }

    /// <summary>
    /// 毒ダメージ処理をデリゲートメソッドに追加する
    /// </summary>
    /// <returns><c>true</c>, if damage proc was poisoned, <c>false</c> otherwise.</returns>
    protected virtual bool PoisonDamageProc()
    {
        // Poison uses DirectDamage with source number 0, so it bypasses units and defence and
        // triggers no counter-attack.
        return DirectDamage(poisonDamage, 0);
    }

    protected virtual void CounterAttack(int fromParentNo)
    {
        // Enters status 25 and targets the attacker's number, which UpdateAttackPlayer then uses
        // directly.
        ChangeStatus(25);    //25:PlayerCharaAttacking   (味方キャラに攻撃しに行く)
        myParameter.SetTargetPlayerNo(fromParentNo);
    }

    /// <summary>
    /// 復帰ポイント取得
    /// </summary>
    /// <returns>The grid position.</returns>
    protected Point GetRespawnGrid()
    {
        return multiBattleCharacterController.GetRespawnGrid();
    }

    /// <summary>
    /// チャラ位置、パラメーター等復帰処理
    /// </summary>
    public virtual void Revive()
    {
        // The respawn grid comes from the controller.
        Point respawn = GetRespawnGrid();
        DoRevive(respawn);
    }

    protected void DoRevive(Point a_respawn)
    {
        multiBattleCharacterController.DoRevive(a_respawn);
        enemyManager.Revive(myNo);
        animationPlayer.Play(AnimationType.Idle);

        // Revived enemies get a fixed rotation, replaced by the mirrored one when
        // StaticGameVarbs.IsMultiPvPGest is set.
        transform.rotation = Quaternion.Euler(new Vector3(0.0f, -90.0f, -50.0f));
        if (StaticGameVarbs.IsMultiPvPGest)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0.0f, 90.0f, 50.0f));
        }
        // Reactivates the object deactivated in ProcDead before the sight check, which needs its
        // final position.
        gameObject.SetActive(true);

        if (sceneBattle != null && sceneBattle.isSight)
        {
            if (gridConverter == null)
            {
                gridConverter = stageManager.GetGridConverter();
            }
            isHidden = !sceneBattle.IsInSight(gridConverter.GetGridPosition(transform.position));
            SetVisible(!isHidden);
        }

        if (!isHidden)
        {
            string voiceEvent = SoundNames.Instance.GetEnemyBattleVoiceEventName(myParameter.GetModelId(), SoundNames.BattleVoiceType.Revive, 1, 1);
            PlayVoice(voiceEvent);
        }
        ProcDeadUI(false);
        // Passes 100 as the fill amount to refill the bar.
        ProcDamageUI(100);

        // The revive effect waits one frame and is skipped if the enemy is hidden by then.
        StartCoroutine(ShowReviveEffect(transform));
    }

    IEnumerator ShowReviveEffect(Transform transform)
    {
        yield return 0;
        if (!this.isHidden)
        {
            effectManager.StartEffect("eff_0001_0", transform, false);
        }
    }

    public virtual bool RunSummon(int a_num)
    {
        // Reserves up to a_num units and stops at the first refusal. It returns true if at least
        // one was reserved: a_num 3 with two free slots reserves two and returns true, and a_num 0
        // returns false.
        var result = false;
        for (int i = 0; i < a_num; i++)
        {
            if (this.indivUnitManager.Reserve())
            {
                result = true;
            }
            else
            {
                break;
            }
        }
        return result;
    }

    public bool IsLessThanSummonMax()
    {
        return multiBattleCharacterController.IsLessThanSummonMax();
    }

    public bool IsSummonCrunch()
    {
        return multiBattleCharacterController.IsSummonCrunch();
    }

    public bool IsSummonSpecial()
    {
        return multiBattleCharacterController.IsSummonSpecial();
    }

    public bool IsCrisis()
    {
        return multiBattleCharacterController.IsCrisis();
    }

    private int SummonNunNormal()
    {
        return multiBattleCharacterController.SummonNunNormal();
    }

    /// <summary>
    /// 通常時の行動
    /// </summary>
    public bool SummonNormal()
    {
        return multiBattleCharacterController.SummonNormal();
    }

    /// <summary>
    /// ハートv追跡時の行動
    /// </summary>
    public bool SummonCrisis()
    {
        return multiBattleCharacterController.SummonCrisis();
    }

    /// <summary>
    /// チュートリアルでは、召喚できる数を1体に制限する。
    /// </summary>
    public void RestrictSummonInTutorial()
    {
        multiBattleCharacterController.RestrictSummonInTutorial();
    }

    protected WeaponParameter GetMyWeapon()
    {
        return multiBattleCharacterController.GetEnemyWeapon();
    }

    protected WeaponParameter ForceGetMyWeapon()
    {
        // Falls back to the dead-enemy weapon table when the live entry is gone.
        var weapon = enemyManager.GetEnemyWeapon(myNo);
        if (weapon != null)
        {
            return weapon;
        }
        else
        {
            return enemyManager.GetDeadEnemyWeapon(myNo);
        }
    }

    public void UnitToInvincible(bool a_value)
    {
        // Sets invincibility on this enemy's units only.
        this.indivUnitManager.isInvincible = a_value;
    }

    protected virtual void DoOpenSkillEvent()
    {
        // Stops when the skill cannot be opened. Otherwise it marks the drag, turns off camera
        // pinch, and remembers to keep moving after the skill if the character was moving. It then
        // enters status 50 and starts the skill animation.
        if (!CanOpenSkill()) { return; }

        IsDragedForSkill = true;

        //カメラのピンチを解除する(擬似)
        cameraManager.SetActivePinchEvent(false);

        //スキル中に方向転換が行われないので強制的に移動速度だけ変更し、方向転換は無視する
        if (BaseStatus.IsMoving(currentStatus))
        {
            myParameter.SetContinueMoveAfterSkill(true);
        }

        //スキル発動状態に
        ChangeStatus(50); //50:SkillOpen(スキルが発動中の状態)
        //スキルモード中に変更
        DoCommonSkillProc(GameSide.Enemy);
        //スキルIDセット
        SetSkillTarget();

        animationPlayer.CrossFade(AnimationType.Skill, rotateTime);   // スキル開始モーション
    }

    /// <summary>
    /// 敵に攻撃する
    /// </summary>
    /// <param name="playerNo">Player no.</param>
    protected virtual void DoSkillDamageEvent01(int playerNo)
    {
        // Damages the given player with the skill's power only if that player exists and is alive,
        // and records them as the last one attacked.
        PlayerController controller = playerManager.GetPlayerController(playerNo);
        if (controller != null && !controller.isDead())
        {
            controller.DirectDamage(mySkill.GetPower(), myNo);
            myParameter.SetLastAttackEnemyNo(playerNo);
        }
    }


    protected virtual void DoSkillDamageEnvet02(CharacterSkill charaSkill, List<int> targetList)
    {
        for (int i = 0; i < targetList.Count; i++)
        {
            int playerNo = targetList[i];
            // Indexes the player dictionary directly, so a number missing from it throws
            // KeyNotFoundException. The skill sound plays once, after the loop, only if the list
            // was not empty.
            PlayerController controller = playerManager.GetPlayerControllerDictionary()[playerNo];
            ShowSkillAttackEffect(charaSkill.GetSkillId(), playerManager.GetPlayer(playerNo).transform.position);
            controller.DirectDamage(mySkill.GetPower(), myNo);
        }

        // ダメージを与える対象が存在するならSEを流す
        if (targetList.Count > 0)
        {
            string cue = SoundNames.Instance.GetSkillSEEventName(charaSkill.GetDamageSeId());
            PlaySe(cue);
        }
    }

    /// <summary>
    /// 対象に攻撃する(coolとcrispで処理が異なる)
    /// </summary>
    /// <param name="charaSkill"></param>
    protected virtual void DoSkillDamageEvent03(CharacterSkill charaSkill)
    {
        // Copies the keys first so the loop works on a fixed snapshot of all current players, then
        // hits each one.
        int[] targetArray = new int[playerManager.GetPlayerControllerDictionary().Keys.Count];
        playerManager.GetPlayerControllerDictionary().Keys.CopyTo(targetArray, 0);
        for (int i = 0; i < targetArray.Length; i++)
        {
            int playerNo = targetArray[i];
            PlayerController controller = playerManager.GetPlayerControllerDictionary()[playerNo];
            ShowSkillAttackEffect(charaSkill.GetSkillId(), playerManager.GetPlayer(playerNo).transform.position);
            controller.DirectDamage(mySkill.GetPower(), myNo);
        }

        // ダメージを与える対象が存在するならSEを流す
        if (targetArray.Length > 0)
        {
            string cue = SoundNames.Instance.GetSkillSEEventName(charaSkill.GetDamageSeId());
            // This variant plays the skill sound through PlayCrispSe instead of PlaySe.
            PlayCrispSe(cue);
        }
    }

    /// <summary>
    /// SS009スキルカメラ移動時の処理
    /// </summary>
    protected void DoSkill009CameraWorkProc()
    {
    }

    public override bool IsMine()
    {
        // Enemy characters never belong to the local player.
        return false;
    }

    protected override void ChangeStatus(int newStatus)
    {
        // Every status change in this class passes through here, so IsPlayerGiveUp freezes the
        // state machine.
        if (!IsPlayerGiveUp)
        {
            base.ChangeStatus(newStatus);
        }
    }

    /// <summary>
    /// タップしたのが、プレイヤー以外のキャラクター判定
    /// </summary>
    protected void DoTapEnemyEventBase02(Vector3 position, int enemyNo)
    {
        multiBattleCharacterController.DoTapEnemyEventBase02(position, enemyNo);
    }

    /// <summary>
    /// タップしたのが、敵基地判定
    /// </summary>
    protected void DoTapEnemyCastleEventBase02(Vector3 position)
    {
        multiBattleCharacterController.DoTapEnemyCastleEventBase02(position);
    }

    /// <summary>
    /// タップしたのが、除去されていないハートマシン判定
    /// </summary>
    protected void DoTapStrayHeartEventBase01(Vector3 position, Point tapPoint, Point myGrid, TouchType type)
    {
        multiBattleCharacterController.DoTapStrayHeartEventBase01(position, tapPoint, myGrid, type);
    }

    /// <summary>
    /// タップしたのが、プレイヤーのハートマシン判定
    /// </summary>
    protected void DoTapHeartMachineEventBase02(Vector3 position, Point myGrid, int heartNo)
    {
        multiBattleCharacterController.DoTapHeartMachineEventBase02(position, myGrid, heartNo);
    }

    public void StartEffectSkillTarget(string a_effect)
    {
        // The effect starts only when this enemy is within the player's sight.
        if (!IsInPlayerSight())
        {
            return;
        }
        effectManager.StartEffect(a_effect, transform, false);
    }
}
