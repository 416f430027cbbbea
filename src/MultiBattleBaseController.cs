/*
 * Holds one battle character's state for a grid-based multi battle and the grid queries it relies
 * on. FixedUpdate drives a one-shot delayed callback, the skill, poison, invincibility and Pandora
 * timers, and periodic move orders to idle unit members. Route search fills nodeList, and
 * UpdateArraivalPosition pops one waypoint at a time into arrivalGrid and arrivalPosition for
 * ProcCharacterArrivedRoutePoint. Target, castle, heart machine and empty-grid queries read the
 * player and enemy managers and share aroundGridList as a scratch buffer, so each result must be
 * used before the next query refills it. gridMap, gridConverter, baseParam, the managers and
 * usually indivUnitManager must be assigned before most methods work.
 */
using UnityEngine;
using System.Collections.Generic;
using nsRouteSearch;
using System;

/// <summary>
/// マルチバトルBaseController
/// </summary>
public class MultiBattleBaseController
{
	/// <summary>
	/// Cap for gridFootprints: once five grids are held, RecordGridFootprints drops the oldest
	/// before appending, so the list keeps the last five grids entered through IsChangeGrid.
	/// </summary>
	private const int gridFootprintNum = 5;				//! 足跡個数

	/// <summary>
	/// Poison tick period: UpdateBuffTimer calls PoisonDamageProc each time poisonDamagePerTimer
	/// reaches this value. The firing step resets the counter without adding deltaTime, so ticks
	/// come every 5 seconds plus one step.
	/// </summary>
	public const float poisonDamagePerSec = 5;			//! 毒ダメージ間隔(秒)
	/// <summary>
	/// Paired with rotateTimer, which OrderUnitToMove_ resets to zero each time a move order is
	/// issued.
	/// </summary>
	public const float rotateTime = 0.2f;				//! 回転にかける時間(秒)

	/// <summary>
	/// When GetPosition or SetPosition is assigned, the position property reads or writes through
	/// it instead of position_, so a controller can mirror an outside transform or keep its own
	/// copy.
	/// </summary>
	public Func<Vector3> GetPosition;
	public Action<Vector3> SetPosition;
	private Vector3 position_;

	/// <summary>
	/// Same redirection as GetPosition and SetPosition, applied to the activeSelf property and its
	/// activeSelf_ backing field.
	/// </summary>
	public Func<bool> GetActiveSelf;
	public Action<bool> SetActiveSelf;
	private bool activeSelf_;

	/// <summary>
	/// Key of this controller in the side managers' dictionaries; exceptMe lookups skip it,
	/// SetCharacterGrid registers under it, and IsFamilyBlocking treats array slot i as number i +
	/// 1.
	/// </summary>
	public int myNo;
	
	/// <summary>
	/// Integer status code. ChangeStatus copies the old value into tempCurrentStatus, isDead treats
	/// 12 and 6 as dead, and OrderIdleUnitMove_ acts only on 2, 3 and 7.
	/// </summary>
	public int currentStatus;
	
	public int tempCurrentStatus;
	public BaseParameter baseParam;
	/// <summary> 武器パラメータ. </summary>
	public WeaponParameter baseWeapon;
	public Vector3 lastTouchPosition;
	
	/// <summary>
	/// Next waypoint in world space, set by UpdateArraivalPosition; ProcCharacterArrivedRoutePoint
	/// compares position against it to decide when to pop the next node.
	/// </summary>
	public Vector3 arrivalPosition;
	/// <summary>
	/// Grid form of the same waypoint that arrivalPosition holds in world space.
	/// </summary>
	public Point arrivalGrid;
	
	/// <summary>
	/// Converts between world positions and grid Points in both directions; most distance
	/// comparisons here convert grids to world positions through it first.
	/// </summary>
	public GridConverter gridConverter;
	public BaseGridMap gridMap;
	/// <summary>
	/// Remaining route, head first. ExistsRoot and OrderUnitToMove_ read its Count, so it must be
	/// non-null before either runs; SearchNsRouteSync replaces it only when a non-empty route is
	/// found.
	/// </summary>
	public List<Node> nodeList;
	/// <summary>
	/// Node most recently popped from nodeList by UpdateArraivalPosition.
	/// </summary>
	public Node nextNode;
	/// <summary>
	/// While true, ProcCharacterArrivedRoutePoint does not advance to the next node even if
	/// nodeList still holds one.
	/// </summary>
	public bool isSearchingRoot;
	/// <summary>
	/// Start grid of the current move, set by either UpdateStartAndGoalPosition overload.
	/// </summary>
	public Point pStart;

	/// <summary>
	/// Goal grid of the current move; OrderIdleUnitMove_ also uses it as the goal when re-ordering
	/// idle members.
	/// </summary>
	public Point pGoal;

	/// <summary>
	/// Grid seen by the last IsChangeGrid call that detected a change; equal grids return early
	/// without touching it.
	/// </summary>
	public Point tempGridPosition;

	/// <summary>カメラタッチキュー</summary>
	public System.Collections.Queue touchQueue;

	//! 攻撃範囲を円とするか
	public bool isAttackRangeCircle;
	

	//! ルートを探索し始めるまでに待つフレーム数
	public int searchWaitFrame = 2;
	//! ルートを探索する間隔（フレーム単位）
	public int searchRootFrameCount = 1;


	//! ターゲットとの直線とみなす距離（実距離）
	public float circleRangeComp = 2.0f;

	//! 別の敵を攻撃し始めるまでに敵を捜す間隔（フレーム単位）
	public int attackEnemySpanFrameCount = 1;
	//! 別の基地を攻撃し始めるまでに敵を捜す間隔（フレーム単位）
	public int attackCastleSpanFrameCount = 1;
	//! 別のハートマシンを攻撃し始めるまでに敵を捜す間隔（フレーム単位）
	public int attackHeartMachineSpanFrameCount = 1;

	//! 敵を探す間隔（秒）
	public float searchEnemyTimeSpan = 0.25f;
	//! 敵を探す間隔（秒）計測監視
	public float searchEnemyTimer;

	//! 逃げる場所の座標
	public Vector3 goBackwardPosition;
	//! 攻撃グリッドの中心
	public Vector3 centerGridPosition;
	
	//! 逃げることが可能かどうか
	public bool isEnableGoingBackward = true;

	//! グリッド中心から攻撃を開始するか
	public bool isEnableAttackFromGridCenter = true;
	

	/// <summary>死亡確認のフレーム数</summary> 
	public int deadWaitFrame = 60;
	/// <summary>死亡確認フレームカウンタ</summary> 
	public int deadWaitCount = 1;

	/// <summary>最後に攻撃した目標検索のフレーム数</summary>
	public int trailSearchFrame = 10;
	/// <summary>最後に攻撃した目標検索のフレームカウンタ</summary>
	public int trailSearchCount = 1;

	//! 回転方向
	public int tempDirection;

	//! 部隊管理
	public MultiBattleIndividualUnitManager indivUnitManager;

	//! 部隊移動指示の間隔（秒）
	public float moveOrderSpanTime = 0.25f;
	//! 部隊移動指示の間隔（秒）計測監視
	public float moveOrderTimer;
	//! 部隊の移動グリッド時に他部隊が居ても、先に行けるようにする
	public bool canMoveUnitGrid = true;

	/// <summary>
	/// Starts the delayed call: while true, FixedUpdate adds deltaTime to delayFunctionCounter, and
	/// once it reaches delayFunctionTimeSec the flag is cleared, the counter reset and
	/// multiDelayFunction invoked once. multiDelayFunction must be set before raising the flag.
	/// </summary>
	public bool startDelayFunction;
	public System.Action multiDelayFunction;
	public float delayFunctionCounter;
	public float delayFunctionTimeSec;

	/// <summary>キャラクターのスキル</summary>
	public CharacterSkill mySkill;

	/// <summary>キャラクターの知恵</summary>
	public CharacterAbility myAbility;

	//! 建造命令フラグ
	public bool commonFlagStartBuilding = false;
	//! 封印命令フラグ
	public bool commonFlagStartOpening = false;
	//! ハートマシン建造が完了したフラグ
	public bool isCompletedBuildHeartMachine = false;

	//! 攻撃力UPレート
	public float skillPowerRate = 1f;
	//! 攻撃力UP期間
	public float skillPowerTime = 0f;
	//! 攻撃力UPタイマー
	public float skillPowerTimer = 0f;

	//! 防御力UPレート
	public float skillDefenseRate = 1f;
	//! 防御力UP期間
	public float skillDefenseTime = 0f;
	//! 防御力UPタイマー
	public float skillDefenseTimer = 0f;
	
	//! 移動速度UPレート
	public float skillRunSpeedRate = 1f;
	//! 移動速度UP期間
	public float skillRunSpeedTime = 0f;
	//! 移動速度UPタイマー
	public float skillRunSpeedTimer = 0f;
	
	//! 召喚速度UPレート
	public float skillSummonSpeedRate = 1f;
	//! 召喚速度UP期間
	public float skillSummonSpeedTime = 0f;
	//! 召喚速度UPタイマー
	public float skillSummonSpeedTimer = 0f;

	//! 毒ダメージ値
	public int poisonDamage = 0;
	//! 毒の効果時間
	public float poisonTime = 0f;
	//! 毒ダメージタイマー
	public float poisonTimer = 0f;
	//! 毒ダメージtimer(一定間隔ごとのダメージ用)
	public float poisonDamagePerTimer = 0f;

	//! 無敵期間のフラグ
	public bool isInvincible = false;
	//! 無敵期間
	public float invincibleTime = 0f;
	//! 無敵のタイマー
	public float invincibleTimer = 0f;

	//! 攻撃力UPレート(スキルではなく、知恵)
	public float AbilityPowerRate { get; set; }
	//! 防御力UPレート(スキルではなく、知恵)
	public float AbilityDefenseRate { get; set; }
	//! HPUPレート(スキルではなく、知恵)
	public float AbilityHpRate { get; set; }
	//! 移動速度UPレート(スキルではなく、知恵)
	public float AbilityRunSpeedRate { get; set; }
	//! 召喚速度UPレート(スキルではなく、知恵)
	public float AbilitySummonSpeedRate { get; set; }

	//! 足跡
	public List<Point> gridFootprints = new List<Point>();

	//! 周囲グリッド(検索用)
	protected Dictionary<string, Grid> aroundGridDict = new Dictionary<string, Grid>();
	//! 周囲グリッド座標(検索用)
	protected List<Point> aroundGridList = new List<Point>();
	//! 攻撃対象候補の番号リスト
	private List<int> targetEnemyNoList = new List<int>();

	//! 回転にかける時間(秒)計測用
	public float rotateTimer = 0f;

	//! 移動速度UPレート(パンドラ)
	public float PandoraRunSpeedRate { get; set; }
	//! 移動速度UPレート計測カウンター(パンドラ)
	public float PandoraRunSpeedTimer { get; set; }
	//! 移動速度UP期間 (パンドラ)
	public float PandoraRunSpeedTime { get; set; }
	//! 攻撃力UPレート(パンドラ)
	public float PandoraAttackRate { get; set; }
	//! 攻撃力UPレート計測カウンター(パンドラ)
	public float PandoraAttackTimer { get; set; }
	//! 攻撃力UPレート期間(パンドラ)
	public float PandoraAttackTime { get; set; }
	//! 防御力UPレート(パンドラ)
	public float PandoraDefenseRate { get; set; }
	//! 防御力UPレート計測カウンター(パンドラ)
	public float PandoraDefenseTimer { get; set; }
	//! 防御力UPレート期間(パンドラ)
	public float PandoraDefenseTime { get; set; }
	//! 召喚速度UPレート(パンドラ)
	public float PandoraSummonSpeedRate { get; set; }
	//! 召喚速度UPレート計測カウンター(パンドラ)
	public float PandoraSummonSpeedTimer { get; set; }
	//! 召喚速度UPレート期間(パンドラ)
	public float PandoraSummonSpeedTime { get; set; }
	//! ハート増加UPレート(パンドラ)
	public float PandoraHeartIncreaseRate { get; set; }
	//! ハート増加UPレート計測カウンター(パンドラ)
	public float PandoraHeartIncreaseTimer { get; set; }
	//! ハート増加UPレート期間(パンドラ)
	public float PandoraHeartIncreaseTime { get; set; }

	//! ステータス異常時のアイコン追加実装
	public Action AddStatusIcon;
	//! スキル有効時間終了時の処理
	public Action CommonSkillExpireProc;
	//! 毒ダメージ処理
	public Func<bool> PoisonDamageProc;

	/// <summary>
	/// Multiplier GetLevelAttackBonus returns for a non-Near weapon when the attacker's grid Level
	/// is above the target's; every other case yields 1, so with 1.2 a value of 100 scaled by it
	/// becomes 120.
	/// </summary>
	public float levelAttackBonusRate = 1.2f;			//! 高低差による攻撃力ボーナス計算用値

	/// <summary>
	/// Side-specific managers; the GetCharacter...Manager helpers pick the player field for
	/// BattleSide.Player and the enemy field for any other value.
	/// </summary>
	public MultiBattleHeartMachineManager playerHeartMachineManager;
	public MultiBattleHeartMachineManager enemysHeartMachineManager;
	public MultiBattleCharacterManager enemyManager;
	public MultiBattleCharacterManager playerManager;
	public MultiBattleUnitManager playerUnitManager;
	public MultiBattleUnitManager enemyUnitManager;
	public MultiBattleCastleManager castleManager;
	public MultiBattleHeartObjManager heartObjManager;
	public MultiBattleStageManager stageManager;
	public MultiBattlePandoraBoxManager pandoraBoxManager;

	//! マルチバトルモード
	public BattleMode battleMode;
	//! 自分のゲームサイド
	public BattleSide battleSide;

	/// <summary>
	/// Reads from GetPosition when assigned, otherwise from the private position_ field; Move and
	/// ProcCharacterArrivedRoutePoint both go through this property.
	/// </summary>
	public Vector3 position {
		get {
			if (GetPosition == null) {
				return this.position_;
			} else {
				return GetPosition();
			}
		}
		// Writes go to SetPosition when assigned, otherwise into position_; a controller with only
		// one of the two delegates set would read and write different stores.
		set {
			if (SetPosition == null) {
				this.position_ = value;
			} else {
				SetPosition(value);
			}
		}
	}

	/// <summary>
	/// Reads from GetActiveSelf when assigned, otherwise from the private activeSelf_ field.
	/// </summary>
	public bool activeSelf {
		get {
			if (GetActiveSelf == null) {
				return this.activeSelf_;
			} else {
				return GetActiveSelf();
			}
		}
		// Writes go to SetActiveSelf when assigned, otherwise into activeSelf_.
		set {
			if (SetActiveSelf == null) {
				this.activeSelf_ = value;
			} else {
				SetActiveSelf(value);
			}
		}
	}

	/// <summary>
	/// Any BattleSide other than Player maps to enemyManager; the Get...HeartMachineManager and
	/// Get...UnitManager helpers below follow the same two-way choice.
	/// </summary>
	public MultiBattleCharacterManager GetCharacterManager(BattleSide battleSide)
	{
		return battleSide == BattleSide.Player ? this.playerManager : this.enemyManager;
	}

	public MultiBattleHeartMachineManager GetCharacterHeartMachineManager(BattleSide battleSide)
	{
		return battleSide == BattleSide.Player ? this.playerHeartMachineManager : this.enemysHeartMachineManager;
	}

	public MultiBattleUnitManager GetCharacterUnitManager(BattleSide battleSide)
	{
		return battleSide == BattleSide.Player ? this.playerUnitManager : this.enemyUnitManager;
	}

	/// <summary>
	/// The opposing side: Player maps to Enemys and every other side to Player.
	/// </summary>
	public BattleSide targetBattleSide { get { return this.battleSide == BattleSide.Player ? BattleSide.Enemys : BattleSide.Player ; } }

	/// <summary>
	/// Translates battleSide into the BaseController.GameSide enum that many query methods below
	/// take.
	/// </summary>
	public BaseController.GameSide gameSide { get { return this.battleSide == BattleSide.Player ? BaseController.GameSide.Player : BaseController.GameSide.Enemy ; } }

	public BaseController.GameSide targetGameSide { get { return this.gameSide == BaseController.GameSide.Player ? BaseController.GameSide.Enemy : BaseController.GameSide.Player ; } }

	/// <summary>
	/// Returns battleSide unchanged.
	/// </summary>
	public BattleSide simulatedBattleSide { get { return this.battleSide; } }

	/// <summary>
	/// Manager for this controller's own side; targetCharacterManager below gives the opposing
	/// side's.
	/// </summary>
	public MultiBattleCharacterManager characterManager { get { return GetCharacterManager(this.battleSide); } }

	public MultiBattleCharacterManager targetCharacterManager { get { return GetCharacterManager(this.targetBattleSide); } }

	public MultiBattleHeartMachineManager characterHeartMachineManager { get { return GetCharacterHeartMachineManager(this.battleSide); } }

