/*
 * Builds the battle HUD and binds it to the scene's managers. OnCreate looks up the fixed parts
 * under the AnchorBattle root and starts downloading the jingle sound banks. OnInitialize returns
 * false while the scene, its managers, the system text or the banks are not ready. Once they are,
 * it binds the four character slots, clones the floating HP bars, builds the front-layer parts and
 * sets IsFinishedInitialize. OnStart then hands the collected abilities to the cut-in controller.
 * The slot helpers at the end map one to four players onto the four HUD slots for the rest of the
 * class.
 */
using PvP;
using UnityEngine;

/// <summary>
/// バトル画面の生成、管理
/// </summary>
public partial class ScreenBattle : GarbezaScreenBase
{
    /// <summary>
    /// Number of character slots on the HUD. Every per-slot array is sized by it, and the slot
    /// loops walk indexes 0 to 3 whatever the player count. Empty slots are detected with
    /// IsLoopSkipForTutorial and IsLoopSkipWithEmpty.
    /// </summary>
    private const int CHARACTER_MAX = 4;

    /// <summary>
    /// One castle per side. The castle label and gauge arrays use index 0 (kUICastlePosLeft) and
    /// index 1 (kUICastlePosRight).
    /// </summary>
    private const int CASTLE_MAX = 2;

    /// <summary>
    /// UI positions of the two castle displays. OnCreate binds the player's castle parts to the
    /// left index and the enemy's parts to the right. For a PvP guest, UpdateCastleStatus writes
    /// the player's castle to the right and the enemy's to the left, and OnCreate swaps the gauge
    /// sprites to match.
    /// </summary>
    private const int kUICastlePosLeft = 0;
    private const int kUICastlePosRight = 1;

    /// <summary>
    /// Root of the HUD paths below. In the path templates, {0:00} pads the 1-based slot number to
    /// two digits, so slot index 0 formats as Character_01 and index 3 as Character_04.
    /// </summary>
    private const string ScalerPath = "AnchorCenter/UIScaler";
    private const string TutorialCharacterShieldPath = ScalerPath + "/CharacterUIAll/TutorialCharacterShield";
    private const string TutorialMessageButtonShieldPath = ScalerPath + "/MsgBaseBtnAll/TutorialMessageButtonShield";

    /// <summary>
    /// Animation resource that MakeCheckmateParts loads into m_CheckmateSsPlayer;
    /// PlayCheckmateSsAnime plays it once.
    /// </summary>
    private const string CheckmateSsFilePath = "2D/SSAnim/AnimData/batt_05_ssa";
    /// <summary>
    /// Initial text on each multiplayer heart button, set while the slots are bound.
    /// SetMultiHeartNum replaces it with the other player's actual heart count when the co-op
    /// buttons are set up.
    /// </summary>
    private const int PASSING_HEART_NUM = 5;

    /// <summary> 軌跡アニメーションパス </summary>
    private const string TraceAnimPath = ScalerPath + "/CharacterUIAll/Character_{0:00}/ShivEffect";
    /// <summary> 軌跡アニメーションのパーツ名 </summary>
    private const string TracePartsName = "part_1";

    /// <summary> 吹き出しアニメーションパス </summary>
    private const string BaloonPath = ScalerPath + "/CharacterUIAll/Character_{0:00}/BaloonAll";

    /// <summary> ダメージアニメーションパス </summary>
    private const string DamageAnimPath = ScalerPath + "/CharacterUIAll/Character_{0:00}/CharaBase/DMGAnimation";

    /// <summary> スキル発動プレーヤーのパス </summary>
    private const string PLAYERABILITY = "AbilityIconAll/PlayerAbilityAll";

    /// <summary> スキル発動エネミーのパス </summary>
    private const string ENEMYABILIITY = "AbilityIconAll/EnemyAbilityAll";

    /// <summary>
    /// Sprite names of the message base button in solo and PvP. TapMessageBase shows
    /// MessageButtonAllName while order mode is on and MessageButtonSingleName while it is off.
    /// OnCreate starts with the single sprite.
    /// </summary>
    private const string MessageButtonSingleName = "b_button_03";
    private const string MessageButtonAllName = "b_button_04";

    /// <summary>再生時間</summary>
    private const float FRAME_TOTAL_FIRST_CAMERA = 60f;
    /// <summary>
    /// Frame budget of the second start-camera move. CalcCameraSpeedLerpRatio divides its simulated
    /// frame count by this value to get the speed factor. GetDragSpeedRatio also uses it as its
    /// upper distance threshold of 30.
    /// </summary>
    private const float FRAME_TOTAL_SECOND_CAMERA = 30f;

    /// <summary>
    /// Base chase speed of the move from the goal back to the start point. PlayStartCameraDirection
    /// multiplies it by cameraSpeedRatio before calling ChasePosition.
    /// </summary>
    private const float BASE_CAMERA_SPEED = 1.25f;

    /// <summary> ダメージアイコンのパス </summary>
    private const string BattleDamageIconPath = ScalerPath + "/DamageIcon";

    /// <summary>
    /// Explanation text ids for tap, drag and swipe guidance. The ShowGuide methods use the same
    /// ids as the defaults of their a_textId parameters.
    /// </summary>
    private const string TutorialTextTap = "TutorialDirection001";
    private const string TutorialTextDrag = "TutorialDirection002";
    private const string TutorialTextSwipe = "TutorialDirection003";

    /// <summary> バトル中に使用する管理クラス</summary>
    private UnitManager m_playerUnitManager = null;
    /// <summary>
    /// Backing fields of the lazily resolved manager properties further down. Each stays null until
    /// its property is first read while a scene is set and the scene returns that manager.
    /// </summary>
    private PlayerManager m_playerManager = null;
    private PlayerHeartManager m_playerHeartManager = null;
    private BattlePauseManager m_pauseManager = null;
    /// <summary>
    /// Taken from the current scene the first time OnInitialize gets past its sound bank check.
    /// </summary>
    private AssetBundleManager ABManager;

    /// <summary>
    /// Sound banks fetched in OnCreate and released in OnTerminate. OnInitialize does not proceed
    /// until the download callback of every bank in this list has fired.
    /// </summary>
    static private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> JingleList = new System.Collections.Generic.List<string>
        {
            "jin_006",
            "jin_007",
            "jin_012",
            "jin_006_pvp"
        }.AsReadOnly();

    #region 再利用系
    /// <summary>
    /// Current battle scene, set once in OnCreate. The manager properties return null while it is
    /// null, and operationForcing reads it without a check.
    /// </summary>
    private BaseSceneBattle currentScene = null;
    /// <summary>
    /// Root of the battle HUD (AnchorBattle). OnCreate fetches it, and OnInitialize fetches it
    /// again on every pass. Nearly all HUD lookups search below it.
    /// </summary>
    private GameObject go = null;
    /// <summary>
    /// Front-layer overlay holding the dimming shield, victory, continue window, battle start and
    /// PvP result parts. It is kept inactive when none of those is showing. ShowWinResultParts,
    /// PvPShowLoseResultParts and PlayBattleStart test its activeSelf to avoid starting twice.
    /// </summary>
    private GameObject goFront = null;
    /// <summary>
    /// Scaler under AnchorAbilityFront on the front GUI layer. The ability icon effects and the
    /// cut-in controller are looked up below it, so CreateAbilityCutInParts must run after
    /// OnInitialize sets it.
    /// </summary>
    private GameObject goAbilityFront = null;
    /// <summary>
    /// Its value only reflects the lookup that last wrote it, because many methods in every part of
    /// the class pass it as their out parameter.
    /// </summary>
    private GameObject obj = null; // 各位置のオブジェクト取得に利用中:各位置設定用途などで利用
    #endregion

    #region 退出
    /// <summary>
    /// Exit button. Its click only sets m_isExitMenu; the give-up flow itself runs in ExitMenu,
    /// which is bound as the finish callback.
    /// </summary>
    private GarbezaUIButton m_ExitBtn = null;
    /// <summary>
    /// Set by the exit button click and cleared by GiveUpCancelAct; read through isExitMenu.
    /// </summary>
    private bool m_isExitMenu = false;
    #endregion

    #region スキル発動時の演出関連

    /// <summary>スキル発動時の演出管理クラス</summary>
    private AbilityCutInEffectController m_AbilityCutInEffectController = null;

    /// <summary> プレーヤースキル発動時のスキルアイコンエフェクト</summary>
    private AbilityIconEffect m_PlayerAbilityIconEffect = null;

    /// <summary> エネミースキル発動時のスキルアイコンエフェクト</summary>
    private AbilityIconEffect m_EnemyAbilityIconEffect = null;

    #endregion

    #region 現在操作中プレーヤー状態遷移UI関連
    /// <summary>
    /// Current-player panel parts. These arrays get CHARACTER_MAX entries when allocated, but only
    /// element 0 is bound and read: a single floating panel (NowPlayerHpAll) is moved to whichever
    /// player is selected.
    /// </summary>
    private GameObject[] m_CurrentPlayerStateInfo = null;
    private GameObject[] m_CurrentPlayerFieldGageAll = null;
    private GameObject[] m_CurrentPlayerStatusIconAll = null;
    private GameObject[] m_CurrentPlayerActionIconAll = null;

    /// <summary>
    /// Number sprite on the current-player panel. ChangeCurrentPlayerGage sets it to b_b_num0
    /// followed by the 1-based slot number.
    /// </summary>
    private UISprite[] m_CurrentPlayerNumber = null;
    private GarbezaSsSpritePlayer m_BattleStartSsPlayer = null; // バトルスタート時SSアニメーション再生
    private GarbezaSsSpritePlayer m_VictorySsPlayer = null; // クリアSSアニメーション再生
    /// <summary>
    /// Dimming sprite on the front layer. It starts fully transparent and is faded to alpha 0.67
    /// over 0.5 seconds before the victory or continue window appears.
    /// </summary>
    private UISprite m_Shield = null;
    /// <summary>
    /// Window for choosing teammates after a win. It stays null in the tutorial battle, and a null
    /// window makes the next-phase button go straight to VictoryNextScene.
    /// </summary>
    private NicePlayerWindow m_NiceWindow = null;
    private GarbezaUIButton m_NextPhaseBtn = null; // 画面戻る次のフェイズ用ボタン
    /// <summary>
    /// Continue window root. The tween finish handlers check that its localScale has reached zero
    /// before acting, so they only run at the end of a closing tween.
    /// </summary>
    private GameObject m_ContinueWindowAll = null;
    private TweenScale m_ContinueWindowTweenScale = null;
    /// <summary>
    /// Ruby balance before and after paying ContinueRubyPrice, shown with thousands separators
    /// ({0:N0}). Both are refreshed whenever the window opens or the purchase screen closes.
    /// </summary>
    private UILabel m_ContinueRubyBefore = null;
    private UILabel m_ContinueRubyAfter = null;
    private GarbezaUIButton m_ContinueBtn = null;
    private GarbezaUIButton m_GiveUpBtn = null;
    private GameObject m_Victory = null;
    /// <summary>
    /// Shortage text shown in place of the after-payment line when the balance would go below zero.
    /// It is found lazily under Text3_2All.
    /// </summary>
    private GarbezaUIText m_RubyShortageText = null;

