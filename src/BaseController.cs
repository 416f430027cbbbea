/*
 * Base for battle actors on a grid map that move along searched routes, attack, build, command
 * summoned units and play effects, sounds and skills. Nearly all per-actor state lives in one
 * MultiBattleBaseController. The protected properties read and write its members and many queries
 * forward to it, so swapping that object swaps the state. Update skips paused frames, flattens
 * height to zero, runs the subclass DoUpdate, then restores a depth-based height. FixedUpdate runs
 * one pending delayed action, the buff and box timers, and a periodic idle-unit move order.
 * InitManager must run before manager-dependent calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class BaseController : MonoBehaviour
{
    #region 定数および列挙型定義
    /// <summary>
    /// Effect id passed to effectManager.StartEffect when BuildHeartMachine starts or resumes
    /// construction and no build effect index is recorded yet. It is public, so other classes can
    /// use the same id.
    /// </summary>
    public const string BuildEffect = "eff_0201_0_l";
    /// <summary>
    /// Effect id played at the castle centre by AttackCastleEffect, just before the caller's own
    /// effect id at the same spot.
    /// </summary>
    private const string  DamageFacility  = "eff_1101_0";
    protected const float poisonDamagePerSec = 5f;
    protected const float rotateTime		= 0.2f;
    /// <summary>
    /// Skill id that SkillEffect, IsCameraZoomInSkill and ShowSkillAttackEffect handle the same way
    /// as skill 9. DoCommonSkillProc looks up the voice of skill 9 in its place.
    /// </summary>
    protected const int OtameshiMeteorId = 99;

    /// <summary>
    /// Side selector used throughout to choose player-side or enemy-side managers. It is a separate
    /// type from BattleSide, which the castle and heart machine calls take.
    /// </summary>
    public enum GameSide
    {
        Player,
        Enemy
    }

    public enum AttackFromSide
    {
        Character,  // キャラクターから
        Unit,       // キャラクターのユニットから
    }

    public enum RangeModificationMode
    {
        None,   // 変更なし
        Gain,   // 射程獲得（範囲攻撃とか）
        Loss    // 射程減少
    }

    /// <summary>
    /// Pair of a Point and a Grid. Only the constructor sets the fields, and the two getters read
    /// them back.
    /// </summary>
    public struct PointGrid
    {
        private Point point;
        private Grid grid;

        public PointGrid(Point point, Grid grid)
        {
            this.point = point;
            this.grid = grid;
        }

        public Point GetPoint()
        {
            return point;
        }

        public Grid GetGrid()
        {
            return grid;
        }
    }

    /// <summary>
    /// Plain mutable holder with no logic of its own. UnitDamage starts null, as an auto-property
    /// of reference type, so it must be assigned before entries are added.
    /// </summary>
    public class DamageInfoBean
    {
        public int FromNo { get; set; }
        public int CharacterDamage { get; set; }
        public Dictionary<int, int> UnitDamage { get; set; }
    }
    #endregion

    #region インスタンス変数

    /// <summary>
    /// The initializer writes the backing field directly, so the four transform delegates that the
    /// property setter wires are attached only once a controller is assigned through the property.
    /// </summary>
    private MultiBattleBaseController multiBattleBaseController_ = new MultiBattleBaseController();
    protected MultiBattleBaseController multiBattleBaseController {
        get
        {
            return multiBattleBaseController_;
        }
        set
        {
            multiBattleBaseController_ = value;
            // These delegates let the shared controller read and write this GameObject's position
            // and active flag. They capture this component, so they keep pointing at this
            // transform whichever object holds the controller.
            multiBattleBaseController_.GetPosition = () => { return transform.position; };
            multiBattleBaseController_.SetPosition = (Vector3 pos) => { transform.position = pos; };
            multiBattleBaseController_.GetActiveSelf = () => { return gameObject.activeSelf; };
            multiBattleBaseController_.SetActiveSelf = (bool active) => { gameObject.SetActive(active); };
        }
    }

    private BaseSceneBattle m_sceneBattle;

    protected BaseSceneBattle sceneBattle {
        get {
            // Lazily cached. The as cast yields null when the current scene is not a
            // BaseSceneBattle, and then the lookup repeats on every access.
            if( m_sceneBattle == null ) {
                m_sceneBattle = Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;              
            }
            return m_sceneBattle;
        }
    }

    public MultiBattleCharacterController multiBattleCharacterController {
        get {
            // An explicit cast of the shared controller. It throws InvalidCastException while the
            // held object is the default plain MultiBattleBaseController, so usedSkill and the
            // skill event properties work only after a MultiBattleCharacterController has been
            // assigned.
            return (MultiBattleCharacterController)multiBattleBaseController;
        }
        set {
            multiBattleBaseController = value;
        }
    }

    /// <summary>
    /// The skill damage callbacks are stored on the character controller, not here, so they travel
    /// with it when the controller is replaced.
    /// </summary>
    protected System.Action<int> SkillDamageEvent01 {
        get {
            return multiBattleCharacterController.SkillDamageEvent01;
        }
        set {
            multiBattleCharacterController.SkillDamageEvent01 = value;
        }
    }

    protected System.Action<CharacterSkill, List<int>> SkillDamageEvent02 {
        get {
            return multiBattleCharacterController.SkillDamageEvent02;
        }
        set {
            multiBattleCharacterController.SkillDamageEvent02 = value;
        }
    }

    protected System.Action<CharacterSkill> SkillDamageEvent03 {
        get {
            return multiBattleCharacterController.SkillDamageEvent03;
        }
        set {
            multiBattleCharacterController.SkillDamageEvent03 = value;
        }
    }

    /// <summary>
    /// OpenSkill invokes this without a null check, so a subclass must assign it before the skill
    /// button can fire.
    /// </summary>
    protected System.Action OpenSkillEvent;
    /// <summary>
    /// SkillEffect invokes this for skill 9 and the meteor id right after DoSkill009, also without
    /// a null check.
    /// </summary>
    protected System.Action DoSkill009CameraWork;

    /// <summary>
    /// Assigned through SetAnimationPlayer. Every crossfade issued in this class passes 0.3f as the
    /// second argument.
    /// </summary>
    protected AnimationPlayer animationPlayer;
    protected Vector3 prevPlayerPosition;

    protected PlayerInput playerInput;
    /// <summary>
    /// Route searcher shared by SearchDoubleRoot and GetSmoothRoot. Each Init call sets the
    /// endpoints for the next cached search.
    /// </summary>
    protected Rooter rooter;
    /// <summary>
    /// Raw search results of the latest SearchDoubleRoot. A new list is built on each call.
    /// </summary>
    protected List<NodeHolder> holderList;
    protected bool isFinishAttackAnim;
    /// <summary>
    /// Invisible helper made by MakeDirectionCube. RotateWithSlerp uses it as a scratch transform.
    /// </summary>
    protected GameObject directionCube;
    protected GameObject rangeCircle;
    protected LineRenderer circleRenderer;
    /// <summary>
    /// The status icon methods do nothing while this is null.
    /// </summary>
    protected ScreenBattle screenBattle;
    protected BaseSceneBattle baseSceneBattle;

    /// <summary>
    /// Reference to the latest coroutine started by RunMakePositionsCoroutine.
    /// </summary>
    private IEnumerator waitCoroutine;

    protected bool usedSkill {
        get {
            return multiBattleCharacterController.usedSkill;
        }
        set {
            multiBattleCharacterController.usedSkill = value;
        }
    }

    /// <summary>
    /// Properties of this form read and write the member of the same name on the shared controller
    /// and keep no copy in this component.
    /// </summary>
    protected int myNo {
        get {
            return multiBattleBaseController.myNo;
        }
        set {
            multiBattleBaseController.myNo = value;
        }
    }

    protected int currentStatus {
        get {
            return multiBattleBaseController.currentStatus;
        }
        set {
            multiBattleBaseController.currentStatus = value;
        }
    }

    protected int tempCurrentStatus {
        get {
            return multiBattleBaseController.tempCurrentStatus;
        }
        set {
            multiBattleBaseController.tempCurrentStatus = value;
        }
    }

    /// <summary>
    /// Summoned-unit manager. KeepOrderIdleUnitMove tolerates null, but GetRunSpeed for non-unit
    /// actors, OrderUnitToMove and the unit idle orders dereference it directly.
    /// </summary>
    protected IndividualUnitManager indivUnitManager;

    /// <summary>
    /// CanOpenSkill checks this first. False blocks opening whatever the other conditions are.
    /// </summary>
    protected bool isEnableSkill = true;

    protected BaseParameter baseParam {
        get {
            return multiBattleBaseController.baseParam;
        }
        set {
            multiBattleBaseController.baseParam = value;
        }
    }

    protected WeaponParameter baseWeapon {
        get {
            return multiBattleBaseController.baseWeapon;
        }
        set {
            multiBattleBaseController.baseWeapon = value;
        }
    }

    protected Vector3 lastTouchPosition {
        get {
            return multiBattleBaseController.lastTouchPosition;
        }
        set {
            multiBattleBaseController.lastTouchPosition = value;
        }
    }

    protected Vector3 arrivalPosition {
        get {
            return multiBattleBaseController.arrivalPosition;
        }
        set {
            multiBattleBaseController.arrivalPosition = value;
        }
    }

    protected Point arrivalGrid {
        get {
            return multiBattleBaseController.arrivalGrid;
        }
        set {
            multiBattleBaseController.arrivalGrid = value;
        }
    }

    protected GridConverter gridConverter {
        get {
            return multiBattleBaseController.gridConverter;
        }
        set {
            multiBattleBaseController.gridConverter = value;
        }
    }

    protected BaseGridMap gridMap {
        get {
            return multiBattleBaseController.gridMap;
        }
        set {
            multiBattleBaseController.gridMap = value;
        }
    }

    protected List<Node> nodeList {
        get {
            return multiBattleBaseController.nodeList;
        }
        set {
            multiBattleBaseController.nodeList = value;
        }
    }

    protected Node nextNode {
        get {
            return multiBattleBaseController.nextNode;
        }
        set {
            multiBattleBaseController.nextNode = value;
        }
    }

    protected bool isSearchingRoot {
        get {
            return multiBattleBaseController.isSearchingRoot;
        }
        set {
            multiBattleBaseController.isSearchingRoot = value;
        }
    }

    protected int searchWaitFrame {
        get {
            return multiBattleBaseController.searchWaitFrame;
        }
        set {
            multiBattleBaseController.searchWaitFrame = value;
        }
    }

    protected int searchRootFrameCount {
        get {
            return multiBattleBaseController.searchRootFrameCount;
        }
        set {
            multiBattleBaseController.searchRootFrameCount = value;
        }
    }

    protected Point pStart {
        get {
            return multiBattleBaseController.pStart;
        }
        set {
            multiBattleBaseController.pStart = value;
        }
    }

    protected Point pGoal {
        get {
            return multiBattleBaseController.pGoal;
        }
        set {
            multiBattleBaseController.pGoal = value;
        }
    }

    protected Point tempGridPosition {
        get {
            return multiBattleBaseController.tempGridPosition;
        }
        set {
            multiBattleBaseController.tempGridPosition = value;
        }
    }

    protected Queue touchQueue {
        get {
            return multiBattleBaseController.touchQueue;
        }
        set {
            multiBattleBaseController.touchQueue = value;
        }
    }

    protected bool isAttackRangeCircle {
        get {
            return multiBattleBaseController.isAttackRangeCircle;
        }
        set {
            multiBattleBaseController.isAttackRangeCircle = value;
        }
    }

    protected float circleRangeComp {
        get {
            return multiBattleBaseController.circleRangeComp;
        }
        set {
            multiBattleBaseController.circleRangeComp = value;
        }
    }

    protected int attackEnemySpanFrameCount {
        get {
            return multiBattleBaseController.attackEnemySpanFrameCount;
        }
        set {
            multiBattleBaseController.attackEnemySpanFrameCount = value;
        }
    }

    protected int attackCastleSpanFrameCount {
        get {
            return multiBattleBaseController.attackCastleSpanFrameCount;
        }
        set {
            multiBattleBaseController.attackCastleSpanFrameCount = value;
        }
    }

    protected int attackHeartMachineSpanFrameCount {
        get {
            return multiBattleBaseController.attackHeartMachineSpanFrameCount;
        }
        set {
            multiBattleBaseController.attackHeartMachineSpanFrameCount = value;
        }
    }

    protected float searchEnemyTimeSpan {
        get {
            return multiBattleBaseController.searchEnemyTimeSpan;
        }
        set {
            multiBattleBaseController.searchEnemyTimeSpan = value;
        }
    }

    protected float searchEnemyTimer {
        get {
            return multiBattleBaseController.searchEnemyTimer;
        }
        set {
            multiBattleBaseController.searchEnemyTimer = value;
        }
    }

    protected bool isEnableGoingBackward {
        get {
            return multiBattleBaseController.isEnableGoingBackward;
        }
        set {
            multiBattleBaseController.isEnableGoingBackward = value;
        }
    }

    protected Vector3 goBackwardPosition {
        get {
            return multiBattleBaseController.goBackwardPosition;
        }
        set {
            multiBattleBaseController.goBackwardPosition = value;
        }
    }

    protected bool isEnableAttackFromGridCenter {
        get {
            return multiBattleBaseController.isEnableAttackFromGridCenter;
        }
        set {
            multiBattleBaseController.isEnableAttackFromGridCenter = value;
        }
    }

    protected Vector3 centerGridPosition {
        get {
            return multiBattleBaseController.centerGridPosition;
        }
        set {
            multiBattleBaseController.centerGridPosition = value;
        }
    }

    protected int deadWaitFrame {
        get {
            return multiBattleBaseController.deadWaitFrame;
        }
        set {
            multiBattleBaseController.deadWaitFrame = value;
        }
    }

    protected int deadWaitCount {
        get {
            return multiBattleBaseController.deadWaitCount;
        }
        set {
            multiBattleBaseController.deadWaitCount = value;
        }
    }

    protected int trailSearchFrame {
        get {
            return multiBattleBaseController.trailSearchFrame;
        }
        set {
            multiBattleBaseController.trailSearchFrame = value;
        }
    }

    protected int trailSearchCount {
        get {
            return multiBattleBaseController.trailSearchCount;
        }
        set {
            multiBattleBaseController.trailSearchCount = value;
        }
    }

    protected int tempDirection {
        get {
            return multiBattleBaseController.tempDirection;
        }
        set {
            multiBattleBaseController.tempDirection = value;
        }
    }

    protected float moveOrderSpanTime {
        get {
            return multiBattleBaseController.moveOrderSpanTime;
        }
        set {
            multiBattleBaseController.moveOrderSpanTime = value;
        }
    }

    protected float moveOrderTimer {
        get {
            return multiBattleBaseController.moveOrderTimer;
        }
        set {
            multiBattleBaseController.moveOrderTimer = value;
        }
    }

    protected bool canMoveUnitGrid {
        get {
            return multiBattleBaseController.canMoveUnitGrid;
        }
        set {
            multiBattleBaseController.canMoveUnitGrid = value;
        }
    }

    protected float levelAttackBonusRate {
        get {
            return multiBattleBaseController.levelAttackBonusRate;
        }
        set {
            multiBattleBaseController.levelAttackBonusRate = value;
        }
    }

    #region マルチ用遅延関数
    /// <summary>
    /// ProcDelayFunction raises this flag, and FixedUpdate clears it just before the stored action
    /// runs.
    /// </summary>
    protected bool startDelayFunction {
        get {
            return multiBattleBaseController.startDelayFunction;
        }
        set {
            multiBattleBaseController.startDelayFunction = value;
        }
    }

    protected System.Action multiDelayFunction {
        get {
            return multiBattleBaseController.multiDelayFunction;
        }
        set {
            multiBattleBaseController.multiDelayFunction = value;
        }
    }

    protected float delayFunctionCounter {
        get {
            return multiBattleBaseController.delayFunctionCounter;
        }
        set {
            multiBattleBaseController.delayFunctionCounter = value;
        }
    }

    protected float delayFunctionTimeSec {
        get {
            return multiBattleBaseController.delayFunctionTimeSec;
        }
        set {
            multiBattleBaseController.delayFunctionTimeSec = value;
        }
    }
    #endregion
    #region スキル関連
    protected CharacterSkill mySkill {
        get {
            return multiBattleBaseController.mySkill;
        }
        set {
            multiBattleBaseController.mySkill = value;
        }
    }

    protected CharacterAbility myAbility {
        get {
            return multiBattleBaseController.myAbility;
        }
        set {
            multiBattleBaseController.myAbility = value;
        }
    }

    protected List<Point> gridFootprints {
        get {
            return multiBattleBaseController.gridFootprints;
        }
        set {
            multiBattleBaseController.gridFootprints = value;
        }
    }

    protected bool commonFlagStartBuilding {
        get {
            return multiBattleBaseController.commonFlagStartBuilding;
        }
        set {
            multiBattleBaseController.commonFlagStartBuilding = value;
        }
    }

    protected bool commonFlagStartOpening {
        get {
            return multiBattleBaseController.commonFlagStartOpening;
        }
        set {
            multiBattleBaseController.commonFlagStartOpening = value;
        }
    }

    protected bool isCompletedBuildHeartMachine {
        get {
            return multiBattleBaseController.isCompletedBuildHeartMachine;
        }
        set {
            multiBattleBaseController.isCompletedBuildHeartMachine = value;
        }
    }

    protected bool commonFlagStartPlaySwingSe;

    #endregion

    /// <summary>
    /// Read by OpenSkill. While this is true, a skill button press is ignored.
    /// </summary>
    private bool isDragedForSkill;

    public bool IsDragedForSkill {
        get {
            return this.isDragedForSkill;
        }
        set {
            this.isDragedForSkill = value;
        }
    }



    /// <summary>
    /// Scene managers filled by InitManager. They stay null until it runs, while timeManager is
    /// taken separately in Awake.
    /// </summary>
    protected StageManager stageManager;
    protected CameraManager cameraManager;
    protected PlayerHeartMachineManager playerHeartMachineManager;
    protected EnemysHeartMachineManager enemysHeartMachineManager;
    protected PlayerManager playerManager;
    protected EnemyManager enemyManager;
    protected PlayerUnitManager playerUnitManager;
    protected EnemyUnitManager enemyUnitManager;
    protected PlayerHeartManager playerHeartManager;
    protected EnemyHeartManager enemyHeartManager;
    protected CastleManager castleManager;
    protected HeartObjManager heartObjManager;
    protected ItemBoxManager itemBoxManager;
    protected PandoraBoxManager pandoraBoxManager;
    protected TimeManager timeManager;
    protected BattleMissionManager battleMissionManager;
    protected BattleOrderManager battleOrderManager;
    /// <summary>
    /// Optional weapon trail. Each use in this class checks it for null first.
    /// </summary>
    protected WeaponTrail m_weaponTrail;

    protected EffectManager effectManager {
        get {
            return this.sceneBattle.effectManager;
        }
    }

    #region スキル用効果フラグ
    /// 各効果量(初期値は1)
    protected float skillPowerRate {
        // Skill rates treat 1.0 as neutral. _AddStatusIcon and RemoveStatusIcon compare all four
        // rates against 1.0 to decide on the up and down icons.
        get {
            return multiBattleBaseController.skillPowerRate;
        }
        set {
            multiBattleBaseController.skillPowerRate = value;
        }
    }

    protected float skillDefenseRate {
        get {
            return multiBattleBaseController.skillDefenseRate;
        }
        set {
            multiBattleBaseController.skillDefenseRate = value;
        }
    }

    protected float skillRunSpeedRate {
        get {
            return multiBattleBaseController.skillRunSpeedRate;
        }
        set {
            multiBattleBaseController.skillRunSpeedRate = value;
        }
    }

    protected float skillSummonSpeedRate {
        get {
            return multiBattleBaseController.skillSummonSpeedRate;
        }
        set {
            multiBattleBaseController.skillSummonSpeedRate = value;
        }
    }

    //　効果時間
    protected float skillPowerTime {
        get {
            return multiBattleBaseController.skillPowerTime;
        }
        set {
            multiBattleBaseController.skillPowerTime = value;
        }
    }

    protected float skillDefenseTime {
        get {
            return multiBattleBaseController.skillDefenseTime;
        }
        set {
            multiBattleBaseController.skillDefenseTime = value;
        }
    }

    protected float skillRunSpeedTime {
        get {
            return multiBattleBaseController.skillRunSpeedTime;
        }
        set {
            multiBattleBaseController.skillRunSpeedTime = value;
        }
    }

    protected float skillSummonSpeedTime {
        get {
            return multiBattleBaseController.skillSummonSpeedTime;
        }
        set {
            multiBattleBaseController.skillSummonSpeedTime = value;
        }
    }

    //　効果残りタイマー
    protected float skillPowerTimer {
        get {
            return multiBattleBaseController.skillPowerTimer;
        }
        set {
            multiBattleBaseController.skillPowerTimer = value;
        }
    }

    protected float skillDefenseTimer {
        get {
            return multiBattleBaseController.skillDefenseTimer;
        }
        set {
            multiBattleBaseController.skillDefenseTimer = value;
        }
    }

    protected float skillRunSpeedTimer {
        get {
            return multiBattleBaseController.skillRunSpeedTimer;
        }
        set {
            multiBattleBaseController.skillRunSpeedTimer = value;
        }
    }

    protected float skillSummonSpeedTimer {
        get {
            return multiBattleBaseController.skillSummonSpeedTimer;
        }
        set {
            multiBattleBaseController.skillSummonSpeedTimer = value;
        }
    }

    // 残りタイマー詠唱は考慮無しとする
    // 持続ダメージ
    protected int poisonDamage {
        // Poison strength. RemoveStatusIcon drops the poison icon only when this is 0, while
        // _AddStatusIcon decides from poisonTimer instead.
        get {
            return multiBattleBaseController.poisonDamage;
        }
        set {
            multiBattleBaseController.poisonDamage = value;
        }
    }
    protected float poisonTime {
        get {
            return multiBattleBaseController.poisonTime;
        }
        set {
            multiBattleBaseController.poisonTime = value;
        }
    }
    protected float poisonTimer {
        get {
            return multiBattleBaseController.poisonTimer;
        }
        set {
            multiBattleBaseController.poisonTimer = value;
        }
    }
    protected float poisonDamagePerTimer {
        get {
            return multiBattleBaseController.poisonDamagePerTimer;
        }
        set {
            multiBattleBaseController.poisonDamagePerTimer = value;
        }
    }
    /// <summary>
    /// The poison tick callback is stored on the shared controller. This class only relays it.
    /// </summary>
    protected System.Func<bool> PoisonDamageProc {
        get {
            return multiBattleBaseController.PoisonDamageProc;
        }
        set {
            multiBattleBaseController.PoisonDamageProc = value;
        }
    }
    // 無敵
    protected bool isInvincible {
        get {
            return multiBattleBaseController.isInvincible;
        }
        set {
            multiBattleBaseController.isInvincible = value;
        }
    }
    protected float invincibleTime {
        get {
            return multiBattleBaseController.invincibleTime;
        }
        set {
            multiBattleBaseController.invincibleTime = value;
        }
    }
    protected float invincibleTimer {
        get {
            return multiBattleBaseController.invincibleTimer;
        }
        set {
            multiBattleBaseController.invincibleTimer = value;
        }
    }
    #endregion

    /// <summary>
    /// Reports hidden only while the scene's sight mode is on; otherwise it reads false whatever
    /// m_isHidden holds. The setter still stores the value in both cases.
    /// </summary>
    public virtual bool isHidden {
        get {
            return this.sceneBattle.isSight ? m_isHidden : false;
        }
        protected set {
            this.m_isHidden = value;
        }
    }
    private bool m_isHidden;
    /// <summary>
    /// Records that SwitchShowWeapon last hid the weapons, so SetVisible can hide them again after
    /// re-enabling every renderer.
    /// </summary>
    private bool m_isWeaponHidden;
    private bool m_isSight;
    /// <summary>
    /// Same gating as isHidden: false whenever the scene's sight mode is off. IsInSight reads
    /// m_isSight directly, so it does not look at the scene flag.
    /// </summary>
    public bool isSight {
        get {
            return this.sceneBattle.isSight ? m_isSight : false;
        }
    }
    private float m_outlook;
    /// <summary>
    /// Sight radius in grid cells, used by IsInSight. It reads 0 while the scene's sight mode is
    /// off.
    /// </summary>
    public float outLook {
        get {
            return this.sceneBattle.isSight ? m_outlook : 0f;
        }
        set {
            m_outlook = value;
        }
    }

    protected float rotateSpeed = 0.4f;
    /// <summary>
    /// Extra world-space rotation that RotateWithSlerp applies after LookAt.
    /// </summary>
    protected Vector3 rotateVector = GameConst.ROTATE_EULER;

    protected float rotateTimer {
        get {
            return multiBattleBaseController.rotateTimer;
        }
        set {
            multiBattleBaseController.rotateTimer = value;
        }
    }

    protected int searchRootWaitFrame = 2;
    protected int searchNsRouteWaitFrame = 2;

    protected bool isEnableNsRoute = true;
    protected bool isEnableAsyncSearch = true;

    protected bool isEnableDamageRimColor = true;

    protected int damageRimSpanFrame = 10; // アタリ判定入ってからエフェクトが終わるまでのフレーム
    protected int damageRimRemoveFrame = 10; //エフェクトが終わってから色が抜け始めるフレーム
    protected float damageRimPower = 2.0f;//エフェクトの強さ

    protected Vector3 charaWandEffectPositionOffset = new Vector3(0.3f, 0.5f, 0.3f);
    protected float charaWandEffectForwardRatio = 0.2f;

    /// <summary>
    /// Shared scratch list refilled by gridMap.GetAroundGridPosition. Every method that uses it
    /// overwrites the earlier contents, so its contents are valid only until the next such call.
    /// </summary>
    protected List<Point> aroundGridList = new List<Point>();

    protected bool isEnableCounter = true;
    /// <summary>
    /// Checked by DepthAdjustment. While it is true, Update moves the actor between the flat plane
    /// and the depth-adjusted height each frame.
    /// </summary>
    private bool m_isDepthAdjustmentEnabled = true;

    public float AbilityPowerRate {
        get {
            return multiBattleBaseController.AbilityPowerRate;
        }
        set {
            multiBattleBaseController.AbilityPowerRate = value;
        }
    }

    public float AbilityDefenseRate {
        get {
            return multiBattleBaseController.AbilityDefenseRate;
        }
        set {
            multiBattleBaseController.AbilityDefenseRate = value;
        }
    }

    public float AbilityHpRate {
        get {
            return multiBattleBaseController.AbilityHpRate;
        }
        set {
            multiBattleBaseController.AbilityHpRate = value;
        }
    }

    public float AbilityRunSpeedRate {
        get {
            return multiBattleBaseController.AbilityRunSpeedRate;
        }
        set {
            multiBattleBaseController.AbilityRunSpeedRate = value;
        }
    }

    public float AbilitySummonSpeedRate {
        get {
            return multiBattleBaseController.AbilitySummonSpeedRate;
        }
        set {
            multiBattleBaseController.AbilitySummonSpeedRate = value;
        }
    }

    public float PandoraRunSpeedRate {
        get {
            return multiBattleBaseController.PandoraRunSpeedRate;
        }
        set {
            multiBattleBaseController.PandoraRunSpeedRate = value;
        }
    }

    public float PandoraRunSpeedTimer {
        get {
            return multiBattleBaseController.PandoraRunSpeedTimer;
        }
        set {
            multiBattleBaseController.PandoraRunSpeedTimer = value;
        }
    }

    public float PandoraRunSpeedTime {
        get {
            return multiBattleBaseController.PandoraRunSpeedTime;
        }
        set {
            multiBattleBaseController.PandoraRunSpeedTime = value;
        }
    }

    //従来の攻撃力アップと重複不可
    public float PandoraAttackRate {
        get {
            return multiBattleBaseController.PandoraAttackRate;
        }
        set {
            multiBattleBaseController.PandoraAttackRate = value;
        }
    }

    public float PandoraAttackTimer {
        get {
            return multiBattleBaseController.PandoraAttackTimer;
        }
        set {
            multiBattleBaseController.PandoraAttackTimer = value;
        }
    }

    public float PandoraAttackTime {
        get {
            return multiBattleBaseController.PandoraAttackTime;
        }
        set {
            multiBattleBaseController.PandoraAttackTime = value;
        }
    }

    //従来の守備力アップと重複不可
    public float PandoraDefenseRate {
        get {
            return multiBattleBaseController.PandoraDefenseRate;
        }
        set {
            multiBattleBaseController.PandoraDefenseRate = value;
        }
    }

    public float PandoraDefenseTimer {
        get {
            return multiBattleBaseController.PandoraDefenseTimer;
        }
        set {
            multiBattleBaseController.PandoraDefenseTimer = value;
        }
    }

    public float PandoraDefenseTime {
        get {
            return multiBattleBaseController.PandoraDefenseTime;
        }
        set {
            multiBattleBaseController.PandoraDefenseTime = value;
        }
    }

    //従来の召喚力アップと重複不可
    public float PandoraSummonSpeedRate {
        get {
            return multiBattleBaseController.PandoraSummonSpeedRate;
        }
        set {
            multiBattleBaseController.PandoraSummonSpeedRate = value;
        }
    }

    public float PandoraSummonSpeedTimer {
        get {
            return multiBattleBaseController.PandoraSummonSpeedTimer;
        }
        set {
            multiBattleBaseController.PandoraSummonSpeedTimer = value;
        }
    }

    public float PandoraSummonSpeedTime {
        get {
            return multiBattleBaseController.PandoraSummonSpeedTime;
        }
        set {
            multiBattleBaseController.PandoraSummonSpeedTime = value;
        }
    }

    //召喚コスト増減と重複不可
    public float PandoraHeartIncreaseRate {
        get {
            return multiBattleBaseController.PandoraHeartIncreaseRate;
        }
        set {
            multiBattleBaseController.PandoraHeartIncreaseRate = value;
        }
    }

    public float PandoraHeartIncreaseTimer {
        get {
            return multiBattleBaseController.PandoraHeartIncreaseTimer;
        }
        set {
            multiBattleBaseController.PandoraHeartIncreaseTimer = value;
        }
    }

    public float PandoraHeartIncreaseTime {
        get {
            return multiBattleBaseController.PandoraHeartIncreaseTime;
        }
        set {
            multiBattleBaseController.PandoraHeartIncreaseTime = value;
        }
    }

    /// <summary>
    /// Computed from the transform on every read rather than cached, so it can differ from the grid
    /// stored in baseParam.
    /// </summary>
    public Point gridPosition {
        get {
            return gridConverter.ConvertGridPosition(transform.position);
        }
    }

    #endregion

    #region 抽象メソッド定義
    /// <summary>
    /// Subclass hooks. Attack is reached through the attack message, ShowDamageEffect and
    /// ShowAttackEffect through the effect messages, and DoUpdate once per unpaused frame from
    /// Update.
    /// </summary>
    protected abstract void Attack();
    protected abstract void StartAttackProc();
    protected abstract void ShowDamageEffect( int current, int total);
    protected abstract void ShowAttackEffect(string e);
    protected abstract void DoUpdate(float deltaTime);
    #endregion

    #region 初期化処理

    protected void InitPandoraRate() {
        multiBattleBaseController.InitPandoraRate();
    }

    protected void InitAbilityRate() {
        multiBattleBaseController.InitAbilityRate();
    }

    /// <summary>
    /// Must run before calls that reach the managers. It pulls each manager from the current scene,
    /// then hands the shared controller the multi-battle counterpart of ten of them. A null result
    /// for one of those ten throws in the second block; the other managers are only stored.
    /// </summary>
    protected void InitManager()
    {
        SceneBase currentScene = Toolbox.Get<SceneManager>().CurrentScene;
        stageManager = currentScene.Get<StageManager>();
        cameraManager = currentScene.Get<CameraManager>();
        playerHeartMachineManager = currentScene.Get<PlayerHeartMachineManager>();
        enemysHeartMachineManager = currentScene.Get<EnemysHeartMachineManager>();
        playerManager = currentScene.Get<PlayerManager>();
        enemyManager = currentScene.Get<EnemyManager>();
        playerUnitManager = currentScene.Get<PlayerUnitManager>();
        enemyUnitManager = currentScene.Get<EnemyUnitManager>();
        playerHeartManager = currentScene.Get<PlayerHeartManager>();
        enemyHeartManager = currentScene.Get<EnemyHeartManager>();
        castleManager = currentScene.Get<CastleManager>();
        heartObjManager = currentScene.Get<HeartObjManager>();
        itemBoxManager = currentScene.Get<ItemBoxManager>();
        pandoraBoxManager = currentScene.Get<PandoraBoxManager>();
        battleMissionManager = currentScene.Get<BattleMissionManager>();
        battleOrderManager = currentScene.Get<BattleOrderManager>();

        // MultiBattleBaseController
        multiBattleBaseController.stageManager = stageManager.GetMultiBattleStageManager();
        multiBattleBaseController.playerHeartMachineManager = playerHeartMachineManager.GetMultiBattleHeartMachineManager();
        multiBattleBaseController.enemysHeartMachineManager = enemysHeartMachineManager.GetMultiBattleHeartMachineManager();
        multiBattleBaseController.playerManager = playerManager.GetMultiBattleCharacterManager();
        multiBattleBaseController.enemyManager = enemyManager.GetMultiBattleCharacterManager();
        multiBattleBaseController.playerUnitManager = playerUnitManager.GetMultiBattleUnitManager();
        multiBattleBaseController.enemyUnitManager = enemyUnitManager.GetMultiBattleUnitManager();
        multiBattleBaseController.castleManager = castleManager.GetMultiBattleCastleManager();
        multiBattleBaseController.heartObjManager = heartObjManager.GetMultiBattleHeartObjManager();
        multiBattleBaseController.pandoraBoxManager = pandoraBoxManager.GetMultiBattlePandoraBoxManager();
    }

    /// <summary>
    /// The time manager comes from the global Toolbox, not the scene, so it is ready before
    /// InitManager runs.
    /// </summary>
    private void Awake()
    {
        timeManager = Toolbox.Get<TimeManager>();
    }

    private void Update()
    {
        // While paused, neither DoUpdate nor the depth switch runs, so the actor keeps its
        // adjusted height.
        if( timeManager.isPause ) {
            return;
        }   
      
        // Flattening y to 0 first lets DoUpdate work in a flat plane, matching RotateWithSlerp,
        // which forces its target height to 0. The adjusted height is restored right after.
        DepthAdjustment( false );

        // The delta comes from the time manager, not Time.deltaTime, so DoUpdate follows that
        // manager's clock.
        float deltaTime = timeManager.Dt();
        DoUpdate(deltaTime);

        DepthAdjustment( true );
    }

    private void FixedUpdate()
    {
        // Only one delayed action can be pending. The counter is compared before it is advanced:
        // with waitSec 0.05 and a 0.02 step it goes 0, 0.02, 0.04, 0.06, and the action runs on
        // the fourth FixedUpdate. With a wait of 0 it runs on the first.
        if (startDelayFunction)
        {
            if (delayFunctionCounter >= delayFunctionTimeSec)
            {
                // The flags are cleared before the call, so the action can schedule a new one
                // through ProcDelayFunction without that being cancelled afterwards.
                delayFunctionCounter = 0f;
                startDelayFunction = false;
                multiDelayFunction();
            }
            else
            {
                delayFunctionCounter += Time.fixedDeltaTime;
            }
        }
        // These timers advance on the fixed step even while timeManager reports a pause, because
        // FixedUpdate does not read the pause flag.
        UpdateBuffTimer(Time.fixedDeltaTime);
        UpdatePandoraTimer(Time.fixedDeltaTime);
        KeepOrderIdleUnitMove(Time.fixedDeltaTime);
    }

    /// <summary>
    /// The idle crossfade is passed as a callback, so the shared controller decides when arrival at
    /// a route point has happened.
    /// </summary>
    protected void ProcCharacterArrivedRoutePoint() {
        multiBattleBaseController.ProcCharacterArrivedRoutePoint(() =>
        {
            animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
        });
    }


    protected void KeepOrderIdleUnitMove(float deltaTime)
    {
        // Without a unit manager or units there is nothing to order, and the timer stays where it
        // was.
        if (indivUnitManager == null || indivUnitManager.unitNum == 0)
        {
            return;
        }

        // The step that fires resets the timer to 0 without adding delta, so a cycle lasts the
        // span plus one step. With a span of 1.0 and 0.02 steps, the order goes out about every 51
        // steps.
        if (moveOrderTimer >= moveOrderSpanTime)
        {
            moveOrderTimer = 0f;
            OrderIdleUnitMove();
        }
        else
        {
            moveOrderTimer += deltaTime;
        }
    }

    /// <summary>
    /// [x]通常、[x]移動中のキャラクター IDLEのユニットに対して指示をだす。
    /// [o]なるべくマスの真ん中にいるWAITのユニットに対しても指示を出したい・・・
    /// </summary>
    private void OrderIdleUnitMove()
    {
        // Only statuses 3, 2 and 7 send orders: a double touch for 3 and a single touch for the
        // other two. The units head for pGoal from the grid stored in baseParam. Any other status
        // sends nothing.
        switch (currentStatus)
        {
            case 3:
                OrderPlayerIdleUnitToMove(baseParam.GetGridPosition(), pGoal, TouchType.Double);
                break;

            case 2:
            case 7:
                OrderPlayerIdleUnitToMove(baseParam.GetGridPosition(), pGoal, TouchType.Single);
                break;

            default:
                break;
        }
    }

    #endregion

    #region 味方の召喚属性バフデバフタイマーロジック ********************************
    private void UpdatePandoraTimer(float deltaTime) {
        multiBattleBaseController.UpdatePandoraTimer(deltaTime);
    }
    #endregion

    #region 味方の召喚属性バフデバフタイマーロジック END ********************************

    private void UpdateBuffTimer(float deltaTime) {
        multiBattleBaseController.UpdateBuffTimer(deltaTime);
    }

    // スキルエフェクト経過時のボス共通処理
    protected void _CommonSkillExpireProc() {
        // Only the actor that is the current player owns the on-screen status icons, so other
        // actors skip the refresh.
        if (IsCurrentPlayer()) {
            RemoveStatusIcon();
        }
    }

    public void _AddStatusIcon()
    {
        // Icons appear only for the current player and only when a screen is set. Buff and debuff
        // icons can both show when one rate is above 1.0 and another is below it. Invincibility
        // adds no icon here.
        if( screenBattle != null && IsCurrentPlayer() ) {
            if( IsActiveBuffSkil() ) {
                screenBattle.AddStatusIconList( ScreenBattle.StatusIconEnum.Up );
            }
            if(  IsActiveDebuffSkill() ) {
                screenBattle.AddStatusIconList( ScreenBattle.StatusIconEnum.Down );
            }
            if( IsActivePoisonSkill() ) {
                screenBattle.AddStatusIconList( ScreenBattle.StatusIconEnum.Poison );
            }

            // 回復無し
            
            screenBattle.ShowStatusIcon();
        }
    }

    public void RemoveStatusIcon()
    {
        // Unlike _AddStatusIcon, this does not check for the current player;
        // _CommonSkillExpireProc performs that check before calling it.
        if( screenBattle != null ) {
            // Each icon goes only when its cause is fully gone: up when no rate exceeds 1.0, down
            // when no rate is below 1.0. With all rates at exactly 1.0 both are removed. With
            // power at 1.2 and defense at 0.8, neither is removed.
            if( skillPowerRate <= 1.0f && skillDefenseRate <= 1.0f && skillSummonSpeedRate <= 1.0f && skillRunSpeedRate <= 1.0f ) {
                screenBattle.RemoveStatusIconList( ScreenBattle.StatusIconEnum.Up );
            }
            if( skillPowerRate >= 1.0f && skillDefenseRate >= 1.0f && skillSummonSpeedRate >= 1.0f && skillRunSpeedRate >= 1.0f ) {
                screenBattle.RemoveStatusIconList( ScreenBattle.StatusIconEnum.Down );
            }
            if( poisonDamage == 0 ) {
                screenBattle.RemoveStatusIconList( ScreenBattle.StatusIconEnum.Poison );
            }
            
            screenBattle.ShowStatusIcon();
        }
    }

    /// <summary>
    /// True if any of the four skill rates is above the neutral 1.0.
    /// </summary>
    private bool IsActiveBuffSkil() {
        if( skillPowerRate > 1.0f || skillDefenseRate > 1.0f || skillSummonSpeedRate > 1.0f || skillRunSpeedRate > 1.0f ) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True if any of the four skill rates is below the neutral 1.0.
    /// </summary>
    private bool IsActiveDebuffSkill() {
        if( skillPowerRate < 1.0f || skillDefenseRate < 1.0f || skillSummonSpeedRate < 1.0f || skillRunSpeedRate < 1.0f ) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Poison counts as active while its remaining timer is positive.
    /// </summary>
    private bool IsActivePoisonSkill() {
        return poisonTimer > 0.0f;
    }

    private bool IsActiveInvincibleSkill() {
        return isInvincible;
    }
    #endregion

    #region 方向決める処理
    // 差分から方向を算出する
    private int GetDirectionNo( Vector3 forward )
    {
        // 開始マスをポイント(1,1)として差分を求める
        Point start = new Point(1, 1);
        // Probes from the centre of cell (1,1), stepping 0.1 world units along forward, and maps
        // the first different cell reached to a code. Cells (0,0), (0,1) and (0,2) give 4; cells
        // (2,0), (2,1) and (2,2) give 6; (1,0) gives 8; (1,2) gives 2; anything else gives 0.
        Point check = new Point(1, 1);



        Vector3 startPos = gridConverter.ConvertPosition(start);
        Vector3 checkPos = startPos + forward * 0.1f;
        int i = 0;
        while (true)
        {
            check = gridConverter.ConvertGridPosition(checkPos);

            // A change of cell ends the probe. The cap of about fifty steps ends it when forward
            // never leaves the start cell, for example with a zero vector, which then falls
            // through to 0.
            if (check != start)
            {
                break;
            }

            checkPos += forward * 0.1f;

            if (i > 50)
            {
                break;
            }
            i++;
        }

        if (check.x == 0 && check.y == 0)
        {
            return 4;       // 左上左
        }
        if (check.x == 1 && check.y == 0)
        {
            return 8;       // 左上右
        }
        if (check.x == 2 && check.y == 0)
        {
            return 6;       // 右上
        }
        if (check.x == 0 && check.y == 1)
        {
            return 4;      //左
        }
        if (check.x == 2 && check.y == 1)
        {
            return 6;       // 右
        }
        if (check.x == 0 && check.y == 2)
        {
            return 4;       // 左下左
        }
        if (check.x == 1 && check.y == 2)
        {
            return 2;
        }
        if (check.x == 2 && check.y == 2)
        {
            return 6;       // 右下
        }
        // 念のためのデフォルト
        return 0;
    }
    #endregion

    #region マルチ用遅延実行
    /// <summary>
    /// Replaces any action still pending: the action, the wait and the counter are overwritten and
    /// the flag raised. FixedUpdate runs the action once the counter reaches waitSec.
    /// </summary>
    public void ProcDelayFunction(System.Action func, float waitSec)
    {
        multiDelayFunction = func;
        delayFunctionTimeSec = waitSec;
        delayFunctionCounter = 0f;
        startDelayFunction = true;
    }

    protected int GetDirectionNo()
    {
        // Uses the actor's current facing.
        return GetDirectionNo(transform.forward);
    }

    protected int GetDirectionNo(Point prevGoal, Point goal)
    {
        // Both cells are converted to world positions, and their normalized difference is probed
        // by the private overload. Equal cells give a zero vector and therefore 0, not a
        // direction.
        Vector3 prevVector = gridConverter.ConvertPosition(prevGoal);
        Vector3 nowVector = gridConverter.ConvertPosition(goal);

        Vector3 dirVec = nowVector - prevVector;

        Vector3 dirNormalized = dirVec.normalized;

        return GetDirectionNo(dirNormalized);
    }
    #endregion

    #region 汎用メソッド
    protected virtual void ChangeStatus(int newStatus)
    {
        // Virtual, so subclasses can add work around the shared state change.
        multiBattleBaseController.ChangeStatus(newStatus);
    }

    public IndividualUnitManager GetIndividualUnitManager()
    {
        return indivUnitManager;
    }

    /// <summary>
    /// ユニット未召喚・かつ、ハートを消費している(コストが足りている)時に召喚可能な(true)を返す
    /// ハートエントリー時は、指定のハートを消費していれば真
    /// </summary>
    /// <returns></returns>
    public bool CanSummon()
    {
        return multiBattleBaseController.CanSummon();
    }

    /// <summary>
    /// 指定のハートがあるときに召喚可能な(true)を返す
    /// </summary>
    /// <returns></returns>
    public bool CanSummon(int currentHeart)
    {
        return multiBattleBaseController.CanSummon(currentHeart);
    }

    /// <summary>
    /// ユニットコスト制限の判定
    /// </summary>
    /// <returns></returns>
    public bool IsEnoughCost()
    {
        return multiBattleBaseController.IsEnoughCost();
    }

    /// <summary>
    /// ユニット数制限の判定
    /// </summary>
    /// <returns></returns>
    public bool IsEnoughSize()
    {
        return multiBattleBaseController.IsEnoughSize();
    }
    #endregion

    #region アクション
    /// <summary>
    /// 終点・始点をつないだ区間で探すのでIDLE状態から開始する召喚用か、
    /// 向き方向の壁抜けを考慮しないので壁抜けAction用のルート探索メソッド
    /// </summary>
    private void SearchDoubleRoot(Point start, Point goal, List<Point> blockList)
    {
        // Runs the cached search from start to goal and again from goal to start with the same
        // blocked cells. A search that returns null is left out, so holderList holds zero, one or
        // two results before GetSmoothRoot picks one and nodeList is written.
        holderList = new List<NodeHolder>();

        // Start->Goal
        rooter.Init(start, goal, gridMap);
        // Each rooter.Init replaces the endpoints, so each search must directly follow its own
        // Init call.
        NodeHolder firstHolder = rooter.CachedSearchRoot(blockList);
        if (firstHolder != null)
        {
            holderList.Add(firstHolder);
        }
        // Goal->Start
        rooter.Init(goal, start, gridMap);
        NodeHolder secondHolder = rooter.CachedSearchRoot(blockList);
        if (secondHolder != null)
        {
            holderList.Add(secondHolder);
        }

        nodeList = GetSmoothRoot(holderList, blockList);
    }

    /// <summary>
    /// 2つのルート検索の内、最短距離になる方を採用する
    /// </summary>
    /// <param name="holderList"></param>
    /// <returns></returns>
    private List<Node> GetSmoothRoot(List<NodeHolder> holderList, List<Point> blockList)
    {
        // Keeps the shorter of the smoothed routes. Each holder's node chain is followed up
        // through its parents, stopping before the node that has none, and then reversed.
        // ConvertToSmoothRoot gets the pStart and pGoal fields, not SearchDoubleRoot's arguments,
        // swapped for the last holder. Length is the sum of straight distances between consecutive
        // nodes: (0,0), (3,4), (3,6) gives 5 + 2 = 7.
        List<Node> smoothedNodeList = new List<Node>();
        int lastIndex = int.MaxValue;
        float maxDistance = float.MaxValue;
        
        if (holderList.Count > 0)
        {
            for (int i = 0; i < holderList.Count; i++)
            {
                bool isSecond = ((i == holderList.Count - 1) ? true : false);
                Node node = holderList[i].GetNode();
                List<Node> myNodeList = new List<Node>();

                // Node構造体からList<Node>へ
                while (node.GetParent() != null)
                {
                    myNodeList.Add(node);
                    node = node.GetParent();
                }
                myNodeList.Reverse();

                List<Node> nodes = (isSecond) ? rooter.ConvertToSmoothRoot(myNodeList, pGoal, pStart, blockList)
                                            : rooter.ConvertToSmoothRoot(myNodeList, pStart, pGoal, blockList);

                float distance = 0;
                for (int j = 0; j < nodes.Count; j++)
                {
                    if (j == nodes.Count - 1)
                    {
                        break;
                    }

                    Node curr = nodes[j];
                    Node next = nodes[j + 1];
                    distance += Vector2.Distance(new Vector2(curr.X, curr.Y), new Vector2(next.X, next.Y));
                }

                // The comparison is strict, so the earlier holder wins when two lengths tie.
                if (distance < maxDistance)
                {
                    maxDistance = distance;
                    lastIndex = i;
                    smoothedNodeList = nodes;
                }
            }

            // A route taken from the goal-to-start search runs backwards, so it is flipped to
            // begin on the actor's side.
            if (lastIndex == holderList.Count - 1)
            {
                smoothedNodeList.Reverse();
            }

            // The first node is dropped, leaving only the cells still to walk. No holders at all
            // gives an empty list.
            if (smoothedNodeList.Count > 0)
            {
                smoothedNodeList.RemoveAt(0);
            }
        }
        return smoothedNodeList;
    }

    protected void RotateWithSlerp(Vector3 target, float speed)
    {
        // The target height is forced to 0. Rotation is skipped when the target has the same x and
        // z as the actor, which keeps LookAt away from a zero direction.
        Vector3 fixedTarget = new Vector3(target.x, 0, target.z);
        if (fixedTarget.x != transform.position.x
            || fixedTarget.z != transform.position.z)
        {
            // The cube is placed on the actor, aimed at the target and turned by rotateVector in
            // world space. Its rotation becomes the goal that Slerp approaches by the fraction
            // speed on each call.
            directionCube.transform.position = transform.position;
            directionCube.transform.LookAt(fixedTarget);
            directionCube.transform.Rotate(rotateVector, Space.World);

            Quaternion directionQuaternion = directionCube.transform.rotation;
            transform.rotation = Quaternion.Slerp(transform.rotation, directionQuaternion, speed);
        }
    }

    protected void Move(Vector3 goal, float speed, float delta)
    {
        // y軸移動はArrow以外なし。
        multiBattleBaseController.Move(goal, speed, delta);
    }

    /// <summary>
    /// タップ時に作成されたベクトルからワールド座標のベクトルを算出する
    /// </summary>
    /// <param name="touchPosition"></param>
    /// <returns></returns>
    protected Vector3 ConvertInputPositionToWorldPosition(Vector2 touchPosition)
    {
        // Projects the touch onto the ground through the camera manager, with Vector3.zero as the
        // second argument.
        return cameraManager.ConvertVector2ToVector3(touchPosition, Vector3.zero);
    }

    /// <summary>
    /// [指定の]座標からマスの座標を返す
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    protected Point UpdateGridPosition(Vector3 position)
    {
        return multiBattleBaseController.UpdateGridPosition(position);
    }

    /// <summary>
    /// タップして作成されたベクトルから開始・終了位置のマスを算出する
    /// </summary>
    /// <param name="touchPosition"></param>
    protected void UpdateStartAndGoalPosition(Vector2 touchPosition)
    {
        // タップしてタップ位置までの直線を伸ばして、「地面」と交差する点から、既定の最短マスを求める
        Vector3 worldPosition = ConvertInputPositionToWorldPosition(touchPosition);
        // The start cell comes from the transform, not from baseParam's stored grid. The goal is
        // whichever cell the projected tap lands in.
        pStart = gridConverter.ConvertGridPosition(transform.position);

        // pGoal：タップポイントが反映。問題なし。
        pGoal = gridConverter.ConvertGridPosition(worldPosition);
    }

    /// <summary>
    /// 指定座標から始点、指定マスを終点にする
    /// </summary>
    protected void UpdateStartAndGoalPosition(Vector3 position, Point goal)
    {
        pStart = gridConverter.ConvertGridPosition(position);
        pGoal = goal;
    }

    /// <summary>
    /// 内部座標で開始・終点マスの設定
    /// </summary>
    /// <param name="start"></param>
    /// <param name="goal"></param>
    protected void UpdateStartAndGoalPosition(Point start, Point goal)
    {
        multiBattleBaseController.UpdateStartAndGoalPosition(start, goal);
    }

    /// <summary>
    /// ノードリストが空でないならば真
    /// </summary>
    protected bool ExistsRoot {
        get {
            return multiBattleBaseController.ExistsRoot;
        }
    }

    /// <summary>
    /// ルート探索
    /// </summary>
    /// <param name="start">は[絶対]始点マス(変数ではない)</param>
    protected void SearchRootSync(Point start, Point goal, List<Point> blockList)
    {
        // SearchDoubleRoot fills holderList and assigns nodeList; the following line assigns
        // nodeList again from those same holders and blocked cells.
        SearchDoubleRoot(start, goal, blockList);
        nodeList = GetSmoothRoot(holderList, blockList);
    }

    /// <summary>
    /// The whole search runs before the first yield, so the coroutine only delays its caller by one
    /// frame.
    /// </summary>
    protected IEnumerator SearchRoot(Point start, Point goal, List<Point> blockList)
    {
        SearchDoubleRoot(start, goal, blockList);
        yield return null;
    }

    protected IEnumerator SearchNsRouteAsync(Point start, Point goal, List<Point> blockList)
    {
        // With the search table off, the simple map is restored first and then each blocked cell
        // is set to Direction.None, so blocks from an earlier search do not remain. With the table
        // on, blockList is not applied.
        if (!GameConst.IS_ENABLE_SEARCH_TABLE)
        {
            //!< 移動経路にNoneを設定すると時止めに支障が出るので、一度元に戻して再度移動経路にNoneを設定する
            gridMap.RevertSimpleMapGirdData();
            foreach (var p in blockList)
            {
                int idx = gridMap.GetSimpleMap().GetIndex(p.x, p.y);
                gridMap.GetSimpleMap().SetGrid(idx, nsRouteSearch.Direction.None); //!< 移動禁止マスを設定する
            }
        }

        // Cells become flat simple-map indices. The table search receives them cast to short.
        int sIdx = gridMap.GetSimpleMap().GetIndex(start.x, start.y);
        int gIdx = gridMap.GetSimpleMap().GetIndex(goal.x, goal.y);

        if (GameConst.IS_ENABLE_SEARCH_TABLE)
        {
            BattleConsole.LogWarning("## GetObjectiveIndexList() Start sIdx:" + sIdx + " gIdx:" + gIdx, true);
            List<short> indexList = gridMap.GetShortSearch().GetObjectiveIndexList((short)sIdx, (short)gIdx);
            BattleConsole.LogWarning("## GetObjectiveIndexList() End indexList.Count:" + (indexList != null ? indexList.Count : 0), true);

            // A null or empty result leaves nodeList untouched, so the previous route stays in
            // place.
            if (indexList != null && indexList.Count > 0)
            {
                nodeList = new List<Node>();
                foreach (var idx in indexList)
                {
                    Node n = new Node(gridMap.GetSimpleMap().GetX(idx), gridMap.GetSimpleMap().GetY(idx));
                    nodeList.Add(n);
                }
            }
        }
        else
        {
            // Same conversion: each index returned is turned back into x and y through the simple
            // map and added as a node.
            List<int> indexList = gridMap.GetSimpleMap().GetObjectiveIndexList(sIdx, gIdx);
            if (indexList != null && indexList.Count > 0)
            {
                nodeList = new List<Node>();
                foreach (var idx in indexList)
                {
                    Node n = new Node(gridMap.GetSimpleMap().GetX(idx), gridMap.GetSimpleMap().GetY(idx));
                    nodeList.Add(n);
                }
            }
        }
        // As in SearchRoot, all the work has finished before this single yield.
        yield return null;
    }

    protected void SearchNsRouteSync(Point start, Point goal, List<Point> blockList)
    {
        multiBattleBaseController.SearchNsRouteSync(start, goal, blockList);
    }

    /// <summary>
    /// [x] リストの最初からマス中央でチェック みたのメソッドと違い[o]次に向う軌道付近のノードを採用する(マス通過中でも次ノードへ移動可能)
    /// </summary>
    protected void UpdateArraivalPosition()
    {
        multiBattleBaseController.UpdateArraivalPosition();
    }

    /// <summary>
    /// 入ったグリッドが開始位置とは異なるならば真
    /// </summary>
    protected bool IsChangeGrid(Point currentGridPosition)
    {
        return multiBattleBaseController.IsChangeGrid(currentGridPosition);
    }
    #endregion

    #region 攻撃指示メソッド

    protected Point? GetNearestEnemyGrid(int from_x, int from_y, int tap_x, int tap_y)
    {
        return multiBattleBaseController.GetNearestEnemyGrid(from_x, from_y, tap_x, tap_y);
    }

    protected int GetNearestPlayerHeartMachineId(Vector3 myPosition, Point grid, int range, WeaponParameter.RangeType rangeType)
    {
        // In circle range mode the grid lookup is not used, and -1 means no target.
        if (isAttackRangeCircle)
        {
            return -1;
        }
        return GetNearestPlayerHeartMachineIdByGrid(grid, range, rangeType);
    }

    protected int GetNearestPlayerHeartMachineIdByGrid(Point grid, int range, WeaponParameter.RangeType rangeType)
    {
        // Fills aroundGridList with the cells within range of grid, then checks each player heart
        // machine against it. A machine inside the area that fails CanReachAttack ends the search
        // with -1. One that passes is returned as the wall check value when that value is above
        // -1; otherwise the scan goes on.
        gridMap.GetAroundGridPosition(aroundGridList, grid.x, grid.y, range, false);
        ///タップした位置にハート機械がいるかを判定
        Dictionary<int, Point> heartMachineList = playerHeartMachineManager.GetHeartMachinesGridPositions();
        foreach (var heartMachineInfo in heartMachineList)
        {
            Point heartMachineGrid = heartMachineInfo.Value;
            foreach (Point aroundPoint in aroundGridList)
            {
                if (heartMachineGrid == aroundPoint)
                {
                    // 範囲チェック
                    if (!CanReachAttack(grid, heartMachineGrid, rangeType))
                    {
                        return -1;
                    }
                    // 壁越えチェック
                    int isNotCross = CheckFireLineIsCrossWall(range, rangeType, heartMachineInfo.Key, grid, heartMachineGrid);
                    if (isNotCross > -1)
                    {
                        return isNotCross;
                    }
                }
            }
        }
        return -1;
    }

    protected int GetNearestEnemyHeartMachineId(Vector3 myPosition, Point grid, int range, WeaponParameter.RangeType rangeType) {
        return multiBattleBaseController.GetNearestEnemyHeartMachineId(myPosition, grid, range, rangeType);
    }

    protected int GetNearestEnemyHeartMachineIdByGrid(Point grid, int range, WeaponParameter.RangeType rangeType) {
        return multiBattleBaseController.GetNearestEnemyHeartMachineIdByGrid(grid, range, rangeType);
    }

    private int CheckFireLineIsCrossWall( int range, WeaponParameter.RangeType rangeType, int key, Point grid, Point enemy ) {
        return multiBattleBaseController.CheckFireLineIsCrossWall(range, rangeType, key, grid, enemy);
    }

    protected int GetNearestPlayerId(Vector3 myPosition, Point currentGrid, int range, WeaponParameter.RangeType rangeType)
    {
        return multiBattleBaseController.GetNearestPlayerId(myPosition, currentGrid, range, rangeType);
    }
    protected int GetNearestPlayerIdByGrid(Vector3 position, Point grid, int range, WeaponParameter.RangeType rangeType)
    {
        return multiBattleBaseController.GetNearestPlayerIdByGrid(position, grid, range, rangeType);
    }
    protected int GetNearestEnemyId(Vector3 myPosition, Point grid, int range, WeaponParameter.RangeType rangeType)
    {
        return multiBattleBaseController.GetNearestEnemyId(myPosition, grid, range, rangeType);
    }
    protected int GetNearestEnemyIdByGrid(Vector3 position, Point grid, int range, WeaponParameter.RangeType rangeType)
    {
        return multiBattleBaseController.GetNearestEnemyIdByGrid(position, grid, range, rangeType);
    } 

    public bool CanReachAttack(Point current, Point enemy, WeaponParameter.RangeType rangeType)
    {
        return multiBattleBaseController.CanReachAttack(current, enemy, rangeType);
    }

    /// <summary>
    /// 建設可能範囲判定メソッド(1マスのみ隣接建設可能)
    /// </summary>
    /// <param name="current">現在地</param>
    /// <param name="heart">タップしている建造物</param>
    /// <returns></returns>
    private bool CanReachBuild(Point current, Point heart) {
        return multiBattleBaseController.CanReachBuild(current, heart);
    }

    /// <summary>
    /// マス中央からのチェック
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    protected int GetNearestEnemyIdByCircle(Vector3 myPosition, int range, 
        WeaponParameter.RangeType rangeType)
    {
        return multiBattleBaseController.GetNearestEnemyIdByCircle(myPosition, range, rangeType);
    }

    /// <summary>
    /// キャラクターの周囲にあるハートマシンのグリッド(無ければnull)
    /// </summary>
    /// <param name="grid"></param>
    /// <returns></returns>
    private Point? GetAroundHeartGrid(Point grid) {
        return multiBattleBaseController.GetAroundHeartGrid(grid);
    }

    /// <summary>
    /// キャラクターの周囲にあるハコボーグのグリッド(無ければnull)
    /// </summary>
    /// <param name="grid"></param>
    /// <returns></returns>
    private Point? GetAroundPandoraGrid(Point grid)
    {
        // Fills aroundGridList with the cells within 1 of grid, passing true as the last flag
        // unlike the range lookups, and returns the cell equal to the map's box position, or null.
        gridMap.GetAroundGridPosition(aroundGridList, grid.x, grid.y, 1, true);
        foreach (Point d in aroundGridList)
        {
            if (new Point(gridMap.PandoraGrid.X, gridMap.PandoraGrid.Y) == d)
            {
                return d;
            }
        }
        return null;
    }

    protected Point? GetPlayerOpenablePandoraBoxGrid(Point grid)
    {
        Point? pandoraBoxGrid = GetAroundPandoraGrid(grid);
        if(pandoraBoxGrid != null)
        {
            // The null check above guarantees a value here, so the default is never taken.
            Point p = pandoraBoxGrid ?? default(Point);

            // 高度差禁止
            if(!IsSameLevel(grid, p))
            {
                // A box on a different height level cannot be opened from this cell.
                return null;
            }
        }

        return pandoraBoxGrid;
    }

    /// <summary>
    /// ハートマシン建設可能かを判定する
    /// </summary>
    /// <param name="grid"></param>
    /// <returns></returns>
    public bool IsBuildableHeart(Point grid)
    {
       return multiBattleBaseController.IsBuildableHeart(grid);
    }

    /// <summary>
    /// プレイヤー(自分が)建設できるハートグリッド(無ければnull)
    /// ハートグリッドかつ、相手でなければ空いているかを判定してから、グリッドを返す
    /// </summary>
    /// <param name="grid"></param>
    /// <returns></returns>
    protected Point? GetPlayerBuildableHeartGrid(Point grid) {
        return multiBattleBaseController.GetPlayerBuildableHeartGrid(grid);
    }

    /// <summary>
    /// プレイヤー(自分が)建設できるハートグリッドリスト
    /// 建設中かどうかや建設済かどうかに関わらずグリッドを返す
    /// </summary>
    /// <param name="grid"></param>
    /// <returns></returns>
    protected List<Point> GetPlayerBuildableHeartGridList(Point grid) {
        return multiBattleBaseController.GetPlayerBuildableHeartGridList(grid);
    }

    /// <summary>
    /// キャラクターのまわりにエネミーハートマシンがいるかの判定
    /// </summary>
    /// <param name="grid"></param>
    /// <returns>なければnull</returns>
    protected Point? GetAroundEnemyHeartMachineGrid(Point grid)
    {
        return multiBattleBaseController.GetAroundEnemyHeartMachineGrid(grid);
    }

    protected Point? GetAroundPlayerHeartMachineGrid(Point grid) {
        return multiBattleBaseController.GetAroundPlayerHeartMachineGrid(grid);
    }

    /// <summary>
    /// プレイヤーユニット攻撃範囲判定
    /// </summary>
    /// <param name="myPosition"></param>
    /// <param name="grid"></param>
    /// <param name="range"></param>
    /// <returns></returns>
    protected bool IsTargetPlayerInAttackRange(Vector3 myPosition, Point grid, int range, 
        WeaponParameter.RangeType rangeType, int playerNo)
    {
        return multiBattleBaseController.IsTargetPlayerInAttackRange(myPosition, grid, range, rangeType, playerNo);

    }

    protected bool IsTargetPlayerInGridRange(Point grid, int range, WeaponParameter.RangeType rangeType, int playerNo)
    {          
        return multiBattleBaseController.IsTargetPlayerInGridRange(grid, range, rangeType, playerNo);
    }


    /// <summary>
    /// エネミーユニット攻撃範囲判定
    /// </summary>
    /// <param name="myPosition"></param>
    /// <param name="grid"></param>
    /// <param name="range"></param>
    /// <returns></returns>
    protected bool IsTargetEnemyInAttackRange(Vector3 myPosition, Point grid, int range, 
        WeaponParameter.RangeType rangeType, int enemyNo)
    {
        return multiBattleBaseController.IsTargetEnemyInAttackRange(myPosition, grid, range, rangeType, enemyNo);

    }


    protected bool IsTargetEnemyInGridRange(Point grid, int range, WeaponParameter.RangeType rangeType, int enemyNo)
    {
        return multiBattleBaseController.IsTargetEnemyInGridRange(grid, range, rangeType, enemyNo);
    }

    /// <summary>
    /// エネミー円形範囲判定
    /// 敵旗判定にのみしか使わない
    /// </summary>
    /// <param name="myPosition"></param>
    /// <param name="range"></param>
    /// <returns></returns>
    protected bool IsTargetEnemyInCircleRange(Vector3 myPosition, int range, int enemyNo)
    {
        // The enemy is looked up by number without a key check, so an unknown enemyNo throws
        // KeyNotFoundException. The radius is range scaled by circleRangeComp: a range of 2 with a
        // factor of 1.5 gives 3.0.
        Dictionary<int, Vector3> enemyPositionDictionary = enemyManager.GetEnemyPosition();
        Vector3 enemyPosition = enemyPositionDictionary[enemyNo];
        return PhysicCalculator.Instance.IsInCircleRange(enemyPosition, myPosition, range * 1.0f * circleRangeComp);
    }

    /// <summary>
    /// 城生存判定
    /// </summary>
    /// <param name="side"></param>
    /// <returns></returns>
    protected bool IsCastleAlive(BattleSide side)
    {
        return multiBattleBaseController.IsCastleAlive(side);
    }

    protected bool IsPlayerHeartMachineAlive(int id)
    {
        return multiBattleBaseController.IsPlayerHeartMachineAlive(id);
    }

    protected bool IsEnemyHeartMachineAlive(int id)
    {
        return multiBattleBaseController.IsEnemyHeartMachineAlive(id);
    }

    protected bool IsTargetGridInAttackRange(Vector3 position, Point grid, int range,
        WeaponParameter.RangeType rangeType, Point target)
    {
        // In circle mode the grid check is not used, and false is returned.
        if (isAttackRangeCircle)
        {
            return false;
        }

        return IsTargetGridInGridRange(grid, range, rangeType, target);
    }

    protected bool IsTargetGridInGridRange(Point grid, int range,
        WeaponParameter.RangeType rangeType, Point target)
    {
        // 範囲取得
        gridMap.GetAroundGridPosition(aroundGridList, grid.x, grid.y, range, false);
        // 対象の範囲内の場合はtrue
        foreach (var p in aroundGridList)
        {
            // Same scan as the heart machine lookup, but the wall check gets the fixed key 1 and
            // the target counts only when it returns a value above 0. A target inside the area
            // that fails CanReachAttack returns false at once.
            if (target == p)
            {
                // 範囲チェック
                if (!CanReachAttack(grid, target, rangeType))
                {
                    return false;
                }

                //壁越えチェック
                int isNotCross = CheckFireLineIsCrossWall(range, rangeType, 1, grid, target);
                if (isNotCross > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    protected bool IsTargetHeartGridInBuildRange(Point grid, Point target)
    {
        return multiBattleBaseController.IsTargetHeartGridInBuildRange(grid, target);
    }

    protected bool IsTargetEnemyHeartMachineInAttackRange(Vector3 position, Point grid, int range,
        WeaponParameter.RangeType rangeType, int heartNo)
    {
        return multiBattleBaseController.IsTargetEnemyHeartMachineInAttackRange(position, grid, range, rangeType, heartNo);
    }

    protected bool IsTargetEnemyHeartMachineInGridRange(Point grid, int range,
        WeaponParameter.RangeType rangeType, int heartNo)
    {
        return multiBattleBaseController.IsTargetEnemyHeartMachineInGridRange(grid, range, rangeType, heartNo);
    }

    protected bool IsTargetPlayerHeartMachineInAttackRange(Vector3 position, Point grid, int range,
        WeaponParameter.RangeType rangeType, int heartNo)
    {
        return multiBattleBaseController.IsTargetPlayerHeartMachineInAttackRange(position, grid, range, rangeType, heartNo);
    }


    protected bool IsEnemyCastleInAttackRange(Vector3 myPosition, Point grid, int range)
    {
        return multiBattleBaseController.IsEnemyCastleInAttackRange(myPosition, grid, range);
    }

    protected bool IsPlayerCastleInAttackRange(Vector3 myPosition, Point grid, int range)
    {
        return multiBattleBaseController.IsPlayerCastleInAttackRange(myPosition, grid, range);
    }

    protected bool IsEnemyHeartMachineInAttackRange(Vector3 myPosition, Point grid, int range)
    {
        if (isAttackRangeCircle)
        {
            return false;
        }

        return IsEnemyHeartMachineInGridRange(grid, range);
    }

    protected bool IsEnemyCastleInGridRange(Point grid, int range)
    {
        return multiBattleBaseController.IsEnemyCastleInGridRange(grid, range);
    }

    protected bool IsPlayerCastleInGridRange(Point grid, int range)
    {
        return multiBattleBaseController.IsPlayerCastleInGridRange(grid, range);
    }



    /// <summary>
    /// ハートロボの建造を開始する
    /// </summary>
    /// <param name="side"></param>
    public void ProcStartCreateHeart(GameSide side)
    {
        // Plays the create animation and hides the weapons; ProcStopCreateHeart undoes both.
        animationPlayer.CrossFade(AnimationType.CreateHeart, 0.3f);
        SwitchShowWeapon(false, side);
    }

    /// <summary>
    /// ハートロボの建造を終了する(成功を含む)
    /// </summary>
    /// <param name="side"></param>
    public void ProcStopCreateHeart(GameSide side)
    {
        animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
        SwitchShowWeapon(true, side);
    }

    /// <summary>
    /// パンドラボックスを開封するプレイヤーキャラクターの動作開始
    /// </summary>
    public void ProcStartOpenPandora()
    {
        // Box opening always passes the player side when hiding and showing weapons.
        animationPlayer.CrossFade(AnimationType.OpenPandora, 0.3f);
        SwitchShowWeapon(false, GameSide.Player);
    }

    /// <summary>
    /// パンドラボックスを開封したプレイヤーキャラクターの動作終了
    /// </summary>
    public void ProcStopOpenPandora()
    {
        animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
        SwitchShowWeapon(true, GameSide.Player);
    }

    /// <summary>
    /// ハートマシーン建設開始処理
    /// </summary>
    /// <param name="position"></param>
    /// <param name="grid"></param>
    /// <param name="tapPoint"></param>
    /// <returns></returns>
    public bool BuildHeartMachine(Vector3 position, Point grid, Point tapPoint, GameSide side, bool freeBuild = false) {
        // The buildable cells near the actor are fetched once and used by both branches. The first
        // branch starts a new machine on a free buildable cell. The second resumes a machine
        // already on that cell when it is in BuildPause. Both need the tap cell in the list and on
        // the actor's level; any other case returns false with no state change.
        List<Point> buildGridList = GetPlayerBuildableHeartGridList(grid);
        // 建設対象のハートマシンの建設可能状態を確認
        if (buildGridList.Contains(tapPoint) && IsBuildableHeart(tapPoint) && IsSameLevel(grid, tapPoint)) {
            // 建設対象ハートマシン生成
            HeartMachineSubManager heartMachineSubManager = (side == GameSide.Player) ?
                playerHeartMachineManager.CreateHeartMachineSubManager(BattleSide.Player, freeBuild) : enemysHeartMachineManager.CreateHeartMachineSubManager(BattleSide.Enemys, freeBuild);
            // A null sub manager ends in false. The resume branch is not tried, since it is an
            // else-if.
            if (heartMachineSubManager != null) {
                // 建設
                heartMachineSubManager.BuildRun(tapPoint, myNo, freeBuild);

                // キャラクター動作開始
                ProcStartCreateHeart(side);
                // Status 24 is the value GetCurrentActionIconState maps to the build icon.
                ChangeStatus(24);

                // 建設対象のハートマシンのIDを取得し、エントリー情報に記憶
                int heartMachineId = (side == GameSide.Player)?
                    playerHeartMachineManager.GetHeartMachinesIdOnGridPosition(tapPoint):
                    enemysHeartMachineManager.GetHeartMachinesIdOnGridPosition(tapPoint);

                // The tap cell, its world position and the machine id are stored in baseParam. The
                // id goes into both the building slot and the cancel slot.
                baseParam.SetBuildingHeartGridPosition(tapPoint);
                baseParam.SetBuildingHeartPosition(gridConverter.ConvertPosition(tapPoint));
                baseParam.SetCancelBuildingHeartNo(heartMachineId);
                baseParam.SetBuildingHeartNo(heartMachineId);

                // 建設開始エフェクト
                if (!isHidden && baseParam.GetBuildingEffectIndex() == -1)
                {
                    // An effect index of -1 means none is running, so the build effect starts only
                    // once and not while the actor is hidden. Its index is stored in baseParam.
                    int endEffect = effectManager.StartEffect(BuildEffect, transform, false);
                    baseParam.SetBuildingEffectIndex(endEffect);
                }

                commonFlagStartBuilding = true;
                isCompletedBuildHeartMachine = false;

                return true;
            }
        }
        // 建設済、かつ建設停止中の場合
        else if (buildGridList.Contains(tapPoint) && !IsBuildableHeart(tapPoint) && IsSameLevel(grid, tapPoint)){
            // 建設対象のハートマシンのIDを取得し、エントリー情報に記憶
            int heartMachineId = (side == GameSide.Player) ?
                playerHeartMachineManager.GetHeartMachinesIdOnGridPosition(tapPoint) :
                enemysHeartMachineManager.GetHeartMachinesIdOnGridPosition(tapPoint);
            // 対象のハートマシンの建設ステートを取得
            HeartMachineParameter heartMachineParameter = (side == GameSide.Player) ? 
                playerHeartMachineManager.GetHeartMachineParameter(heartMachineId) :
                enemysHeartMachineManager.GetHeartMachineParameter(heartMachineId);
            // 建設中断していたら再開する
            if(heartMachineParameter != null && 
                heartMachineParameter.BuildState == HeartMachineController.State.BuildPause) {
                // 建設再開
                HeartMachineController heartMachineController = (side == GameSide.Player) ?
                    playerHeartMachineManager.GetHeartMachineController(heartMachineId) :
                    enemysHeartMachineManager.GetHeartMachineController(heartMachineId);
                heartMachineController.BuildResume(myNo);
                // キャラクター動作開始
                ProcStartCreateHeart(side);
                // A resume goes through the same status, stored ids, effect and flag steps as a
                // new build.
                ChangeStatus(24);

                baseParam.SetBuildingHeartGridPosition(tapPoint);
                baseParam.SetBuildingHeartPosition(gridConverter.ConvertPosition(tapPoint));
                baseParam.SetCancelBuildingHeartNo(heartMachineId);
                baseParam.SetBuildingHeartNo(heartMachineId);

                // 建設開始エフェクト
                if (!isHidden && baseParam.GetBuildingEffectIndex() == -1)
                {
                    int endEffect = effectManager.StartEffect(BuildEffect, transform, false);
                    baseParam.SetBuildingEffectIndex(endEffect);
                }

                commonFlagStartBuilding = true;
                isCompletedBuildHeartMachine = false;

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike the player heart machine lookup, any enemy machine inside the area counts, with no
    /// reach or wall check.
    /// </summary>
    protected bool IsEnemyHeartMachineInGridRange(Point grid, int range) {
        // 範囲取得
        gridMap.GetAroundGridPosition(aroundGridList, grid.x, grid.y, range, false);
        // 範囲内にいる場合はtrue
        Dictionary<int, Point> heartMachines = enemysHeartMachineManager.GetHeartMachinesGridPositions();
        foreach (var heartMachine in heartMachines) {
            Point point = heartMachine.Value;
            foreach (var p in aroundGridList) {
                if (point == p) {
                    return true;
                }
            }
        }
        return false;
    }

    protected bool IsEnemyHeartMachineOnGridPosition(Point grid) {
        // Ids above 0 count as a machine; 0 or a negative id means none.
        int heartMachineKey = enemysHeartMachineManager.GetHeartMachinesIdOnGridPosition(grid);
        return heartMachineKey > 0;
    }


    protected int GetEnemyNumberOnGridPosition(int x, int y, bool exceptMe = false)
    {
        return multiBattleBaseController.GetEnemyNumberOnGridPosition(x, y, exceptMe);
    }

    protected int GetEnemyNumberOnGridPosition(Point point, bool exceptMe = false)
    {
        return multiBattleBaseController.GetEnemyNumberOnGridPosition(point, exceptMe);
    }

    protected bool IsEnemyCastleOnGridPosition(int x, int y)
    {
        // Scans every enemy castle cell and returns true at the first one with matching x and y.
        List<Point> gridList = castleManager.GetEnemyCastleGridList();
        foreach (var grid in gridList)
        {
            if (grid.x == x && grid.y == y)
            {
                return true;
            }
        }
        return false;
    }

    protected bool IsEnemyCastleOnGridPosition(Point point)
    {
        return IsEnemyCastleOnGridPosition(point.x, point.y);
    }

    /// <summary>
    /// 対象グリッド上にいるプレイヤーの番号を返す
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    protected int GetPlayerNumberOnGirdPosition(int x, int y, bool exceptMe = false)
    {
        // Returns the key of the first player whose stored cell matches. With exceptMe the actor's
        // own number is skipped; -1 means nobody is there.
        Dictionary<int, Point> players = playerManager.GetPlayerGirdPosition();

        foreach(var player in players) {
            if (exceptMe) {
                if (player.Key == myNo) { continue; }
            }

            Point p = player.Value;
            if(p.x == x && p.y == y) {
                return player.Key;
            }
        }
        return -1;
    }

    protected int GetPlayerNumberOnGirdPosition(Point point, bool exceptMe = false)
    {
        return GetPlayerNumberOnGirdPosition(point.x, point.y, exceptMe);
    }

    /// <summary>
    /// 逃げる猶予があるおすすめグリッドを探す
    /// 空き率 × 距離力 
    /// </summary>
    /// <param name="position"></param>
    /// <param name="prevGrid"></param>
    /// <param name="side"></param>
    /// <returns></returns>
    protected Point GetTargetGridForEscape(Vector3 position, Point prevGrid, GameSide side)
    {
        return multiBattleBaseController.GetTargetGridForEscape(position, prevGrid, side);
    }

    protected void MoveIntterpution(Point escapeGrid, Vector3 position, Point currentGrid, GameSide side)
    {
        // Escape target in world space, read by the backward movement state.
        goBackwardPosition = gridConverter.ConvertPosition(escapeGrid);

        // ① グリッドを更新して
        // 移動経路も無視して現在のグリッドを変更する
        baseParam.SetGridPosition(escapeGrid);
        // The cell moves to escapeGrid at once, before any motion, and the cell being left is kept
        // as the previous position.
        baseParam.SetPrevGridPosition(currentGrid);
        multiBattleBaseController.SetCharacterGrid(escapeGrid);

        // ③　というか動作もバックに変更する事も可能
        if (isEnableGoingBackward)
        {
            // With backward movement enabled the actor runs to goBackwardPosition. Otherwise it
            // stands idle while already registered on the new cell.
            ChangeStatus(BaseStatus.GoBackward);
            animationPlayer.CrossFade(AnimationType.Run, 0.3f);
        }
        else {
            ChangeStatus(BaseStatus.Idle);
            animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
        }

        // ② 召喚兵の移動先を 召喚兵たち → 自分の元いたマス(currentGrid)に上書き
        OrderUnitToMove(currentGrid, GetRoutePointList(), currentGrid, TouchType.Single, side, false);
    }

    /// <summary>
    /// 空けるグリッドがある
    /// </summary>
    /// <param name="position"></param>
    /// <param name="current"></param>
    /// <param name="side"></param>
    /// <returns></returns>
    public Point? GetNeighborhoodGrid(Vector3 position, Point current, Point prev, GameSide side, int range)
    {
        return multiBattleBaseController.GetNeighborhoodGrid(position, current, prev, side, range);
    }

    protected Point? GetFootprintGrid(GameSide side) {
        return multiBattleBaseController.GetFootprintGrid(side);
    }

    protected bool IsSomeoneOnGridFromPlayerSide(Point current, Point goal)
    {
        return multiBattleBaseController.IsSomeoneOnGridFromPlayerSide(current, goal);
    }

    protected bool IsSomeoneOnGridFromPlayerSide(Point current, Point goal, bool checkIdle)
    {
        return multiBattleBaseController.IsSomeoneOnGridFromPlayerSide(current, goal, checkIdle);
    }

    protected bool IsSomeoneOnGridFromEnemySide(Point current, Point goal)
    {
        return multiBattleBaseController.IsSomeoneOnGridFromEnemySide(current, goal);
    }

    protected bool IsSomeoneOnGridFromEnemySide(Point current, Point goal, bool checkIdle)
    {
        return multiBattleBaseController.IsSomeoneOnGridFromEnemySide(current, goal, checkIdle);
    }

    

    protected List<Point> GetCharacterPointListFromPlayerSide(bool exceptMe = false)
    {
        return multiBattleBaseController.GetCharacterPointListFromPlayerSide(exceptMe);
    }

    protected List<Point> GetCharacterPointListFromEnemySide(bool exceptMe = false)
    {
        return multiBattleBaseController.GetCharacterPointListFromEnemySide(exceptMe);
    }

    protected List<Point> GetEnemyPointList(bool exceptMe = false)
    {
        return multiBattleBaseController.GetEnemyPointList(exceptMe);
    }

    protected List<Point> GetPlayerPointList(bool exceptMe = false)
    {
        return multiBattleBaseController.GetPlayerPointList(exceptMe);
    }

    protected List<Point> GetCastlePointList(bool exceptMine = false) {
        return multiBattleBaseController.GetCastlePointList(exceptMine);
    }

    /// <summary>
    /// 引数が自軍のHMパーキングか判定
    /// 当メソッドではTLギミックは考慮しない
    /// </summary>
    /// <param name="tapPoint"></param>
    /// <returns></returns>
    protected bool CheckHeartGridPosition(Point tapPoint)
    {
        return multiBattleBaseController.CheckHeartGridPosition(tapPoint);
    }

    protected bool CheckEnemyCastleGridPosition(Point tapPoint)
    {
        return multiBattleBaseController.CheckEnemyCastleGridPosition(tapPoint);
    }

    /// <summary>
    /// Positions are fetched on every call, so a machine that has moved is found at its new cell.
    /// Returns true if any machine sits on the tap cell.
    /// </summary>
    protected bool CheckEnemyHeartMachineGridPosition(Point tapPoint)
    {
        // マップを移動しているので、毎回取得する
        Dictionary<int, Point> enemyHeartMachines = enemysHeartMachineManager.GetHeartMachinesGridPositions();
        // 辞書の内容（ハートマシンの座標位置）を取得する。
        foreach (KeyValuePair<int, Point> pair in enemyHeartMachines)
        {
            // 格納されたハートマシンの位置とタップ位置が同じならtrueを返す。
            if (pair.Value == tapPoint)
            {
                return true;
            }
        }
        return false;
    }

    protected bool CheckPlayerHeartMachineGridPosition(Point tapPoint)
    {
        // ハートマシン建設
        // プレイヤーのハートマシンの位置にタップした場合
        // マップを移動しているので、毎回取得する
        Dictionary<int, Point> playerHeartMachines = playerHeartMachineManager.GetHeartMachinesGridPositions();
        // 辞書の内容（ハートマシンの座標位置）を取得する。
        foreach (KeyValuePair<int, Point> pair in playerHeartMachines)
        {
            // 格納されたハートマシンの位置とタップ位置が同じならtrueを返す。
            if (pair.Value == tapPoint)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region バトル(モデル表示の有無)関連
    /// <summary>
    /// キャラクターを中心に移動できる方向に伸ばすDirectionを作る
    /// </summary>
    /// <returns></returns>
    protected GameObject MakeDirectionCube()
    {
        // Builds an invisible 0.1-scale cube parented to the actor. Its name, "dc" followed by
        // myNo, is how SetVisible and SwitchShowWeapon recognise and skip its renderer. Unity
        // defers the collider's Destroy until after the current update.
        GameObject gameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
        gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        gameObject.transform.position = transform.position;
        gameObject.transform.parent = transform;
        gameObject.GetComponent<Renderer>().enabled = false;
        gameObject.name = "dc" + myNo;
        if (gameObject.GetComponent<BoxCollider>() != null)
        {
            Destroy(gameObject.GetComponent<BoxCollider>());
        }

        return gameObject;
    }

    public float GetRunSpeed()
    {
        // Actors that are not units and have summoned units move at their units' speed: unit data
        // speed times the skill run rate, times the first active unit's ability rate while that
        // unit lives. For example, 2.0 × 1.5 × 1.2 = 3.6. Units, and actors without units, use
        // baseParam speed times the skill rate and the box run rate.
        if (!(this is UnitController) && indivUnitManager.unitNum > 0)
        {
            List<int> unitIndex = indivUnitManager.multiBattleIndividualUnitManager.GetActiveIndexList();
            if (unitIndex.Count > 0)
            {
                // Slowの効果はプレイヤー毎、ユニット全員に効果があるので、ユニット1体目に効果倍率を持たせておく
                MultiBattleUnitController uCtrl = indivUnitManager.multiBattleIndividualUnitManager.GetUnitController(unitIndex[0]);
                if (uCtrl != null && !uCtrl.isDead()) {
                    return indivUnitManager.unitData.RunSpeed * skillRunSpeedRate * uCtrl.AbilityRunSpeedRate;
                }
            }
            // With no active units, or a missing or dead first unit, the ability factor is
            // dropped.
            return indivUnitManager.unitData.RunSpeed * skillRunSpeedRate;
        }
        return baseParam.GetRunSpeed() * skillRunSpeedRate * PandoraRunSpeedRate;
    }


    #region HP・攻撃力・移動距離などのゲッター
    public int GetAttack()
    {
        return multiBattleBaseController.GetAttack();
    }

    public int GetDefense()
    {
        return multiBattleBaseController.GetDefense();
    }

    public int GetMyNo()
    {
        return multiBattleBaseController.GetMyNo();
    }

    public void SetMyNo(int myNo)
    {
        multiBattleBaseController.SetMyNo(myNo);
    }

    public void SetWeaponParameter(WeaponParameter param)
    {
        multiBattleBaseController.SetWeaponParameter(param);
    }

    public int GetStatus()
    {
        return multiBattleBaseController.GetStatus();
    }

    public Point GetGoalGird()
    {
        return multiBattleBaseController.GetGoalGird();
    }

    public Point GetStartGrid()
    {
        return multiBattleBaseController.GetStartGrid();
    }

    public float GetHpRate()
    {
        // Both HP values are converted to float before dividing, so 30 of 120 gives 0.25 instead
        // of integer division's 0.
        return (float)baseParam.GetCurrentHp() / (float)baseParam.GetMaxHp();
    }
    #endregion

    #region SendMessage関連のメソッド
    /// <summary>
    /// The string argument is ignored; the call only runs Attack.
    /// </summary>
    private void attack(string e)
    {
        Attack();
    }

    //アニメーション中にエフェクト呼び出すSendMessage
    private void effect(string e)
    {
        // The argument is "total,current", so "3,1" gives total 3 and current 1. A missing field
        // throws from the indexer, and a non-number throws from int.Parse.
        string[] parameter = e.Split(',');
        int current = int.Parse(parameter[1]);
        int total = int.Parse(parameter[0]);
        ShowDamageEffect(current, total);
    }

    private void AttackEffect(string e)
    {
        // The two fields are parsed only for the log line; ShowAttackEffect receives the raw
        // string.
        string[] parameter = e.Split(',');
        int current = int.Parse(parameter[1]);
        int total = int.Parse(parameter[0]);
        BattleConsole.Log("current:" + current + " total:" + total, true);
        ShowAttackEffect(e);
    }

    private void EffectFinish(string e)
    {
        // Shakes the camera on all axes with fixed values.
        cameraManager.Shake(ShakeGameObject.ShakeType.All, 0.5f, 0.1f, false);
    }
    #endregion

    #region ヘルスゲットメソッド
    public BaseParameter GetBaseParam()
    {
        return multiBattleBaseController.GetBaseParam();
    }

    #endregion
    #region ヘルスセットメソッド
    public void SetAnimationPlayer(AnimationPlayer anim)
    {
        animationPlayer = anim;
    }

    #endregion
    public bool isDead()
    {
        return multiBattleBaseController.isDead();
    }

    /// <summary>
    /// The base version returns true; subclasses can override it.
    /// </summary>
    public virtual bool IsMine()
    {
        return true;
    }
    #endregion

    #region ユニット指示メソッド
    /// <summary>
    /// These four wrappers differ only in side and in whether only idle units are ordered. Each one
    /// takes its route from GetRoutePointList.
    /// </summary>
    protected void OrderPlayerUnitToMove(Point grid, Point goal, TouchType touchType)
    {
        OrderUnitToMove(grid, GetRoutePointList(), goal, touchType, GameSide.Player);
    }

    protected void OrderEnemyUnitToMove(Point grid, Point goal, TouchType touchType)
    {
        OrderUnitToMove(grid, GetRoutePointList(), goal, touchType, GameSide.Enemy);
    }

    protected void OrderPlayerIdleUnitToMove(Point grid, Point goal, TouchType touchType)
    {
        OrderUnitToMove(grid, GetRoutePointList(), goal, touchType, GameSide.Player, true);
    }

    protected void OrderEnemyIdleUnitToMove(Point grid, Point goal, TouchType touchType)
    {
        OrderUnitToMove(grid, GetRoutePointList(), goal, touchType, GameSide.Enemy, true);
    }

    /// <summary>
    /// ユニットへ移動指示
    /// </summary>
    /// <param name="grid"></param>
    /// <param name="routeList"></param>
    /// <param name="goal"></param>
    /// <param name="touchType"></param>
    protected void OrderUnitToMove(Point grid, List<Point> routeList, Point goal, TouchType touchType, GameSide side, bool idleUnitOnly = false)
    {
        // No units means nothing to order. indivUnitManager itself must be set before this check.
        if (indivUnitManager.unitNum == 0)
        {
            return;
        }

        // The rotation timer restarts for the new order.
        rotateTimer = 0f;
        int direction = 2;
        // The formation faces along the last leg: from the second-to-last node to the goal, or
        // from grid to the goal when the route has one node or none. With nodes (1,1), (2,1),
        // (3,1), the direction is taken from (2,1) to the goal.
        if (nodeList.Count <= 1)
        {
            direction = (GetDirectionNo(grid, goal));
        }
        else
        {
            Point finalCircleGoal = new Point(nodeList[(nodeList.Count - 2)].X, nodeList[(nodeList.Count - 2)].Y);
            direction = (GetDirectionNo(finalCircleGoal, goal));
        }
        // Kept on the shared controller.
        tempDirection = direction;

        RunMakePositionsCoroutine(routeList, goal, direction, touchType, side, idleUnitOnly);
    }

    protected void RunMakePositionsCoroutine(List<Point> routeList, Point goal, int direction, TouchType touchType, GameSide side, bool idleUnitOnly = false)
    {
        // The goal becomes a simple-map index. The reference to any earlier coroutine is replaced
        // by the new one.
        int objectiveIndex = gridMap.GetSimpleMap().GetIndex(goal.x, goal.y);
        waitCoroutine = WaitMakeUnitPositions(routeList, objectiveIndex, direction, touchType, side, idleUnitOnly);
        StartCoroutine(waitCoroutine);
    }
    /// <summary>
    /// ユニットの配置を作成してから、各ユニットに移動を指示する
    /// </summary>
    /// <param name="goalIndex"></param>
    /// <param name="direction"></param>
    /// <param name="touchType"></param>
    /// <returns></returns>
    private IEnumerator WaitMakeUnitPositions(List<Point> routeList, int goalIndex, int direction, TouchType touchType, GameSide side, bool idleUnitOnly = false)
    {
        // Waits for the unit manager to lay out target positions, using either the search table or
        // the simple map, then visits each active unit. Each unit gets the cell assigned to its
        // group and a route from MakeComplianceRoute starting at its current cell along routeList.
        // With idleUnitOnly, only units in Idle are moved.
        List<int> pList = GetCharacterIndexList(myNo, side);

        if (GameConst.IS_ENABLE_SEARCH_TABLE)
        {
            yield return StartCoroutine(indivUnitManager.MakeUnitPositions(goalIndex, direction, gridMap.GetShortSearch(), pList));
        }
        else
        {
            yield return StartCoroutine(indivUnitManager.MakeUnitPositions(goalIndex, direction, gridMap.GetSimpleMap(), pList));
        }

        int cnt = 1;
        List<int> activeList = indivUnitManager.GetActiveIndexList();
        foreach (int i in activeList)
        {
            int indexBox = indivUnitManager.GetNowGrid(indivUnitManager.GetUnitGroupIndex(i));
            Point goal = new Point(gridMap.GetSimpleMap().GetX(indexBox), gridMap.GetSimpleMap().GetY(indexBox));
            GameObject unit = indivUnitManager.GetUnitObject(i);
            UnitController uc = indivUnitManager.GetUnitController(i);

            if (idleUnitOnly)
            {
                if (uc.GetStatus() == BaseStatus.Idle)
                {
                    Point unitGrid = gridConverter.ConvertGridPosition(uc.transform.position);
                    List<Point> unitRoute = uc.MakeComplianceRoute(unitGrid, routeList, goal);
                    uc.MoveTo(unit.transform.position, unitGrid, unitRoute, touchType);
                }
            }
            else
            {
                Point unitGrid = gridConverter.ConvertGridPosition(uc.transform.position);
                List<Point> unitRoute = uc.MakeComplianceRoute(unitGrid, routeList, goal);
                uc.MoveTo(unit.transform.position, unitGrid, unitRoute, touchType);

            }

            // The coroutine yields a frame after every third active unit, spreading the work: with
            // seven units it pauses after the third and the sixth. Units skipped by the idle
            // filter still count toward the three.
            if (cnt % 3 == 0)
            {
                cnt = 1;
                yield return 0;
            }
            else
            {
                cnt++;
            }
        }
    }

    protected List<int> GetCharacterIndexList(int index, GameSide side)
    {
        return multiBattleBaseController.GetCharacterIndexList(index, side);
    }

    public void RemoveAllUnit()
    {
        // Reservations are cancelled before the units are removed.
        indivUnitManager.CancelAllReserve();
        indivUnitManager.RemoveAllUnit();
    }
    #endregion

    #region レンジ修正メソッド
    public float GetAttackRange()
    {
        return multiBattleBaseController.GetAttackRange();
    }

    /// <summary>
    /// 遠距離用にネストさせない
    /// </summary>
    protected bool ResetAdditionalRange()
    {
        return multiBattleBaseController.ResetAdditionalRange();
    }

    protected WeaponParameter.RangeType GetRangeType()
    {
        return multiBattleBaseController.GetRangeType();
    }
    #endregion

    #region エフェクト再生メソッド
    public void DamageEffectRandom(string a_effectId)
    {
        IndividualUnitManager unitManager;
        // Without an IndividualUnitManager on this GameObject, the effect plays at the actor's own
        // position. With one, it is tried near a random unit, and the actor's position is used
        // when that fails.
        if( !Utility.ComponentNullCheck<IndividualUnitManager>(gameObject,out unitManager)) {
            // ユニットがいなければ自身の座標にエフェクトを再生
            effectManager.StartEffect( a_effectId, transform.position, true );
		} else {
			if(!unitManager.DamageEffectRandomUnit(a_effectId)) {
			   // ユニットの近辺に再生できなければ自身の座標にエフェクトを再生
               effectManager.StartEffect( a_effectId, transform.position, true );
			}
        }
    }
    
   /// <summary>
   /// 乱数再生回数ぶんエフェクト再生
   /// </summary>
   /// <param name="a_effectId"></param>
   /// <param name="num"></param>
   public void DamageEffectRandom(string a_effectId,int num)
   {
      // Plays the effect num times, each one placed independently. A count of 0 or less plays
      // none.
      for( int cnt = 0; cnt < num; cnt++ ) {
          DamageEffectRandom(a_effectId);
      }
   }

    protected void ShowDeadEffect(string deadSoundName, string objectName = "")
    {
        // Looks for the child path objectName followed by "reference/root"; with the default empty
        // name that is just "reference/root". A missing child skips the effect, but the sound
        // still plays.
        Transform root = transform.FindChild(objectName + "reference/root");
        if (root != null)
        {
            effectManager.StartEffect("eff_0901_0", root, false);
        }
        PlaySe(deadSoundName);
    }

    protected void ShowDeadEffect(string deadSoundName, Vector3 position)
    {
        effectManager.StartEffect("eff_0901_0", position, true);
        PlaySe(deadSoundName);
    }
    #endregion

    #region サウンド再生メソッド
    public void PlaySe( string a_key ) {
        // Null or empty keys are ignored. This plays from the actor's GameObject, while
        // PlayCrispSe plays the same key at the camera's listener point.
        if( a_key == null || a_key.Length == 0 ) {
            return;
        }
        Toolbox.Get<SoundManager>().PlaySe( a_key, gameObject, null );
    }

    public void PlayCrispSe( string a_key ) {
        if( a_key == null || a_key.Length == 0 ) {
            return;
        }
        Toolbox.Get<SoundManager>().PlaySe( a_key, cameraManager.ListenerPoint, null );
    }

    /// <summary>
    /// Voice counterpart of PlaySe; PlayCrispVoice plays the voice at the camera's listener point.
    /// </summary>
    public void PlayVoice( string a_key ) {
        if( a_key == null || a_key.Length == 0 ) {
            return;
        }
        Toolbox.Get<SoundManager>().PlayVoice( a_key, gameObject, null );
    }

    public void PlayCrispVoice( string a_key ) {
        if( a_key == null || a_key.Length == 0 ) {
            return;
        }
        Toolbox.Get<SoundManager>().PlayVoice( a_key, cameraManager.ListenerPoint, null );
    }

    // 現在再生中のサウンドを止める
    public void StopSound()
    {
        Toolbox.Get<SoundManager>().StopSound( gameObject );
    }

    protected string GetSwingSEEventName()
    {
        // The event name is built from the model id, the current attack animation number and the
        // weapon type.
        string eventName = SoundNames.Instance.GetSwingSEEventName(baseParam.GetModelId(), animationPlayer.GetCurrentAttackAnimNo(), baseWeapon.GetWeaponType());
        return eventName;
    }

    protected string GetHitSEEventName()
    {
        string eventName = SoundNames.Instance.GetHitSEEventName(baseParam.GetModelId(), animationPlayer.GetCurrentAttackAnimNo(), baseWeapon.GetWeaponType());
        return eventName;
    }
    #endregion

    #region ダメージ用Rim色変更メソッド
    /// <summary>
    /// Handle of the running rim flash, so that a new hit can stop it.
    /// </summary>
    private IEnumerator rimColor;
    //ダメージを受けたときに、数フレーム赤く光る
    protected IEnumerator DamageRimColor(GameSide side)
    {
        // Flashes the rim toward white at damageRimPower, holds for damageRimSpanFrame frames,
        // then fades back. With a span of 10, the counter reaches 10 after ten yields; the fade
        // starts on the next frame and the counter is reset to 0.
        changeMaterialColor.ResetColor();
        changeMaterialColor.StartColorChangeTo(0.1f, Color.white, damageRimPower, -1);

        while (true)
        {
            if (damageRimFrameCounter >= damageRimSpanFrame)
            {
                damageRimFrameCounter = 0;
                break;
            }
            damageRimFrameCounter++;

            yield return 0;
        }
        changeMaterialColor.StartColorChangeFrom(0.1f, Color.white, -1, -1);
        yield break;
    }

    /// <summary>
    /// Shared frame counters; StartDamageRimColor zeroes both before each flash.
    /// </summary>
    protected int damageRimFrameCounter = 0;
    protected int damageRimRemoveFrameCounter = 0;
    /// <summary>
    /// DamageRimColor needs this assigned, while ResetDamageRimColor tolerates null.
    /// </summary>
    protected ChangeMaterialColor changeMaterialColor;

    protected bool IsCurrentPlayer() {
        // Compares the player manager's current player number with this actor's number.
        return playerManager.GetCurrentPlayerNo() == myNo;
    }

    public void StartDamageRimColor(GameSide side)
    {
        // A new hit restarts the flash. The running coroutine is stopped first, so two flashes
        // never drive the material at once.
        if (rimColor != null)
        {
            StopCoroutine(rimColor);
        }
        rimColor = DamageRimColor(side);
        damageRimFrameCounter = 0;
        damageRimRemoveFrameCounter = 0;
        StartCoroutine(rimColor);
    }

    public void ResetDamageRimColor()
    {
        if(changeMaterialColor != null)
        {
            changeMaterialColor.ResetColor();
        }
    }

    public bool IsEnableDamageRimColor()
    {
        return isEnableDamageRimColor;
    }
    #endregion

    #region キャラクターエフェクトメソッド
    protected void AttackCastleEffect( BattleSide a_side, string a_effectId )
    {
        // The effect lands near the centre of the chosen side's castle: the average of its cells'
        // world positions.
        List<Point> a_gridList = ( a_side == BattleSide.Player ? castleManager.GetPlayerCastleGridList() : castleManager.GetEnemyCastleGridList() );
        Vector3 castlePos = Vector3.zero;
        foreach( Point point in a_gridList ) {
            castlePos += gridConverter.ConvertPosition(point);
        }
        castlePos /= a_gridList.Count;

        // A random yaw between -180 and 180 degrees, applied to a random length between 0 and 1,
        // offsets the centre horizontally.
        Quaternion randam = Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(-180f, 180f));
        // The offset point gets the same depth height that actors get.
        castlePos = GetAdjustDepthPosition(randam * Vector3.forward * UnityEngine.Random.value + castlePos);

        effectManager.StartEffect(DamageFacility, castlePos, true);
        effectManager.StartEffect( a_effectId, castlePos, true );
    }
    #endregion

    #region グリッド情報取得メソッド
    /// <summary>
    /// ターゲットしたマスにキャラクターがいない場合
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    protected bool IsEmptyGrid(Point target)
    {
        // True only when no player and no enemy has this cell stored in its parameters.
        Dictionary<int, BaseParameter> playerBaseParameterDictionary = playerManager.GetBaseParameterDictionary();
        Dictionary<int, BaseParameter> enemyBaseParameterDictionary = enemyManager.GetBaseParameterDictionary();

        foreach (KeyValuePair<int, BaseParameter> baseParameter in playerBaseParameterDictionary)
        {
            if (target == baseParameter.Value.GetGridPosition())
            {
                return false;
            }
        }

        foreach (KeyValuePair<int, BaseParameter> baseParameter in enemyBaseParameterDictionary)
        {
            if (target == baseParameter.Value.GetGridPosition())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// ターゲットしたマスにキャラクター or 壁がいない場合
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    protected bool IsEmptyAndPlaneGrid(Point target) {
        return multiBattleBaseController.IsEmptyAndPlaneGrid(target);
    }

    /// <summary>
    /// マップ上の、当マスにキャラクターがいないならば真
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    protected bool IsEmptyGrid(Point target, bool exceptMe, GameSide side)
    {
        return multiBattleBaseController.IsEmptyGrid(target, exceptMe, side);
    }

    protected List<Point> GetAllCharacterGridList(GameSide side) {
        return multiBattleBaseController.GetAllCharacterGridList(side);
    }

    /// <summary>
    /// 対象の周囲で最も近い空きグリッド
    /// </summary>
    /// <param name="position"></param>
    /// <param name="grid"></param>
    /// <param name="target"></param>
    /// <param name="range"></param>
    /// <returns></returns>
    protected Point? GetNearestEmptyTargetGrid(Vector3 position, Point grid, Point target, int range, GameSide side) {
        return multiBattleBaseController.GetNearestEmptyTargetGrid(position, grid, target, range, side, false);
    }

    public Point? GetNearestEmptyTargetGrid(Point a_target, GameSide a_side)
    {
        return multiBattleBaseController.GetNearestEmptyTargetGrid(transform.position, gridPosition, a_target, 1, a_side, false);
    }

    public Vector3? GetNearestEmptyTargetVector3(Vector3 a_targetPosition, GameSide a_side)
    {
        // Converts the world position to a cell, asks for the nearest empty cell within 1 of it,
        // and converts back to world space. Null means no cell was free.
        Point? emptyGrid = GetNearestEmptyTargetGrid(gridConverter.ConvertGridPosition(a_targetPosition), a_side);
        if (emptyGrid.HasValue)
        {
            return gridConverter.ConvertPosition(emptyGrid.Value);
        }
        return null;
    }

    public Point? GetShortestDistanceAndEmptyTargetGrid(Vector3 position, Point grid, Point target, int range, GameSide side)
    {
        return multiBattleBaseController.GetShortestDistanceAndEmptyTargetGrid(position, grid, target, range, side);
    }

    public Point? GetShortestDistanceGridAroundTargetGrid(Vector3 position, Point target, int range)
    {
        return multiBattleBaseController.GetShortestDistanceGridAroundTargetGrid(position, target, range);
    }

    protected Point? GetNearestEmptyTrailTargetGrid(Vector3 position, Point grid, Point target, 
        WeaponParameter.RangeType rangeType, int range, GameSide side)
    {
        return multiBattleBaseController.GetNearestEmptyTrailTargetGrid(position, grid, target, rangeType, range, side);
    }

    protected Point ChoiseCastlePoint(Vector3 position, List<Point> castleList, GameSide side)
    {
        return multiBattleBaseController.ChoiseCastlePoint(position, castleList, side);
    }

    protected Point ChoisePlayerCastlePoint(Vector3 position, GameSide side) {
        return multiBattleBaseController.ChoisePlayerCastlePoint(position, side);
    }

    protected Point ChoiseEnemyCastlePoint(Vector3 position, GameSide side) {
        return multiBattleBaseController.ChoiseEnemyCastlePoint(position, side);
    }

    public Vector3 ChoiseEnemyCastleVector3(Vector3 a_position, GameSide a_side)
    {
        return gridConverter.ConvertPosition(ChoiseEnemyCastlePoint(a_position, a_side));
    }

    protected Point? GetEmptyGridWhenTappedNoneGrid(Vector3 position, Point current, Point tapPoint)
    {
        return multiBattleBaseController.GetEmptyGridWhenTappedNoneGrid(position, current, tapPoint);
    }

    protected List<Point> GetRoutePointList()
    {
        return multiBattleBaseController.GetRoutePointList();
    }

    public List<int> GetRangeTargetNoList(Point current, int range, GameSide side)
    {
        return multiBattleBaseController.GetRangeTargetNoList(current, range, side);
    }

    protected bool CheckAttackToPoint(Point a_targetGrid, Point a_attackerGrid, int a_range, WeaponParameter.RangeType a_rangeType)
    {
        return multiBattleBaseController.CheckAttackToPoint(a_targetGrid, a_attackerGrid, a_range, a_rangeType);
    }

    protected bool IsTargetInGridRange(Point a_current, Point a_target, int range)
    {
        return multiBattleBaseController.IsTargetInGridRange(a_current, a_target, range);
    }

    public bool IsLeftSide()
    {
        return multiBattleBaseController.IsLeftSide();
    }

    public bool IsPosition(Point a_point)
    {
        // Only an idle actor is reported at a cell; an actor in any other status answers false
        // even while standing there.
        if (currentStatus != BaseStatus.Idle)
        {
            return false;
        }
        return a_point == gridConverter.ConvertGridPosition(transform.position);
    }

    protected HeartBuildResult CanBuildHeart(Point grid, Point tapPoint)
    {
        // Uses the same two cell tests as BuildHeartMachine and returns IsImpossible when neither
        // holds. A machine already on the cell passes without the cost check and without a look at
        // its build state. A new machine fails with CostShortage when the cost is not met.
        bool canBuild = false;
        bool isBuilt = false;
        List<Point> buildGridList = GetPlayerBuildableHeartGridList(grid);
        if (buildGridList.Contains(tapPoint) && IsBuildableHeart(tapPoint) && IsSameLevel(grid, tapPoint))
        {
            canBuild = true;
            isBuilt = false;
        }
        else if (buildGridList.Contains(tapPoint) && !IsBuildableHeart(tapPoint) && IsSameLevel(grid, tapPoint))
        {
            canBuild = true;
            isBuilt = true;
        }

        if (!canBuild)
        {
            return HeartBuildResult.IsImpossible;
        }

        // 建設停止中の場合はコスト判定不要
        int cost = playerHeartMachineManager.getCost();
        if (!playerHeartMachineManager.isCostMeetRequirement(cost) && !isBuilt)
        {
            return HeartBuildResult.CostShortage;
        }
        return HeartBuildResult.IsPossible;
    }

    #endregion

    #region ユニット操作用メソッド
    protected void PlaySuspendAnim() {
        // Returns to idle unless an attack or idle body animation is already playing.
        if (!animationPlayer.IsBodyPlaying(AnimationType.Attack) && !animationPlayer.IsBodyPlaying(AnimationType.Idle)) {
            animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
        }
    }
    public void ResumeAnimation()
    {
        animationPlayer.Resume();
        // Only units also pause and resume their particle effects.
        if (this is UnitController)
        {
            ResumeEffect();
        }
    }

    public void PauseAnimation()
    {
        animationPlayer.Pause();
        if (this is UnitController)
        {
            PauseEffect();
        }
    }

    protected void PauseEffect()
    {
        // Pauses every child ParticleSystem and disables every child legacy ParticleEmitter.
        ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in pss)
        {
            if (ps != null)
            {
                ps.Pause();
            }
        }
        ParticleEmitter[] pes = GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter pe in pes)
        {
            if (pe != null)
            {
                pe.enabled = false;
            }
        }
    }

    protected void ResumeEffect()
    {
        // Plays every child system, including any that were not playing before the pause.
        ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in pss)
        {
            if (ps != null)
            {
                ps.Play();
            }
        }
        ParticleEmitter[] pes = GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter pe in pes)
        {
            if (pe != null)
            {
                pe.enabled = true;
            }
        }
    }

    public void SetAttackType(int a_type)
    {
        // Values 1 to 3 fix the attack to a single animation; any other value restores the normal
        // attack mode.
        switch (a_type)
        {
            case 1:
                animationPlayer.SetAttack1OnlyMode();
                break;
            case 2:
                animationPlayer.SetAttack2OnlyMode();
                break;
            case 3:
                animationPlayer.SetAttack3OnlyMode();
                break;
            default:
                animationPlayer.ResetAttackMode();
                break;
        }
    }

    public ScreenBattle.ActionIconEnum GetCurrentActionIconState()
    {
        ScreenBattle.ActionIconEnum icon = ScreenBattle.ActionIconEnum.None;
        // Status numbers map to icons. Statuses 2, 3 and 7, the ones OrderIdleUnitMove acts on,
        // show Move, and 24, set when building, shows Build. Statuses not listed give None.
        switch (currentStatus)
        {
            case 4:
            case 10:
            case 13:
            case 54:
                icon = ScreenBattle.ActionIconEnum.Battle;
                break;
            case 24:
                icon = ScreenBattle.ActionIconEnum.Build;
                break;
            case 2:
            case 3:
            case 7:
            case 20:
                icon = ScreenBattle.ActionIconEnum.Move;
                break;
            case BaseStatus.Idle:
                icon = ScreenBattle.ActionIconEnum.Idle;
                break;
            case 16:
            case 17:
            case 18:
            case 21:
            case 22:
            case 23:
            case 55:
            case 56:
                icon = ScreenBattle.ActionIconEnum.AttackStructure;
                break;
        }
        return icon;
    }
    #endregion

    #region 同じ高度かの判定
    protected bool IsSameLevel(Point me, Point target)
    {
        return multiBattleBaseController.IsSameLevel(me, target);
    }
    #endregion

    #region ハートマシン処理
    public void AlertPlay( int a_target, Color a_color, int a_num ) {

    }

    public void AlertPlay( int a_target, Color a_color ) {

    }

    public void AlertPlay( int a_target, int a_num ) {

    }

    public void AlertPlay( int a_target ) {

    }
    #endregion

    #region モデル武器の非表示処理
    protected void SwitchShowWeapon(bool isShow, GameSide side) {
        // The trail is turned off whenever weapons are hidden.
        if(isShow == false && m_weaponTrail != null)
        {
            m_weaponTrail.Deactivate();
        }
        // The model is looked up among the living first and among dead players second; no model
        // ends the call.
        ModelBean modelBean;
        if (side == GameSide.Player){
            modelBean = playerManager.GetPlayerShaderModel(myNo);

            if (modelBean == null) {
                //モデルデータがnullのときがあるので、死亡者配列を見に行く
               modelBean = playerManager.GetDeadPlayerShaderModel(myNo);
            }

        }
        else{
            modelBean = enemyManager.GetEnemyShaderModel(myNo);

            if (modelBean == null){
                //モデルデータがnullのときがあるので、死亡者配列を見に行く
                modelBean = playerManager.GetDeadPlayerShaderModel(myNo);
            }

        }
        if (modelBean == null){
            return;
        }

        // The flag is stored before the early return, so SetVisible can reapply it later even when
        // no renderer is changed now.
        m_isWeaponHidden = !isShow;

        // Showing the weapons of a hidden actor only records the state; the renderers stay off.
        if( isHidden && isShow ) {
            return;
        }
        // Both weapon hierarchies skip any renderer whose name contains the direction cube's name.
        if (modelBean.WeaponL != null){
            foreach (Renderer render in modelBean.WeaponL.GetComponentsInChildren<Renderer>()){
                if (render.name.Contains("dc" + myNo)){
                    continue;
                }
                render.enabled = isShow;
            }
        }

        if (modelBean.WeaponR != null){
            foreach (Renderer render in modelBean.WeaponR.GetComponentsInChildren<Renderer>()){
                if (render.name.Contains("dc" + myNo)){
                    continue;
                }
                render.enabled = isShow;
            }
        }
    }

    /// <summary>
    /// Does nothing when no trail is attached.
    /// </summary>
    protected void StartTrail()
    {
        if (m_weaponTrail == null)
        {
            return;
        }
        m_weaponTrail.Activate();
    }

    protected void EndTrail(float a_time = 0.5f)
    {
        if (m_weaponTrail == null)
        {
            return;
        }
        // A positive time fades the trail out smoothly; 0 or less turns it off at once.
        if (a_time > 0f)
        {
            m_weaponTrail.StopSmoothly(a_time);
        }
        else
        {
            m_weaponTrail.Deactivate();
        }
    }
    #endregion

    #region 表示・視界処理
    private void DepthAdjustment(bool a_flag)
    {
        // False flattens y to 0, and true sets the depth height from z. Update calls both, around
        // DoUpdate.
        if (!m_isDepthAdjustmentEnabled)
        {
            return;
        }
        Vector3 position = transform.localPosition;
        if (a_flag)
        {
            position = GetAdjustDepthPosition(transform.localPosition);
        }
        else
        {
            position.y = 0f;
        }
        transform.localPosition = position;
    }

    public Vector3 GetAdjustDepthPosition(Vector3 localPosition)
    {
        Vector3 position = localPosition;
        float rad = Mathf.Deg2Rad * GameConst.ROTATE_EULER.x;
        // The height is -5 minus z times the tangent of ROTATE_EULER.x. At 45 degrees, z = 2 gives
        // y = -7 and z = -2 gives y = -3.
        position.y = -5f + -position.z * Mathf.Sin(rad) / Mathf.Cos(rad);
        return position;
    }

    /// <summary>
    /// Stores the flag only; the isSight property still also requires the scene's sight mode.
    /// </summary>
    public virtual void SetSightVisible(bool a_isVisible)
    {
        m_isSight = a_isVisible;
    }

    public bool IsInPlayerSight()
    {
        // When gridConverter is not set yet, it is taken from the stage manager, which also stores
        // it on the shared controller.
        if (gridConverter == null)
        {
            gridConverter = stageManager.GetGridConverter();
        }
        return sceneBattle.IsInSight(gridConverter.GetGridPosition(transform.position));
    }

    public virtual bool IsInSight(Point a_point)
    {
        // A disabled sight flag returns false first. The range is a square in grid cells: both
        // axis gaps must be at most outLook. With outLook 3 at (5,5), the cell (8,2) is in sight
        // and (9,5) is not.
        if (!m_isSight)
        {
            return false;
        }
        if (gridConverter == null)
        {
            gridConverter = stageManager.GetGridConverter();
        }
        Point myGrid = gridConverter.GetGridPosition(transform.position);
        Point diff = new Point(System.Math.Abs(a_point.x - myGrid.x), System.Math.Abs(a_point.y - myGrid.y));
        return diff.x <= outLook && diff.y <= outLook;
    }

    public void SetVisible(bool a_value)
    {
        // Toggles every renderer under the actor except the direction cube's, which stays off.
        if (!a_value && m_weaponTrail != null)
        {
            m_weaponTrail.Deactivate();
        }
        foreach (Renderer render in GetComponentsInChildren<Renderer>())
        {
            if (render.name.Contains("dc" + myNo))
            {
                continue;
            }
            render.enabled = a_value;
        }
        // The sweep above re-enables weapon renderers too, so weapons that were hidden before are
        // hidden again.
        if (a_value && m_isWeaponHidden)
        {
            SwitchShowWeapon(false, GameSide.Enemy);
        }
    }
    #endregion

    #region 城のレベル一致マスへの建設以外の自軍方向への攻撃処理
    protected bool IsMeOnHigherLevel(Point current, Point target)
    {
        return multiBattleBaseController.IsMeOnHigherLevel(current, target);
    }

    protected Point? GetTrailTargetPoint(Vector3 position, Point myGrid,  int charaNo, WeaponParameter.RangeType rangeType, int range, GameSide side)
    {
        return multiBattleBaseController.GetTrailTargetPoint(position, myGrid, charaNo, rangeType, range, side);
    }
    #endregion

    #region 移動地点情報をユニットに通知する処理
    protected void OrderUnitToAttackEnemy(int enemyNo)
    {
        multiBattleBaseController.OrderUnitToAttackEnemy(enemyNo);
    }

    protected void OrderIdleUnitToAttackEnemy(int enemyNo)
    {
        multiBattleBaseController.OrderIdleUnitToAttackEnemy(enemyNo);
    }

    protected void OrderUnitToAttackPlayer(int playerNo)
    {
        multiBattleBaseController.OrderUnitToAttackPlayer(playerNo);
    }

    protected void OrderIdleUnitToAttackPlayer(int playerNo)
    {
        multiBattleBaseController.OrderIdleUnitToAttackPlayer(playerNo);
    }

    protected void OrderAttackingEnemyUnitToIdle()
    {
        // Only units attacking the enemy side are sent back to idle; the other units keep their
        // orders.
        List<int> activeList = indivUnitManager.GetActiveIndexList();
        foreach (int i in activeList)
        {
            UnitController uc = indivUnitManager.GetUnitController(i);
            // エネミー側を攻撃中
            if (BaseStatus.IsAttackingEnemySide(uc.GetStatus()))
            {
                // 配下を待機
                uc.ChangeStateToIdleProc();
            }
        }
    }

    protected void OrderAttackingPlayerUnitToIdle()
    {
        List<int> activeList = indivUnitManager.GetActiveIndexList();
        foreach (int i in activeList)
        {
            UnitController uc = indivUnitManager.GetUnitController(i);
            // プレイヤー側を攻撃中
            if (BaseStatus.IsAttackingPlayerSide(uc.GetStatus()))
            {
                // 配下を待機
                uc.ChangeStateToIdleProc();
            }
        }
    }

    protected void OrderUnitToIdle()
    {
        // Each active unit that is not already idle is sent back to idle.
        List<int> activeList = indivUnitManager.GetActiveIndexList();
        foreach (int i in activeList)
        {
            UnitController uc = indivUnitManager.GetUnitController(i);
            if (uc.GetStatus() != BaseStatus.Idle)
            {
                uc.ChangeStateToIdleProc();
            }
        }
    }

    protected void OrderUnitToAttackCastle(BattleSide side)
    {
        multiBattleBaseController.OrderUnitToAttackCastle(side);
    }

    protected void OrderIdleUnitToAttackCastle(BattleSide side)
    {
        multiBattleBaseController.OrderIdleUnitToAttackCastle(side);
    }

    protected void OrderUnitToAttackEnemyHeartMachine(int heartNo)
    {
        multiBattleBaseController.OrderUnitToAttackEnemyHeartMachine(heartNo);
    }

    protected void OrderIdleUnitToAttackHeartMachine(int heartNo)
    {
        multiBattleBaseController.OrderIdleUnitToAttackHeartMachine(heartNo);
    }

    protected void OrderUnitToAttackPlayerHeartMachine(int heartNo)
    {
        multiBattleBaseController.OrderUnitToAttackPlayerHeartMachine(heartNo);
    }

    protected void OrderIdleUnitToAttackPlayerHeartMachine(int heartNo)
    {
        multiBattleBaseController.OrderIdleUnitToAttackPlayerHeartMachine(heartNo);
    }

    public void ChangeStateToWaitGameEnd()
    {
        // Status, animation and units all switch to waiting in one step.
        ChangeStatus(BaseStatus.WaitGameEnd);
        animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
        OrderUnitToIdle();
    }

    public void ChangeStateToIdle()
    {
        ChangeStatus(BaseStatus.Idle);
        animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
        OrderUnitToIdle();
    }
    #endregion

    #region レベルによるボーナスメソッド
    protected float GetLevelAttackBonusFromPlayer(int playerNo, WeaponParameter.RangeType playerRangeType, Point myGrid)
    {
        return multiBattleBaseController.GetLevelAttackBonusFromPlayer(playerNo, playerRangeType, myGrid);
    }

    protected float GetLevelAttackBonusFromEnemy(int eneNo, WeaponParameter.RangeType enemyRangeType, Point myGrid)
    {
        return multiBattleBaseController.GetLevelAttackBonusFromEnemy(eneNo, enemyRangeType, myGrid);
    }



    // 主にプレイヤー視点での相手への攻撃時の相手レベルによるボーナス
    protected float GetLevelAttackBonus(Point me, Point target, WeaponParameter.RangeType myRangeType)
    {
        return multiBattleBaseController.GetLevelAttackBonus(me, target, myRangeType);
    }

    protected float GetSpecialAttackRate(WeaponData data, UnitData.SIZE targetSize)
    {
        return multiBattleBaseController.GetSpecialAttackRate(data, targetSize);
    }

    public float GetUnitAttackCompatibilityRate(UnitData unitData, UnitData.SIZE targetSize)
    {
        return multiBattleBaseController.GetUnitAttackCompatibilityRate(unitData, targetSize);
    }

    public float GetUnitDefenseCompatibilityRate(UnitData unitData, UnitData.SIZE targetSize)
    {
        return multiBattleBaseController.GetUnitDefenseCompatibilityRate(unitData, targetSize);
    }
    #endregion

    #region Gridからはずれたタップの時の、位置にある一番近いグリッド取得メソッド
    protected Point GetNearestGridFromOutRange(Vector3 tapPosition, Vector3 position, Point current)
    {
        // Walks from the tap toward the actor in 0.1 steps, at most 51 of them. It stops at the
        // first in-map cell that is plane, or at the first empty cell within 1 of an in-map cell
        // that is not plane. If neither turns up, the last probed cell is returned, possibly
        // outside the map. A tap on the actor's own position gives a zero direction, so the probe
        // never moves.
        Vector3 dirVec = position - tapPosition;
        Vector3 direction = dirVec.normalized;
        int i = 0;
        Vector3 tmp = tapPosition;
        Point point = new Point(0, 0);
        while (true)
        {
            if (i > 50)
            {
                break;
            }
            tmp += direction * 0.1f;
            point = gridConverter.ConvertGridPosition(tmp);
            // Cells outside the map are stepped past without looking at the map.
            if (IsInMapRange(point))
            {
                if (gridMap.Get(point.x, point.y).IsPlane())
                {
                    break;
                }
                // 空いているグリッドが無ければnull
                Point? nonNullPoint = GetShortestDistanceAndEmptyTargetGrid(position, current, point, 1, GameSide.Player);
                // An empty neighbour of a cell that is not plane is accepted in that cell's place.
                if (nonNullPoint != null)
                {
                    point = (Point)nonNullPoint;
                    break;
                }
            }
            i++;
        }
        return point;
    }

    protected bool IsInMapRange(Point grid)
    {
        // A valid cell has both coordinates at least 0 and below the map width and height.
        if (grid.x >= 0 && grid.y >= 0 && grid.x < gridMap.GetWidth() && grid.y < gridMap.GetHeight())
        {
            return true;
        }
        return false;
    }
    #endregion

    #region スキル・バフ設定メソッド
    public void SetCharacterSkill(CharacterSkill skill)
    {
        multiBattleBaseController.SetCharacterSkill(skill);
    }

    public CharacterSkill GetCharacterSkill()
    {
        return multiBattleBaseController.GetCharacterSkill();
    }

    public void SetCharacterAbility(CharacterAbility ability)
    {
        multiBattleBaseController.SetCharacterAbility(ability);
    }

    public CharacterAbility GetCharacterAbility()
    {
        return multiBattleBaseController.GetCharacterAbility();
    }

    public void SetSkillPowerRate(float rate)
    {
        multiBattleBaseController.SetSkillPowerRate(rate);
    }

    public float GetSkillPowerRate()
    {
        return multiBattleBaseController.GetSkillPowerRate();
    }

    public void SetSkillPowerTime(float time)
    {
        multiBattleBaseController.SetSkillPowerTime(time);
    }

    public void SetSkillPowerTimer(float timer)
    {
        multiBattleBaseController.SetSkillPowerTimer(timer);
    }

    public void SetSkillDefenseRate(float rate)
    {
        multiBattleBaseController.SetSkillDefenseRate(rate);
    }

    public float GetSkillDefenseRate()
    {
        return multiBattleBaseController.GetSkillDefenseRate();
    }

    public void SetSkillDefenseTime(float time)
    {
        multiBattleBaseController.SetSkillDefenseTime(time);
    }

    public void SetSkillDefenseTimer(float timer)
    {
        multiBattleBaseController.SetSkillDefenseTimer(timer);
    }

    public void SetSkillRunSpeedRate(float rate)
    {
        multiBattleBaseController.SetSkillRunSpeedRate(rate);
    }

    public float GetSkillRunSpeedRate()
    {
        return multiBattleBaseController.GetSkillRunSpeedRate();
    }

    public void SetSkillRunSpeedTime(float time)
    {
        multiBattleBaseController.SetSkillRunSpeedTime(time);
    }

    public void SetSkillRunSpeedTimer(float timer)
    {
        multiBattleBaseController.SetSkillRunSpeedTimer(timer);
    }

    public void SetSkillSummonSpeedRate(float rate)
    {
        multiBattleBaseController.SetSkillSummonSpeedRate(rate);
    }

    public float GetSkillSummonSpeedRate()
    {
        return multiBattleBaseController.GetSkillSummonSpeedRate();
    }

    public void SetSkillSummonSpeedTime(float time)
    {
        multiBattleBaseController.SetSkillSummonSpeedTime(time);
    }

    public void SetSkillSummonSpeedTimer(float timer)
    {
        multiBattleBaseController.SetSkillSummonSpeedTimer(timer);
    }

    public void SetPoisonDamage(int damage)
    {
        multiBattleBaseController.SetPoisonDamage(damage);
    }

    public void SetPoisonTime(float time)
    {
        multiBattleBaseController.SetPoisonTime(time);
    }

    public void SetPoisonTimer(float timer)
    {
        multiBattleBaseController.SetPoisonTimer(timer);
    }

    public void SetInvincible(bool invincible)
    {
        multiBattleBaseController.SetInvincible(invincible);
    }

    public void SetInvincibleTime(float time)
    {
        multiBattleBaseController.SetInvincibleTime(time);
    }

    public void SetInvincibleTimer(float timer)
    {
        multiBattleBaseController.SetInvincibleTimer(timer);
    }

    protected void DeactivateBuffEffect()
    {
        multiBattleBaseController.DeactivateBuffEffect();
        // Each deactivation forwards to the shared controller and then runs the optional expiry
        // callback when it is set.
        if (multiBattleBaseController.CommonSkillExpireProc != null)
        {
            multiBattleBaseController.CommonSkillExpireProc();
        }
    }

    public void DeactivateBadEffect()
    {
        multiBattleBaseController.DeactivateBadEffect();
        if (multiBattleBaseController.CommonSkillExpireProc != null)
        {
            multiBattleBaseController.CommonSkillExpireProc();
        }
    }

    public void DeactivateGoodEffect()
    {
        multiBattleBaseController.DeactivateGoodEffect();
        if (multiBattleBaseController.CommonSkillExpireProc != null)
        {
            multiBattleBaseController.CommonSkillExpireProc();
        }
    }
    #endregion

    #region スキル演出メソッド
    protected bool CanOpenSkill()
    {
        // Checks run in this order: skills enabled, a skill assigned, the actor not dead, a status
        // that allows opening, and no skill used yet.
        if (!isEnableSkill)
        {
            return false;
        }
        if (mySkill == null)
        {
            return false;
        }
        if (playerManager.IsDeadPlayer(myNo))
        {
            return false;
        }
        if (!BaseStatus.CanOpenSkill(currentStatus))
        {
            return false;
        }
        if (usedSkill)
        {
            return false;
        }
        return true;
    }

    protected void DoSkillCameraWork()
    {
        // The camera chases the actor, then zooms in for skill 9 and the meteor id, out for skills
        // 16 to 18, and otherwise keeps its view.
        FocusToPosition(transform.position);
        if (IsCameraZoomInSkill(mySkill.GetSkillId()))
        {
            cameraManager.SetCameraViewForward(CameraManager.skillZoomIn);
        }
        else if (IsCameraZoomOutSkill(mySkill.GetSkillId()))
        {
            cameraManager.SetCameraViewForward(CameraManager.skillZoomOut);
        }
    }

    private void FocusToPosition(Vector3 position)
    {
        // Map view is turned off before chasing; 3f is passed as ChasePlayer's second argument.
        cameraManager.MapViewFlag = false;
        cameraManager.ChasePlayer(position, 3f);
    }

    protected void DoSkillBlackout()
    {
        // IsBlackoutSkill returns true for every id, so the map color effect starts each time this
        // runs.
        if (IsBlackoutSkill(mySkill.GetSkillId()))
        {
            Toolbox.Get<SceneManager>().CurrentScene.Get<BattleMapColor>().OnStart();
        }
    }

    /// <summary>
    /// Goes through multiBattleCharacterController, so a character controller must be assigned.
    /// </summary>
    protected void SetSkillTarget()
    {
        multiBattleCharacterController.SetSkillTarget();
    }

    protected void DoCommonSkillProc(GameSide side)
    {
        if (side == GameSide.Player)
        {
            // The arrow animation receives myNo minus 1.
            screenBattle.PlaySkillArrowAnimation(myNo - 1);
            cameraManager.MapViewFlag = false;
        }
        // Units stop, weapons are hidden and current sounds stop before the skill voice plays.
        OrderUnitToIdle();
        SwitchShowWeapon(false, side);
        StopSound();

        string voiceName = SoundNames.Instance.GetPlayerBattleVoiceEventName(baseParam.GetModelId(), SoundNames.BattleVoiceType.Skill, 0, mySkill.GetSkillId());
        // The meteor id reuses skill 9's voice.
        if (mySkill.GetSkillId() == OtameshiMeteorId)
        {
            voiceName = SoundNames.Instance.GetPlayerBattleVoiceEventName(baseParam.GetModelId(), SoundNames.BattleVoiceType.Skill, 0, 9);
        }
        PlayCrispVoice(voiceName);

        if (side == GameSide.Player)
        {
            sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.InvokeTheSkills, myNo);
        }
    }

    public void OpenSkill(InputPartsUI btn, Vector2 mag)
    {
        // Only the current player's actor reacts, and only when the skill button was not dragged.
        if (!IsCurrentPlayer())
        {
            return;
        }
        if (IsDragedForSkill)
        {
            return;
        }
        OpenSkillEvent();
    }

    private void SkillPower()
    {
        SkillPowerProc();
    }

    /// <summary>
    /// Virtual hook, so subclasses can replace the power step.
    /// </summary>
    protected virtual void SkillPowerProc()
    {
        multiBattleCharacterController.OpenSkillPower();
    }

    private void SkillEffect(string e)
    {
        string[] parameter = e.Split(',');
        // The argument fields are comma-separated. Skills 10 to 18 play their attack effect and
        // sound, then return without reading the fields. Otherwise a second field of 1 plays the
        // wait effect and wait sound and stops, and any other value falls to the per-skill attack
        // effect. Effects play only when the actor is in the player's sight, while sounds play
        // either way.
        switch (mySkill.GetSkillId())
        {
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
                GameObject stage = stageManager.GetStage();
                if (IsInPlayerSight())
                {
                    // The effect sits at the actor's x and z, one unit above the stage object,
                    // tilted 50 degrees on x.
                    Vector3 effectPosition = new Vector3(transform.position.x, stage.transform.position.y + 1f, transform.position.z);
                    effectManager.StartEffect(mySkill.GetAttackEffectId(), effectPosition, Quaternion.Euler(new Vector3(50f, 0f, 0f)), true);
                }
                if (!string.IsNullOrEmpty(mySkill.GetAttackSeId()))
                {
                    PlaySe(SoundNames.Instance.GetSkillSEEventName(mySkill.GetAttackSeId()));
                }
                return;
        }

        // 詠唱中
        if (int.Parse(parameter[1]) == 1)
        {
            if (IsInPlayerSight())
            {
                effectManager.StartEffect(mySkill.GetWaitEffectId(), transform, false);
            }
            if (!string.IsNullOrEmpty(mySkill.GetWaitSeId()))
            {
                PlaySe(SoundNames.Instance.GetSkillSEEventName(mySkill.GetWaitSeId()));
            }
            return;
        }

        switch (mySkill.GetSkillId())
        {
            case 1:
            case 2:
            case 3:
                Vector3 forward = new Vector3(transform.forward.x, 0f, transform.forward.z);
                // Front position: 0.65 along the flattened facing from the local position,
                // depth-adjusted, then raised by 0.75 and shifted 0.5 on z.
                Vector3 frontPosition = GetAdjustDepthPosition(transform.localPosition + forward * 0.65f) + new Vector3(0f, 0.75f, 0.5f);
                if (IsInPlayerSight())
                {
                    effectManager.SimpleStartEffect(mySkill.GetAttackEffectId(), frontPosition);
                }
                break;
            case 4:
            case 5:
            case 6:
                if (IsInPlayerSight())
                {
                    effectManager.StartEffect(mySkill.GetAttackEffectId(), transform, false);
                }
                break;
            case 7:
            case 8:
                // Skills 7 and 8 play at the camera's ground point.
                Vector3 centerPosition = GetCameraCenterPosition();
                if (IsInPlayerSight())
                {
                    effectManager.StartEffect(mySkill.GetAttackEffectId(), centerPosition, true);
                }
                break;
            case 9:
            case OtameshiMeteorId:
                // The meteor coroutine starts and the camera delegate runs in the same frame.
                DoSkill009();
                DoSkill009CameraWork();
                break;
            case 49:
                if (IsInPlayerSight())
                {
                    effectManager.StartEffect(mySkill.GetAttackEffectId(), transform.position, true);
                }
                break;
        }
    }

    protected bool IsCameraZoomInSkill(int id)
    {
        switch (id)
        {
            case 9:
            case OtameshiMeteorId:
                return true;
            default:
                return false;
        }
    }

    protected bool IsCameraZoomOutSkill(int id)
    {
        switch (id)
        {
            case 16:
            case 17:
            case 18:
                return true;
            default:
                return false;
        }
    }

    protected bool IsBlackoutSkill(int id)
    {
        return true;
    }

    /// <summary>
    /// The coroutine runs on this component, so it ends if the GameObject is deactivated or the
    /// component destroyed.
    /// </summary>
    protected void DoSkill009()
    {
        StartCoroutine(DoSkill009Coroutine());
    }

    protected IEnumerator DoSkill009Coroutine()
    {
        // The centre is where the camera will look after the zoom-out.
        Vector3 cPos = cameraManager.CenterPredictionOfZoom(CameraManager.skillZoomOut);
        SkillManager skillManager = Toolbox.Get<SceneManager>().CurrentScene.Get<SkillManager>();
        // Integer Random.Range excludes the upper bound, so the pattern index runs from 0 to count
        // minus 1.
        int rnd = UnityEngine.Random.Range(0, skillManager.GetSkill009RangeCount());
        List<Vector3> rList = Toolbox.Get<SceneManager>().CurrentScene.Get<SkillManager>().GetSkill009RangeList(rnd);
        // Reads the first three offsets, so the chosen list must hold at least three. Each effect
        // is placed at ground level, 0.6 seconds after the previous one.
        for (int i = 0; i < 3; i++)
        {
            Vector3 v = rList[i];
            Vector3 effectPosition = new Vector3(cPos.x + v.x, 0f, cPos.z + v.z);
            effectManager.StartEffect(mySkill.GetAttackEffectId(), effectPosition, Quaternion.Euler(new Vector3(50f, 0f, 0f)), true);
            yield return new WaitForSeconds(0.6f);
        }
        // A final half-second pause before the coroutine ends.
        yield return new WaitForSeconds(0.5f);
    }

    protected Vector3 GetCameraCenterPosition()
    {
        Vector3 cameraPosition = cameraManager.GetCameraPosition();
        // The camera position is projected to ground height 0.
        return new Vector3(cameraPosition.x, 0f, cameraPosition.z);
    }

    protected void ShowSkillAttackEffect(int skillId, Vector3 position)
    {
        // Only skills 1 to 9 and the meteor id play a damage effect; other ids play nothing.
        switch (skillId)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case OtameshiMeteorId:
                effectManager.StartEffect(mySkill.GetDamageEffectId(), position, true);
                break;
        }
    }
    #endregion

    #region 汎用コルーチン・判定
    /// <summary>
    /// Plain wait that subclasses can use with yield return.
    /// </summary>
    protected IEnumerator CommonWaitSec(float sec)
    {
        yield return new WaitForSeconds(sec);
    }

    protected bool IsSingleOrCoop()
    {
        // True for every battle mode except PvP and GvG.
        return StaticGameVarbs.BattleMode != BattleMode.PvP && StaticGameVarbs.BattleMode != BattleMode.GvG;
    }
    #endregion
}