	public MultiBattleHeartMachineManager targetCharacterHeartMachineManager { get { return GetCharacterHeartMachineManager(this.targetBattleSide); } }

	/// <summary>
	/// Called once per fixed step with the step length. Order: the one-shot delayed callback, then
	/// skill, poison and invincibility timers, then Pandora timers, then the periodic re-order of
	/// idle unit members.
	/// </summary>
	public void FixedUpdate(float deltaTime)
	{
		if (startDelayFunction)
		{
			// The threshold is checked before adding deltaTime, so the callback fires on the step
			// after the counter reaches delayFunctionTimeSec; a delay of 0 fires on the first step
			// after the flag is raised.
			if (delayFunctionCounter >= delayFunctionTimeSec)
			{
				delayFunctionCounter = 0;
				startDelayFunction = false;
				multiDelayFunction.Invoke();
			}
			else
			{
				delayFunctionCounter += deltaTime;
			}
		}

		UpdateBuffTimer(deltaTime);

		//パンドラの処理
		UpdatePandoraTimer(deltaTime);

		KeepOrderIdleUnitMove_(deltaTime);
	}

	/// <summary>
	/// Re-issues idle-member move orders every moveOrderSpanTime seconds. Without a unit manager or
	/// with zero units nothing runs and the timer does not advance. The firing step resets the
	/// timer without adding deltaTime, so with 0.25 the period is 0.25 seconds plus one step.
	/// </summary>
	protected void KeepOrderIdleUnitMove_(float deltaTime)
	{
		if (indivUnitManager == null || indivUnitManager.unitNum == 0)
		{
			return;
		}

		if (moveOrderTimer >= moveOrderSpanTime) {
			moveOrderTimer = 0;
			OrderIdleUnitMove_();
		} else {
			moveOrderTimer += deltaTime;
		}
	}

	/// <summary>
	/// Re-orders idle members toward pGoal from the current grid: status 3 uses TouchType.Double,
	/// statuses 2 and 7 use Single, and any other status issues nothing. OrderPlayerIdleUnitToMove_
	/// passes idleUnitOnly, so only members in status 1 are sent.
	/// </summary>
	private void OrderIdleUnitMove_()
	{
		switch(currentStatus)
		{
		case 3:
			OrderPlayerIdleUnitToMove_(baseParam.GetGridPosition(), pGoal, TouchType.Double);
			break;
		case 2:
		case 7:
			OrderPlayerIdleUnitToMove_(baseParam.GetGridPosition(), pGoal, TouchType.Single);
			break;
		}
	}

	/// <summary>
	/// Each skill rate counts as active while it differs from 1. Its timer counts up to its
	/// duration, then the rate returns to 1, the timer to 0, and CommonSkillExpireProc runs.
	/// Durations are left as they are. Example: a rate of 1.5 with duration 10 is reset on the
	/// first step after the timer passes 10.
	/// </summary>
	public void UpdateBuffTimer(float deltaTime)
	{
		// 全体のタイマー共通化し更新
		// 攻撃力
		if (!Utility.IsFloatEqual(skillPowerRate, 1f))
		{
			if (skillPowerTimer >= skillPowerTime)
			{
				skillPowerRate = 1f;
				skillPowerTimer = 0f;
				if (this.CommonSkillExpireProc != null) { this.CommonSkillExpireProc(); }
				BattleConsole.Log("expire power up time!");
			}
			else
			{
				skillPowerTimer += deltaTime;
			}
		}

		// 防御力
		if (!Utility.IsFloatEqual(skillDefenseRate, 1f))
		{
			if (skillDefenseTimer >= skillDefenseTime)
			{
				skillDefenseRate = 1f;
				skillDefenseTimer = 0f;
				if (this.CommonSkillExpireProc != null) { this.CommonSkillExpireProc(); }
				BattleConsole.Log("expire defense up time!");
			}
			else
			{
				skillDefenseTimer += deltaTime;
			}
		}

		// 召喚速度
		if (!Utility.IsFloatEqual(skillSummonSpeedRate, 1f))
		{
			if (skillSummonSpeedTimer >= skillSummonSpeedTime)
			{
				skillSummonSpeedRate = 1f;
				skillSummonSpeedTimer = 0f;
				if (this.CommonSkillExpireProc != null) { this.CommonSkillExpireProc(); }
				BattleConsole.Log("expire summon speed up time!");
			}
			else
			{
				skillSummonSpeedTimer += deltaTime;
			}
		}

		// 移動速度
		if (!Utility.IsFloatEqual(skillRunSpeedRate, 1.0f))
		{
			if (skillRunSpeedTimer >= skillRunSpeedTime)
			{
				skillRunSpeedRate = 1.0f;
				skillRunSpeedTimer = 0f;
				if (this.CommonSkillExpireProc != null) { this.CommonSkillExpireProc(); }
				BattleConsole.Log("expire run speed up time!");
			}
			else
			{
				skillRunSpeedTimer += deltaTime;
			}
		}

		// 毒ダメージ
		if (poisonTimer > 0f)
		{
			// Poison is tracked only while poisonTimer is above zero, so it has to be started with
			// a positive timer through SetPoisonTimer. It ends once poisonTimer reaches
			// poisonTime, clearing damage and both timers.
			if (poisonTimer >= poisonTime)
			{
				poisonDamage = 0;
				poisonTimer = 0f;
				poisonDamagePerTimer = 0f;
				if (this.CommonSkillExpireProc != null) { this.CommonSkillExpireProc(); }
				BattleConsole.Log("expire poison damage!");
			}
			else
			{
				// Ticks run on their own counter while poisonTimer still advances every step.
				// Example: poisonTime 12 gives ticks after about 5 and 10 seconds before expiry.
				// PoisonDamageProc runs only when set and poisonDamage is positive, and its bool
				// result is ignored.
				if (poisonDamagePerTimer >= poisonDamagePerSec)
				{
					poisonDamagePerTimer = 0f;
					// 一定間隔ごとにダメージを与える
					if (this.PoisonDamageProc != null && poisonDamage > 0)
					{
						this.PoisonDamageProc();
					}
				}
				else
				{
					poisonDamagePerTimer += deltaTime;
				}
				poisonTimer += deltaTime;
			}
		}

		// 無敵期間
		if (this.isInvincible)
		{
			// Invincibility stays on until invincibleTimer reaches invincibleTime; a duration of 0
			// clears the flag on the first step after it is set.
			if (invincibleTimer >= invincibleTime)
			{
				invincibleTimer = 0f;
				this.isInvincible = false;
				if (this.CommonSkillExpireProc != null) { this.CommonSkillExpireProc(); }
				BattleConsole.Log("expire invincible!");
			}
			else
			{
				invincibleTimer += deltaTime;
			}
		}
	}

	/// <summary>
	/// パンドラのバフデバフ用の時間更新を行う処理
	/// </summary>
	/// <param name="deltaTime">FixedUpdate の deltaTime</param>
	public void UpdatePandoraTimer(float deltaTime)
	{
		// 攻撃力
		if (!Utility.IsFloatEqual(PandoraAttackRate, 1f))
		{
			// Same count-up and reset as the skill timers, but expiry runs no callback and logs
			// nothing. The rates are auto-properties that start at 0, and 0 differs from 1, so an
			// uninitialised rate with duration 0 is reset to 1 on its first step.
			if (PandoraAttackTimer >= PandoraAttackTime)
			{
				PandoraAttackRate = 1f;
				PandoraAttackTimer = 0f;
			}
			else
			{
				PandoraAttackTimer += deltaTime;
			}
		}
		// 防御力
		if (!Utility.IsFloatEqual(PandoraDefenseRate, 1f))
		{
			if (PandoraDefenseTimer >= PandoraDefenseTime)
			{
				PandoraDefenseRate = 1f;
				PandoraDefenseTimer = 0f;
			}
			else
			{
				PandoraDefenseTimer += deltaTime;
			}
		}
		// 移動速度
		if (!Utility.IsFloatEqual(PandoraRunSpeedRate, 1f))
		{
			if (PandoraRunSpeedTimer >= PandoraRunSpeedTime)
			{
				PandoraRunSpeedRate = 1f;
				PandoraRunSpeedTimer = 0f;
			}
			else
			{
				PandoraRunSpeedTimer += deltaTime;
			}
		}
		// 召喚速度
		if (!Utility.IsFloatEqual(PandoraSummonSpeedRate, 1f))
		{
			if (PandoraSummonSpeedTimer >= PandoraSummonSpeedTime)
			{
				PandoraSummonSpeedRate = 1f;
				PandoraSummonSpeedTimer = 0f;
			}
			else
			{
				PandoraSummonSpeedTimer += deltaTime;
			}
		}
		// ハートの増加
		if (!Utility.IsFloatEqual(PandoraHeartIncreaseRate, 1f))
		{
			if (PandoraHeartIncreaseTimer >= PandoraHeartIncreaseTime)
			{
				PandoraHeartIncreaseRate = 1f;
				PandoraHeartIncreaseTimer = 0f;
			}
			else
			{
				PandoraHeartIncreaseTimer += deltaTime;
			}
		}
	}

	/// <summary>
	/// Sets only the five Pandora rates to the neutral 1; durations and timers stay as they are.
	/// The properties start at 0 and GetRunSpeed multiplies by PandoraRunSpeedRate, so this needs
	/// to run before that rate is read.
	/// </summary>
	public void InitPandoraRate()
	{
		this.PandoraRunSpeedRate = 1f;
		this.PandoraAttackRate = 1f;
		this.PandoraDefenseRate = 1f;
		this.PandoraSummonSpeedRate = 1f;
		this.PandoraHeartIncreaseRate = 1f;
	}

	/// <summary>
	/// Sets the five Ability rates to the neutral 1. GetRunSpeed multiplies by a member's
	/// AbilityRunSpeedRate, which would otherwise be the auto-property default of 0.
	/// </summary>
	public void InitAbilityRate()
	{
		this.AbilityPowerRate = 1f;
		this.AbilityDefenseRate = 1f;
		this.AbilityHpRate = 1f;
		this.AbilityRunSpeedRate = 1f;
		this.AbilitySummonSpeedRate = 1f;
	}

	public int GetStatus() {
		return this.currentStatus;
	}

	public Point GetGoalGird() {
		return this.pGoal;
	}

	public Point GetStartGrid() {
		return this.pStart;
	}

	/// <summary>
	/// Only one previous status is kept: two calls in a row leave tempCurrentStatus holding the
	/// value set by the first call.
	/// </summary>
	public void ChangeStatus(int newStatus) {
		this.tempCurrentStatus = this.currentStatus;
		this.currentStatus = newStatus;
	}

	// ソルジャー召喚可能か
	public bool CanSummon() {
		// Summoning needs both checks on indivUnitManager; the overload below checks the cost
		// against a given heart value instead.
		return indivUnitManager.IsEnoughCost() && indivUnitManager.IsEnoughSize();
	}

	public bool CanSummon(int heart) {
		return indivUnitManager.IsEnoughCost(heart) && indivUnitManager.IsEnoughSize();
	}

	public bool IsEnoughCost() {
		return indivUnitManager.IsEnoughCost();
	}

	public bool IsEnoughCost(int heart) {
		return indivUnitManager.IsEnoughCost(heart);
	}

	public bool IsEnoughSize() {
		return indivUnitManager.IsEnoughSize();
	}

	// 経路が存在するかどうか、trueで存在する
	public bool ExistsRoot {
		get {
			// Reads nodeList.Count, so nodeList must already exist; an exhausted route reports
			// false.
			return this.nodeList.Count > 0;
		}
	}

	public int GetAttack() {
		return baseParam.GetAttack();
	}

	public int GetDefense() {
		return baseParam.GetDefense();
	}

	public int GetMyNo() {
		return this.myNo;
	}

	public void SetMyNo(int myNo) {
		this.myNo = myNo;
	}

	public void SetWeaponParameter(WeaponParameter param) {
		this.baseWeapon = param;
	}

	public void SetCharacterSkill(CharacterSkill skill) {
		this.mySkill = skill;
	}

	public CharacterSkill GetCharacterSkill() {
		return this.mySkill;
	}

	public void SetCharacterAbility(CharacterAbility ability) {
		this.myAbility = ability;
	}

	public CharacterAbility GetCharacterAbility() {
		return this.myAbility;
	}

	public List<int> GetRangeTargetNoList(Point current, int range, BaseController.GameSide side) {
		this.gridMap.GetAroundGridPosition(this.aroundGridList, current.x, current.y, range, true);
		Dictionary<int, BaseParameter> dicParam = null;
		List<int> targetEnemyNoList = new List<int>();
		if (side == BaseController.GameSide.Player) {
			dicParam = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetMultiBattleCharacterManager().GetBaseParameterDictionary();
		}
		else {
			dicParam = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetMultiBattleCharacterManager().GetBaseParameterDictionary();
		}
		foreach (Point key in this.aroundGridList) {
			foreach (KeyValuePair<int, BaseParameter> param in dicParam) {
				if (key == param.Value.GetGridPosition()) {
					targetEnemyNoList.Add(param.Key);
				}
			}
		}
		return targetEnemyNoList;
	}

	public BaseParameter GetBaseParam() {
		return this.baseParam;
	}

	public MultiBattleIndividualUnitManager GetIndividualUnitManager() {
		return this.indivUnitManager;
	}

	// 死亡したかどうか
	public bool isDead() {
		// Only statuses 12 and 6 count as dead.
		return ((this.currentStatus == 12) || (this.currentStatus == 6));
	}

	// 移動
	public void Move(Vector3 goal, float speed, float delta) {
		// Vector3.MoveTowards never passes the goal, so repeated calls end exactly on it, which
		// the arrival check in ProcCharacterArrivedRoutePoint depends on. Example: speed 4 and
		// delta 0.02 move at most 0.08 units per call.
		position = Vector3.MoveTowards(this.position, goal, speed * delta);
	}

	/// <summary>
	/// Three paths. A controller that is not a MultiBattleUnitController and has units uses
	/// unitData.RunSpeed times skillRunSpeedRate, times the first active member's
	/// AbilityRunSpeedRate when that member exists and is alive. Otherwise baseParam speed is
	/// scaled by the skill and Pandora rates. Example: RunSpeed 3, skill 1.5, member 1.2 gives 5.4.
	/// The Pandora rate applies only on the last path.
	/// </summary>
	public float GetRunSpeed() {
		if (!(this is MultiBattleUnitController))
		{
			// 部隊の特殊処理
			if (indivUnitManager.unitNum > 0)
			{
				List<int> unitIndexList = indivUnitManager.GetActiveIndexList();
				if (unitIndexList.Count > 0)
				{
					MultiBattleUnitController cont = indivUnitManager.GetUnitController(unitIndexList[0]);
					if (cont != null && !cont.isDead())
					{
						return indivUnitManager.unitData.RunSpeed * this.skillRunSpeedRate * cont.AbilityRunSpeedRate;
					}
				}
				return indivUnitManager.unitData.RunSpeed * this.skillRunSpeedRate;
			}
		}
		return baseParam.GetRunSpeed() * this.skillRunSpeedRate * this.PandoraRunSpeedRate;
	}

	/// <summary>
	/// Fills nodeList with the route from start to goal. Without the search table the simple map is
	/// first reverted and each blocked grid set to Direction.None, so blocks from an earlier call
	/// do not carry over. With the table, blockList is not used.
	/// </summary>
	public void SearchNsRouteSync(Point start, Point goal,
	                             List<Point> blockList) {
		
		if (!GameConst.IS_ENABLE_SEARCH_TABLE)
		{
			this.gridMap.RevertSimpleMapGirdData();
			
			foreach (Point p in blockList)
			{
				int index = this.gridMap.GetSimpleMap().GetIndex(p.x, p.y);
				this.gridMap.GetSimpleMap().SetGrid(index, Direction.None);
			}
		}

		// Both indices come from the simple map even on the search-table path, where they are cast
		// to short; indices must fit in a short there.
		int aIndex = this.gridMap.GetSimpleMap().GetIndex(start.x, start.y);
		int bIndex = this.gridMap.GetSimpleMap().GetIndex(goal.x, goal.y);

		if (GameConst.IS_ENABLE_SEARCH_TABLE) {
			List<short> ret = this.gridMap.GetShortSearch().GetObjectiveIndexList((short)aIndex, (short)bIndex);
			// nodeList is replaced only for a non-empty result; a null or empty search leaves the
			// previous route in place, so callers needing an empty route must clear it themselves.
			if (ret != null && ret.Count > 0) {
				this.nodeList = new List<Node>();
				foreach (short i in ret) {
					Node node = new Node(this.gridMap.GetSimpleMap().GetX(i), this.gridMap.GetSimpleMap().GetY(i));
					this.nodeList.Add(node);
				}
			}
		}
		else
		{
			List<int> ret = this.gridMap.GetSimpleMap().GetObjectiveIndexList(aIndex, bIndex);
			if (ret.Count > 0) {
				this.nodeList = new List<Node>();
				foreach (int i in ret) {
					Node node = new Node(this.gridMap.GetSimpleMap().GetX(i), this.gridMap.GetSimpleMap().GetY(i));
					this.nodeList.Add(node);
				}
			}
		}
	}