    private GarbezaSsSpritePlayer m_CheckmateSsPlayer = null; // チェックメイトSSアニメーション再生

    #endregion

    #region プレイヤーエリア関連
    /// <summary>
    /// Floating HP bars drawn over each character on the field, indexed by HUD slot. Slot 0 comes
    /// from the prefab, and slots 1 to 3 are cloned from it in OnInitialize together with each
    /// bar's name label and number sprite.
    /// </summary>
    private UISprite[] m_FieldHpGage = null;
    private GameObject[] m_FieldGageAll = null;
    private UILabel[] m_PlayerName = null;
    private UISprite[] m_PlayerNumber = null;
    private InputPartsUI m_PlayerMoveRect = null;

    #endregion

    #region エネミーエリア関連
    /// <summary>
    /// Floating enemy HP bars. When at least one enemy exists, four bars are created and the ones
    /// past the enemy count start hidden. With no enemies both arrays stay null, which the
    /// SetEnemyHpBer methods check.
    /// </summary>
    private UISprite[] m_EnemyHpGage = null;
    private GameObject[] m_EnemyGageAll = null;
    #endregion

    #region 城関連

    private UISprite[] m_CastleHpGage = new UISprite[CASTLE_MAX]; // プレイヤー/エネミー共通で利用
    private UISprite m_CastleIcon = null;
    private UILabel[] m_CastleHpLabel = new UILabel[CASTLE_MAX]; // プレイヤー/エネミー共通で利用
    private UILabel[] m_CastleHpMaxLabel = new UILabel[CASTLE_MAX]; // プレイヤー/エネミー共通で利用
    #endregion

    #region ミニマップ関連
    /// <summary>
    /// Minimap component added onto the AllMap node by InitializeMiniMap. It stays null if that
    /// node is not found, so most minimap calls here test it first.
    /// </summary>
    private Minimap m_minimap = null;
    #endregion

    #region ハート関連
    /// <summary>
    /// Bars for the heart machines, one per heart object reported by
    /// HeartObjManager.getHeartCountMax. With a count of zero they stay null, which the SetHeart
    /// methods check before indexing.
    /// </summary>
    private GameObject[] m_HeartGageObj = null;
    private UISprite[] m_HeartGage = null;
    private UISprite[] m_HeartTime = null;
    #endregion

    #region ユニット数/ハート数
    /// <summary>
    /// Counters for the unit total and the heart total, with their tweens and animations.
    /// </summary>
    private UILabel m_UnitLabel = null;
    private UILabel m_HeartLabel = null;
    private TweenScale m_UnitIconTweenScale = null;
    private TweenScale m_UnitNumTweenScale = null;
    private TweenScale m_HeartIconTweenScale = null;
    private GarbezaSsSpritePlayer m_UnitIconSsPlayer = null; // ユニットSSアニメーション再生
    private GarbezaSsSpritePlayer m_HeartIconSsPlayer = null; // ハートSSアニメーション再生
    /// <summary>
    /// int.MinValue means the counter has not been updated yet. The first UpdateHeartNum or
    /// UpdateUnitNum call then shows the value without playing a change animation.
    /// </summary>
    private int tempHeartNum = int.MinValue;
    private int tempUnitNum = int.MinValue;
    #endregion

    #region ドロップ関連

    /// <summary>
    /// Parent of the drop item boxes. Each child becomes an entry of m_ItemObjSpAll in child order
    /// and starts hidden until SetItemBoxActive shows it.
    /// </summary>
    private GameObject m_ItemObj = null;
    private UISprite[] m_ItemObjSpAll = null;

    #endregion

    private CameraManager cameraManager = null;

    #region エフェクトアイテム移動関連
    private GameObject m_EffectAllObj = null; //エフェクトの親オブジェクト
    #endregion

    /// <summary>
    /// Action last shown on the current-player panel. ChangeCurrentActionIconSprite only replaces
    /// the sprite when the new action differs from this one.
    /// </summary>
    private ActionIconEnum m_CurrentActionIcon;
    /// <summary>
    /// Player count read in OnInitialize. It decides which of the four slots are empty and how slot
    /// indexes map to player indexes, so every slot helper depends on it. SetMultiHeartNum reads it
    /// again from the player manager.
    /// </summary>
    private int m_StartPlayerNumMax;

    #region メッセージ関連
    /// <summary>
    /// Message controls. In solo and PvP the base button toggles order mode through its sprite. In
    /// co-op, m_messageWindowTween is found and opens a list of strategy messages whose buttons
    /// OnInitialize collects.
    /// </summary>
    private GarbezaUIButton m_messageBaseButton = null;
    private UISprite m_messageBaseButtonSprite = null;
    private TweenPosition m_messageWindowTween = null;
    private System.Collections.Generic.List<GarbezaUIButton> m_messageButtons = null;
    /// <summary>
    /// Mirrors BattleOrderManager.IsOrderMode as set by TapMessageBase.
    /// </summary>
    private bool m_isMessageButtonAll = false;
    /// <summary>
    /// True while the co-op message list is open. SendMeg does nothing while it is false, and the
    /// touch and swipe handlers only close the list while it is true.
    /// </summary>
    private bool m_isMessageListOpen = false;
    #endregion

    #region ドラッグ関連
    /// <summary>
    /// True from the first drag callback that moves farther than dragProtectDistance until the
    /// press is released or input is switched off.
    /// </summary>
    private bool isDrag = false;
    /// <summary>
    /// Pointer position stored every frame by UpdateDragMove; BattleRectDrag measures movement from
    /// it.
    /// </summary>
    private Vector2 inputPosition;
    private Vector3 moveAmount;
    /// <summary>
    /// Minimap view point that UpdateDragMove eases toward while dragging.
    /// </summary>
    private Vector3 dragGoal;
    /// <summary>
    /// Pointer movement of this size or less in one drag callback is ignored.
    /// </summary>
    private float dragProtectDistance = 3.0f;
    #endregion

    #region 開始カメラ演出関連
    /// <summary>
    /// State of the opening camera sequence: waiting for the screen fade, a stay at camGoalPosition
    /// for cameraFirstStayTime, a move back, and a stay at camStartPosition for
    /// cameraSecondStayTime. The battle start is triggered after the second stay.
    /// </summary>
    private bool isWaitingFinishFading = false;
    private bool isFinishCamera1Waiting = false;
    private bool isFinishCamera2Waiting = false;
    private float cameraFirstStayCounter = 0.0f;
    private float cameraSecondStayCounter = 0.0f;
    private float cameraSpeedRatio = 0.0f;
    /// <summary>
    /// Cleared by PlayStartCamera when the map lacks usable coordinates. The sequence then goes
    /// straight from the fade to the battle start.
    /// </summary>
    private bool isEnableStartCameraDirection = true;
    /// <summary>
    /// Default goal and start points. PlayStartCamera replaces them with the map's end and start
    /// coordinates when both are non-zero.
    /// </summary>
    private Vector3 camGoalPosition = new Vector3( 17.0f, 500.5f, -9.5f );
    private Vector3 camStartPosition = new Vector3( 4.38f, 500.5f, -1.5f );
    private float cameraFirstStayTime = 2.0f;
    private float cameraSecondStayTime = 0.3f;
    #endregion

    #region チュートリアル関連
    /// <summary>
    /// TutorialGuide components added at runtime in OnCreate onto guide anchor nodes. The tap
    /// guides differ by anchor: up, lower left, lower right, and under-UI variants used for field
    /// targets.
    /// </summary>
    private TutorialGuide m_tapGuideUp = null;
    private TutorialGuide m_tapGuideDown = null;
    private TutorialGuide m_tapGuideDownUnderUI = null;
    private TutorialGuide m_tapGuideDownRight = null;
    private TutorialGuide m_tapGuideDownRightUnderUI = null;
    private TutorialGuide m_swipeGuide = null;
    private TutorialGuide m_skillGuide = null;
    private TutorialMessage m_explainText = null;
    /// <summary>
    /// Shields blocking the message button and the character buttons while tutorial operation
    /// forcing restricts input. UpdateTutorialShield sets them every frame.
    /// </summary>
    public GameObject m_messageButtonShield = null;
    public GameObject m_characterButtonShield = null;
    #endregion

    /// <summary>
    /// Set once the download callback of the last jingle bank has fired; OnInitialize waits for it.
    /// </summary>
    private bool m_isBankDownloadFinish = false;
    /// <summary>
    /// True while this screen's give-up confirmation box is open; GiveupWindowFinishCallback clears
    /// it.
    /// </summary>
    private bool IsOpenGiveupWindow = false;
    /// <summary>
    /// PvP result panel, built in MakeWinResultParts when the battle mode is PvP.
    /// </summary>
    private PvPBattleResultAllUI m_PvPResultAllUI = null;
    private Transform m_battleDamageIconBase = null;
    /// <summary>
    /// Set when PvPNonRematchAct ends the rematch flow; UpdateRematchStateAction then ignores
    /// further state changes.
    /// </summary>
    private bool m_isPvPRematchEnd = false;

    /// <summary>
    /// Slot path templates. {0} is the 1-based slot number, inserted as a single digit after
    /// Character_0.
    /// </summary>
    private string CharaBaseFilePath = GameConst.FILE_DEF_PATH + "/CharacterUIAll/Character_0{0}/CharaBase";
    private string CharaDisconnFilePath = GameConst.FILE_DEF_PATH + "/CharacterUIAll/Character_0{0}/ConnectBreakAll";

    #region プレーヤー位置毎オブジェクト情報
    /// <summary>
    /// A fresh list is created for each occupied slot during OnInitialize; empty slots keep null.
    /// </summary>
    private System.Collections.Generic.List<int>[] m_FrameMax = new System.Collections.Generic.List<int>[CHARACTER_MAX];

