/*
 * Holds game-wide fixed values in a class of only const, static readonly and enum members:
 * selection limits, resource path prefixes, anchor names, sound cue and Wwise state names, grid
 * start and respawn ranges, per-player colours and digit caps. Const members are copied into each
 * caller at compile time, while static readonly members are set once when the type is first
 * initialised, in declaration order. Static readonly fields that read other fields therefore
 * depend on being declared after them. Readonly arrays and the dictionary fix only the reference,
 * so their contents can still change at run time.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameConst
{
	// 素材選択最大数
	public const int SELECT_MATERIAL_MAX = 10;	/**< 素材選択最大数*/
	/// <summary>
	/// The sale selection allows 50, five times the 10 of SELECT_MATERIAL_MAX.
	/// </summary>
	public const int SELECT_SALE_MATERIAL_MAX = 50;	/**< 素材選択最大数*/

	// アイコンサイズ.
	public const string ICON_TYPE_STR = "_icn";
	/// <summary>
	/// Tag strings for the S, M, M2 and L icon sizes, compiled into every place that reads them.
	/// </summary>
	public const string ICON_SIZE_TYPE_S = "_S";
	public const string ICON_SIZE_TYPE_M = "_M";
	public const string ICON_SIZE_TYPE_M2 = "_M2";
	public const string ICON_SIZE_TYPE_L = "_L";

	public const string HEART_MODEL				= "obj2000";
	public const string HEART_MACHINE_MODEL		= "obj2010";
	public const string TREASURE_CHEST_RESULTNAME = "re_006_0";

	// 影を展開するチームバンドル名.
	public const string ShadowModelBundleName = "shadow";

	/// <summary>
	/// FILE_DEF_PATH has no trailing slash while LIGHT_DEF_PATH ends in one, so a caller appending
	/// a child name must add the separator only for the former.
	/// </summary>
	public readonly static string NUMBER_SPRITE_NAME = "b_b_num0";
	public readonly static string PICTUREBOOK_PATH	= "PreIn/PictureBook/icon_blank_p";
	public readonly static string FILE_DEF_PATH		= "AnchorCenter/UIScaler";
	public readonly static string LIGHT_DEF_PATH	= "Light/";
	public const string AGREEMENT_TEXT_FILENAME = "Agreement_TextJson";
	public const string AGREEMENT_TEXTID = "Agree_Text_001";
	public const string POLICY_TEXT_TEXTID = "Policy_Text_001";

	// ジングル名
	public const string JingleNameBattleLose		= "jin_012";
	/// <summary>
	/// The PvP start cue is the normal start cue name with a _pvp suffix.
	/// </summary>
	public const string JingleNameBattleWin			= "jin_007";
	public const string JingleNameBattleStart		= "jin_006";
	public const string JingleNamePvPBattleStart	= "jin_006_pvp";

	/// <summary>
	/// Four members per PvP team, the same number as MAX_PARTY_NUM but kept as a separate const.
	/// </summary>
	public const int PvPNumOfTeamMember = 4;

	// グレード最大値
	public const int MAX_ITEM_GRADE = 100;
	/// <summary>
	/// Characters cap at grade 200, twice the item cap of 100.
	/// </summary>
	public const int MAX_CHARA_GRADE = 200;

	// フレームレート
	public const int FrameRateNormal = 30;
	/// <summary>
	/// Frame rates in frames per second; the fast rate is exactly double the normal one.
	/// </summary>
	public const int FrameRateFast = 60;

	public const int DefaultVolume = 100;

	// 追加範囲
	public const float AdditionalRangeNum = 1f;
	/// <summary>
	/// Unit counts halve with each size step, S 16, M 8, L 4, so S×1 = M×2 = L×4 = 16.
	/// </summary>
	public const int AdditionalRangeUnitNumSSize = 16;
	public const int AdditionalRangeUnitNumMSize = 8;
	public const int AdditionalRangeUnitNumLSize = 4;

	/// <summary>
	/// Resource folder prefixes under 2D/Parts, each ending in a slash so a file name can be
	/// appended directly.
	/// </summary>
	public readonly static string COMMON_RESOURCE_PATH	= "2D/Parts/Common/";
	public readonly static string VIEW_RESOURCE_PATH	= "2D/Parts/ScrollView/";
	public readonly static string MENU_RESOURCE_PATH	= "2D/Parts/ScrollMenu/";
	public readonly static string CATEGORYICON_RESOURCE_PATH	= "2D/Parts/CategoryIcon/" ;
	public readonly static string COMMON_ITEM_PATH		= "2D/Parts/CommonItem/";
	public readonly static string AGREEMENT_RESOURCE_PATH = "2D/Parts/Agreement/";
	public readonly static string GACHA_RESOURCE_PATH	= "2D/Parts/Gacha/";
	public readonly static string RESULT_RESOURCE_PATH	= "2D/Parts/Result/";
	public readonly static string DETAIL_RESOURCE_PATH	= "2D/Parts/Detail/";
	public readonly static string SELECTSTAGE_RESOURCE_PATH = "2D/Parts/SelectStage/";
	/// <summary>
	/// Evaluates to 2D/Parts/SelectStage/QuestMenu/. If this line were moved above
	/// SELECTSTAGE_RESOURCE_PATH, that field would still be null here and the result would be just
	/// QuestMenu/.
	/// </summary>
	public readonly static string SELECTSTAGE_QUESTLIST_RESOURCE_PATH = SELECTSTAGE_RESOURCE_PATH + "QuestMenu/";
	public readonly static string LASTCONFIRMATION_RESOURCE_PATH = "2D/Parts/LastConfirmation/";
	public readonly static string CLASSRANK_RESOURCE_PATH = "2D/Parts/ClassRankIcon/";
	public readonly static string PARTICIPATION_RESOURCE_PATH = "2D/Parts/Participation/";
	public readonly static string FRIEND_RESOURCE_PATH = "2D/Parts/Friend/";
	public readonly static string PVP_RESOURCE_PATH = "2D/Parts/PvP/";
	/// <summary>
	/// The same ordering rule applies: this evaluates to 2D/Parts/PvP/Result/ only while
	/// PVP_RESOURCE_PATH is declared above it.
	/// </summary>
	public readonly static string PVPRESULT_RESOURCE_PATH = PVP_RESOURCE_PATH + "Result/";

	public readonly static string BG_ANCHOR_HOME_ROOT			=  "AnchorHomeBgRoot";
	public readonly static string BG_ANCHOR_HOME				=  "AnchorHomeBg";
	public readonly static string BG_ANCHOR_STATUS				=  "AnchorStatusBg";
	public readonly static string BG_ANCHOR_RESULT				=  "AnchorResultBg";

	public readonly static string ANCHOR_ITEMLIST				=  "AnchorItemList";
	public readonly static string ANCHOR_ITEMLIST_FRONT			=  "AnchorItemListFront";

	public readonly static string LIGHT_ANCHOR_HOME				=  "AnchorLight";

	// はい、いいえボタンアトラス名
	public readonly static string YES_BTN_NAME					= "button_pnk";
	public readonly static string NO_BTN_NAME					= "button_gry";

	// 昼と夜
	public readonly static string[] HOME_DAYANDNIGHT_NAME		= {"Noon", "Noon", "Night"};
	public const string BgmTitle						= "bgm_001";
	public const string BgmHome							= "bgm_004";
	public const string BgmResult						= "bgm_020";
	public const string BgmStartup						= "bgm_023";

	//アイコンフレーム色ディフォルトカラー
	public readonly static Color[] ICON_FRAME_COLOR				= { new Color32(77, 153, 200, 255), new Color32(74, 171, 37, 255), new Color32(220, 78, 200, 255) };
	//アイコンBG色ディフォルトカラー
	public readonly static Color[] ICON_BG_COLOR				= { new Color32(105, 124, 154, 255), new Color32(98, 162, 104, 255), new Color32(162, 98, 156, 255), new Color32(219, 128, 71, 255), new Color32(73, 144, 179, 255), new Color32(217, 161, 0, 255) };

	/// <summary>
	/// Four party slots, up to four co-op players, two PvP players and a default selection limit of
	/// three.
	/// </summary>
	public readonly static int MAX_PARTY_NUM					= 4;
	public readonly static int PLAYER_MULTI_COOP_MAX			= 4;
	public readonly static int PLAYER_MULTI_PVP_MAX				= 2;
	public readonly static int DEF_SELECT_MAX					= 3;

	/// <summary>
	/// The enum declares co-op first, unlike the dictionary's insertion order, which has no effect
	/// on keyed lookup.
	/// </summary>
	public enum SELECT_CHARA_MAX_TYPE
	{
		DEF_MULTICOOP_SELECT_MAX,

		DEF_NORMAL_SELECT_MAX,
		DEF_HARD_SELECT_MAX,
		DEF_EXTREME_SELECT_MAX,

		DEF_MULTIPVP_SELECT_MAX,
	}

	/// <summary>
	/// All five members have an entry (normal 1, hard 2, extreme 3, co-op 2, PvP 3), so the indexer
	/// never throws for a declared member. A member added without an entry would throw
	/// KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<SELECT_CHARA_MAX_TYPE, int> SELECT_CHARA_LIST_MAX = new Dictionary<SELECT_CHARA_MAX_TYPE, int>
	{
		{ SELECT_CHARA_MAX_TYPE.DEF_NORMAL_SELECT_MAX,		1 },
		{ SELECT_CHARA_MAX_TYPE.DEF_HARD_SELECT_MAX,		2 },
		{ SELECT_CHARA_MAX_TYPE.DEF_EXTREME_SELECT_MAX,		3 },
		{ SELECT_CHARA_MAX_TYPE.DEF_MULTICOOP_SELECT_MAX,	2 },
		{ SELECT_CHARA_MAX_TYPE.DEF_MULTIPVP_SELECT_MAX,	3 },
	};
	//p1スタートグリット
	public static readonly Point P1_START_GRID	= new Point(2, 5);
	/// <summary>
	/// The start cells share column 2 and take consecutive rows 5 to 8 for P1 to P4.
	/// </summary>
	public static readonly Point P2_START_GRID	= new Point(2, 6);
	public static readonly Point P3_START_GRID	= new Point(2, 7);
	public static readonly Point P4_START_GRID	= new Point(2, 8);

	// 土台の初期位置（UIの影響で本来の原点からずれている為微調整）
	public readonly static Vector3 STAGE_POSITION = new Vector3( 13f, -15f, -6f);
	/// <summary>
	/// Being static readonly rather than const, this flag still lets the compiler build code that
	/// tests it either way.
	/// </summary>
	public static readonly bool IS_ENABLE_SEARCH_TABLE = true;
	//コンティニューで消費するハート
	public static readonly int REVIVE_HEART_NUM	= 50;

	// マップや選択キャラクター画面Walkのカメラに使用するライト角度
	public static readonly Vector3 ROTATE_EULER 		= new Vector3(50f, 0f, 0f);
	/// <summary>
	/// Euler angles in degrees for the main and sub lights, alongside ROTATE_EULER.
	/// </summary>
	public static readonly Vector3 MAIN_LGIHT_EULER		= new Vector3(60f, -110f, 95f);
	public static readonly Vector3 SUB_LIGHT_EULER		= new Vector3(-70f, 95f, -85f);

	//敵を操作するツール起動するか
	public static readonly bool DEBUG_OPERATE_ENEMY		= false;

	//プレイヤーリスポーン地点X
	public static readonly int	PLAYER_REVIVE_X_FM	= 2;
	/// <summary>
	/// The player respawn column runs from 2 to 3 and the row from 2 to 9; whether a _TO bound is
	/// inclusive is decided by the code reading it.
	/// </summary>
	public static readonly int	PLAYER_REVIVE_X_TO	= 3;
	//プレイヤーリスポーン地点Y
	public static readonly int	PLAYER_REVIVE_Y_FM	= 2;
	public static readonly int	PLAYER_REVIVE_Y_TO	= 9;
	//エネミーのリスポーン地点X
	public static readonly int	ENEMY_REVIVE_X_FM	= 22;
	/// <summary>
	/// Enemy respawn columns 22 to 23 sit twenty columns to the right of the player's 2 to 3.
	/// </summary>
	public static readonly int	ENEMY_REVIVE_X_TO	= 23;
	//エネミーのリスポーン地点Y
	public static readonly int	ENEMY_REVIVE_Y_FM	= PLAYER_REVIVE_Y_FM;
	public static readonly int	ENEMY_REVIVE_Y_TO	= PLAYER_REVIVE_Y_TO;

	/// <summary>
	/// Color32 bytes become Color floats divided by 255, so 156 becomes about 0.612 and 255 becomes
	/// 1.
	/// </summary>
	public static readonly Color PLAYER_COLOR	= new Color32(  0, 255, 255, 255);
	public static readonly Color ENEMY_COLOR	= new Color32(255,  0, 156, 255);
	public static readonly Color NONE_COLOR		= new Color32( 92, 92, 92,  255);
	// プレイヤシルエット
	public static readonly Color P1_SILHOUETTE_COLOR			= new Color32( 76,  34,  41, 255);
	/// <summary>
	/// Each per-player set (silhouette, rim, UI, UI back and minimap) has four opaque entries, P1
	/// to P4.
	/// </summary>
	public static readonly Color P2_SILHOUETTE_COLOR			= new Color32( 12,  46,  74, 255);
	public static readonly Color P3_SILHOUETTE_COLOR			= new Color32(101,  98,  29, 255);
	public static readonly Color P4_SILHOUETTE_COLOR			= new Color32( 10,  55,  13, 255);

	// エネミーシルエット
	public static readonly Color E_SILHOUETTE_COLOR			= new Color32( 47,  52,  66, 255);

	// プレイヤリム光
	public static readonly Color P1_RIM_COLOR			= new Color32(143,  63, 137, 255);
	public static readonly Color P2_RIM_COLOR			= new Color32( 20, 112, 190, 255);
	public static readonly Color P3_RIM_COLOR			= new Color32(255, 243,   0, 255);
	public static readonly Color P4_RIM_COLOR			= new Color32(166,  72, 255, 255);

	// プレイヤUIカラー
	public static readonly Color P1_UI_COLOR			= new Color32(255,  101, 44, 255);
	public static readonly Color P2_UI_COLOR			= new Color32( 85,  161, 255, 255);
	public static readonly Color P3_UI_COLOR			= new Color32(255,  228, 0, 255);
	public static readonly Color P4_UI_COLOR			= new Color32(228,  120, 255, 255);
	// プレイヤUIバックカラー
	public static readonly Color P1_UI_BACK_COLOR		= new Color32(255, 143, 134, 255);
	public static readonly Color P2_UI_BACK_COLOR		= new Color32(134, 242, 255, 255);
	public static readonly Color P3_UI_BACK_COLOR		= new Color32(255, 239, 0, 255);
	public static readonly Color P4_UI_BACK_COLOR		= new Color32(223, 162, 255, 255);

	// プレイヤUIミニマップカラー
	public static readonly Color P1_UI_MINIMAP_COLOR	= new Color32(255,  0,   0, 255);
	public static readonly Color P2_UI_MINIMAP_COLOR	= new Color32(  0, 174, 232, 255);
	public static readonly Color P3_UI_MINIMAP_COLOR	= new Color32(255, 168,   0, 255);
	public static readonly Color P4_UI_MINIMAP_COLOR	= new Color32( 28, 172,   0, 255);


	/// <summary>
	/// レベルアップカラー
	/// </summary>
	public static readonly Color LEVEL_UP_COLOR		= Color.yellow;

	/// <summary>
	/// 最大カラー最大
	/// </summary>
	public static readonly Color LEVEL_MAX_COLOR		= new Color32(255, 255, 0, 255);

	/// <summary>
	/// パラメータアップ時の文字色
	/// </summary>
	public static readonly Color STATUS_UP_COLOR		= new Color32(0, 255, 255, 255);

	/// <summary>
	/// 特効、不特効表示時に利用される色
	/// </summary>
	public static readonly Color STATUS_DOWN_COLOR		= new Color32(255, 0, 0, 255);

	/// <summary>
	/// 攻撃力が強化された場合の文字色（緑）
	/// </summary>
	public static readonly Color ENHANCEMENT_BONUS_COLOR = new Color32(0, 255, 0, 255);

	/// <summary>
	/// 最大の数値に達していないときにオーバー分を表示する時の文字色
	/// </summary>
	public static readonly Color NUM_OVER_COLOR = Color.red;

	/// <summary>
	/// スタミナ増減時の文字色
	/// </summary>
	public static readonly Color STAMINA_UP_COLOR = Color.red ;

	/// <summary>
	/// スタミナ最大時の文字色
	/// </summary>
	public static readonly Color STAMINA_MAX_COLOR = new Color(200f / 255f, 235f / 255f, 0f);

	/// <summary>
	/// 進化素材の枠色
	/// </summary>
	public static readonly Color EVO_ITEM_FRAME_COPPER = new Color32(209, 132, 116, 255);
	/// <summary>
	/// Silver is plain opaque white, between copper and gold.
	/// </summary>
	public static readonly Color EVO_ITEM_FRAME_SILVER = new Color32(255, 255, 255, 255);
	public static readonly Color EVO_ITEM_FRAME_GOLD = new Color32(255, 207, 73, 255);

	/// <summary>
	/// ガチャ予定ステータスのカラー
	/// </summary>
	public static readonly Color GACHA_STATUS_PRM_DEF = Color.white ;
	/// <summary>
	/// The three-argument Color constructor sets alpha to 1, so this is opaque pure yellow, beside
	/// the white default.
	/// </summary>
	public static readonly Color GACHA_STATUS_PRM = new Color(1f, 1f, 0f) ;

	// ************************新素材取得時に表示する高レアリティの判定
	public static readonly int MATERIAL_ITEM_HIGHRARITY = 4;	// 以上なら高レアリティ

	/// <summary>
	/// ゲーム開始時のレベルでチュートリアルを行う時、そのレベルのMaterialIDから判定。
	/// ※一応IDが被らないように十万番台の数種を予約
	/// </summary>
	public static readonly int BattleTutorial1 = 100000;
	/// <summary>
	/// The tutorial IDs run consecutively from 100000 to 100003.
	/// </summary>
	public static readonly int BattleTutorial2 = 100001;
	public static readonly int BattleTutorial3 = 100002;
	public static readonly int BattleTutorial4 = 100003;

	/// <summary>
	/// Small, Middle and Laege take the values 0, 1 and 2. NumOfUnitSize lands on 3, the count of
	/// real sizes, only while new sizes are added before it.
	/// </summary>
	public enum UnitSize
	{
		Small,
		Middle,
		Laege,
		NumOfUnitSize,
	}

	/// <summary>
	/// Each cap is the largest number with that many digits, for example 9999 for four, so a value
	/// clamped to it never needs an extra digit.
	/// </summary>
	public const int STATUS_DIGIT_6	= 999999;	// 桁区切り
	public const int STATUS_DIGIT_5	= 99999;	// 桁区切り
	public const int STATUS_DIGIT_4	= 9999;		// 桁区切り
	public const int STATUS_DIGIT_3	= 999;		// 桁区切り
	public const int STATUS_DIGIT_2	= 99;		// 下二桁
	// 強化ボーナス時
	public const float STATUS_DIGIT_BONUS	= 99.99f;	// 強化ボーナス時は下二桁

	//引き継ぎコードに使う定数
	public const int kDeviceTransferCode_LENGTH = 64;
	/// <summary>
	/// A length of 64 applies to both transfer and campaign codes, and 4 to PASS_LENGTH.
	/// </summary>
	public const int kCampaignCode_LENGTH = 64;
	public const int PASS_LENGTH = 4;

	public const float StartCameraViewSize = 4.8f; // ホーム・ステータスのメイン数値

	#region BGMを呼び出す際の名前、Class等(主にロード前に呼ばれる可能性のあるとこで使用)

	/// <summary>
	/// ホーム画面に呼び出すBGM
	/// </summary>
	public const string WwiseStateGroupMenu = "menu";
	/// <summary>
	/// These group names and the state names below must match the Wwise project exactly for a state
	/// change to take effect.
	/// </summary>
	public const string WwiseStateGroupTime = "time";
	public const string WwiseStateGroupHistory = "history";

	/// <summary>
	/// States of the menu group.
	/// </summary>
	public const string WwiseStateMenuHome = "home";
	public const string WwiseStateMenuQuest = "quest";
	public const string WwiseStateMenuCustomize = "customize";
	public const string WwiseStateMenuSally = "sally";

	/// <summary>
	/// States of the time group.
	/// </summary>
	public const string WwiseStateTimeDay = "day";
	public const string WwiseStateTimeMorning = "morning";
	public const string WwiseStateTimeNight = "night";

	/// <summary>
	/// States of the history group.
	/// </summary>
	public const string WwiseStateHistoryFuture = "future";
	public const string WwiseStateHistoryPast = "past";
	public const string WwiseStateHistoryPresent = "present";

	#endregion
}