	public bool IsLeftSide() {
		// Integer halving puts the middle column on the right: width 9 gives halfNum 4, so columns
		// 0 to 3 are left and 4 to 8 are not.
		int halfNum = gridMap.GetWidth() / 2;
		return gridConverter.GetGridPosition(position).x < halfNum;
	}

	/// <summary>
	/// グリッド位置が変更されたかどうかを返却する。
	/// この関数を実行時直前のグリッド位置を前のグリッド位置として保存しておく。
	/// </summary>
	public bool IsChangeGrid(Point currentGridPosition) {
		// 変更がない場合は、falseを返却し終了
		if (currentGridPosition == tempGridPosition) {
			// An unchanged grid returns before any state changes. On a change, the old
			// tempGridPosition becomes baseParam's previous grid before being overwritten, and the
			// new grid is appended to gridFootprints.
			return false;
		}

		// 前のグリッド位置をセットする
		baseParam.SetPrevGridPosition(tempGridPosition);

		// 現在のグリッド位置の情報でアップデート
		tempGridPosition = currentGridPosition;

		// 足跡として、グリッドの情報を記録しておく
		RecordGridFootprints(tempGridPosition);

		return true;
	}

	/// <summary>足跡の記録</summary>
	/// <param name='latestFootprint'>
	/// 最新の足跡.エンプティなグリッドが対象.
	/// </param>
	private void RecordGridFootprints(Point latestFootprint)
	{
		// First-in, first-out: holding [a, b, c, d, e] and adding f removes a, giving [b, c, d, e,
		// f].
		if (gridFootprints.Count >= gridFootprintNum) {
			gridFootprints.RemoveAt(0);
		}
		gridFootprints.Add(latestFootprint);
	}

	/// <summary>グリッド位置の更新</summary>
	public Point UpdateGridPosition(Vector3 position) {
		// Writes the converted grid to baseParam and to the own side's character manager under
		// myNo, so queries that read either source see the same grid.
		Point currentGrid = gridConverter.ConvertGridPosition(position);
		baseParam.SetGridPosition(currentGrid);
		SetCharacterGrid(currentGrid);

		return currentGrid;
	}

	/// <summary>
	/// Uses Unity's Vector3 equality, which tolerates tiny float differences. On arrival it pops
	/// the next waypoint while a route remains and no search runs; otherwise it sets status 1 and
	/// runs the optional arrived callback, which therefore does not run between intermediate
	/// waypoints.
	/// </summary>
	public void ProcCharacterArrivedRoutePoint(Action arrived = null) {
		if (this.position == this.arrivalPosition) {
			// 経路がある、かつ現在経路探索中ではない場合、次の経路に変更する
			if (this.ExistsRoot && !this.isSearchingRoot) {
				this.UpdateArraivalPosition();
			}
			else {
				this.ChangeStatus (1);
				if (arrived != null) {
					arrived();
				}
			}
		}
	}

	/// <summary>
	/// exceptMe skips the entry keyed myNo from the enemy dictionary whatever this controller's own
	/// side is.
	/// </summary>
	public List<Point> GetEnemyPointList(bool exceptMe = false) {
		List<Point> pointList = new List<Point>();
		Dictionary<int, Point> grids = this.enemyManager.GetCharacterGirdPosition();
		foreach (KeyValuePair<int, Point> pos in grids) {
			if (exceptMe && pos.Key == myNo) { continue; }
			pointList.Add(pos.Value);
		}
		return pointList;
	}

	public List<Point> GetPlayerPointList(bool exceptMe = false) {
		List<Point> pointList = new List<Point>();
		Dictionary<int, Point> grids = this.playerManager.GetCharacterGirdPosition();
		foreach (KeyValuePair<int, Point> pos in grids) {
			if (exceptMe && pos.Key == myNo) { continue; }
			pointList.Add(pos.Value);
		}
		return pointList;
	}

	/// <summary>
	/// exceptMine skips only the castle keyed 0.
	/// </summary>
	public List<Point> GetCastlePointList(bool exceptMine = false) {
		List<Point> pointList = new List<Point>();
		Dictionary<int, Point> grids = this.castleManager.GetCastleGirdPosition();
		foreach (KeyValuePair<int, Point> pos in grids) {
			if (exceptMine && pos.Key == 0) { continue; }
			pointList.Add(pos.Value);
		}
		return pointList;
	}

	public bool CheckHeartGridPosition(Point tapPoint) {
		// gridMap.Get must return a grid here; stray hearts and heart machines both count.
		Grid grid = gridMap.Get(tapPoint.x, tapPoint.y);
		if (grid.IsStrayHeart || grid.IsHeartMachine) { return true; }
		return false;
	}

	public bool CheckCharacterCastleGridPosition(Point tapPoint, BattleSide battleSide) {
		// Linear scan of that side's castle grids for an exact match.
		List<Point> pointList = this.castleManager.GetCharacterCastleGridList(battleSide);
		foreach (Point point in pointList) {
			if (point == tapPoint) {
				return true;
			}
		}
		return false;
	}

	public bool CheckEnemyCastleGridPosition(Point tapPoint) {
		return this.CheckCharacterCastleGridPosition(tapPoint, BattleSide.Enemys);
	}

	public List<Point> GetCharacterPointListFrom(BattleSide battleSide, bool exceptMe = false) {
		// Both branches return every enemy, every player and every castle grid, in that order; the
		// side only chooses which list may drop this controller's own entry.
		return battleSide == BattleSide.Player ? this.GetCharacterPointListFromPlayerSide(exceptMe) : this.GetCharacterPointListFromEnemySide(exceptMe);
	}

	public List<Point> GetCharacterPointListFromPlayerSide(bool exceptMe = false) {
		List<Point> enemyList = GetEnemyPointList(false);
		List<Point> playerList = GetPlayerPointList(exceptMe);
		List<Point> castList = GetCastlePointList(false);
		
		enemyList.AddRange (playerList);
		enemyList.AddRange (castList);
		return enemyList;
	}

	public List<Point> GetCharacterPointListFromEnemySide(bool exceptMe = false) {
		List<Point> enemyList = GetEnemyPointList(exceptMe);
		List<Point> playerList = GetPlayerPointList(false);
		List<Point> castList = GetCastlePointList(false);
		
		enemyList.AddRange (playerList);
		enemyList.AddRange (castList);
		return enemyList;
	}

	/// <summary>
	/// Returns the key of the first character in dictionary order standing on (x, y), or -1 when
	/// none does.
	/// </summary>
	public int GetCharacterNumberOnGridPosition(int x, int y, BattleSide battleSide, bool exceptMe = false) {
		Dictionary<int, Point> dicGrid = GetCharacterManager(battleSide).GetCharacterGirdPosition();
		
		foreach (KeyValuePair<int, Point> grid in dicGrid) {
			if (exceptMe && grid.Key == myNo) { continue; }
			Point pt = grid.Value;
			if (pt.x == x && pt.y == y) {
				return grid.Key;
			}
		}
		return -1;
	}

	public int GetCharacterNumberOnGridPosition(Point point, BattleSide battleSide, bool exceptMe = false) {
		return GetCharacterNumberOnGridPosition(point.x, point.y, battleSide, exceptMe);
	}

	public int GetEnemyNumberOnGridPosition(int x, int y, bool exceptMe = false) {
		return GetCharacterNumberOnGridPosition(x, y, BattleSide.Enemys, exceptMe);
	}

	public int GetEnemyNumberOnGridPosition(Point point, bool exceptMe = false) {
		return GetCharacterNumberOnGridPosition(point.x, point.y, BattleSide.Enemys, exceptMe);
	}

	// 指定グリッドにキャラクターがいる場合、その周囲の足場から最も近いグリッドを返却する
	public Point? GetNearestCharacterGrid(int from_x, int from_y, int tap_x, int tap_y, BattleSide battleSide) {
		int characterId = GetCharacterNumberOnGridPosition (tap_x, tap_y, battleSide);
		if (characterId > 0) {
			this.gridMap.GetAroundGrid (this.aroundGridDict, tap_x, tap_y);
			
			float dist = float.MaxValue;
			string key = null;
			foreach (KeyValuePair<string, Grid> pair in this.aroundGridDict) {
				Grid grid = pair.Value;
				if (!grid.IsPlane ()) {
					continue;
				}
				
				// aroundGridDict is keyed by strings that ConvertI and ConvertJ turn back into the
				// x and y coordinates.
				int x = this.gridMap.ConvertI (pair.Key);
				int y = this.gridMap.ConvertJ (pair.Key);
				
				float tmpDist = Vector2.Distance (new Vector2 (from_x, from_y), new Vector2 (x, y));
				if (tmpDist < dist) {
					key = pair.Key;
					dist = tmpDist;
				}
			}
			
			if (key != null) {
				int x = this.gridMap.ConvertI (key);
				int y = this.gridMap.ConvertJ (key);
				
				return new Point (x, y);
			}
		}
		return null;
	}

	public Point? GetNearestEnemyGrid(int from_x, int from_y, int tap_x, int tap_y) {
		return GetNearestCharacterGrid (from_x, from_y, tap_x, tap_y, BattleSide.Enemys);
	}