    /// <summary>
    /// Per-slot controls and visuals, all indexed by HUD slot (0 to 3) rather than by player index.
    /// Callers that hold a player index convert it with GetPlayerIndexWithEmpty first.
    /// </summary>
    private GarbezaUIButton[] m_PlayerBtn = new GarbezaUIButton[CHARACTER_MAX];
    private InputPartsUI[] m_InputPlayerBtn = new InputPartsUI[CHARACTER_MAX];
    private InputPartsUI[] m_InputPlayerDedBtn = new InputPartsUI[CHARACTER_MAX];
    private InputPartsUI[] m_InputPlayerSelectBtn = new InputPartsUI[CHARACTER_MAX];
    private UITexture[] m_PlayerIcon = new UITexture[CHARACTER_MAX];
    private UITexture[] m_UnitIcon = new UITexture[CHARACTER_MAX];

    // マルチプレイ用ハートボタン
    private GameObject[] m_MultiHeartObj = new GameObject[CHARACTER_MAX];
    private GarbezaUIButton[] m_MultiHeartBtn = new GarbezaUIButton[CHARACTER_MAX];
    private TweenScale[] m_MultiHeartTweenScale = new TweenScale[CHARACTER_MAX];

    private UISprite[] m_PlayerSkill = new UISprite[CHARACTER_MAX];
    private UILabel[] m_PlayerSkillName = new UILabel[CHARACTER_MAX];

    /// <summary>
    /// Direction of each slot's skill-name outline pulse: false while the colour channel decreases,
    /// true while it climbs back.
    /// </summary>
    private bool[] m_fOutlineEffReturn = new bool[CHARACTER_MAX]{false, false, false, false};
    /// <summary>
    /// Colour change per frame for that pulse; the channel limits are in OnUpdate.
    /// </summary>
    private float[] m_OutlineEffColor = new float[CHARACTER_MAX];

    private GarbezaSsSpritePlayer[] m_SkillArrowSsPlayer = new GarbezaSsSpritePlayer[CHARACTER_MAX];

    private GarbezaSsSpritePlayer[] m_SummonCompSsPlayer = new GarbezaSsSpritePlayer[CHARACTER_MAX];

    private TweenScale[] m_PlayerIconShrinkTweenScale = new TweenScale[CHARACTER_MAX];
    private TweenPosition[] m_PlayerIconShrinkTweenPosition = new TweenPosition[CHARACTER_MAX];

    private MultiDisconnectUI[] m_MultiDisconnectUi = new MultiDisconnectUI[CHARACTER_MAX];

    private GarbezaSsSpritePlayer[] m_playerDamageAnim = new GarbezaSsSpritePlayer[CHARACTER_MAX];
    private GarbezaSsSpritePlayer[] m_playerTraceAnim = new GarbezaSsSpritePlayer[CHARACTER_MAX];
    private GarbezaSsSpriteTracer[] m_playerTracer = new GarbezaSsSpriteTracer[CHARACTER_MAX];
    /// <summary>
    /// True while a slot's icon is shrunk by ShrinkPlayerIcon. ShowDamage and the per-frame trace
    /// and damage updates skip shrunk slots.
    /// </summary>
    private bool[] m_playerIconShrinked = new bool[CHARACTER_MAX];

    private GameObject[] m_DeadPlayerMessage = new GameObject[CHARACTER_MAX];

    private Baloon[] m_baloons = new Baloon[CHARACTER_MAX];

    #endregion

    #region スキル発動関連
    /// <summary>
    /// Abilities with a non-zero id, taken from each character's costume by
    /// CreateAbilityCutInParts. OnStart hands this list to the cut-in controller.
    /// </summary>
    private System.Collections.Generic.List<AbilityData> m_AbilityDataList = new System.Collections.Generic.List<AbilityData>();
    #endregion

    #region 現在操作中プレーヤー情報
    private UISprite[] m_CurrentPlayerFieldHpGage = new UISprite[CHARACTER_MAX];
    private UISprite[] m_CurrentPlayerDownIcon = new UISprite[CHARACTER_MAX];
    private UISprite[] m_CurrentPlayerUpIcon = new UISprite[CHARACTER_MAX];
    private UISprite[] m_CurrentPlayerPoisonIcon = new UISprite[CHARACTER_MAX];
    private UISprite[] m_CurrentPlayerActionIcon = new UISprite[CHARACTER_MAX];
    private UISprite[] m_CurrentPlayerActionBase = new UISprite[CHARACTER_MAX];
    private TweenPosition[] m_CurrentPlayerDownIconTween = new TweenPosition[CHARACTER_MAX];
    private TweenPosition[] m_CurrentPlayerUpIconTween = new TweenPosition[CHARACTER_MAX];
    private readonly string ActionIconNamePrefix = "b_icn_act_0";
    /// <summary>
    /// Prefab positions of the down, up and poison icons. ShowStatusIcon uses their X values as
    /// three display places filled in list order, not in this fixed order.
    /// </summary>
    private Vector3[] m_CurrentPlayerStatusIconPosition = new Vector3[3];
    #endregion

    private InputPartsUI[] m_InputPlayerChangeBtn = new InputPartsUI[CHARACTER_MAX];
    private InputPartsUI[] m_InputPlayerSummonBtn = new InputPartsUI[CHARACTER_MAX];

    private GarbezaUIButton[] m_UnitBtn = new GarbezaUIButton[CHARACTER_MAX];
    private InputPartsUI[] m_InputUnitBtn = new InputPartsUI[CHARACTER_MAX];
    private UITexture[] m_SummonTime = new UITexture[CHARACTER_MAX];
    private UISprite[] m_HpGage = new UISprite[CHARACTER_MAX];
    private UISprite[] m_SelectUi = new UISprite[CHARACTER_MAX];

    /// <summary>
    /// Select-frame animation objects per slot, toggled together with the frame in
    /// SetSelectUiActive.
    /// </summary>
    private GameObject[] m_SelectAnimation = new GameObject[CHARACTER_MAX];
    /// <summary>
    /// Original X of each HP number label. UpdateHpPosition offsets from it while the label's scale
    /// tween runs.
    /// </summary>
    private float[] m_hpDefaultX = new float[CHARACTER_MAX];
    private TweenScale[] m_hpScale = new TweenScale[CHARACTER_MAX];
    private UILabel[] m_HpNum = new UILabel[CHARACTER_MAX];
    private UILabel[] m_SummonNum = new UILabel[CHARACTER_MAX];
    private UILabel[] m_SummonCostNum = new UILabel[CHARACTER_MAX];
    private UILabel[] m_DedCostNum = new UILabel[CHARACTER_MAX];
    private GameObject[] m_DedAll = new GameObject[CHARACTER_MAX];
    private GameObject[] m_HpAll = new GameObject[CHARACTER_MAX];
    /// <summary>
    /// Target colour of each select frame's blink; AnimeSerect flips its alpha between 0 and 1.
    /// </summary>
    private Color[] m_StartColor = new Color[CHARACTER_MAX];

    private UITexture[,] m_AbilityIcons = new UITexture[2, CHARACTER_MAX];

    #region サモンユニット再生時間
    /// <summary>
    /// Reset to zero for each occupied slot during OnInitialize.
    /// </summary>
    private int[] m_FrameCount = new int[CHARACTER_MAX];
    #endregion

    #region エフェクトアイテム移動関連
    /// <summary>
    /// Drop-item effects in flight. ItemEffectPlay appends to it, and MoveEffect removes each entry
    /// once its time reaches 1.
    /// </summary>
    private System.Collections.Generic.List<EffectMovePrm> m_EffctAll = new System.Collections.Generic.List<EffectMovePrm>();
    #endregion

    #region 毎フレーム制御用ステータス情報
    /// <summary>攻撃アイコン表示用リスト</summary>
    private System.Collections.Generic.List<StatusIconEnum> statusIconList = new System.Collections.Generic.List<StatusIconEnum>();
    #endregion

    public ScreenBattle()
    {
    }

    /// <summary>
    /// Resolves the scene's PlayerUnitManager on first use and caches it. While no scene is set it
    /// returns null without caching, and a null from the scene is retried on the next read, so
    /// callers must check for null.
    /// </summary>
    private UnitManager playerUnitManager
    {
        get
        {
            if (currentScene == null)
            {
                return null;
            }
            if (m_playerUnitManager == null)
            {
                m_playerUnitManager = currentScene.Get<PlayerUnitManager>();
            }
            return m_playerUnitManager;
        }
    }
    /// <summary>
    /// Same lazy lookup and cache for the PlayerManager.
    /// </summary>
    private PlayerManager playerManager
    {
        get
        {
            if (currentScene == null)
            {
                return null;
            }
            if (m_playerManager == null)
            {
                m_playerManager = currentScene.Get<PlayerManager>();
            }
            return m_playerManager;
        }
    }

    /// <summary>
    /// Same lazy lookup for the PlayerHeartManager. UpdateDedMessageActive relies on it being
    /// available every frame.
    /// </summary>
    private PlayerHeartManager playerHeartManager
    {
        get
        {
            if (currentScene == null)
            {
                return null;
            }
            if (m_playerHeartManager == null)
            {
                m_playerHeartManager = currentScene.Get<PlayerHeartManager>();
            }
            return m_playerHeartManager;
        }
    }

    /// <summary>
    /// Same lazy lookup for the BattlePauseManager; UpdateIconDamageAnimation reads IsPaused
    /// through it.
    /// </summary>
    private BattlePauseManager pauseManager
    {
        get
        {
            if ( currentScene == null )
            {
                return null;
            }
            if ( m_pauseManager == null )
            {
                m_pauseManager = currentScene.Get<BattlePauseManager>();
            }
            return m_pauseManager;
        }
    }

    /// <summary>
    /// メニュー処理
    /// </summary>
    public bool isExitMenu
    {
        get { return m_isExitMenu; }
    }

    /// <summary>
    /// 初期化完了フラグ
    /// </summary>
    public bool IsFinishedInitialize { get; set; }

    /// <summary>
    /// チュートリアルの操作制御
    /// </summary>
    public OperationForcing operationForcing
    {
        // Reads the scene directly, so it throws a NullReferenceException before OnCreate sets
        // currentScene. Callers treat a null result as no tutorial restriction.
        get { return currentScene.operationForcing; }
    }