	public bool IsCharacterCastleInGridRange(Point grid, int range, BattleSide battleSide) {
		// Refills the shared aroundGridList, then reports true on the first grid that equals any
		// castle grid of the given side.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, grid.x, grid.y, range, false);
		List<Point> castlePointList = this.castleManager.GetCharacterCastleGridList(battleSide);
		
		foreach (Point around in this.aroundGridList) {
			foreach (Point castle in castlePointList) {
				if (around == castle) {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsEnemyCastleInGridRange(Point grid, int range) {
		return IsCharacterCastleInGridRange(grid, range, BattleSide.Enemys);
	}

	public void UpdateStartAndGoalPosition(Vector3 position, Point goal) {
		// Converts the world position to its grid for the start; the Point overload below takes
		// both grids as given.
		this.pStart = this.gridConverter.ConvertGridPosition(position);
		this.pGoal = goal;
	}

	public void UpdateStartAndGoalPosition(Point start, Point goal) {
		this.pStart = start;
		this.pGoal = goal;
	}
	
	/// <summary>
	/// Pops the head of nodeList into nextNode, arrivalGrid and arrivalPosition; it throws on an
	/// empty list, so ProcCharacterArrivedRoutePoint calls it only after ExistsRoot.
	/// </summary>
	public void UpdateArraivalPosition() {
		this.nextNode = this.nodeList[0];
		this.arrivalGrid = new Point(this.nextNode.X, this.nextNode.Y);
		this.arrivalPosition = this.gridConverter.ConvertPosition(nextNode.X, nextNode.Y);
		this.nodeList.RemoveAt(0);
	}

	// 限りなく近い、移動可能なグリッドを返却する
	public Point? GetEmptyGridWhenTappedNoneGrid(Vector3 position, Point current, Point tapPoint) {
		// Searches as the player side with range 1 first and widens to range 2 only when nothing
		// is found; the result is null when both fail.
		Point? pick = GetNearestEmptyTargetGrid(position, current, tapPoint, 1, BaseController.GameSide.Player);
		// 無かった場合一周り大きい範囲を探し、存在しない場合、無しでリターンする
		if (!pick.HasValue) {
			pick = GetNearestEmptyTargetGrid(position, current, tapPoint, 2, BaseController.GameSide.Player);
		}
		
		return pick;
	}

	/// <summary>
	/// Returns a new list of the remaining route, so changing the result does not change nodeList.
	/// </summary>
	public List<Point> GetRoutePointList() {
		List<Point> route = new List<Point>();
		foreach (Node node in this.nodeList) {
			route.Add(new Point(node.X, node.Y));
		}
		return route;
	}

	public bool IsCharacterHeartMachineAlive(int id, BattleSide battleSide) {
		// A missing heart machine and one at 0 HP both count as not alive.
		HeartMachineParameter heart = GetCharacterHeartMachineManager(battleSide).GetHeartMachineParameter(id);
		if (heart != null && heart.GetCurrentHp() > 0) {
			return true;
		}
		return false;
	}

	public bool IsPlayerHeartMachineAlive(int id) {
		return IsCharacterHeartMachineAlive(id, BattleSide.Player);
	}

	public bool IsEnemyHeartMachineAlive(int id) {
		return IsCharacterHeartMachineAlive(id, BattleSide.Enemys);
	}

	// 攻撃対象の範囲を取得する
	public float GetAttackRange() {
		// Has a side effect: when GetRangeModificationMode returns Gain, the additional range is
		// set to 1 before the total is returned. Example: SMALL with 16 units, base 2 and
		// additional 0 gives 2 < 3, so 3 is returned. A Loss result is left for
		// ResetAdditionalRange to apply.
		float baseRange = baseParam.GetAttackRange ();
		float currentRange = baseRange + this.baseParam.GetAdditionalAttackRange();
		
		BaseController.RangeModificationMode mode = this.GetRangeModificationMode(baseRange, currentRange);
		if (mode == BaseController.RangeModificationMode.Gain) {
			baseParam.SetAdditionalAttackRange(1);
		}
		return baseParam.GetAttackRange() + this.baseParam.GetAdditionalAttackRange();
	}
	
	// 追加レンジ分のリセットを行う。リセットできない場合はfalseを返却
	public bool ResetAdditionalRange() {
		
		// Acts only when extra range is present. Example: SMALL with 10 units, base 2 and extra 1
		// gives current 3, and 3 <= 3 is Loss, so the extra is set to 0 and true returned.
		if (this.baseParam.GetAdditionalAttackRange() > 0) {
			// 基本レンジを取得
			float baseRange = baseParam.GetAttackRange ();
			
			// 現状レンジを取得
			float currentRange = baseRange + this.baseParam.GetAdditionalAttackRange();
			
			// 増減してよいかどうか、増加してよいかいけないか、減少してよいかいけないか
			BaseController.RangeModificationMode mode = this.GetRangeModificationMode(baseRange, currentRange);
			
			if (mode == BaseController.RangeModificationMode.Loss) {
				baseParam.SetAdditionalAttackRange(0);
				return true;
			}
		}
		return false;
	}
	
	// 増減してよいかどうか、増加してよいかどうか、減少してよいかどうか
	public BaseController.RangeModificationMode GetRangeModificationMode(float baseRange, float currentRange) {
		// The unit-count threshold depends on size: SMALL 16, MIDDLE 8, LAEGE 4. At or above it,
		// Gain is returned while currentRange is below baseRange + 1; below it, Loss is returned
		// once currentRange reaches baseRange + 1. Any other size, or no change needed, gives
		// None.
		BaseController.RangeModificationMode mode = BaseController.RangeModificationMode.None;
		
		switch(this.indivUnitManager.unitData.Size) {
		case UnitData.SIZE.SMALL:
			if (this.indivUnitManager.unitNum >= 16) {
				if (baseRange + 1 > currentRange) {
					mode = BaseController.RangeModificationMode.Gain;
				}
			}
			else {
				if (baseRange + 1 <= currentRange) {
					mode = BaseController.RangeModificationMode.Loss;
				}
			}
			break;
			
		case UnitData.SIZE.MIDDLE:
			if (this.indivUnitManager.unitNum >= 8) {
				if (baseRange + 1 > currentRange) {
					mode = BaseController.RangeModificationMode.Gain;
				}
			}
			else {
				if (baseRange + 1 <= currentRange) {
					mode = BaseController.RangeModificationMode.Loss;
				}
			}
			break;
			
		case UnitData.SIZE.LAEGE:
			if (this.indivUnitManager.unitNum >= 4) {
				if (baseRange + 1 > currentRange) {
					mode = BaseController.RangeModificationMode.Gain;
				}
			}
			else {
				if (baseRange + 1 <= currentRange) {
					mode = BaseController.RangeModificationMode.Loss;
				}
			}
			break;
		}
		
		return mode;
	}

	public WeaponParameter.RangeType GetRangeType() {
		// Needs baseWeapon to be set through SetWeaponParameter first.
		return this.baseWeapon.GetRangeType();
	}

	// 攻撃対象と直線に射線が存在し、射線上に障害物が存在しない場合、trueを返却する
	public bool CanReachAttack(Point current, Point enemy, WeaponParameter.RangeType rangeType) {
		// 攻撃タイプが遠距離なら障害物無視して攻撃が可能
		if (rangeType != WeaponParameter.RangeType.Near) {
			return true;
		}
		// 攻撃タイプが近距離なら、レベルが異なっていた場合、spot上だったらok そうでなかったらng
		Grid targetGrid = gridMap.Get(enemy.x, enemy.y);
		// For Near weapons, grids on the same Level always pass; across Levels the attack passes
		// only if either grid is a stair. Both grids must exist in gridMap.
		Grid currentGrid = gridMap.Get(current.x, current.y);
		if (currentGrid.Level != targetGrid.Level) {
			if(gridMap.Get(current.x, current.y).IsStair || 
			   gridMap.Get(enemy.x, enemy.y).IsStair) {
				return true;
			}
			return false;
		}
		return true;
	}

	public bool CanReachBuild(Point current, Point heart)
	{
		// Unlike CanReachAttack, stairs do not help here: any Level difference between the two
		// grids refuses the build.
		Grid heartGrid = gridMap.Get(heart.x, heart.y);
		Grid currentGrid = gridMap.Get(current.x, current.y);
		if (currentGrid.Level != heartGrid.Level) {
			return false;
		}
		return true;
	}

	// 射線上の壁チェックを行う
	public int CheckFireLineIsCrossWall(int range, WeaponParameter.RangeType rangeType, int key, Point grid, Point enemy) {
		// 近距離かつレンジが2以上の場合のみ射線をチェックする
		if (range >= 2 && rangeType == WeaponParameter.RangeType.Near) {
			// 壁のリストがなければスルー
			if (this.gridMap.WallGridList.Count == 0) {
				// The key comes back unchanged when the check does not apply or no walls are
				// listed. Otherwise it is returned as soon as one wall in WallGridList is found
				// not crossed by the segment, and -1 only when IsCrossWall holds for every wall.
				// Grid x and y go into the x and z of the vectors.
				return key;
			}
			foreach (Grid wall in this.gridMap.WallGridList) {
				if (!gridMap.IsCrossWall(new Vector3(grid.x, 0, grid.y), new Vector3(enemy.x, 0, enemy.y), wall.X, wall.Y)) {
					return key;
				}
			}
		} else {
			return key;
		}
		// どれも一致しなければ-1
		return -1;
	}

	// 指定の座標から見て最も近いハートマシンのIDを取得する
	public int GetNearestCharacterHeartMachineId(Vector3 myPosition, Point grid, int range, WeaponParameter.RangeType rangeType, BattleSide battleSide) {
		// In circle mode heart machines are never targeted and -1 is returned; myPosition is not
		// used on the grid path.
		if (this.isAttackRangeCircle)
		{
			return -1;
		}
		return GetNearestCharacterHeartMachineIdByGrid (grid, range, rangeType, battleSide);
	}

	// 指定の座標から見て最も近いハートマシンのIDをGridベースで取得する
	public int GetNearestCharacterHeartMachineIdByGrid(Point grid, int range, WeaponParameter.RangeType rangeType, BattleSide battleSide) {
		// Returns the first heart machine, in dictionary order, whose grid lies in range and
		// passes CanReachAttack and the wall check; distances are not compared. -1 means none
		// qualified.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, grid.x, grid.y, range, false);
		Dictionary<int, Point> heartMachinesPoint = GetCharacterHeartMachineManager(battleSide).GetHeartMachinesGridPositions();
		foreach (KeyValuePair<int, Point> heart in heartMachinesPoint) {
			Point p = heart.Value;
			foreach (Point point in this.aroundGridList) {
				if (p == point) {
					if (!CanReachAttack(grid, p, rangeType)) { continue; }
					int ret = CheckFireLineIsCrossWall(range, rangeType, heart.Key, grid, p);
					if ( ret > -1 ) {
						return ret;
					}
				}
			}
		}
		
		return -1;
	}

	// 指定の座標から見て最も近い敵ハートマシンのIDを取得する
	public int GetNearestEnemyHeartMachineId(Vector3 myPosition, Point grid, int range, WeaponParameter.RangeType rangeType) {
		return GetNearestCharacterHeartMachineId (myPosition, grid, range, rangeType, BattleSide.Enemys);
	}

	// 指定の座標から見て最も近い敵ハートマシンのIDをGridベースで取得する
	public int GetNearestEnemyHeartMachineIdByGrid(Point grid, int range, WeaponParameter.RangeType rangeType) {
		return GetNearestCharacterHeartMachineIdByGrid (grid, range, rangeType, BattleSide.Enemys);
	}

	// 指定の座標から見て最も近いヒトガタのIDを取得する
	public int GetNearestCharacterIdByGrid(Vector3 position, Point grid, int range, WeaponParameter.RangeType rangeType, BattleSide battleSide) {
		// ターゲットリストをクリアしておく
		this.targetEnemyNoList.Clear();
		// Two passes. The first records the smallest world distance and every candidate that
		// passed the checks. The second picks, among candidates at that distance, the smallest
		// number. Example: 5 and 3 at 2.0 and 7 at 1.0 give 7; without 7, the result is 3.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, grid.x, grid.y, range, false);
		Dictionary<int, Point> dicGrid = GetCharacterManager(battleSide).GetCharacterGirdPosition();

		// ターゲットの特定
		float dis = float.MaxValue;
		int no = -1;
		foreach (KeyValuePair<int, Point> pair in dicGrid) {
			Point p = pair.Value;
			foreach (Point point in aroundGridList) {
				if (p == point) {
					if (!CanReachAttack(grid, p, rangeType)) { continue; }
					int ret = CheckFireLineIsCrossWall(range, rangeType, pair.Key, grid, p);
					if ( ret > 0 ) {
						Vector3 pos = gridConverter.ConvertPosition(p);
						float distance = Vector3.Distance(position, pos);
						if (distance < dis) {
							dis = distance;
							no = ret;
						}
						// 同じ距離にいるキャラクターを取得する場合に備え、ターゲットキャラクター番号をリストに格納しておく
						this.targetEnemyNoList.Add(ret);
					}
				}
			}
		}

		// 同じ距離の計測対象者がいる(計測完了済み)
		if ( this.targetEnemyNoList.Count > 0 )
		{
			// Starting from int.MaxValue only makes sense because the candidate that set dis is
			// itself in the list and recomputes the same distance, so some entry always matches
			// and the result never stays at MaxValue.
			no = int.MaxValue;	// キャラクター番号が最大値
			for ( int	ii = 0;  ii < this.targetEnemyNoList.Count; ii++)
			{
				int targetNo = this.targetEnemyNoList[ii];
				Vector3 pos = gridConverter.ConvertPosition(dicGrid[targetNo]);
				float distance = Vector3.Distance(position, pos);
				if (Utility.IsFloatEqual(dis, distance) == true && targetNo < no)
				{
					no = targetNo;
				}
			}
		}

		return no;
	}

	// 指定の座標から見て最も近いプレイヤーヒトガタのIDをGridベースで取得する
	public int GetNearestPlayerIdByGrid(Vector3 position, Point grid, int range, WeaponParameter.RangeType rangeType) {
		return GetNearestCharacterIdByGrid (position, grid, range, rangeType, BattleSide.Player);
	}

	// 指定の座標から見て最も近いヒトガタのIDを取得する
	public int GetNearestCharacterId(Vector3 myPosition, Point grid, int range, WeaponParameter.RangeType rangeType, BattleSide battleSide) {
		// Circle mode searches by world radius; otherwise the grid search applies.
		if (this.isAttackRangeCircle)
		{
			return GetNearestCharacterIdByCircle (myPosition, range, rangeType, battleSide);
		}
		return GetNearestCharacterIdByGrid (myPosition, grid, range, rangeType, battleSide);
	}
	
	// 指定の座標から見て最も近いヒトガタのIDを円ベースで取得する
	public int GetNearestCharacterIdByCircle(Vector3 myPosition, int range, WeaponParameter.RangeType rangeType, BattleSide battleSide) {
		// Returns the first character, in dictionary order, inside a radius of range times
		// circleRangeComp world units; with range 3 and 2.0 that radius is 6. Distances are not
		// compared. Wall checks convert both world positions back to grids.
		Dictionary<int, Vector3> dicCharactor = GetCharacterManager(battleSide).GetCharacterPosition();
		foreach (KeyValuePair<int, Vector3> character in dicCharactor) {
			// A near weapon with a range of 2 or more returns a target only when some wall does
			// not cross the line. With no walls listed, the target is returned at once.
			if(PhysicCalculator.Instance.IsInCircleRange(character.Value, myPosition, range * 1 * this.circleRangeComp)) {
				// 攻撃タイプが近接、かつレンジが1より大きい場合
				if (rangeType == WeaponParameter.RangeType.Near && range >= 2) {
					// 射線上に敵以外の障害物（壁）が無いか
					if (this.gridMap.WallGridList.Count == 0) {
						return character.Key;
					}
					foreach (Grid wallGrid in this.gridMap.WallGridList) {
						Point start = this.gridConverter.ConvertGridPosition(myPosition);
						Point goal = this.gridConverter.ConvertGridPosition(character.Value);
						if (!this.gridMap.IsCrossWall(new Vector3(start.x, 0, start.y), new Vector3(goal.x, 0, goal.y), wallGrid.X, wallGrid.Y)) {
							return character.Key;
						}
					}
				}
				else {
					return character.Key;
				}
			}
		}
		return -1;
	}

	// 指定の座標から見て最も近い敵ヒトガタのIDを取得する
	public int GetNearestEnemyId(Vector3 myPosition, Point grid, int range, WeaponParameter.RangeType rangeType) {
		return GetNearestCharacterId (myPosition, grid, range, rangeType, BattleSide.Enemys);
	}
	
	// 指定の座標から見て最も近い敵ヒトガタのIDをGridベースで取得する
	public int GetNearestEnemyIdByGrid(Vector3 position, Point grid, int range, WeaponParameter.RangeType rangeType) {
		return GetNearestCharacterIdByGrid (position, grid, range, rangeType, BattleSide.Enemys);
	}
	
	// 指定の座標から見て最も近い敵ヒトガタのIDを円ベースで取得する
	public int GetNearestEnemyIdByCircle(Vector3 myPosition, int range, WeaponParameter.RangeType rangeType) {
		return GetNearestCharacterIdByCircle (myPosition, range, rangeType, BattleSide.Enemys);
	}

	// 指定のサイドの基地がプレイ中かどうか
	public bool IsCastleAlive(BattleSide side) {
		// A missing castle manager or castle counts as not alive, as does 0 HP.
		if (this.castleManager == null) {
			return false;
		}
		// 自分のサイドの基地を取得
		CastleParameter castle = this.castleManager.GetCastleParameter(side);
		if (castle == null) {
			return false;
		}
		return castle.GetCurrentHp() > 0;
	}

	// 指定の座標から見て最も近いプレイヤーヒトガタのIDを取得する
	public int GetNearestPlayerId(Vector3 myPosition, Point currentGrid, int range, WeaponParameter.RangeType rangeType) {
		return GetNearestCharacterId(myPosition, currentGrid, range, rangeType, BattleSide.Player);
	}


	public bool CheckAttackToPoint(Point a_targetGrid, Point a_attackerGrid, int a_range,
	                               WeaponParameter.RangeType a_rangeType)
	{
		// Answers whether the target grid is hittable from the attacker's grid. Key 0 is passed to
		// the wall check so that only its -1 result signals a blocked line, and the first match in
		// range decides the answer.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, a_attackerGrid.x,
		                                   a_attackerGrid.y, a_range, false);
		
		foreach (Point point in this.aroundGridList) {
			if (a_targetGrid == point)
			{
				if (!CanReachAttack(a_attackerGrid, a_targetGrid, a_rangeType)) { return false; }
				
				int ret = CheckFireLineIsCrossWall(a_range, a_rangeType, 0, a_attackerGrid, a_targetGrid);
				if ( ret == -1 ) {
					return false;
				}
				return true;
			}
		}
		return false;
	}

	public bool IsPlayerCastleInGridRange(Point grid, int range) {
		this.gridMap.GetAroundGridPosition(this.aroundGridList, grid.x, grid.y, range, false);
		// Same scan as IsCharacterCastleInGridRange, but the castle list comes from
		// GetPlayerCastleGridList.
		List<Point> castlePointList = this.castleManager.GetPlayerCastleGridList();
		
		foreach (Point around in this.aroundGridList) {
			foreach (Point castle in castlePointList) {
				if (around == castle) {
					return true;
				}
			}
		}
		return false;
	}

	public List<Point> GetAllCharacterGridList(BaseController.GameSide side) {
		List <Point> list = new List<Point>();
		// Collects occupied grids from both managers. The first loop covers playerManager's
		// controllers and skips myNo only for the Player side; the second covers enemyManager's
		// and skips myNo only for the Enemy side. Grids can repeat in the result.
		Dictionary<int, MultiBattleBaseController> dicEnemy = playerManager.GetBaseControllerDictionary();
		Dictionary<int, MultiBattleBaseController> dicPlayer = enemyManager.GetBaseControllerDictionary();
		
		// ヒトガタの足場を取得
		foreach (KeyValuePair<int, MultiBattleBaseController> pair in dicEnemy) {
			// Leaving out this controller's own entry lets queries treat its current grid as free
			// for itself.
			if (side == BaseController.GameSide.Player && pair.Key == myNo) { continue; }
			BaseParameter parameter = pair.Value.GetBaseParam();
			list.Add(parameter.GetGridPosition());		// 現在グリッドのみとして処理を終了する（プレイヤーサイド）

			// 部隊が移動可能跡グリットの場合
			if (!canMoveUnitGrid)
			{
				MultiBattleIndividualUnitManager indivUnitManager = pair.Value.GetIndividualUnitManager();
				List<int> indivIndexList = indivUnitManager.GetActiveIndexList();
				foreach (int unitIndex in indivIndexList)
				{
					// Members are looked up through the other controller's indivUnitManager, using
					// indices taken from that controller's list.
					MultiBattleUnitController cont = indivUnitManager.GetUnitController(unitIndex);
					BaseParameter unitParam = cont.GetBaseParam();
					list.Add(unitParam.GetGridPosition());
				}
			}
		}
		
		foreach (KeyValuePair<int, MultiBattleBaseController> pair in dicPlayer) {
			if (side == BaseController.GameSide.Enemy && pair.Key == myNo) { continue; }
			BaseParameter parameter = pair.Value.GetBaseParam();
			list.Add(parameter.GetGridPosition());		// 現在グリッドのみとして処理を終了する（プレイヤーサイド）

			// 部隊が移動可能跡グリットの場合
			if (!canMoveUnitGrid)
			{
				MultiBattleIndividualUnitManager indivUnitManager = pair.Value.GetIndividualUnitManager();
				List<int> indivIndexList = indivUnitManager.GetActiveIndexList();
				foreach (int unitIndex in indivIndexList)
				{
					MultiBattleUnitController cont = indivUnitManager.GetUnitController(unitIndex);
					BaseParameter unitParam = cont.GetBaseParam();
					list.Add(unitParam.GetGridPosition());
				}
			}
		}
		return list;
	}
	
	// 指定のグリッド＋移動先グリッドからターゲットのグリッドにて、誰も居ない最も近い足場を返却する
	public Point? GetNearestEmptyTargetGrid(Vector3 position, Point grid, Point target, int range, BaseController.GameSide side, bool includeCenter = false) {
		// Candidates are grids within range of the target that exist, are plane, share the
		// target's Level and are not occupied by anyone in GetAllCharacterGridList. The winner is
		// picked by route length from grid through the search table; position is not used. Null
		// means no candidate is reachable.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, target.x, target.y, range, includeCenter);
		List<Point> characterList = GetAllCharacterGridList(side);
		List<Point> targetList = new List<Point>();

		// 足場を取得した中で、「足場・かつ自分を含め」他に誰も存在しないグリッドリストを取得（足場にいるキャラクターで足場が取られている）
		// かつ、ターゲットと同じレベルの場所を取得
		foreach (Point around in this.aroundGridList) {
			Grid grid2 = this.gridMap.Get(around.x, around.y);

			if (grid2 == null) continue;
			if (!grid2.IsPlane ()) continue;
			// =========================
			// ターゲットと異なる高さの場合を除外する処理追加			
			Grid targetGrid = this.gridMap.Get(target.x, target.y);
			if (targetGrid == null || targetGrid.Level != grid2.Level) continue;
			// =========================
			bool targetFind = true;
			foreach (Point characterPoint in characterList) {
				if (around == characterPoint) {
					targetFind = false;
					break;
				}
			}
			if (targetFind) {
				targetList.Add(around);
			}
		}
		// 経路長が最も短くなる足場を選定する
		Point? nearTarget = GetShortestDistanceGridWithSearchTable(grid, targetList);
		
		return nearTarget;
	}

	protected Point? GetShortestDistanceGridWithSearchTable(Point current, List<Point> gridList)
	{
		// Scores each candidate by the summed GetLinearStep values along its table route. For
		// route [a, b, c] from current, the sum is step(current, a) + step(a, b) + step(b, c).
		// fromIndex is recomputed for every candidate, candidates with empty routes are skipped,
		// and ties keep the earlier one.
		float currentDistance = float.MaxValue;
		Point? currentPoint = null;
		
		for ( int	i = 0; i < gridList.Count; i++)
		{
			int fromIndex = this.gridMap.GetShortSearch().GetIndex(current.x, current.y);
			int toIndex =  this.gridMap.GetShortSearch().GetIndex(gridList[i].x, gridList[i].y);
			
			List<short> ret = this.gridMap.GetShortSearch().GetObjectiveIndexList((short)fromIndex, (short)toIndex);
			
			if (ret.Count == 0)
			{
				continue;
			}
			
			float dist = 0;
			
			for (int j = 0; j < ret.Count; j++ )
			{
				dist += this.gridMap.GetShortSearch().GetLinearStep(fromIndex, ret[j]);
				if ( ret.Count > (j+1))
				{
					fromIndex = ret[j];
				}
			}
			
			if ( dist < currentDistance)
			{
				currentDistance = dist;
				currentPoint = new Point(gridList[i].x, gridList[i].y);
			}
		}
		
		if (!currentPoint.HasValue)
		{
			return null;
		}

		return currentPoint;
	}

	// 指定のグリッド＋移動先グリッドから、ターゲットのグリッドにて、誰も居ない最も近いグリッドを返却する
	public Point? GetShortestDistanceAndEmptyTargetGrid(Vector3 position, Point grid, Point target, int range, BaseController.GameSide side) {
		// Free plane grids around the target are scored by world distance to the target's own
		// grid, not to position; the Point(-1, -1) sentinel becomes null when no free grid exists.
		// position and grid are not used.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, target.x, target.y, range);
		List<Point> characterList = GetAllCharacterGridList(side);
		List<BaseController.PointGrid> surroundGrids = new List<BaseController.PointGrid>();
		
		// 足場を取得した中で、「足場・かつ自分を含め」他に誰も存在しないグリッドリストを取得（足場にいるキャラクターで足場が取られている）
		foreach (Point around in this.aroundGridList) {
			Grid grid2 = this.gridMap.Get(around.x, around.y);

			if (!grid2.IsPlane ()) {
				continue;
			}
			
			bool targetFind = true;
			foreach (Point characterPoint in characterList) {
				if (around == characterPoint) {
					targetFind = false;
				}
			}
			if (targetFind) {
				surroundGrids.Add(new BaseController.PointGrid(around, grid2));
			}
		}
		float closeDist = float.MaxValue;
		Point nearTarget = new Point (-1, -1);
		foreach (BaseController.PointGrid targ in surroundGrids) {
			Vector3 pos = this.gridConverter.ConvertPosition (targ.GetPoint());
			Vector3 goalPos = this.gridConverter.ConvertPosition (target);		// 移動先のグリッドから一番近い足場を探したい
			float distance = Vector3.Distance (goalPos, pos);			
			if (distance < closeDist) {
				closeDist = distance;
				nearTarget = targ.GetPoint();
			}
		}

		if (nearTarget != new Point (-1, -1)) {
			return nearTarget;
		}
		return null;
	}

	// 指定の位置から、ターゲットのグリッドの周囲で最も近い足場グリッドを返却する
	public Point? GetShortestDistanceGridAroundTargetGrid(Vector3 position, Point target, int range) {
		// Unlike the methods above, occupancy is ignored: the plane grid around the target closest
		// to position wins, or null if none is plane.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, target.x, target.y, range);
		List<BaseController.PointGrid> surroundGrids = new List<BaseController.PointGrid>();
		
		// 足場となるグリッドリストを取得
		foreach (Point around in this.aroundGridList) {
			Grid grid2 = this.gridMap.Get(around.x, around.y);
			
			if (!grid2.IsPlane ()) {
				continue;
			}
			
			surroundGrids.Add(new BaseController.PointGrid(around, grid2));
		}
		float closeDist = float.MaxValue;
		Point nearTarget = new Point (-1, -1);
		foreach (BaseController.PointGrid targ in surroundGrids) {
			Vector3 pos = this.gridConverter.ConvertPosition (targ.GetPoint());
			float distance = Vector3.Distance (position, pos);			
			if (distance < closeDist) {
				closeDist = distance;
				nearTarget = targ.GetPoint();
			}
		}
		if (nearTarget != new Point (-1, -1)) {
			return nearTarget;
		}
		return null;
	}

	public Point? GetNearestEmptyTrailTargetGrid(Vector3 position, Point grid, Point target,  WeaponParameter.RangeType rangeType, int range, BaseController.GameSide side) {
		// Collects free plane grids around the target and splits them by whether their Level
		// matches the target's. The first entry of the route from the target's grid to grid acts
		// as a turning point, and the free grid nearest to it wins. Same-level grids are tried
		// first; different-level grids only for non-Near weapons. No route gives null.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, target.x, target.y, range, false);
		List<Point> characterList = GetAllCharacterGridList (side);
		List<BaseController.PointGrid> regularTargetList = new List<BaseController.PointGrid>();
		Grid targetGrid = this.gridMap.Get(target.x, target.y);

		// 足場を取得した中で、「足場・かつ自分を含め」他に誰も存在しないグリッドリストを取得（足場にいるキャラクターで足場が取られている）
		foreach (Point around in this.aroundGridList) {
			Grid grid2 = this.gridMap.Get(around.x, around.y);

			if (!grid2.IsPlane ()) {
				continue;
			}

			bool targetFind = true;
			foreach (Point characterPoint in characterList) {
				if (around == characterPoint) {
					targetFind = false;
				}
			}
			if (targetFind) {
				regularTargetList.Add(new BaseController.PointGrid(around, grid2));
			}
		}

		List<BaseController.PointGrid> sameLevelGrid = new List<BaseController.PointGrid>();
		List<BaseController.PointGrid> differenceLevelGrid = new List<BaseController.PointGrid>();

		foreach (BaseController.PointGrid p in regularTargetList) {
			if (targetGrid.Level == p.GetGrid().Level) {
				sameLevelGrid.Add(p);
			} else {
				differenceLevelGrid.Add(p);
			}
		}

		int tIndex = this.gridMap.GetSimpleMap().GetIndex(target.x, target.y);
		int aIndex = this.gridMap.GetSimpleMap().GetIndex(grid.x, grid.y);
		
		// 攻撃対象「敵」のグリッドから、自分自身の足場グリッドへの経路情報を取得
		List<short> ret = this.gridMap.GetShortSearch().GetObjectiveIndexList((short)tIndex, (short)aIndex);

		if (ret == null || ret.Count == 0) {
			return null;
		}

		// 攻撃対象の足場から一番近い足場グリッドを予測する
		short goalIndex = ret[0];
		Point turningPoint = new Point(this.gridMap.GetSimpleMap().GetX(goalIndex), this.gridMap.GetSimpleMap().GetY(goalIndex));
		
		float fDistance = float.MaxValue;
		Point fNearTarget = new Point (-1, -1);

		// 同階層での計測
		foreach (BaseController.PointGrid targ in sameLevelGrid) {		
			Vector3 pos = this.gridConverter.ConvertPosition (targ.GetPoint ());
			Vector3 turningPos = this.gridConverter.ConvertPosition (turningPoint);
			float distance = Vector3.Distance (turningPos, pos);			
			if (distance < fDistance) {
				fDistance = distance;
				fNearTarget = targ.GetPoint();
			}
		}

		if (fNearTarget != new Point (-1, -1)) {
			return fNearTarget;
		}

		//! 遠距離の場合、違う高さでも計測する
		if (rangeType == WeaponParameter.RangeType.Near) {
			return null;
		}

		// 異なる階層での計測
		fDistance = float.MaxValue;
		fNearTarget = new Point (-1, -1);
		foreach (BaseController.PointGrid targ in differenceLevelGrid) {		
			Vector3 pos = this.gridConverter.ConvertPosition (targ.GetPoint ());
			Vector3 turningPos = this.gridConverter.ConvertPosition (turningPoint);
			float distance = Vector3.Distance (turningPos, pos);			
			if (distance < fDistance) {
				fDistance = distance;
				fNearTarget = targ.GetPoint();
			}
		}

		if (fNearTarget != new Point (-1, -1)) {
			return fNearTarget;
		}

		return null;
	}

	// 建造可能なハート上に移動用足場が存在するか
	public bool IsTargetHeartGridInBuildRange(Point grid, Point target) {
		// True only for a target within one grid of grid and on the same Level, per CanReachBuild.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, grid.x, grid.y, 1, false);
		
		foreach (Point around in this.aroundGridList) {
			if (target == around) {
				if(CanReachBuild(grid, target)){
					return true;
				}
			}
		}
		return false;
	}

	// 指定のプレイヤーのハートマシンを攻撃可能かどうか判定する
	public bool IsTargetPlayerHeartMachineInAttackRange(Vector3 position, Point grid, int range, WeaponParameter.RangeType rangeType, int heartNo) {
		// Circle mode never targets heart machines; the grid check below is used otherwise.
		if (this.isAttackRangeCircle) {
			return false;		// ハートマシンは円による攻撃判定は使用しないため
		}
		return IsTargetPlayerHeartMachineInGridRange(grid, range, rangeType, heartNo);
	}

	// 指定のヒトガタのハートマシンを攻撃可能かどうか判定する
	public bool IsTargetCharacterHeartMachineInGridRange(Point grid, int range, WeaponParameter.RangeType rangeType, int heartNo, BattleSide battleSide) {
		this.gridMap.GetAroundGridPosition(this.aroundGridList, grid.x, grid.y, range, false);
		
		// The heart machine must exist for heartNo, since its grid is read without a null check.
		// Key 1 is passed to the wall check, so a result above 0 means the line is open.
		HeartMachineParameter heart = this.GetCharacterHeartMachineManager(battleSide).GetHeartMachineParameter(heartNo);
		Point heartPos = heart.GetGridPosition();
		foreach (Point point in this.aroundGridList) {
			if (heartPos == point) {
				if (!CanReachAttack(grid, heartPos, rangeType)) { return false; }
				int ret = CheckFireLineIsCrossWall(range, rangeType, 1, grid, heartPos);
				if ( ret > 0 ) {
					return true;
				}
			}
		}

		return false;
	}

	// 指定のヒトガタのハートマシンを攻撃可能かどうか判定する
	public bool IsTargetPlayerHeartMachineInGridRange(Point grid, int range, WeaponParameter.RangeType rangeType, int heartNo) {
		return IsTargetCharacterHeartMachineInGridRange(grid, range, rangeType, heartNo, BattleSide.Player);
	}

	// 指定のサイドのハートマシンを攻撃可能かどうか判定する
	public bool IsTargetCharacterHeartMachineInAttackRange(Vector3 position, Point grid, int range, WeaponParameter.RangeType rangeType, int heartNo, BattleSide battleSide) {
		if (this.isAttackRangeCircle) {
			return false;		// ハートマシンは円による攻撃判定は使用しないため
		}
		return IsTargetCharacterHeartMachineInGridRange(grid, range, rangeType, heartNo, battleSide);
	}

	// 指定の敵ヒトガタのハートマシンを攻撃可能かどうか判定する
	public bool IsTargetEnemyHeartMachineInAttackRange(Vector3 position, Point grid, int range, WeaponParameter.RangeType rangeType, int heartNo) {
		return IsTargetCharacterHeartMachineInAttackRange (position, grid, range, rangeType, heartNo, BattleSide.Enemys);
	}

	// 指定の敵ヒトガタのハートマシンを攻撃可能かどうか判定する
	public bool IsTargetEnemyHeartMachineInGridRange(Point grid, int range, WeaponParameter.RangeType rangeType, int heartNo) {
		return IsTargetCharacterHeartMachineInGridRange (grid, range, rangeType, heartNo, BattleSide.Enemys);
	}

	// 指定のサイドの基地を攻撃可能かどうか判定する
	public bool IsCharacterCastleInAttackRange(Vector3 myPosition, Point grid, int range, BattleSide battleSide) {
		if (this.isAttackRangeCircle) {
			return false;		// 基地は円による攻撃判定は使用しないため
		}
		return IsCharacterCastleInGridRange(grid, range, battleSide);
	}

	// 指定の敵基地を攻撃可能かどうか判定する
	public bool IsEnemyCastleInAttackRange(Vector3 myPosition, Point grid, int range) {
		return IsCharacterCastleInAttackRange(myPosition, grid, range, BattleSide.Enemys);
	}
	
	// 指定のプレイヤー基地を攻撃可能かどうか判定する
	public bool IsPlayerCastleInAttackRange(Vector3 myPosition, Point grid, int range) {
		return IsCharacterCastleInAttackRange(myPosition, grid, range, BattleSide.Player);
	}

	public Point? GetTrailTargetPoint(Vector3 position, Point myGrid, int charaNo, WeaponParameter.RangeType rangeType, int range, BaseController.GameSide side) {
		// For the Player side the character is looked up in enemyManager, for the other side in
		// playerManager, and a missing character gives null. A free grid near the target's route
		// is preferred, and the target's previous grid is the fallback.
		Point trailTarget;
		Point? trailclosePoint, trailLongPoint;
		if (side == BaseController.GameSide.Player) {
			CharacterParameter character = enemyManager.GetCharacterParameter(charaNo);
			if(character != null) {
				trailTarget = character.GetGridPosition();
				trailLongPoint = character.GetPrevGridPosition();
				trailclosePoint = GetNearestEmptyTrailTargetGrid(position, myGrid, trailTarget, rangeType, range, side);
			}else{
				return null;
			}
		} else {
			CharacterParameter character = playerManager.GetCharacterParameter(charaNo);
			if(character != null){
				trailTarget = character.GetGridPosition();
				trailLongPoint = character.GetPrevGridPosition();
				trailclosePoint = GetNearestEmptyTrailTargetGrid(position, myGrid, trailTarget, rangeType, range, side);
			}else{
				return null;
			}
		}
		
		Point? retPoint = (trailclosePoint != null ? trailclosePoint : trailLongPoint);
		
		return retPoint;
	}

	public Point ChoiseCastlePoint(Vector3 position, List<Point> castleList, BaseController.GameSide side) {
		List<Point> pickList = new List<Point>();
		foreach (Point point in castleList) {
			// Builds a deduplicated ring of grids within range 1 of every castle grid, then
			// removes the castle grids themselves; aroundGridList is refilled for each castle.
			this.gridMap.GetAroundGridPosition(aroundGridList, point.x, point.y, 1, false);
			foreach (Point p in this.aroundGridList) {
				if (!pickList.Contains(p)) { pickList.Add(p); }
			}
		}
		foreach(Point point in castleList) {
			if (pickList.Contains(point)) { pickList.Remove(point); }
		}
		
		// 基地の周りで空いているグリッドリスト
		List<Point> bezeList = new List<Point>();
		
		// 候補のグリッド内にキャラクターがいないか探す
		List<Point> charList = side == BaseController.GameSide.Enemy ? this.GetCharacterPointListFromEnemySide(true) : this.GetCharacterPointListFromPlayerSide(true);
		foreach (Point p in pickList) {
			bool find = true;
			foreach (Point p2 in charList) {
				if (p == p2) { find = false; }
				if (!find) { break; }
			}
			if (find) {
				if (!bezeList.Contains(p)) {
					bezeList.Add(p);
				}
			}
		}
		
		float distance = float.MaxValue;
		// The nearest free ring grid by world distance to position wins; with no free grid the
		// result stays Point(0, 0).
		Point p3 = new Point(0, 0);
		foreach (Point p in bezeList) {
			Vector3 pos = this.gridConverter.ConvertPosition(p);
			float dis = Vector3.Distance(position, pos);
			if (dis < distance) {
				distance = dis;
				p3 = p;
			}
		}
		
		return p3;
	}

	public Point ChoisePlayerCastlePoint(Vector3 position, BaseController.GameSide side) {
		List<Point> castleList = this.castleManager.GetPlayerCastleGridList();
		return this.ChoiseCastlePoint(position, castleList, side);
	}

	public Point ChoiseEnemyCastlePoint(Vector3 position, BaseController.GameSide side) {
		List<Point> castleList = this.castleManager.GetEnemyCastleGridList();
		return this.ChoiseCastlePoint(position, castleList, side);
	}

	// ハートを建設できるか判定する。各マネージャサイドに建設ハートの管理情報がある
	public bool IsBuildableHeart(Point grid) {
	   		// Both sides' heart machine managers must permit the grid.
	   		return playerHeartMachineManager.isBuildPermit(grid) &&
				enemysHeartMachineManager.isBuildPermit(grid);
	}

	public bool IsTargetInGridRange(Point a_current, Point a_target, int range) {
		// Exact membership test of a_target among the grids within range of a_current.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, a_current.x, a_current.y, range, false);
		
		foreach (Point point in this.aroundGridList) {
			if (a_target == point) {
				return true;
			}
		}
		return false;
	}

	// 指定の敵の高さが自分と同じレベルかどうか、trueで同じレベル、falseで違うレベル
	public bool IsSameLevel(Point me, Point target) {
		Grid meGrid = gridMap.Get(me.x, me.y);
		Grid trGrid = gridMap.Get(target.x, target.y);
		
		// Logs both levels on every call.
		BattleConsole.Log("myGridLevel:" + meGrid.Level + " trGridLevel:" + trGrid.Level);
		
		return meGrid.Level == trGrid.Level;
	}
	public Point? GetPlayerBuildableHeartGrid(Point grid) {

		Point? closeGrid = GetAroundHeartGrid (grid);
		return closeGrid;
	}
		
	public List<Point> GetPlayerBuildableHeartGridList(Point grid) {

		List<Point> heartGridList = GetAroundHeartGridList (grid);
		return heartGridList;
	}

	public Point? GetAroundHeartGrid(Point grid) {
		
		// Returns the first grid within range 1, in aroundGridList order, that is in
		// HeartGridList, or null when none is.
		this.gridMap.GetAroundGridPosition(this.aroundGridList, grid.x, grid.y, 1, false);
		foreach (Point around in this.aroundGridList) {
			foreach (Grid heart in this.gridMap.HeartGridList) {
				Point p = new Point (heart.X, heart.Y);
				if (around == p) {
					return p;
				}
			}
		}
		return null;
	} 

	public List<Point> GetAroundHeartGridList(Point grid) {

		// This local list shadows the field of the same name: this.aroundGridList is refilled as
		// scratch while the local list collects and returns the heart grids.
		List<Point> aroundGridList = new List<Point> ();
		this.gridMap.GetAroundGridPosition(this.aroundGridList, grid.x, grid.y, 1, false);
		foreach (Point around in this.aroundGridList) {
			foreach (Grid heart in this.gridMap.HeartGridList) {
				Point p = new Point (heart.X, heart.Y);
				if (around == p) {
					aroundGridList.Add(p);
				}
			}
		}
		return aroundGridList;
	}

	public Point? GetAroundCharacterHeartMachineGrid(Point grid, BattleSide battleSide) {
		// プレイヤーにくっついているハートを取得
		this.gridMap.GetAroundGridPosition(this.aroundGridList, grid.x, grid.y, 1, false);
		
		// Looks up the heart machine whose key equals the integer value of battleSide; with no
		// such key, or when it is not within one grid, null is returned.
		Dictionary<int, Point> heartsPoint = GetCharacterHeartMachineManager(battleSide).GetHeartMachinesGridPositions();
		if (!heartsPoint.ContainsKey((int)battleSide)) {
			return null;
		}
		Point heartGrid = heartsPoint[(int)battleSide];
		foreach (Point point in this.aroundGridList) {
			if (point == heartGrid) {
				return point;
			}
		}
		
		return null;
	}

	public Point? GetAroundEnemyHeartMachineGrid(Point grid) {
		return GetAroundCharacterHeartMachineGrid(grid, BattleSide.Enemys);
	}

	public Point? GetAroundPlayerHeartMachineGrid(Point grid) {
		return GetAroundCharacterHeartMachineGrid(grid, BattleSide.Player);
	}

	public bool IsEmptyAndPlaneGrid(Point target) {
		Grid grid = gridMap.Get(target.x, target.y);
		
		// Requires a plane grid and no character of either side on it, including this controller;
		// only each character's own grid is checked, not unit members'.
		if (!grid.IsPlane()) { return false; }
		
		Dictionary<int, BaseParameter> dicPlayer = playerManager.GetBaseParameterDictionary();
		Dictionary<int, BaseParameter> dicEnemy = enemyManager.GetBaseParameterDictionary();
		
		foreach (KeyValuePair<int, BaseParameter> param in dicPlayer) {
			if (target == param.Value.GetGridPosition()) { return false; }
		}
		foreach (KeyValuePair<int, BaseParameter> param in dicEnemy) {
			if (target == param.Value.GetGridPosition())	{ return false; }
		}
		return true;
	}

	// マルチバトルではキャラクターとユニットの通信が分かれているので、そのまま一緒に検索する処理に置き換えてある
	public bool IsEmptyGrid(Point target, bool exceptMe, BaseController.GameSide side) {
		// exceptMe ignores this controller's own entry, and only in its own side's dictionary and
		// only when it stands on target; everyone else blocks.
		Dictionary<int, BaseParameter> dicPlayer = playerManager.GetBaseParameterDictionary();
		Dictionary<int, BaseParameter> dicEnemy = enemyManager.GetBaseParameterDictionary();

		foreach (KeyValuePair<int, BaseParameter> param in dicPlayer) {
			if (exceptMe && param.Key == myNo && side == BaseController.GameSide.Player && target == param.Value.GetGridPosition()) { continue; }
			if (target == param.Value.GetGridPosition()) { return false; }
		}
		foreach (KeyValuePair<int, BaseParameter> param in dicEnemy) {
			if (exceptMe && param.Key == myNo && side == BaseController.GameSide.Enemy && target == param.Value.GetGridPosition()) { continue; }
			if (target == param.Value.GetGridPosition()) { return false; }
		}

		return true;
	}

	// 現在地、待機、目的地にキャラクターがいるかどうか
	public bool IsSomeoneOnGrid(Point current, Point goal, BaseController.GameSide side, bool checkIdle = false) {
		
		// Allies are checked first; checkIdle affects only that ally check, never the enemy check.
		if (IsFamilyBlocking (current, goal, side, checkIdle)) {
			return true;
		}
		if (IsEnemyBlocking (current, goal, side)) {
			return true;
		}
		return false;
	}

	// 味方（自身は除く）が指定のグリッドを塞いでいるかどうか
	public bool IsFamilyBlocking(Point current, Point goal, BaseController.GameSide side, bool checkIdle) {
		// CharacterGrid slot i belongs to character number i + 1; empty slots are skipped, and a
		// filled slot needs a controller under that number. An ally on current blocks when it is
		// moving with goal current, when it is not moving and its grid equals goal, or, with
		// checkIdle, when it is not moving on current.
		Point?[] grids = (side == BaseController.GameSide.Player ? playerManager.CharacterGrid : enemyManager.CharacterGrid);
		for (int i = 0; i < grids.Length; i++) {
			int no = i + 1;
			if (no == myNo) {
				continue;
			}
			MultiBattleBaseController controller;
			Point? grid = grids[i];
			if(!grid.HasValue){ continue; }
			
			controller = (side == BaseController.GameSide.Player ? playerManager.GetCharacterController(no) : enemyManager.GetCharacterController(no));
			if(grids[i].Value == current) {
				if(BaseStatus.IsMoving(controller.GetStatus()) && controller.GetGoalGird() == current) { return true; }
				if(!BaseStatus.IsMoving(controller.GetStatus()) && controller.GetBaseParam().GetGridPosition() == goal) { return true; }
				if(checkIdle && !BaseStatus.IsMoving(controller.GetStatus()) && controller.GetBaseParam().GetGridPosition() == current) { return true; }
			}
		}

		return false;
	}

	public bool IsEnemyBlocking(Point current, Point goal, BaseController.GameSide side) {
		// 敵（指定のサイドからみて敵）
		Point?[] grids = (side == BaseController.GameSide.Player ? enemyManager.CharacterGrid : playerManager.CharacterGrid);
		for (int i = 0; i < grids.Length; i++) {
			int no = i + 1;
			MultiBattleBaseController controller;
			Point? grid = grids[i];
			if(!grid.HasValue){ continue; }
			
			controller = (side == BaseController.GameSide.Player ? enemyManager.GetCharacterController(no) : playerManager.GetCharacterController(no));
			if(controller.GetBaseParam().GetGridPosition() == current) { return true; }
		}
		
		return false;
	}

	public bool IsSomeoneOnGridFromPlayerSide(Point current, Point goal) {
		return this.IsSomeoneOnGrid(current, goal, BaseController.GameSide.Player);
	}

	public bool IsSomeoneOnGridFromPlayerSide(Point current, Point goal, bool checkIdle) {
		return this.IsSomeoneOnGrid(current, goal, BaseController.GameSide.Player, checkIdle);
	}

	public bool IsSomeoneOnGridFromEnemySide(Point current, Point goal) {
		return this.IsSomeoneOnGrid(current, goal, BaseController.GameSide.Enemy);
	}

	public bool IsSomeoneOnGridFromEnemySide(Point current, Point goal, bool checkIdle) {
		return this.IsSomeoneOnGrid(current, goal, BaseController.GameSide.Enemy, checkIdle);
	}

	public Point? GetFootprintGrid(BaseController.GameSide side) {
		// Walks gridFootprints from the newest entry to earlier ones and returns the first
		// footprint not occupied; the Point(-1, -1) sentinel becomes null when none is found.
		List<Point> characterList = GetAllCharacterGridList (side);	// 全権キャラ取得
		
		Point fp = new Point(-1, -1);
		for (int i = this.gridFootprints.Count - 1; i > 0; i--){
			Point gridFootprint = this.gridFootprints[i];
			bool find = true;
			
			foreach(Point p in characterList){
				if(p == gridFootprint){
					find = false;
					break;
				}
			}
			
			if(find){
				fp = gridFootprint;
				break;
			}
		}
		
		if(fp == new Point(-1, -1)){
			return null;
		}
		return fp;
	}

	public Point? GetNeighborhoodGrid(Vector3 position, Point current, Point prev, BaseController.GameSide side, int range) {
		// Grids within range of current that are in bounds, plane and on current's Level are
		// collected when unoccupied. prev is returned whenever no occupied grid equals it; retHit
		// is set only inside the inner loop, so when no candidate survives the filters, prev is
		// returned too. Otherwise the free grid nearest to position wins, or Point(-1, -1).
		this.gridMap.GetAroundGridPosition(this.aroundGridList, current.x, current.y, range, false);
		
		List<Point> characterList = GetAllCharacterGridList(side);
		
		bool retHit = true;
		List<Point> retGridList = new List<Point>();
		foreach(Point p in this.aroundGridList){
			if(gridMap.IsOutOfRange(p.x, p.y)) { continue; }
			if (!gridMap.Get(p.x, p.y).IsPlane()){ continue; }
			
			// 高低差がある場合は足場として使用しない、階段としての足場は使用可能
			if (gridMap.Get(p.x, p.y).Level != gridMap.Get(current.x, current.y).Level) {
				continue;
			}
			
			bool findNewGrid = true;
			foreach(Point cp in characterList){
				if(cp == prev){
					retHit = false;
				}
				
				if(cp == p){
					findNewGrid = false;
				}
			}
			
			if(findNewGrid && !retGridList.Contains(p)){
				retGridList.Add(p);
			}
		}
		
		// 前の場所に他のキャラクターがいない場合はそこへ戻る
		if (retHit){
			return prev;
		}
		
		// 近い場所を探索
		float dis = float.MaxValue;
		Point tmpGrid = new Point(-1, -1);
		foreach(Point p in retGridList){
			Vector3 pos = this.gridConverter.ConvertPosition(p);

			float distance = Vector3.Distance(position, pos);
			if(distance < dis){
				dis = distance;
				tmpGrid = p;
			}
		}
		
		return tmpGrid;
	}

	// 自身が乗っているグリッドから脱出できる、もっとも近い位置に存在する足場グリッドを取得
	public Point GetTargetGridForEscape(Vector3 position, Point prevGrid, BaseController.GameSide side) {
		// On a stair the newest free footprint is used. Otherwise the search widens from range 1
		// to 10 and stops at the first result with non-negative coordinates. A null from the
		// footprint search falls back to baseParam's previous grid; if all ten ranges fail, the
		// last Point(-1, -1) is returned.
		Point? pp;
		// 前処理
		pp = null;
		
		// 階段上にいた場合は特殊処理
		if (gridMap.Get(prevGrid.x, prevGrid.y).IsStair) {
			// 足跡を踏む
			pp = GetFootprintGrid(side);
		} else {
			// 逃げる座標を再計算する
			int range = 10;
			for(int i = 1; i <= range; i++){
				pp = GetNeighborhoodGrid(position, prevGrid, baseParam.GetPrevGridPosition(), side, i);
				if(pp.HasValue && pp.Value.x > -1 && pp.Value.y > -1){
					break;
				}
			}
		}
		Point? point = (pp == null ? baseParam.GetPrevGridPosition() : pp);
		
		return point.Value;
	}

	public void SetCharacterGrid(Point grid){
		// Registers the grid for myNo in the own side's character manager.
		GetCharacterManager(battleSide).SetCharacterGrid(myNo, grid);
	}

	/// <summary>
	/// Claims the escape grid at once in baseParam and the manager, so other queries treat it as
	/// taken before this character moves. The current grid becomes the previous one. Status 14 is
	/// set with animation(true) when going backward is allowed, otherwise status 1 with
	/// animation(false). Unit members are then ordered toward currentGrid with a single touch.
	/// </summary>
	public void MoveIntterpution_(Point escapeGrid, Vector3 position, Point currentGrid, BaseController.GameSide side, Action<bool> animation = null) {
		goBackwardPosition = gridConverter.ConvertPosition (escapeGrid);
		baseParam.SetGridPosition (escapeGrid);
		baseParam.SetPrevGridPosition (currentGrid);
		this.SetCharacterGrid(escapeGrid);
		
		if(isEnableGoingBackward) {
			ChangeStatus (14);
			if (animation != null) {
				animation(true);
			}
		}else{
			ChangeStatus (1);
			if (animation != null) {
				animation(false);
			}
		}
		
		OrderUnitToMove_ (currentGrid, GetRoutePointList(), currentGrid, TouchType.Single, side);
	}

	public int GetDirectionNo() {
		return GetDirectionNo (Vector3.forward);
	}

	public int GetDirectionNo(Point prevGoal, Point goal) {
		// Converts both grids to world positions and passes the normalized difference on; equal
		// grids give a zero vector.
		Vector3 prev = gridConverter.ConvertPosition (prevGoal);
		Vector3 next = gridConverter.ConvertPosition (goal);
		
		Vector3 v = next - prev;
		Vector3 n = v.normalized;
		return GetDirectionNo (n);
	}

	public int GetDirectionNo(Vector3 forward) {
		// Steps from the centre of grid (1,1) along forward in 0.1 increments until the position
		// falls in another grid, giving up after at most 52 conversions. The column with x 0 gives
		// 4 and x 2 gives 6 for every y, (1,0) gives 8 and (1,2) gives 2; staying in (1,1), as a
		// zero vector does, gives 0.
		Point point = new Point (1, 1);
		Point current = new Point (1, 1);
		
		Vector3 center = gridConverter.ConvertPosition (point);
		Vector3 direction = center + (forward * 0.1f);
		
		int loop = 0;
		while (true) {
			current = gridConverter.ConvertGridPosition (direction);
			if (current != point) { break; }
			direction += forward * 0.1f;
			if (loop > 50) { break; }
			loop++;
		}
		
		if (current.x == 0 && current.y == 0) { return 4; }
		if (current.x == 1 && current.y == 0) { return 8; }
		if (current.x == 2 && current.y == 0) { return 6; }
		if (current.x == 0 && current.y == 1) { return 4; }
		if (current.x == 2 && current.y == 1) { return 6; }
		if (current.x == 0 && current.y == 2) { return 4; }
		if (current.x == 1 && current.y == 2) { return 2; }
		if (current.x == 2 && current.y == 2) { return 6; }
		
		return 0;
	}

	protected void OrderPlayerUnitToMove_(Point grid, Point goal, TouchType touchType){
		// The four wrappers below pass the current route and fix the side; the Idle variants limit
		// the order to members in status 1.
		OrderUnitToMove_(grid, GetRoutePointList(), goal, touchType, BaseController.GameSide.Player);
	}
	
	protected void OrderEnemyUnitToMove_(Point grid, Point goal, TouchType touchType){
		OrderUnitToMove_(grid, GetRoutePointList(), goal, touchType, BaseController.GameSide.Enemy);
	}
	
	protected void OrderPlayerIdleUnitToMove_(Point grid, Point goal, TouchType touchType){
		OrderUnitToMove_(grid, GetRoutePointList(), goal, touchType, BaseController.GameSide.Player, true);
	}
	
	protected void OrderEnemyIdleUnitToMove_(Point grid, Point goal, TouchType touchType){
		OrderUnitToMove_(grid, GetRoutePointList(), goal, touchType, BaseController.GameSide.Enemy, true);
	}

	protected void OrderUnitToMove_(Point grid, List<Point> routeList, Point goal, TouchType touchType, BaseController.GameSide side, bool idleUnitOnly = false) {
		// Nothing happens without units. The facing is computed from the second-to-last route node
		// to goal when nodeList has at least two nodes, otherwise from grid to goal, and is kept
		// in tempDirection; nodeList must exist.
		if (indivUnitManager.unitNum == 0) {
			return;
		}

		rotateTimer = 0f;
		
		int direction = 2;
		if (nodeList.Count <= 1) {
			direction = GetDirectionNo(grid, goal); 
		} else {
			Point p = new Point(nodeList[nodeList.Count - 2].X, nodeList[nodeList.Count - 2].Y);
			direction = GetDirectionNo(p, goal);
		}
		this.tempDirection = direction;
		RunMakePositions(routeList, goal, direction, touchType, side, idleUnitOnly);
	}
	
	private void RunMakePositions(List<Point> routeList, Point goal, int direction, TouchType touchType, BaseController.GameSide side, bool idleUnitOnly = false) {
		// indivUnitManager.MakeUnitPosition gets the goal index, the facing, the active search
		// structure and the combined position list. Each active member then reads its slot back
		// through GetNowGrid of its group index, builds a route from routeList that ends at that
		// slot, and moves along it from its own position.
		int goalIndex = gridMap.GetSimpleMap().GetIndex(goal.x, goal.y);
		List<int> indexList = GetCharacterIndexList(myNo, side);
		
		if (GameConst.IS_ENABLE_SEARCH_TABLE) { 
			this.indivUnitManager.MakeUnitPosition(goalIndex, direction, 
			                                       gridMap.GetShortSearch(),
			                                       indexList);
		}
		else
		{
			this.indivUnitManager.MakeUnitPosition(goalIndex, direction, gridMap.GetSimpleMap(), indexList);
		}
		List<int> activeIndexList = indivUnitManager.GetActiveIndexList();
		foreach (int i in activeIndexList) {
			int index = indivUnitManager.GetNowGrid( indivUnitManager.GetUnitGroupIndex(i) );
			Point key =	new Point(gridMap.GetSimpleMap().GetX(index), gridMap.GetSimpleMap().GetY(index));

			MultiBattleUnitController cont = indivUnitManager.GetUnitController(i);
			if (!idleUnitOnly) {
				// 現在のポイント（アンカースポットを取得する/)
				Point anchorSpot = gridConverter.ConvertGridPosition(cont.position);
				List<Point> indNewRouteList = cont.MakeComplianceRoute(anchorSpot, routeList, key);

				cont.MoveTo(cont.position,
				            anchorSpot,
				            indNewRouteList, touchType, null, null);
			} else {
				// In idle-only mode, only members in status 1 are re-sent. Those moves start from
				// the member's own position.
				if (cont.GetStatus() != 1) {
					continue;
				}
				Point anchorSpot = gridConverter.ConvertGridPosition(cont.position);
				List<Point> indNewRouteList = cont.MakeComplianceRoute(anchorSpot, routeList, key);

				cont.MoveTo(cont.position,
				            anchorSpot,
				            indNewRouteList, touchType, null, null);
			}
		}
	}

	// インデックスのグリッドに要素がない場合は、-1を必ず入れておかないとRemoveAtできない
	public List<int> GetCharacterIndexList(int index, BaseController.GameSide side) {
		// The own side's positions come from the overload taking this controller's number, the
		// other side's without it. The result is player positions followed by enemy positions, and
		// the list returned is the one GetPositions produced, extended in place.
		if(side == BaseController.GameSide.Player){
			List<int> enemyPositions = this.enemyUnitManager.GetPositions();
			List<int> playerPositions = this.playerUnitManager.GetPositions(index);
			
			playerPositions.AddRange(enemyPositions);
			return playerPositions;
		}else{
			List<int> enemyPositions = this.enemyUnitManager.GetPositions(index);
			List<int> playerPositions = this.playerUnitManager.GetPositions();
			
			playerPositions.AddRange(enemyPositions);
			return playerPositions;
		}
	}

	public void OrderUnitToAttackCharacter(int no, BattleSide battleSide) {
		// Sends every active member to attack the given character; the Idle variant below sends
		// only members in status 1.
		List<int> activeIndexList = this.indivUnitManager.GetActiveIndexList();
		foreach (int i in activeIndexList) {
			MultiBattleUnitController cont = this.indivUnitManager.GetUnitController(i);
			cont.ChangeStateToAttackCharacter(no, battleSide);
		}
	}

	public void OrderIdleUnitToAttackCharacter(int no, BattleSide battleSide) {
		List<int> activeIndexList = this.indivUnitManager.GetActiveIndexList();
		foreach (int i in activeIndexList) {
			MultiBattleUnitController cont = this.indivUnitManager.GetUnitController(i);
			if (cont.GetStatus() == 1) {
				cont.ChangeStateToAttackCharacter(no, battleSide);
			}
		}
	}

	public void OrderUnitToAttackEnemy(int enemyNo) {
		this.OrderUnitToAttackCharacter(enemyNo, BattleSide.Enemys);
	}

	public void OrderIdleUnitToAttackEnemy(int enemyNo) {
		this.OrderIdleUnitToAttackCharacter(enemyNo, BattleSide.Enemys);
	}

	public void OrderUnitToAttackPlayer(int playerNo) {
		this.OrderUnitToAttackCharacter(playerNo, BattleSide.Player);
	}

	public void OrderIdleUnitToAttackPlayer(int playerNo) {
		this.OrderIdleUnitToAttackCharacter(playerNo, BattleSide.Player);
	}

	// 指定サイドを攻撃中の部隊を待機に戻す
	public void OrderAttackingCharacterUnitToIdle(BattleSide battleSide, Action animation = null) {
		// Only members that BaseStatus reports as attacking the given side are sent back to idle;
		// the animation callback goes to each of them.
		List <int> activeIndexList = this.indivUnitManager.GetActiveIndexList();
		foreach (int i in activeIndexList) {
			MultiBattleUnitController cont = this.indivUnitManager.GetUnitController(i);
			if (BaseStatus.IsAttackingCharacterSide(cont.GetStatus(), battleSide))
			{
				cont.ChangeStateToIdleProc(animation);
			}
		}
	}

	// 敵を攻撃中の部隊を待機に戻す
	public void OrderAttackingEnemyUnitToIdle(Action animation = null) {
		this.OrderAttackingCharacterUnitToIdle(BattleSide.Enemys, animation);
	}


	public void OrderAttackingPlayerUnitToIdle(Action animation = null) {
		this.OrderAttackingCharacterUnitToIdle(BattleSide.Player, animation);
	}

	public void OrderUnitToIdle(Action animation = null) {
		List <int> activeIndexList = this.indivUnitManager.GetActiveIndexList();
		foreach (int i in activeIndexList) {
			MultiBattleUnitController cont = this.indivUnitManager.GetUnitController(i);
			// Members already in status 1 are skipped, so their animation callback does not run
			// again.
			if (cont.GetStatus() != 1)
			{
				cont.ChangeStateToIdleProc(animation);
			}
		}
	}

	// 基地を攻撃するよう指示
	public void OrderUnitToAttackCastle(BattleSide side) {
		// The castle and heart machine orders below repeat this shape: every active member for the
		// plain order, only status 1 members for the Idle variants.
		List<int> activeIndexList = this.indivUnitManager.GetActiveIndexList();
		foreach (int i in activeIndexList) {
			MultiBattleUnitController cont = this.indivUnitManager.GetUnitController(i);
			cont.ChangeStateToAttackCastle(side);
		}
	}
	
	// 待機中の部隊を基地の攻撃に向かわせる
	public void OrderIdleUnitToAttackCastle(BattleSide side) {
		List<int> activeIndexList = this.indivUnitManager.GetActiveIndexList();
		foreach (int i in activeIndexList) {
			MultiBattleUnitController cont = this.indivUnitManager.GetUnitController(i);
			if (cont.GetStatus() == 1) {
				cont.ChangeStateToAttackCastle(side);
			}
		}
	}
	
	// 敵のハートマシンを攻撃しにいく
	public void OrderUnitToAttackEnemyHeartMachine(int heartNo) {
		List<int> activeIndexList = this.indivUnitManager.GetActiveIndexList();
		foreach (int i in activeIndexList) {
			MultiBattleUnitController cont = this.indivUnitManager.GetUnitController(i);
			cont.ChangeStateToAttackEnemyHeartMachine(heartNo);
		}
	}
	
	// 待機中の部隊を敵ハートマシン攻撃へ向かわせる
	public void OrderIdleUnitToAttackHeartMachine(int heartNo) {
		List<int> activeIndexList = this.indivUnitManager.GetActiveIndexList();
		foreach (int i in activeIndexList) {
			MultiBattleUnitController cont = this.indivUnitManager.GetUnitController(i);
			if (cont.GetStatus() == 1) {
				cont.ChangeStateToAttackEnemyHeartMachine(heartNo);
			}
		}
	}

	// プレイヤーのハートマシンを攻撃するよう指示
	public void OrderUnitToAttackPlayerHeartMachine(int heartNo) {
		List<int> activeIndexList = this.indivUnitManager.GetActiveIndexList();
		foreach (int i in activeIndexList) {
			MultiBattleUnitController cont = this.indivUnitManager.GetUnitController(i);
			cont.ChangeStateToAttackPlayerHeartMachine(heartNo);
		}
	}

	// 待機中の部隊をプレイヤーハートマシン攻撃へ向かわせる
	public void OrderIdleUnitToAttackPlayerHeartMachine(int heartNo) {
		// Walks indices 0 to unitNum - 1 instead of GetActiveIndexList, so GetUnitController must
		// return a controller for each of those indices.
		for (int i = 0; i < this.indivUnitManager.unitNum; i++) {
			MultiBattleUnitController cont = this.indivUnitManager.GetUnitController(i);
			if (cont.GetStatus() == 1) {
				cont.ChangeStateToAttackPlayerHeartMachine(heartNo);
			}
		}
	}

	public void ChangeStateToIdle_() {
		// Sets this controller to status 1, then returns every member not already in status 1 to
		// idle.
		this.ChangeStatus(1);
		OrderUnitToIdle();
	}

	// 指定のグリッドの敵が攻撃可能かどうか判定する
	public bool IsTargetCharacterInAttackRange(Vector3 myPosition, Point grid, int range, WeaponParameter.RangeType rangeType, int playerNo, BattleSide battleSide) {
		// In circle mode this answers false; the grid check applies otherwise.
		if ( isAttackRangeCircle ) {
			return false;		// 円による攻撃判定は使用しないため
		}
		return IsTargetCharacterInGridRange(grid, range, rangeType, playerNo, battleSide);
	}

	// 指定のグリッドのプレイヤーが攻撃可能かどうか判定する
	public bool IsTargetCharacterInGridRange(Point grid, int range, WeaponParameter.RangeType rangeType, int playerNo, BattleSide battleSide) {
		this.gridMap.GetAroundGridPosition (this.aroundGridList, grid.x, grid.y, range, false);
		Dictionary<int, Point> dicGrid = GetCharacterManager(battleSide).GetCharacterGirdPosition();
		// A number absent from the side's dictionary answers false. Key 1 is passed to the wall
		// check, so a result above 0 means the line is open.
		if(!dicGrid.ContainsKey(playerNo)){ return false; }
		Point p = dicGrid [playerNo];
		foreach (Point point in this.aroundGridList) {
			if (p == point) {
				if (!CanReachAttack(grid, p, rangeType)) { return false; }

				int ret = CheckFireLineIsCrossWall(range, rangeType, 1, grid, p);
				if ( ret > 0 ) {
					return true;
				}
			}
		}
		return false;
	}
	
	// 指定のグリッドのプレイヤーが攻撃可能かどうか判定する
	public bool IsTargetPlayerInAttackRange(Vector3 myPosition, Point grid, int range, WeaponParameter.RangeType rangeType, int playerNo) {
		return IsTargetCharacterInAttackRange (myPosition, grid, range, rangeType, playerNo, BattleSide.Player);
	}

	// 指定のグリッドのプレイヤーが攻撃可能かどうか判定する
	public bool IsTargetPlayerInGridRange(Point grid, int range, WeaponParameter.RangeType rangeType, int playerNo) {
		return IsTargetCharacterInGridRange (grid, range, rangeType, playerNo, BattleSide.Player);
	}

	// 指定のグリッドの敵が攻撃可能かどうか判定する
	public bool IsTargetEnemyInAttackRange(Vector3 myPosition, Point grid, int range, WeaponParameter.RangeType rangeType, int enemyNo) {
		return IsTargetCharacterInAttackRange (myPosition, grid, range, rangeType, enemyNo, BattleSide.Enemys);
	}
	
	// 指定のグリッドの敵が攻撃可能かどうか判定する
	public bool IsTargetEnemyInGridRange(Point grid, int range, WeaponParameter.RangeType rangeType, int enemyNo) {
		return IsTargetCharacterInGridRange (grid, range, rangeType, enemyNo, BattleSide.Enemys);
	}

	public bool IsMeOnHigherLevel(Point current, Point target) {
		Grid grid = gridMap.Get(current.x, current.y);
		Grid grid2 = gridMap.Get(target.x, target.y);
		
		// Strictly higher only: equal Levels give false.
		return grid.Level > grid2.Level;
	}

	public float GetLevelAttackBonusFromPlayer(int playerNo, WeaponParameter.RangeType playerRangeType, Point myGrid) {
		// The other character's grid is passed first, so the result is the bonus for that
		// character hitting myGrid with its own range type.
		Point eneGrid = playerManager.GetCharacterParameter(playerNo).GetGridPosition();

		return GetLevelAttackBonus(eneGrid, myGrid, playerRangeType);
	}

	public float GetLevelAttackBonusFromEnemy(int eneNo, WeaponParameter.RangeType enemyRangeType, Point myGrid) {
		Point eneGrid = enemyManager.GetCharacterParameter(eneNo).GetGridPosition();

		return GetLevelAttackBonus(eneGrid, myGrid, enemyRangeType);
	}

	public float GetLevelAttackBonus(Point me, Point target, WeaponParameter.RangeType myRangeType) {

		// Near weapons never get the height bonus; other weapons get levelAttackBonusRate only
		// from a strictly higher Level.
		if (myRangeType != WeaponParameter.RangeType.Near) {
			if (IsMeOnHigherLevel(me, target)) {
				return levelAttackBonusRate;
			}
		}
		return 1;
	}

	public float GetSpecialAttackRate(WeaponData data, UnitData.SIZE targetSize)
	{
		// Returns 1 without special attack data. Otherwise the first matching size picks the
		// PowerList entry at the same index, so the two lists must line up. Example: sizes [SMALL,
		// LAEGE] with powers [1.5, 2.0] give 2.0 for LAEGE.
		if (data == null || data.SpAtk == null || 
		    (data.SpAtk.TargetSizeList == null))
		{
			return 1;
		}
		
		for (int ii = 0; ii < data.SpAtk.TargetSizeList.Count; ii++)
		{
			if (data.SpAtk.TargetSizeList[ii] == targetSize)
			{
				return data.SpAtk.PowerList[ii];
			}
		}
		
		return 1;
	}

	public float GetUnitAttackCompatibilityRate(UnitData unitData, UnitData.SIZE targetSize)
	{
		// The same index-aligned lookup on TargetList and PowerList; unitData must not be null,
		// and a missing compatibility entry or unmatched size gives 1.
		if (unitData.CompatibilityAttack == null)
		{
			return 1;
		}
		
		for (int ii = 0; ii < unitData.CompatibilityAttack.TargetList.Count; ii++)
		{
			if (unitData.CompatibilityAttack.TargetList[ii] == targetSize)
			{
				return unitData.CompatibilityAttack.PowerList[ii];
			}
		}
		
		return 1;
	}

	public float GetUnitDefenseCompatibilityRate(UnitData unitData, UnitData.SIZE targetSize)
	{
		// Defense counterpart of the attack lookup above, with the same index alignment and
		// fallback to 1.
		if (unitData.CompatibilityDefense == null)
		{
			return 1;
		}
		
		for (int ii = 0; ii < unitData.CompatibilityDefense.TargetList.Count; ii++)
		{
			if (unitData.CompatibilityDefense.TargetList[ii] == targetSize)
			{
				return unitData.CompatibilityDefense.PowerList[ii];
			}
		}
		
		return 1;
	}

	public void SetSkillPowerRate(float rate)
	{
		// The rate alone starts nothing useful: UpdateBuffTimer counts the timer up to the
		// duration from SetSkillPowerTime. A rate of exactly 1 is treated as inactive and never
		// counted, and AddStatusIcon runs on every set.
		this.skillPowerRate = rate;

		if (this.AddStatusIcon != null) { this.AddStatusIcon(); }
	}

	public float GetSkillPowerRate()
	{
		return this.skillPowerRate;
	}
	
	public void SetSkillPowerTime(float time)
	{
		this.skillPowerTime = time;
	}
	
	public void SetSkillPowerTimer(float timer)
	{
		this.skillPowerTimer = timer;
	}
	
	public void SetSkillDefenseRate(float rate)
	{
		this.skillDefenseRate = rate;

		if (this.AddStatusIcon != null) { this.AddStatusIcon(); }
	}

	public float GetSkillDefenseRate()
	{
		return this.skillDefenseRate;
	}
	
	public void SetSkillDefenseTime(float time)
	{
		this.skillDefenseTime = time;
	}
	
	public void SetSkillDefenseTimer(float timer)
	{
		this.skillDefenseTimer = timer;
	}
	
	public void SetSkillRunSpeedRate(float rate)
	{
		this.skillRunSpeedRate = rate;

		if (this.AddStatusIcon != null) { this.AddStatusIcon(); }
	}

	public float GetSkillRunSpeedRate()
	{
		return this.skillRunSpeedRate;
	}
	
	public void SetSkillRunSpeedTime(float time)
	{
		this.skillRunSpeedTime = time;
	}
	
	public void SetSkillRunSpeedTimer(float timer)
	{
		this.skillRunSpeedTimer = timer;
	}

	public void SetSkillSummonSpeedRate(float rate)
	{
		this.skillSummonSpeedRate = rate;

		if (this.AddStatusIcon != null) { this.AddStatusIcon(); }
	}
		
	public float GetSkillSummonSpeedRate()
	{
		return this.skillSummonSpeedRate;
	}
	
	public void SetSkillSummonSpeedTime(float time)
	{
		this.skillSummonSpeedTime = time;
	}
	
	public void SetSkillSummonSpeedTimer(float timer)
	{
		this.skillSummonSpeedTimer = timer;
	}
	
	public void SetPoisonDamage(int damage)
	{
		this.poisonDamage = damage;
	}
	
	public void SetPoisonTime(float time)
	{
		this.poisonTime = time;
	}
	
	/// <summary>
	/// Poison runs only while this timer is above zero, so starting it at 0 leaves poison inactive;
	/// the damage and duration setters above do not start it.
	/// </summary>
	public void SetPoisonTimer(float timer)
	{
		this.poisonTimer = timer;

		if (this.AddStatusIcon != null) { this.AddStatusIcon(); }
	}

	/// <summary>
	/// The flag is what UpdateBuffTimer checks; SetInvincibleTime must give a duration, or the flag
	/// clears on the next step.
	/// </summary>
	public void SetInvincible(bool invincible)
	{
		this.isInvincible = invincible;

		if (this.AddStatusIcon != null) { this.AddStatusIcon(); }
	}
	
	public void SetInvincibleTime(float time)
	{
		this.invincibleTime = time;
	}
	
	public void SetInvincibleTimer(float timer)
	{
		this.invincibleTimer = timer;
	}
	
	public void DeactivateBuffEffect()
	{
		this.skillPowerRate = 1.0f;
		this.skillDefenseRate = 1.0f;
		this.skillRunSpeedRate = 1.0f;
		this.skillSummonSpeedRate = 1.0f;
		this.skillPowerTime = 0f;
		this.skillDefenseTime = 0f;
		this.skillRunSpeedTime = 0f;
		this.skillSummonSpeedTime = 0f;
		this.skillPowerTimer = 0f;
		this.skillDefenseTimer = 0f;
		this.skillRunSpeedTimer = 0f;
		this.skillSummonSpeedTimer = 0f;
		this.poisonDamage = 0;
		this.poisonTime = 0f;
		this.poisonTimer = 0f;
		this.poisonDamagePerTimer = 0f;
		this.isInvincible = false;
		this.invincibleTime = 0f;
		this.invincibleTimer = 0f;
		this.PandoraRunSpeedRate = 1.0f;
		this.PandoraAttackRate = 1.0f;
		this.PandoraDefenseRate = 1.0f;
		this.PandoraSummonSpeedRate = 1.0f;
		this.PandoraHeartIncreaseRate = 1.0f;
		this.PandoraRunSpeedTime = 0f;
		this.PandoraAttackTime = 0f;
		this.PandoraDefenseTime = 0f;
		this.PandoraSummonSpeedTime = 0f;
		this.PandoraHeartIncreaseTime = 0f;
		this.PandoraRunSpeedTimer = 0f;
		this.PandoraAttackTimer = 0f;
		this.PandoraDefenseTimer = 0f;
		this.PandoraSummonSpeedTimer = 0f;
		this.PandoraHeartIncreaseTimer = 0f;
	}
	
	public void DeactivateBadEffect()
	{
		// Clears only rates below 1 and any running poison; invincibility and boosts above 1 are
		// kept.
		if (this.skillPowerRate < 1.0f)
		{
			this.skillPowerRate = 1.0f;
			this.skillPowerTime = 0f;
			this.skillPowerTimer = 0f;
		}
		if (this.skillDefenseRate < 1.0f)
		{
			this.skillDefenseRate = 1.0f;
			this.skillDefenseTime = 0f;
			this.skillDefenseTimer = 0f;
		}
		if (this.skillRunSpeedRate < 1.0f)
		{
			this.skillRunSpeedRate = 1.0f;
			this.skillRunSpeedTime = 0f;
			this.skillRunSpeedTimer = 0f;
		}
		if (this.skillSummonSpeedRate < 1.0f)
		{
			this.skillSummonSpeedRate = 1.0f;
			this.skillSummonSpeedTime = 0f;
			this.skillSummonSpeedTimer = 0f;
		}

		//! パンドラの処理
		if (this.PandoraRunSpeedRate < 1.0f) {
			this.PandoraRunSpeedRate = 1.0f;
			this.PandoraRunSpeedTime = 0f;
			this.PandoraRunSpeedTimer = 0f;
		}
		if (this.PandoraAttackRate < 1.0f) {
			this.PandoraAttackRate = 1.0f;
			this.PandoraAttackTime = 0f;
			this.PandoraAttackTimer = 0f;
		}
		if (this.PandoraDefenseRate < 1.0f) {
			this.PandoraDefenseRate = 1.0f;
			this.PandoraDefenseTime = 0f;
			this.PandoraDefenseTimer = 0f;
		}
		if (this.PandoraSummonSpeedRate < 1.0f) {
			this.PandoraSummonSpeedRate = 1.0f;
			this.PandoraSummonSpeedTime = 0f;
			this.PandoraSummonSpeedTimer = 0f;
		}
		if (this.PandoraHeartIncreaseRate < 1.0f) {
			this.PandoraHeartIncreaseRate = 1.0f;
			this.PandoraHeartIncreaseTime = 0f;
			this.PandoraHeartIncreaseTimer = 0f;
		}

		if (this.poisonTimer > 0f)
		{
			this.poisonDamage = 0;
			this.poisonTime = 0f;
			this.poisonTimer = 0f;
			this.poisonDamagePerTimer = 0f;
		}
	}
	
	public void DeactivateGoodEffect()
	{
		// Clears only rates above 1; invincibility, poison and reductions below 1 are kept.
		if (this.skillPowerRate > 1.0f)
		{
			this.skillPowerRate = 1.0f;
			this.skillPowerTime = 0f;
			this.skillPowerTimer = 0f;
		}
		if (this.skillDefenseRate > 1.0f)
		{
			this.skillDefenseRate = 1.0f;
			this.skillDefenseTime = 0f;
			this.skillDefenseTimer = 0f;
		}
		if (this.skillRunSpeedRate > 1.0f)
		{
			this.skillRunSpeedRate = 1.0f;
			this.skillRunSpeedTime = 0f;
			this.skillRunSpeedTimer = 0f;
		}
		if (this.skillSummonSpeedRate > 1.0f)
		{
			this.skillSummonSpeedRate = 1.0f;
			this.skillSummonSpeedTime = 0f;
			this.skillSummonSpeedTimer = 0f;
		}

		//! パンドラの処理
		if (this.PandoraRunSpeedRate > 1.0f) {
			this.PandoraRunSpeedRate = 1.0f;
			this.PandoraRunSpeedTime = 0f;
			this.PandoraRunSpeedTimer = 0f;
		}
		if (this.PandoraAttackRate > 1.0f) {
			this.PandoraAttackRate = 1.0f;
			this.PandoraAttackTime = 0f;
			this.PandoraAttackTimer = 0f;
		}
		if (this.PandoraDefenseRate > 1.0f) {
			this.PandoraDefenseRate = 1.0f;
			this.PandoraDefenseTime = 0f;
			this.PandoraDefenseTimer = 0f;
		}
		if (this.PandoraSummonSpeedRate > 1.0f) {
			this.PandoraSummonSpeedRate = 1.0f;
			this.PandoraSummonSpeedTime = 0f;
			this.PandoraSummonSpeedTimer = 0f;
		}
		if (this.PandoraHeartIncreaseRate > 1.0f) {
			this.PandoraHeartIncreaseRate = 1.0f;
			this.PandoraHeartIncreaseTime = 0f;
			this.PandoraHeartIncreaseTimer = 0f;
		}
	}

	public bool BuildHeartMachine(Vector3 position, Point grid, Point tapPoint, BaseController.GameSide side, bool freeBuild = false) {
		
		//最適ハートの算出を含めたシステム的な足場が、移動予定グリッドから足場を作り、それをワールド座標によって算出するのが最適解
		List<Point> buildableList = GetPlayerBuildableHeartGridList (grid);
		// A new build needs tapPoint to be a heart grid within one grid of grid, permitted by both
		// managers, and on the same Level. The side picks the manager and freeBuild is passed
		// through. A null sub-manager gives false.
		if (buildableList.Contains(tapPoint) && IsBuildableHeart(tapPoint) && IsSameLevel(grid, tapPoint)) {

			MultiBattleHeartMachineSubManager subManager = side == BaseController.GameSide.Player ?
				(MultiBattleHeartMachineSubManager)playerHeartMachineManager.CreateHeartMachineSubManager(BattleSide.Player, freeBuild) :
				(MultiBattleHeartMachineSubManager)enemysHeartMachineManager.CreateHeartMachineSubManager(BattleSide.Enemys, freeBuild);

			if (subManager != null) {
				subManager.BuildRun(tapPoint, myNo, freeBuild);
				ChangeStatus(24);

				// The id is read after BuildRun, so the lookup finds the machine that call placed
				// on tapPoint.
				int no = side == BaseController.GameSide.Player ?
					playerHeartMachineManager.GetHeartMachinesIdOnGridPosition(tapPoint) :
					enemysHeartMachineManager.GetHeartMachinesIdOnGridPosition(tapPoint);

				baseParam.SetBuildingHeartGridPosition(tapPoint);
				baseParam.SetBuildingHeartPosition(gridConverter.ConvertPosition(tapPoint));
				baseParam.SetBuildingHeartNo(no);

				commonFlagStartBuilding = true;
				isCompletedBuildHeartMachine = false;

				return true;
			}
		}
		// 既にハートマシンが建築されていて、建築が中断していたら再開の処理を行う
		else if (buildableList.Contains(tapPoint) && !IsBuildableHeart(tapPoint) && IsSameLevel(grid, tapPoint)) {

			// 建設中のハートマシンを取得
			int no = side == BaseController.GameSide.Player ?
				playerHeartMachineManager.GetHeartMachinesIdOnGridPosition(tapPoint) :
				enemysHeartMachineManager.GetHeartMachinesIdOnGridPosition(tapPoint);

			// 建設中のハートを取得して、状態が一時停止中ならば再開
			HeartMachineParameter heartMachine = (side == BaseController.GameSide.Player) ?
				playerHeartMachineManager.GetHeartMachineParameter(no) :
				enemysHeartMachineManager.GetHeartMachineParameter(no);

			// When both managers no longer permit the grid, only a machine there whose BuildState
			// is BuildPause is resumed; any other state falls through to false. Both branches set
			// status 24, record the heart's grid, world position and id, and raise
			// commonFlagStartBuilding.
			if (heartMachine != null &&
			   heartMachine.BuildState == HeartMachineController.State.BuildPause) {

				MultiBattleHeartMachineController ctr = (side == BaseController.GameSide.Player) ?
					playerHeartMachineManager.GetHeartMachineController(no) :
					enemysHeartMachineManager.GetHeartMachineController(no);

				ctr.BuildResume(myNo);
				ChangeStatus(24);

				baseParam.SetBuildingHeartGridPosition(tapPoint);
				baseParam.SetBuildingHeartPosition(gridConverter.ConvertPosition(tapPoint));
				baseParam.SetBuildingHeartNo(no);

				commonFlagStartBuilding = true;
				isCompletedBuildHeartMachine = false;

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Remaps the current status by destination category and source status; a source status not
	/// listed changes nothing. On the enemy, castle and heart machine branches, the span counter of
	/// the category being left is handed to the new one and reset to 1. Example: castle span 3
	/// becomes enemy span 3 and castle span 1. Player-target branches move no counters.
	/// </summary>
	public void SwapAttackStatus(int fromStatus, int toStatus) {
		
		// 敵攻撃を対象とする
		if (BaseStatus.IsAttackingEnemy(toStatus)) {
			// 待機・部隊指示・ハート建造・基地攻撃・ハートマシン攻撃のいずれかから変換
			switch(fromStatus) {
			case 16:
			case 21:
			case 55:
			case 56:
			case 1:
				ChangeStatus(4);
				break;
			case 17:
			case 22:
				ChangeStatus(10);
				break;
			case 18:
			case 23:
				ChangeStatus(13);
				break;
			}
			
			// フレーム単位の実行間隔調整
			if (BaseStatus.IsAttackingEnemyCastle(fromStatus))
			{
				this.attackEnemySpanFrameCount = this.attackCastleSpanFrameCount;
				this.attackCastleSpanFrameCount = 1;
			}
			else if (BaseStatus.IsAttackingEnemyHeartMachine(fromStatus))
			{
				this.attackEnemySpanFrameCount = this.attackHeartMachineSpanFrameCount;
				this.attackHeartMachineSpanFrameCount = 1;
			}
		}
		// プレイヤー攻撃を対象とする
		else if (BaseStatus.IsAttackingPlayer(toStatus)) {
			switch(fromStatus) {
			case 32:
			case 41:
			case 58:
			case 59:
			case 1:
				ChangeStatus(25);
				break;
			case 33:
			case 42:
				ChangeStatus(26);
				break;
			case 34:
			case 43:
				ChangeStatus(27);
				break;
			}
		}
		// 基地攻撃を対象とする
		else if (BaseStatus.IsAttackingEnemyCastle(toStatus)) {
			switch(fromStatus) {
			case 1:
			case 4:
			case 21:
			case 54:
			case 55:
				ChangeStatus(16);
				break;
			case 10:
			case 22:
				ChangeStatus(17);
				break;
			case 13:
			case 23:
				ChangeStatus(18);
				break;
			}
			
			// フレーム単位の実行間隔調整
			if (BaseStatus.IsAttackingEnemy(fromStatus))
			{
				this.attackCastleSpanFrameCount = this.attackEnemySpanFrameCount;
				this.attackEnemySpanFrameCount = 1;
			}
			else if (BaseStatus.IsAttackingEnemyHeartMachine(fromStatus))
			{
				this.attackCastleSpanFrameCount = this.attackHeartMachineSpanFrameCount;
				this.attackHeartMachineSpanFrameCount = 1;
			}
		}
		// プレイヤーの基地攻撃を対象とする
		else if (BaseStatus.IsAttackingPlayerCastle(toStatus)) {
			switch(fromStatus) {
			case 25:
			case 32:
			case 57:
			case 58:
			case 1:
				ChangeStatus(41);
				break;
			case 26:
			case 33:
				ChangeStatus(42);
				break;
			case 27:
			case 34:
				ChangeStatus(43);
				break;
			}
		}
		// ハートマシン攻撃を対象とする
		else if (BaseStatus.IsAttackingEnemyHeartMachine(toStatus)) {
			switch(fromStatus) {
			case 16:
			case 1:
			case 4:
			case 54:
			case 56:
				ChangeStatus(21);
				break;
			case 10:
			case 17:
				ChangeStatus(22);
				break;
			case 13:
			case 18:
				ChangeStatus(23);
				break;
			}
			
			// フレーム単位の実行間隔調整
			if (BaseStatus.IsAttackingEnemy(fromStatus))
			{
				this.attackHeartMachineSpanFrameCount = this.attackEnemySpanFrameCount;
				this.attackEnemySpanFrameCount = 1;
			}
			else if (BaseStatus.IsAttackingEnemyCastle(fromStatus))
			{
				this.attackHeartMachineSpanFrameCount = this.attackCastleSpanFrameCount;
				this.attackCastleSpanFrameCount = 1;
			}
		}
		// プレイヤーのハートマシン攻撃を対象とする
		else if (BaseStatus.IsAttackingPlayerHeartMachine(toStatus)) {
			switch(fromStatus) {
			case 25:
			case 41:
			case 57:
			case 59:
			case 1:
				ChangeStatus(32);
				break;
			case 26:
			case 42:
				ChangeStatus(33);
				break;
			case 27:
			case 43:
				ChangeStatus(34);
				break;
			}
		}
	}

	// 建造可能かどうかの判定
	protected HeartBuildResult CanBuildHeart(Point grid, Point tapPoint) {

		// Uses the same geometry as BuildHeartMachine. A grid no longer permitted by both managers
		// counts as possible with shortage set, and shortage skips the cost check. The cost always
		// comes from playerHeartMachineManager, and BuildPause is not checked here.
		bool cando = false;
		bool shortage = false;

		List<Point> buildableList = GetPlayerBuildableHeartGridList (grid);
		if (buildableList.Contains (tapPoint) && IsBuildableHeart(tapPoint) && IsSameLevel(grid, tapPoint))
		{
			cando = true;
			shortage = false;
		}
		else if (buildableList.Contains(tapPoint) && !IsBuildableHeart(tapPoint) && IsSameLevel(grid, tapPoint))
		{
			cando = true;
			shortage = true;
		}

		if (!cando) {
			return HeartBuildResult.IsImpossible;		// ハート建築不可能
		}

		int cost = this.playerHeartMachineManager.getCost();
		if (!this.playerHeartMachineManager.isCostMeetRequirement(cost) && !shortage) { 
			return HeartBuildResult.CostShortage;		// コスト不足
		}

		return HeartBuildResult.IsPossible;
	}
}