    /// <summary>
    /// Fetched from the toolbox on each access rather than cached.
    /// </summary>
    private GarbezaSystemText SystemText
    {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    public Transform battleDamageIconBase
    {
        get { return m_battleDamageIconBase; }
    }

    #region 生成処理

    /// <summary>
    /// 画面の生成処理
    /// </summary>
    protected override void OnCreate()
    {
        // The cast yields null when the current scene is not a BaseSceneBattle.
        currentScene = Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;
        go = Toolbox.Get<GarbezaScreenManager>().GetGameObject("AnchorBattle");

        // 退出ボタンの生成
        if (Utility.FindChildAndComponentNullCheck(go, GameConst.FILE_DEF_PATH + "/ExitAll/Exit", out m_ExitBtn))
        {
            // The click only records the request. ExitMenu, as the finish callback, decides
            // whether the give-up flow may start.
            m_ExitBtn.ClickCallback = (btn) => m_isExitMenu = true;
            m_ExitBtn.FinishCallback = ExitMenu;
            // ExitButtonEnable also forces the button off for as long as the tutorial is in
            // progress.
            if (Tutorial.isInProgress)
            {
                ExitButtonEnable(false);
            }
        }

        // ユニット数の取得
        GameObject child = null;
        // Each early return in OnCreate skips every step after it, including the tutorial guides,
        // the shields and the jingle downloads at the end.
        if (Utility.FindChildNullCheck(go.transform, GameConst.FILE_DEF_PATH + "/UnitAll/Num", out child))
        {
            if (!Utility.ComponentNullCheck<UILabel>(child, out m_UnitLabel))
            {
                return;
            }
            if (!Utility.ComponentNullCheck<TweenScale>(child, out m_UnitNumTweenScale))
            {
                return;
            }
            // The label starts at 0 because UpdateUnitNum parses the label text as the previous
            // value.
            m_UnitLabel.text = "0";
            // The tween finish events rewind the tweens to their start so the next shake can
            // replay.
            m_UnitNumTweenScale.SetOnFinished(OnFinishUnitNumTweenScaleEvent);
        }

        if (Utility.FindChildNullCheck(go.transform, GameConst.FILE_DEF_PATH + "/UnitAll/Icon", out child))
        {
            if (!Utility.ComponentNullCheck<TweenScale>(child, out m_UnitIconTweenScale))
            {
                return;
            }
            m_UnitIconTweenScale.SetOnFinished(OnFinishUnitIconTweenScaleEvent);
        }

        if (Utility.FindChildNullCheck(go.transform, GameConst.FILE_DEF_PATH + "/UnitAll/UnitAnimation", out child))
        {
            if (!Utility.ComponentNullCheck<GarbezaSsSpritePlayer>(child, out m_UnitIconSsPlayer))
            {
                return;
            }
        }


        // ハート数の取得
        if (Utility.FindChildNullCheck(go.transform, GameConst.FILE_DEF_PATH + "/HeartAll", out child))
        {
            if (!Utility.ComponentNullCheck<TweenScale>(child, out m_HeartIconTweenScale))
            {
                return;
            }
            m_HeartIconTweenScale.SetOnFinished(OnFinishHeartTweenScaleEvent);
        }

        if (Utility.FindChildNullCheck(go.transform, GameConst.FILE_DEF_PATH + "/HeartAll/Num", out child))
        {
            if (!Utility.ComponentNullCheck<UILabel>(child, out m_HeartLabel))
            {
                return;
            }
        }

        if (Utility.FindChildNullCheck(go.transform, GameConst.FILE_DEF_PATH + "/HeartAll/HeartAnimation", out child))
        {
            if (!Utility.ComponentNullCheck<GarbezaSsSpritePlayer>(child, out m_HeartIconSsPlayer))
            {
                return;
            }
        }

        if (Utility.FindChildNullCheck(go.transform, GameConst.FILE_DEF_PATH + "/ItemAll", out m_ItemObj))
        {
            // Allocated on the first call only. Every child gets an entry, and a child without a
            // UISprite leaves its entry null.
            if ( m_ItemObjSpAll == null )
            {
                m_ItemObjSpAll = new UISprite[m_ItemObj.transform.childCount];
            }
            for ( int i = 0; i < m_ItemObj.transform.childCount; i++ )
            {
                Transform child_m_Item = m_ItemObj.transform.GetChild( i );
                if ( child_m_Item == null )
                {
                    continue;
                }
                if ( Utility.ComponentNullCheck<UISprite>( child_m_Item.gameObject, out m_ItemObjSpAll[i] ) )
                {
                    // Boxes start hidden; SetItemBoxActive shows them later.
                    m_ItemObjSpAll[i].gameObject.SetActive( false );
                }
            }
        }

        // The player's castle labels go to the left index and the enemy's to the right.
        // UpdateCastleStatus swaps these indexes for a PvP guest.
        if ( Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/CastleAll/PlayerAll/PlayerNumAll/PlayerNum", out child ) )
        {
            if ( !Utility.ComponentNullCheck<UILabel>( child, out m_CastleHpLabel[kUICastlePosLeft] ) )
            {
                return;
            }
        }

        if ( Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/CastleAll/PlayerAll/PlayerNumAll/PlayerNumMax", out child ) )
        {
            if ( !Utility.ComponentNullCheck<UILabel>( child, out m_CastleHpMaxLabel[kUICastlePosLeft] ) )
            {
                return;
            }
        }

        if ( Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/CastleAll/EnemyAll/EnemyNumAll/EnemyNum", out child ) )
        {
            if ( !Utility.ComponentNullCheck<UILabel>( child, out m_CastleHpLabel[kUICastlePosRight] ) )
            {
                return;
            }
        }

        if ( Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/CastleAll/EnemyAll/EnemyNumAll/EnemyNumMax", out child ) )
        {
            if ( !Utility.ComponentNullCheck<UILabel>( child, out m_CastleHpMaxLabel[kUICastlePosRight] ) )
            {
                return;
            }
        }

        //城HP_プレイヤーエリア
        string[] tempCastleElement = new string[CASTLE_MAX] { "PlayerAll/PlayerGage", "EnemyAll/EnemyGage" };
        // Index 0 is the player's gauge and index 1 the enemy's, in the same order as the labels.
        for (int i = 0; i < tempCastleElement.Length; i++)
        {
            if (Utility.FindChildNullCheck(go.transform, GameConst.FILE_DEF_PATH + "/CastleAll/" + tempCastleElement[i], out child))
            {
                if (!Utility.ComponentNullCheck<UISprite>(child, out m_CastleHpGage[i]))
                {
                    return;
                }
            }
        }

        // For a PvP guest the two gauge sprites are swapped. UpdateCastleStatus also writes each
        // side's HP to the opposite gauge, so each side's HP still appears with the sprite that
        // was on its own gauge in the prefab.
        if ( StaticGameVarbs.IsMultiPvPGest )
        {
            string tempSpriteName = m_CastleHpGage[kUICastlePosLeft].spriteName;
            m_CastleHpGage[kUICastlePosLeft].spriteName = m_CastleHpGage [kUICastlePosRight].spriteName;
            m_CastleHpGage [kUICastlePosRight].spriteName = tempSpriteName;
        }

        //城アイコン
        if ( Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/CastleAll/Battle", out child ) )
        {
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_CastleIcon ) )
            {
                return;
            }
        }

        // The castle icon is mirrored for the guest by setting its X scale to -1.
        if ( StaticGameVarbs.IsMultiPvPGest )
        {
            Vector3 scl = m_CastleIcon.transform.localScale;
            scl.x = -1.0f;
            m_CastleIcon.transform.localScale = scl;
        }

        // 各エフェクト親の生成
        if ( Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/Effect", out m_EffectAllObj ) )
        {
        }

        if (Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(this.go, GameConst.FILE_DEF_PATH + "/MsgBaseBtnAll/MsgBaseBtn", out m_messageBaseButton))
        {
            m_messageBaseButton.FinishCallback = TapMessageBase;
        }

        // Solo and PvP use the single base button with two sprites. Co-op only looks up the
        // MsgSelectBtn list tween, and OnInitialize later collects that list's buttons.
        switch ( StaticGameVarbs.NowPlayType )
        {
            case PlayType.Solo:
            case PlayType.MultiPvp:
            default:
                if ( Utility.FindChildAndComponentNullCheck<UISprite>( this.go, GameConst.FILE_DEF_PATH + "/MsgBaseBtnAll/MsgBaseBtn/Root/Fukidashi", out m_messageBaseButtonSprite ) )
                {
                    m_messageBaseButtonSprite.spriteName  = MessageButtonSingleName;
                }
                break;
            case PlayType.MultiCoop:
                Utility.FindChildAndComponentNullCheck<TweenPosition>( go, GameConst.FILE_DEF_PATH + "/MsgSelectBtn", out m_messageWindowTween );
                break;
        }

        // Parent transform for the damage icons, exposed through battleDamageIconBase.
        if ( Utility.FindChildNullCheck( go.transform, BattleDamageIconPath, out obj ) )
        {
            m_battleDamageIconBase = obj.transform;
        }

        // Guide components are added here at runtime. The first anchor that is not found returns
        // early and leaves every later guide, both shields and the jingle downloads unset.
        if ( !Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/TutorialAll/SwipeAll/PointIconPosition", out obj ) )
        {
            return;
        }
        m_swipeGuide = obj.AddComponent<TutorialGuide>();

        if ( !Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/TutorialAll/SwipeAll/SkillSwipePosition", out obj ) )
        {
            return;
        }
        m_skillGuide = obj.AddComponent<TutorialGuide>();

        if ( !Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/TutorialAll/TapPointAll/LUPointPosition", out obj ) )
        {
            return;
        }
        m_tapGuideUp = obj.AddComponent<TutorialGuide>();

        if ( !Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/TutorialAll/TapPointAll/LDPointPosition", out obj ) )
        {
            return;
        }
        m_tapGuideDown = obj.AddComponent<TutorialGuide>();

        if ( !Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/TutorialAll/TapPointAll/LDPointPositionUnderUI", out obj ) )
        {
            return;
        }
        m_tapGuideDownUnderUI = obj.AddComponent<TutorialGuide>();

        if ( !Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/TutorialAll/TapPointAll/RDPointPosition", out obj ) )
        {
            return;
        }
        m_tapGuideDownRight = obj.AddComponent<TutorialGuide>();

        if ( !Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/TutorialAll/TapPointAll/RDPointPositionUnderUI", out obj ) )
        {
            return;
        }
        m_tapGuideDownRightUnderUI = obj.AddComponent<TutorialGuide>();

        if ( !Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/TutorialAll/ExplainAll", out obj ) )
        {
            return;
        }
        m_explainText = obj.AddComponent<TutorialMessage>();

        if ( !Utility.FindChildNullCheck( go.transform, TutorialCharacterShieldPath, out m_characterButtonShield ) )
        {
            return;
        }
        // Both shields start hidden; UpdateTutorialShield turns them on while operation forcing
        // restricts input.
        m_characterButtonShield.SetActive( false );

        if ( !Utility.FindChildNullCheck( go.transform, TutorialMessageButtonShieldPath, out m_messageButtonShield ) )
        {
            return;
        }
        m_messageButtonShield.SetActive( false );

        // Counts finished bank downloads. The flag is set when the count equals the list size, so
        // with the four banks listed the fourth callback sets it, whatever order they finish in.
        int jingleCounter = 0;
        foreach ( string bank in JingleList )
        {
            Toolbox.Get<SoundManager>().DownloadBank( bank, () =>
                                                      {
                                                          ++jingleCounter;
                                                          if ( jingleCounter == JingleList.Count )
                                                          {
                                                              m_isBankDownloadFinish = true;
                                                          }
                                                      } );
        }

        // Touch and swipe hooks for closing the message list are only added in multiplayer;
        // OnTerminate removes them under the same condition.
        InitializeGestureForMessageList();
    }

    /// <summary>
    /// 初期化開始
    /// </summary>
    /// <returns>初期化状態（true:終了）</returns>
    protected override bool OnInitialize()
    {
        // Each readiness check returns false so initialization is attempted again later. Nothing
        // is bound until all of them pass.
        if ( currentScene.messageManager == null )
        {
            return false;
        }

        if ( !SystemTextUtility.IsInitialized )
        {
            return false;
        }

        if (!m_isBankDownloadFinish)
        {
            return false;
        }

        if (ABManager == null)
        {
            ABManager = currentScene.ABManager;
        }

        // Fetched again on every pass rather than reused from OnCreate.
        go = Toolbox.Get<GarbezaScreenManager>().GetGameObject("AnchorBattle");

        if ( playerManager == null )
        {
            return false;
        }

        // Player numbers in these managers are 1-based. Player 1 and its unit manager must exist
        // before any slot is bound.
        if ( playerManager.GetPlayerParameter( 1 ) == null )
        {
            return false;
        }

        if ( playerUnitManager == null )
        {
            return false;
        }

        if ( playerUnitManager.GetIndividualUnitManager( 1 ) == null )
        {
            return false;
        }


        if ( currentScene.Get<CameraManager>() == null )
        {
            return false;
        }

        if ( currentScene.Get<HeartObjManager>() == null )
        {
            return false;
        }

        // A view rect whose max is still zero is treated as not ready.
        Rect v_rect = currentScene.Get<CameraManager>().GetViewMapRect();
        if ( v_rect.max == Vector2.zero )
        {
            return false;
        }

        if ( currentScene.Get<EnemyManager>() == null )
        {
            return false;
        }

        // Unless the NoEnemy preference is set, initialization waits until at least one enemy
        // exists.
        if ( !PlayerPreference.NoEnemy )
        {
            if ( currentScene.Get<EnemyManager>().GetEnemyNum() == 0 )
            {
                return false;
            }
        }

        cameraManager = currentScene.Get<CameraManager>();
        // Captured once here; the slot mapping below and in the other partial files depends on it.
        m_StartPlayerNumMax = playerManager.GetPlayerNum();

        if ( !Utility.FindChildNullCheck( Toolbox.Get<GarbezaScreenManager>().GetPanel( GarbezaScreenManager.Layer.FrontGUI ).transform, "AnchorAbilityFront/AnchorCenter/UIScaler", out goAbilityFront ) )
        {
            return false;
        }

        // 城が敵の場合はプレーヤーとエネミーのアビリティアイコンが逆になる
        if ( !Tutorial.isInTutorialBattle )
        {
            // The tutorial battle binds neither icon effect, so both stay null there.
            if (StaticGameVarbs.IsMultiPvPGest)
            {
                if (!Utility.FindChildAndComponentNullCheck<AbilityIconEffect>(goAbilityFront, ENEMYABILIITY, out m_PlayerAbilityIconEffect))
                {
                    return false;
                }
                if (!Utility.FindChildAndComponentNullCheck<AbilityIconEffect>(goAbilityFront, PLAYERABILITY, out m_EnemyAbilityIconEffect))
                {
                    return false;
                }
            }
            else
            {
                if (!Utility.FindChildAndComponentNullCheck<AbilityIconEffect>(goAbilityFront, PLAYERABILITY, out m_PlayerAbilityIconEffect))
                {
                    return false;
                }
                if (!Utility.FindChildAndComponentNullCheck<AbilityIconEffect>(goAbilityFront, ENEMYABILIITY, out m_EnemyAbilityIconEffect))
                {
                    return false;
                }
            }

            // Icons are packed: v_uiIndex only advances for characters whose ability has a
            // non-empty icon id. For example, if only players 1 and 3 have icons, they fill UI
            // positions 0 and 1.
            int v_playerNum = m_StartPlayerNumMax;
            BaseController v_baseController = null;
            int v_uiIndex = 0;

            for ( int i = 0; i < v_playerNum; i++ )
            {
                v_baseController = playerManager.GetPlayerController( i + 1 );
                if ( v_baseController.GetCharacterAbility() != null )
                {
                    string iconId = v_baseController.GetCharacterAbility().IconId;
                    if ( ! string.IsNullOrEmpty( iconId ) )
                    {
                        // The dictionary indexer throws KeyNotFoundException if the icon id is not
                        // cached. Player icons are set up with Initailize, while enemy icons only
                        // receive their texture.
                        m_PlayerAbilityIconEffect.Initailize( v_uiIndex, IconCacheLoader.AllCacheDict[iconId] );
                        v_uiIndex++;
                    }
                }
            }

            v_playerNum = currentScene.Get<EnemyManager>().GetEnemyNum();
            v_uiIndex = 0;
            for ( int i = 0; i < v_playerNum; i++ )
            {
                v_baseController = currentScene.Get<EnemyManager>().GetEnemyController( i + 1 );
                if ( v_baseController.GetCharacterAbility() != null )
                {
                    string iconId = v_baseController.GetCharacterAbility().IconId;
                    if ( !string.IsNullOrEmpty( iconId ) )
                    {
                        m_EnemyAbilityIconEffect.SetTexture( v_uiIndex, IconCacheLoader.AllCacheDict[iconId] );
                        v_uiIndex++;
                    }
                }
            }
        }

        // プレーヤー数分
        for ( int i = 0; i < CHARACTER_MAX; i++ )
        {
            // Template path for slot i; for example, i = 0 gives Character_01/CharaBase.
            string v_playerAreaPosition = string.Format( CharaBaseFilePath, i + 1 );

            // All three lookups run before the check, so obj and the two tween fields are written
            // even if the check below fails.
            bool v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition, out obj );
            bool v_isSuccessTweenScaleComponent = Utility.ComponentNullCheck<TweenScale>( obj, out m_PlayerIconShrinkTweenScale[i] );
            bool v_isSuccessTweenPositionComponent = Utility.ComponentNullCheck<TweenPosition>( obj, out m_PlayerIconShrinkTweenPosition[i] );
            bool v_isSuccess2;
            if ( !v_isSuccess || !v_isSuccessTweenScaleComponent || !v_isSuccessTweenPositionComponent )
            {
                // Any node of a slot that is not found ends OnInitialize with true. This skips the
                // remaining slots and every later section of initialization.
                return true;
            }

            // The tracer on the slot's CharaBase follows a part of the trace animation;
            // UpdateIconTraceAnimation and HideDamage move the icon with it.
            m_playerTracer[i] = obj.AddComponent<GarbezaSsSpriteTracer>();

            if ( Utility.FindChildAndComponentNullCheck<GarbezaSsSpritePlayer>( this.go, string.Format( TraceAnimPath, i + 1 ), out m_playerTraceAnim[i] ) )
            {
                m_playerTraceAnim[i].Initialize();
                m_playerTraceAnim[i].gameObject.SetActive( false );

                if ( m_playerTracer[i] != null )
                {
                    m_playerTracer[i].SetSprite( m_playerTraceAnim[i].Sprite, TracePartsName );
                }
            }

            if ( Utility.FindChildAndComponentNullCheck<GarbezaSsSpritePlayer>( this.go, string.Format( DamageAnimPath, i + 1 ), out m_playerDamageAnim[i] ) )
            {
                m_playerDamageAnim[i].Initialize();
                m_playerDamageAnim[i].gameObject.SetActive( false );
            }

            m_playerIconShrinked[i] = false;

            Utility.FindChildAndComponentNullCheck<Baloon>( this.go, string.Format( BaloonPath, i + 1 ), out m_baloons[i] );

            // Empty slots show EmptyAll and hide the HP group, the skill arrow and its animation.
            // The shrink tweens play forward so the slot appears collapsed. With two players,
            // slots 1 and 2 take this branch, while slots 0 and 3 are bound to players 0 and 1.
            if ( IsLoopSkipForTutorial( i ) || IsLoopSkipWithEmpty( m_StartPlayerNumMax, i ) )
            {
                // プレーヤー縮小

                v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/EmptyAll", out obj );
                if ( !v_isSuccess )
                {
                    return true;
                }
                obj.SetActive( true );

                v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/HpAll", out obj );
                if ( !v_isSuccess )
                {
                    return true;
                }
                obj.SetActive( false );

                v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/SkillAll/SkillArrow", out obj );
                v_isSuccess2 = Utility.ComponentNullCheck<UISprite>( obj, out m_PlayerSkill[i] );
                if ( !v_isSuccess || !v_isSuccess2 )
                {
                    return true;
                }
                obj.SetActive( false );

                v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/SkillAll/SkillAnimation", out obj );
                v_isSuccess2 = Utility.ComponentNullCheck<GarbezaSsSpritePlayer>( obj, out m_SkillArrowSsPlayer[i] );
                if ( !v_isSuccess || !v_isSuccess2 )
                {
                    return true;
                }
                obj.SetActive( false );

                m_PlayerIconShrinkTweenScale[i].gameObject.SetActive( true );
                m_PlayerIconShrinkTweenScale[i].PlayForward();
                m_PlayerIconShrinkTweenPosition[i].gameObject.SetActive( true );
                m_PlayerIconShrinkTweenPosition[i].PlayForward();
                continue;
            }

            // count is the HUD slot and v_currentPlayerIndex is the 0-based player shown there.
            // With three players, slot 3 shows player 2.
            int count = i;
            int v_currentPlayerIndex = GetPlayerNoWithEmpty( m_StartPlayerNumMax, i );
            // Missing player data here returns false, so initialization is attempted again later.
            if ( playerManager.GetPlayerParameter( v_currentPlayerIndex + 1 ) == null )
            {
                return false;
            }
            if ( playerManager.GetPlayerController( v_currentPlayerIndex + 1 ) == null )
            {
                return false;
            }
            CharacterParameter v_temp = playerManager.GetPlayerParameter( v_currentPlayerIndex + 1 );

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/EmptyAll", out obj );
            if ( !v_isSuccess )
            {
                return true;
            }
            obj.SetActive( false );

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/HpAll", out obj );
            if ( !v_isSuccess )
            {
                return true;
            }
            obj.SetActive( true );

            m_FrameMax[count] = new System.Collections.Generic.List<int>();

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/SkillAll/SkillArrow", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<UISprite>( obj, out m_PlayerSkill[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/SkillAll/SkillAnimation", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<GarbezaSsSpritePlayer>( obj, out m_SkillArrowSsPlayer[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }

            // The skill arrow animation only plays in if the player's character entry exists and
            // has a skill; otherwise it keeps its prefab state.
            if ( StaticGameVarbs.BattleInObjects.Player.Characters.Count > v_currentPlayerIndex && StaticGameVarbs.BattleInObjects.Player.Characters[v_currentPlayerIndex].Skill != null )
            {
                obj.SetActive( true );
                m_SkillArrowSsPlayer[count].In();
            }

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/CharIconAll/CharIcon", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<GarbezaUIButton>( obj, out m_PlayerBtn[count] );
            bool v_isSuccess3 = Utility.ComponentNullCheck<InputPartsUI>( obj, out m_InputPlayerBtn[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }
            // The icon group is made active for occupied slots.
            obj.transform.parent.gameObject.SetActive( true );

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/CharIconAll/CharIcon/Root/CharIcon", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<UITexture>( obj, out m_PlayerIcon[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }
            obj.SetActive( true );

            // アイコンテクスチャを入れる
            string v_iconTexutreKey = v_temp.GetIconTextureId();
            // A missing icon key is logged as a warning.
            if ( ! StaticGameVarbs.CharaIconTexCache.ContainsKey( v_iconTexutreKey ) )
            {
                Console.LogWarning( "Not IconTexId = " + v_iconTexutreKey, true );
            }

            // Co-op only: binds the slot's disconnect indicator. It is initialized with the
            // player's character data, the user name of character 0's owner, and whether this
            // client is the host.
            if ( StaticGameVarbs.NowPlayType == PlayType.MultiCoop )
            {
                string v_disconnPosition = string.Format( CharaDisconnFilePath, count + 1 );
                if ( Utility.FindChildNullCheck( go.transform, v_disconnPosition, out obj ) )
                {
                    if ( !Utility.ComponentNullCheck<MultiDisconnectUI>( obj, out m_MultiDisconnectUi[count] ) )
                    {
                        return true;
                    }

                    if ( StaticGameVarbs.BattleInObjects.Player.Characters.Count > v_currentPlayerIndex )
                    {
                        string userName = StaticGameVarbs.BattleInObjects.Player.Characters[0].User.Name;
                        m_MultiDisconnectUi[count].InitializeStatus( StaticGameVarbs.BattleInObjects.Player.Characters[v_currentPlayerIndex], userName, StaticGameVarbs.IsMultiPlayerHost );
                    }
                }
            }

            m_PlayerIcon[count].mainTexture = StaticGameVarbs.CharaIconTexCache[v_iconTexutreKey];

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/UnitDataAll", out obj );
            if ( !v_isSuccess )
            {
                return true;
            }
            obj.SetActive( true );

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/UnitIconAll/UnitIcon", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<GarbezaUIButton>( obj, out m_UnitBtn[count] );
            v_isSuccess3 = Utility.ComponentNullCheck<InputPartsUI>( obj, out m_InputUnitBtn[count] );
            if ( !v_isSuccess || !v_isSuccess2 || !v_isSuccess3)
            {
                return true;
            }

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/UnitDataAll/UnitCost", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<UILabel>( obj, out m_SummonCostNum[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }
            obj.SetActive( true );

            // The individual unit manager of this player supplies the summon cost, unit size and
            // unit icon for the slot.
            IndividualUnitManager tempIUM = playerUnitManager.GetIndividualUnitManager( v_currentPlayerIndex + 1 );

            m_SummonCostNum [count].text = tempIUM.unitData.SummonCost.ToString();

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/UnitDataAll/UnitSize", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<UILabel>( obj, out UILabel v_UnitSizeText );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }
            obj.SetActive( true );

            v_UnitSizeText.text = UnitData.GetSizeString( tempIUM.unitData.Size );

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/UnitIconAll/UnitAnimation", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<GarbezaSsSpritePlayer>( obj, out m_SummonCompSsPlayer[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/UnitIconAll/UnitIcon/Root/UnitIcon", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<UITexture>( obj, out m_UnitIcon[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }
            string v_unitTextureKey = tempIUM.unitData.IconId;
            obj.SetActive( true );

            // The unit icon is replaced only when the scene's icon cache has the key; otherwise
            // the prefab texture remains.
            if ( currentScene.iconTexCacheDict != null && currentScene.iconTexCacheDict.ContainsKey( v_unitTextureKey ) )
            {
                m_UnitIcon[count].mainTexture = currentScene.iconTexCacheDict[v_unitTextureKey];
            }

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/UnitIconAll/UnitIcon/Root/SummonTime", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<UITexture>( obj, out m_SummonTime[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }
            // The summon timer overlay starts empty; OnUpdate sets its fill to 1 - summonTimer
            // every frame.
            m_SummonTime[count].fillAmount = 0.0f;
            m_FrameCount[count] = 0;

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/UnitIconAll/UnitIcon/Root/SummonNum", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<UILabel>( obj, out m_SummonNum[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }
            // The reserve counter starts blank; OnUpdate writes the reserve count while it is
            // above zero.
            m_SummonNum[count].text = string.Empty;

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/CharIconAll/SelectUi", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<UISprite>( obj, out m_SelectUi[count] );
            v_isSuccess3 = Utility.ComponentNullCheck<InputPartsUI>( obj, out m_InputPlayerSelectBtn[count] );
            if ( !v_isSuccess || !v_isSuccess2 || !v_isSuccess3)
            {
                return true;
            }
            // The select frame starts hidden; SetSelectUiActive shows it for the chosen player.
            m_SelectUi[count].gameObject.SetActive( false );

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/CharIconAll/SelectAnimation", out m_SelectAnimation[count] );
            m_SelectAnimation[count].SetActive( false );

            v_isSuccess = Utility.FindChildNullCheck( this.go.transform, v_playerAreaPosition + "/HpAll", out m_HpAll[count] );
            if ( !v_isSuccess )
            {
                return true;
            }

            v_isSuccess = Utility.FindChildNullCheck( this.go.transform, v_playerAreaPosition + "/HpAll/HPNum", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<UILabel>( obj, out m_HpNum[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }
            // The HP number's scale tween stays disabled until SetPlayerHpNum plays it. The
            // label's default X is stored for UpdateHpPosition.
            if ( Utility.ComponentNullCheck<TweenScale>( obj, out m_hpScale [count] ) )
            {
                m_hpScale[count].enabled = false;
            }
            m_hpDefaultX[count] = obj.transform.localPosition.x;

            if ( v_temp != null )
            {
                // The label starts at the character's maximum HP.
                m_HpNum[count].text = v_temp.GetMaxHp().ToString();
            }

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/HpAll/Gage", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<UISprite>( obj, out m_HpGage[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/DedAll", out m_DedAll[count] );
            if ( !v_isSuccess )
            {
                return true;
            }
            // The dead panel starts hidden; SetDedActive shows it.
            m_DedAll[count].SetActive( false );

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/DedAll/OverChar", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<InputPartsUI>( obj, out m_InputPlayerDedBtn[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/DedAll/Num", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<UILabel>( obj, out m_DedCostNum[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }
            // The dead panel shows the revive price in hearts. UpdateDedMessageActive compares the
            // heart stock with the same constant.
            m_DedCostNum[count].text = GameConst.REVIVE_HEART_NUM.ToString();

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/DedAll/MessageAll", out m_DeadPlayerMessage[count] );
            if ( !v_isSuccess )
            {
                return true;
            }

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/MultiHeartAll", out m_MultiHeartObj[count] );
            v_isSuccess2 = Utility.ComponentNullCheck( m_MultiHeartObj [count], out m_MultiHeartTweenScale [count] );

            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }

            // Each slot gets its own named handler, which rewinds that slot's heart tween.
            SetFinishEventToMultiHeartTween( count );

            v_isSuccess = Utility.FindChildNullCheck( go.transform, v_playerAreaPosition + "/MultiHeartAll/MultiHeart", out obj );
            v_isSuccess2 = Utility.ComponentNullCheck<GarbezaUIButton>( obj, out m_MultiHeartBtn[count] );
            if ( !v_isSuccess || !v_isSuccess2 )
            {
                return true;
            }
            m_MultiHeartBtn[count].Text = PASSING_HEART_NUM.ToString();

            // Input is wired only when the player object exists. The lambda captures
            // v_currentPlayerIndex, a fresh variable on each iteration, so each slot selects its
            // own player.
            GameObject v_player = playerManager.GetPlayer( 1 + v_currentPlayerIndex );
            if ( v_player != null )
            {
                PlayerController v_playerController = playerManager.GetPlayerController( 1 + v_currentPlayerIndex );
                v_isSuccess = Utility.ComponentNullCheck<SinglePlayerInput>( v_player, out SinglePlayerInput v_playerInput );
                if ( !v_isSuccess || !v_isSuccess2 )
                {
                    return true;
                }
                // The shared field input rect is found inside this loop, so it is only bound once
                // some slot reaches this point.
                v_isSuccess = Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/MoveRectAll/PlayerMoveRect", out obj );
                v_isSuccess2 = Utility.ComponentNullCheck<InputPartsUI>( obj, out m_PlayerMoveRect );
                if ( !v_isSuccess || !v_isSuccess2 )
                {
                    return true;
                }

                // Slot inputs go to the player's controller. Tapping the dead panel revives;
                // dragging the icon or select frame opens the skill. Tapping the icon makes the
                // player current and plays the click, tapping the select frame focuses, and
                // tapping the unit icon summons.
                m_InputPlayerDedBtn[count].ClickCallback = v_playerController.RecoveryPlayer;
                m_InputPlayerSelectBtn[count].DragCallback = v_playerController.OpenSkill;
                m_InputPlayerSelectBtn[count].ClickCallback = UIFocusAnime;
                m_InputPlayerBtn[count].ClickCallback = ( button ) =>
                {
                    v_playerController.ChangeCurrentPlayer( 1 + v_currentPlayerIndex, currentScene.enableBattleCameraFocus );
                };
                m_InputPlayerBtn[count].ClickCallback += UIClickAnime;
                m_InputPlayerBtn[count].DragCallback = v_playerController.OpenSkill;
                m_InputUnitBtn[count].ClickCallback = v_playerController.SummonUnit;
                m_InputUnitBtn[count].ClickCallback += UIClickAnime;
            }
        }

        // The minimap must exist before the field input rect is wired, because BattleRectDrag
        // reads its view point.
        InitializeMiniMap( go.transform );

        BaseSceneBattle v_currentScene = currentScene;
        // Field input: a tap goes to the scene's DoubleTap and a long tap to LongTap. Dragging
        // scrolls the minimap view, and a press change lets BattleRectClick end a drag.
        m_PlayerMoveRect.ClickCallback = v_currentScene.DoubleTap;
        m_PlayerMoveRect.LongTapCallback = v_currentScene.LongTap;
        m_PlayerMoveRect.DragCallback = BattleRectDrag;
        m_PlayerMoveRect.PressCallback = BattleRectClick;

        // ----- ハートHPバーここから ------

        if ( !Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/HeartHpAll", out GameObject heartHpAllObject ) )
        {
            return true;
        }

        GameObject child = null;
        // HpAll_0 from the prefab is the template. HpAll_1 to HpAll_(max-1) are cloned from it
        // under HeartHpAll, and the clone names let the path lookups below find each one's Gage
        // and Time sprites.
        int heartCountMax = currentScene.Get<HeartObjManager>().getHeartCountMax();
        string heartHpAll_Str = GameConst.FILE_DEF_PATH + "/HeartHpAll/HpAll_";
        if ( heartCountMax != 0 )
        {
            // The arrays and the template are set up on the first pass only.
            if ( m_HeartGageObj == null )
            {
                m_HeartGageObj = new GameObject[heartCountMax];
                m_HeartGage = new UISprite[heartCountMax];
                m_HeartTime = new UISprite[heartCountMax];
                if ( !Utility.FindChildNullCheck( go.transform, heartHpAll_Str + "0", out m_HeartGageObj[0] ) )
                {
                    return true;
                }
                if ( !Utility.FindChildNullCheck( go.transform, heartHpAll_Str + "0/Gage", out child ) )
                {
                    return true;
                }
                if ( !Utility.ComponentNullCheck<UISprite>( child, out m_HeartGage[0] ) )
                {
                    return true;
                }
                if ( !Utility.FindChildNullCheck( go.transform, heartHpAll_Str + "0/Time", out child ) )
                {
                    return true;
                }
                if ( !Utility.ComponentNullCheck<UISprite>( child, out m_HeartTime[0] ) )
                {
                    return true;
                }
            }

            for ( int i = 1; i < heartCountMax; i++ )
            {
                m_HeartGageObj[i] = GarbezaUIUtility.CreateGameObject( "HpAll_" + i, heartHpAllObject, m_HeartGageObj[0] );
                if ( !Utility.FindChildNullCheck( go.transform, heartHpAll_Str + i + "/Gage", out child ) )
                {
                    return true;
                }
                if ( !Utility.ComponentNullCheck<UISprite>( child, out m_HeartGage[i] ) )
                {
                    return true;
                }
                if ( !Utility.FindChildNullCheck( go.transform, heartHpAll_Str + i + "/Time", out child ) )
                {
                    return true;
                }
                if ( !Utility.ComponentNullCheck<UISprite>( child, out m_HeartTime[i] ) )
                {
                    return true;
                }
            }
        }
        // ----- ハートHPバーここまで ------

        // ------ エネミーエリアここから ------

        if ( !Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/EnemyHpAll", out GameObject enemyHpAllObject ) )
        {
            return true;
        }
        int enemyCount = currentScene.Get<EnemyManager>().GetEnemyNum();
        // The enemy bar count is fixed at four, matching the four enemies walked by
        // UpdateEnemyHPGuages. Bars past the enemy count start hidden: with two enemies, bars 0
        // and 1 show and bars 2 and 3 are hidden.
        int enemyCountMax = 4;
        string enemyHpAll_str = GameConst.FILE_DEF_PATH + "/EnemyHpAll/HpAll_";
        if ( enemyCount != 0 )
        {
            if ( m_EnemyGageAll == null )
            {
                m_EnemyGageAll = new GameObject[enemyCountMax];
                m_EnemyHpGage = new UISprite[enemyCountMax];
                if ( !Utility.FindChildNullCheck( go.transform, enemyHpAll_str + "0", out m_EnemyGageAll[0] ) )
                {
                    return true;
                }
                if ( !Utility.FindChildNullCheck( go.transform, enemyHpAll_str + "0/Gage", out child ) )
                {
                    return true;
                }
                if ( !Utility.ComponentNullCheck<UISprite>( child, out m_EnemyHpGage[0] ) )
                {
                    return true;
                }
                m_EnemyGageAll[0].SetActive( true );
            }

            for ( int i = 1; i < enemyCountMax; i++ )
            {
                m_EnemyGageAll[i] = GarbezaUIUtility.CreateGameObject( "HpAll_" + i, enemyHpAllObject, m_EnemyGageAll[0] );

                if ( !Utility.FindChildNullCheck( go.transform, enemyHpAll_str + i + "/Gage", out child ) )
                {
                    return true;
                }
                if ( !Utility.ComponentNullCheck<UISprite>( child, out m_EnemyHpGage[i] ) )
                {
                    return true;
                }
                if ( i >= enemyCount )
                {
                    m_EnemyGageAll[i].SetActive( false );
                }
            }
        }
        // ------エネミーエリアここまで ------

        // ------プレーヤーエリアここから ------

        string playerHpAll_str = GameConst.FILE_DEF_PATH + "/PlayerHpAll/HpAll_";
        if ( !Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + "/PlayerHpAll", out GameObject playerHpAllObject ) )
        {
            return true;
        }
        // Four field bars are made. Slots 1 to 3 get the number sprite b_b_num0 plus their 1-based
        // number, while slot 0 keeps the prefab's. Bars of empty slots start hidden.
        int playerCountMax = CHARACTER_MAX;
        if ( m_FieldGageAll == null )
        {
            m_FieldGageAll = new GameObject[playerCountMax];
            m_FieldHpGage = new UISprite[playerCountMax];

            m_PlayerName = new UILabel[playerCountMax];
            m_PlayerNumber = new UISprite[playerCountMax];

            if ( !Utility.FindChildNullCheck( go.transform, playerHpAll_str + "0", out m_FieldGageAll[0] ) )
            {
                return true;
            }

            if ( !Utility.FindChildNullCheck( go.transform, playerHpAll_str + "0/Gage", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_FieldHpGage[0] ) )
            {
                return true;
            }
            if ( !Utility.FindChildNullCheck( go.transform, playerHpAll_str + "0/Name", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UILabel>( child, out m_PlayerName[0] ) )
            {
                return true;
            }
            if ( !Utility.FindChildNullCheck( go.transform, playerHpAll_str + "0/Number", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_PlayerNumber[0] ) )
            {
                return true;
            }
        }

        for ( int i = 1; i < playerCountMax; i++ )
        {
            m_FieldGageAll[i] = GarbezaUIUtility.CreateGameObject( "HpAll_" + i, playerHpAllObject, m_FieldGageAll[0] );
            if ( !Utility.FindChildNullCheck( go.transform, playerHpAll_str + i + "/Gage", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_FieldHpGage[i] ) )
            {
                return true;
            }

            if ( !Utility.FindChildNullCheck( go.transform, playerHpAll_str + i + "/Name", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UILabel>( child, out m_PlayerName[i] ) )
            {
                return true;
            }
            if ( !Utility.FindChildNullCheck( go.transform, playerHpAll_str + i + "/Number", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_PlayerNumber[i] ) )
            {
                return true;
            }
            m_PlayerNumber[i].spriteName = "b_b_num0" + ( i + 1 );

            if ( IsLoopSkipForTutorial( i ) || IsLoopSkipWithEmpty( m_StartPlayerNumMax, i ) )
            {
                m_FieldGageAll[i].SetActive( false );
            }
        }
        // ------プレーヤーエリアここまで ------

        int currentPlayerUiCountMax = CHARACTER_MAX;

        // Only index 0 of the current-player arrays is bound; the single panel is repositioned for
        // whichever player is selected.
        string currentPlayerHpAll_str = GameConst.FILE_DEF_PATH + "/NowPlayerHpAll";
        if ( m_CurrentPlayerStateInfo == null )
        {
            m_CurrentPlayerStateInfo = new GameObject[currentPlayerUiCountMax];
            if ( !Utility.FindChildNullCheck( go.transform, currentPlayerHpAll_str, out m_CurrentPlayerStateInfo[0] ) )
            {
                return true;
            }
        }

        if ( m_CurrentPlayerFieldGageAll == null )
        {
            m_CurrentPlayerFieldGageAll = new GameObject[currentPlayerUiCountMax];
            m_CurrentPlayerFieldHpGage = new UISprite[currentPlayerUiCountMax];
            m_CurrentPlayerNumber = new UISprite[currentPlayerUiCountMax];

            if ( !Utility.FindChildNullCheck( go.transform, currentPlayerHpAll_str + "/HpAll_0", out m_CurrentPlayerFieldGageAll[0] ) )
            {
                return true;
            }
            if ( !Utility.FindChildNullCheck( go.transform, currentPlayerHpAll_str + "/HpAll_0/Gage", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_CurrentPlayerFieldHpGage[0] ) )
            {
                return true;
            }
            if ( !Utility.FindChildNullCheck( go.transform, currentPlayerHpAll_str + "/NumberAll/Number", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_CurrentPlayerNumber[0] ) )
            {
                return true;
            }
        }

        if ( m_CurrentPlayerStatusIconAll == null )
        {
            m_CurrentPlayerStatusIconAll = new GameObject[currentPlayerUiCountMax];
            m_CurrentPlayerDownIcon = new UISprite[currentPlayerUiCountMax];
            m_CurrentPlayerUpIcon = new UISprite[currentPlayerUiCountMax];
            m_CurrentPlayerPoisonIcon = new UISprite[currentPlayerUiCountMax];
            if ( !Utility.FindChildNullCheck( go.transform, currentPlayerHpAll_str + "/StatusIconAll", out m_CurrentPlayerStatusIconAll[0] ) )
            {
                return true;
            }
            if ( !Utility.FindChildNullCheck( go.transform, currentPlayerHpAll_str + "/StatusIconAll/DownIcon", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_CurrentPlayerDownIcon[0] ) )
            {
                return true;
            }
            // The icon tweens are optional; GetStatusIconTween returns null for an icon without
            // one.
            Utility.ComponentNullCheck<TweenPosition>( child, out m_CurrentPlayerDownIconTween[0] );
            if ( !Utility.FindChildNullCheck( go.transform, currentPlayerHpAll_str + "/StatusIconAll/UPIcon", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_CurrentPlayerUpIcon[0] ) )
            {
                return true;
            }
            Utility.ComponentNullCheck<TweenPosition>( child, out m_CurrentPlayerUpIconTween[0] );
            if ( !Utility.FindChildNullCheck( go.transform, currentPlayerHpAll_str + "/StatusIconAll/PosionIcon", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_CurrentPlayerPoisonIcon[0] ) )
            {
                return true;
            }

            // The three prefab X positions become the display places that ShowStatusIcon fills in
            // list order.
            m_CurrentPlayerStatusIconPosition[0] = m_CurrentPlayerDownIcon[0].gameObject.transform.localPosition;
            m_CurrentPlayerStatusIconPosition[1] = m_CurrentPlayerUpIcon[0].gameObject.transform.localPosition;
            m_CurrentPlayerStatusIconPosition[2] = m_CurrentPlayerPoisonIcon[0].gameObject.transform.localPosition;
        }

        if ( m_CurrentPlayerActionIconAll == null )
        {
            m_CurrentPlayerActionIconAll = new GameObject[currentPlayerUiCountMax];
            m_CurrentPlayerActionIcon = new UISprite[currentPlayerUiCountMax];
            m_CurrentPlayerActionBase = new UISprite[currentPlayerUiCountMax];
            if ( !Utility.FindChildNullCheck( go.transform, currentPlayerHpAll_str + "/ActionIconAll", out m_CurrentPlayerActionIconAll[0] ) )
            {
                return true;
            }

            if ( !Utility.FindChildNullCheck( go.transform, currentPlayerHpAll_str + "/ActionIconAll/ActionIcon", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_CurrentPlayerActionIcon[0] ) )
            {
                return true;
            }
            if ( !Utility.FindChildNullCheck( go.transform, currentPlayerHpAll_str + "/ActionIconAll/ActionBace", out child ) )
            {
                return true;
            }
            if ( !Utility.ComponentNullCheck<UISprite>( child, out m_CurrentPlayerActionBase[0] ) )
            {
                return true;
            }
        }

        // The victory and continue parts, the ability cut-in and the checkmate animation are built
        // last. The cut-in needs goAbilityFront from above.
        MakeWinResultParts();

        CreateAbilityCutInParts();

        MakeCheckmateParts();

        // Co-op message list: every MsgSelectBtnNN child whose strategy text is not empty becomes
        // a button, and the rest are hidden. The scene is cast to SceneMultiBattle to read the
        // strategy message ids.
        if ( m_messageWindowTween != null )
        {
            m_messageButtons = new System.Collections.Generic.List<GarbezaUIButton>();
            for ( int i = 0; i < m_messageWindowTween.gameObject.transform.childCount; ++i )
            {
                // {0:00} yields MsgSelectBtn00, MsgSelectBtn01 and so on. SendMeg later reads the
                // number back out of the button name.
                if ( ! Utility.FindChildNullCheckThrough( this.go.transform, GameConst.FILE_DEF_PATH + string.Format("/MsgSelectBtn/MsgSelectBtn{0:00}", i), out GameObject v_messageButton ) )
                {
                    continue;
                }
                if ( ! Utility.ComponentNullCheck<GarbezaUIButton>( v_messageButton, out GarbezaUIButton v_button ) )
                {
                    continue;
                }
                string id = ( (SceneMultiBattle)currentScene ).GetStrategyMessage(i);
                if ( this.SystemText.GetText(id).Length == 0 )
                {
                    v_button.gameObject.SetActive(false);
                    continue;
                }
                v_button.SystemID = id;
                v_button.FinishCallback = SendMeg;
                this.m_messageButtons.Add( v_button );
            }
        }

        UpdateMiniMapHeartDefault();

        // Set only on the path that reaches the end of initialization.
        IsFinishedInitialize = true;

        return true;
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    /// <returns>開始状態（true:終了）</returns>
    protected override bool OnStart()
    {
        // The tutorial battle has no cut-in, so start completes at once.
        if ( Tutorial.isInTutorialBattle )
        {
            return true;
        }

        // Returns false until the cut-in controller is stable, then gives it the abilities
        // collected by CreateAbilityCutInParts.
        if ( !m_AbilityCutInEffectController.IsStable )
        {
            return false;
        }

        m_AbilityCutInEffectController.Initialize( m_AbilityDataList );
        return true;
    }

    /// <summary>
    /// オープンモード中か (read by NicePlayerWindow; nothing sets it)
    /// </summary>
    public static bool IsOpenMode = false;

    /// <summary>
    /// プレーヤー数により飛ばす箇所指定
    /// </summary>
    /// <param name="playerNumMax">プレーヤー数の最大数</param>
    /// <param name="loop">オブジェクト毎のループ数</param>
    public static bool IsLoopSkipWithEmpty( int playerNumMax, int loop )
    {
        // Which of the four slots are empty for a given player count. Two players leave slots 1
        // and 2 empty, and three players leave slot 2 empty. One player is covered by
        // IsLoopSkipForTutorial, and four leave none.
        if ( playerNumMax == 2 )
        {
            if ( loop == 1 || loop == 2 )
            {
                return true;
            }
        }
        if ( playerNumMax == 3 )
        {
            if ( loop == 2 )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// チュートリアルバトル時飛ばす箇所指定
    /// </summary>
    /// <param name="loop">ループ回数</param>
    public bool IsLoopSkipForTutorial( int loop )
    {
        // With one player, every slot after 0 is skipped; with more players, nothing is skipped
        // here.
        if ( m_StartPlayerNumMax == 1 && loop > 0 )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// プレーヤー数により指定のキャラ数を返却
    /// </summary>
    /// <param name="charaNo">飛ばしの無いキャラ数</param>
    /// <returns>指定のキャラ数</returns>
    public int GetChangePlayerNoWithEmpty( int charaNo )
    {
        // Maps a 1-based slot number to a 1-based player number. Slot 4 becomes player 2 with two
        // players and player 3 with three; any other number passes through unchanged.
        if ( m_StartPlayerNumMax == 2 )
        {
            if ( charaNo == 4 )
            {
                return charaNo - 2;
            }
        }
        if ( m_StartPlayerNumMax == 3 )
        {
            if ( charaNo == 4 )
            {
                return charaNo - 1;
            }
        }
        return charaNo;
    }

    /// <summary>
    /// プレーヤー数により指定のループ数を返却
    /// </summary>
    /// <param name="playerNumMax">プレーヤー数の最大数</param>
    /// <param name="loop">オブジェクト毎のループ数</param>
    public static int GetPlayerNoWithEmpty( int playerNumMax, int loop )
    {
        // Maps a 0-based slot to a 0-based player. Slot 3 becomes player 1 with two players and
        // player 2 with three. Empty slots pass through unchanged, so callers skip them first.
        if ( playerNumMax == 2 )
        {
            if ( loop == 3 )
            {
                return loop - 2;
            }
        }
        if ( playerNumMax == 3 )
        {
            if ( loop == 3 )
            {
                return loop - 1;
            }
        }
        return loop;
    }

    /// <summary>
    /// プレーヤー数により指定番号を返却する
    /// </summary>
    public int GetPlayerIndexWithEmpty( int no )
    {
        // Inverse of GetPlayerNoWithEmpty, from a 0-based player to a slot. Player 1 goes to slot
        // 3 with two players, and player 2 goes to slot 3 with three. For example,
        // SetPlayerHpNum(1, …) in a two-player battle updates slot 3's label.
        if ( m_StartPlayerNumMax == 2 )
        {
            if ( no == 1 )
            {
                return no + 2;
            }
        }
        if ( m_StartPlayerNumMax == 3 )
        {
            if ( no == 2 )
            {
                return no + 1;
            }
        }
        return no;
    }

    /// <summary>
    /// 現在操作中の番号のプレーヤーか？
    /// </summary>
    /// <param name="id">プレーヤー番号(0始まり)</param>
    private bool IsCurrentPlayer( int id )
    {
        // The manager's current player number is 1-based, hence id + 1.
        if ( playerManager.GetCurrentPlayerNo() == id + 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// アイコンを縮小する
    /// </summary>
    /// <param name="index">番号</param>
    public void ShrinkPlayerIcon( int index )
    {
        // Records the state so ShowDamage and the per-frame trace and damage updates skip this
        // slot.
        m_PlayerIconShrinkTweenScale[index].PlayForward();
        m_PlayerIconShrinkTweenPosition[index].PlayForward();
        m_playerIconShrinked[index] = true;
    }

    /// <summary>
    /// 縮小されているアイコンをデフォルトに戻す
    /// </summary>
    public void ExpandPlayerIcon( int index )
    {
        m_PlayerIconShrinkTweenScale[index].PlayReverse();
        m_PlayerIconShrinkTweenPosition[index].PlayReverse();
        m_playerIconShrinked[index] = false;
    }

    /// <summary>
    /// 縮小されているアイコンすべてをデフォルトに戻す
    /// </summary>
    public void ExpandAllShrankPlayerIcon()
    {
        for ( int i = 0; i < CHARACTER_MAX; i++ )
        {
            // Only empty slots are expanded, i.e. the ones collapsed during initialization.
            if ( IsLoopSkipForTutorial( i ) || IsLoopSkipWithEmpty( m_StartPlayerNumMax, i ) )
            {
                ExpandPlayerIcon( i );
            }
        }
    }

    /// <summary>
    /// 縮小アイコンを戻す（マルチプレイ時は他プレーヤー分をPhoton経由で戻す）
    /// </summary>
    public void ResetPlayerIcon()
    {
        if ( StaticGameVarbs.IsMultiPlay )
        {
            // In multiplayer the request goes through PhotonManager instead of expanding locally.
            PhotonManager.Instance.ExpandOtherPlayerIcon();
        }
        else
        {
            ExpandAllShrankPlayerIcon();
        }
    }
    #endregion

    /// <summary>
    /// エフェクト移動用パラメータ
    /// </summary>
    public class EffectMovePrm
    {
        /// <summary>
        /// m_obj is the moving UI object and the positions are local to the effect parent. Id is
        /// the effect manager's id, and time runs from 0 to 1 along the curve.
        /// </summary>
        public GameObject m_obj;
        public Vector3 m_startPos;
        public Vector3 m_endPos;
        public int Id;
        public float time;
    }

    /// <summary>
    /// 行動アイコン種別
    /// </summary>
    public enum ActionIconEnum
    {
        /// <summary>
        /// The numeric value is appended to b_icn_act_0 to form the icon sprite name, so Move (3)
        /// gives b_icn_act_03 and ForceMove (6) gives b_icn_act_06.
        /// </summary>
        None = 0,
        Battle,
        Build,
        Move,
        Idle,
        AttackStructure,
        ForceMove,
    }

    /// <summary>
    /// ステータスアイコン種別
    /// </summary>
    public enum StatusIconEnum
    {
        /// <summary>
        /// The order of entries in statusIconList, not these values, decides where each icon is
        /// placed.
        /// </summary>
        Up = 1,
        Down,
        Poison,
    }
}
