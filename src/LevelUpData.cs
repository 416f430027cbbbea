/*
 * Declares plain holders of scene UI references for player and castle level-up popups, the castle
 * rank-up popup, gacha buttons and the gacha wall. They contain no logic: every field starts null,
 * including the auto-properties of the wall holder, so the code that builds a popup must assign
 * each reference before anything reads it.
 */
using UnityEngine;

/// <summary>
/// プレイヤーレベルアップ時のデータ
/// </summary>
public class PlayerLevelUpData
{
	/// <summary>
	/// Nothing here links Obj to the labels, sprites and players below; each reference is assigned
	/// separately by whoever builds the entry.
	/// </summary>
	public GameObject Obj = null;

	public UILabel Name = null;
	public UILabel Level = null;
	public UILabel ResultLevel = null;
	public UILabel Exp = null;

	/// <summary>
	/// The skill-acquired sprite has its own fade and move tweens, kept apart from the level
	/// animation players further down.
	/// </summary>
	public UISprite SkillGet = null;
	public TweenAlpha SkillAnimAlpha = null;
	public TweenPosition SkillAnimPos = null;

	public UISprite ExpGage = null;
	public UISprite Frame = null;

	public UITexture CharaIcon = null;

	public GarbezaSsSpritePlayer LvAnimetion = null;
	public GarbezaSsSpritePlayer SkillAnimetion = null;

	/// <summary>フィニッシュコールバック中か（演出がすべて終わる）</summary>
	public bool IsInFinishCallback = false;
}

/// <summary>
/// 城レベルアップデータ
/// </summary>
public class CastleLevelUpData
{
	/// <summary>ポップアップ一覧のオブジェクト</summary>
	public GameObject Obj = null;
	/// <summary>背景ウインドウモデルオブジェクト</summary>
	public GameObject Obj3D = null;

	/// <summary>城レベル表示用ラベル</summary>
	public UILabel Level = null;
	/// <summary>城レベルアップ後レベル表示用ラベル</summary>
	public UILabel ResultLevel = null;
	/// <summary>城経験値表示用ラベル</summary>
	public UILabel Exp = null;

	/// <summary>城経験値ゲージ</summary>
	public UISprite ExpGage = null;

	/// <summary>レベル演出用アニメーション</summary>
	public GarbezaSsSpritePlayer LvAnimetion = null;
}

/// <summary>
/// 城ランクアップデータ
/// </summary>
public class CastleRankUpData
{
	/// <summary>ポップアップ表示用オブジェクト</summary>
	public GameObject Obj = null;

	/// <summary>ランクポップアップ拡大アニメーション</summary>
	public TweenScale SclRankPopUpTw = null;

	/// <summary>城ランク表示用ラベル</summary>
	public UILabel Rank = null;
	/// <summary>ランクアップ後城ランク表示用ラベル</summary>
	public UILabel ResultRank = null;
	/// <summary>最大スタミナ表示用ラベル</summary>
	public UILabel Stamina = null;
	/// <summary>ランクアップ後スタミナ表示用ラベル</summary>
	public UILabel ResultStamina = null;

	/// <summary>スタミナ増加メッセージラベル</summary>
	public UILabel StaminaMsg = null;
	/// <summary>ランク向上メッセージラベル</summary>
	public UILabel RankMsg = null;
	/// <summary>城封印メッセージラベル</summary>
	public UILabel CastleVarMsg = null;
}

/// <summary>
/// ガチャボタン
/// </summary>
public class GachaBtnObjData
{
	/// <summary>ボタン</summary>
	public GameObject GObject = null;
	/// <summary>ボタンタップ可否</summary>
	public GarbezaUIButton Button = null;
	/// <summary>チケットの枚数</summary>
	public UILabel Price = null;
	/// <summary>ガチャ演出名称</summary>
	public UILabel Label = null;
	/// <summary>チケットのアイコン</summary>
	public UISprite Icon = null;
	/// <summary>枚数管理（一の位）</summary>
	public GameObject OneDigitRoot = null;
	/// <summary>枚数管理（十の位）</summary>
	public GameObject TwoDigitRoot = null;
	/// <summary>枚数管理（百の位）</summary>
	public GameObject ThreeDigitRoot = null;
	/// <summary>
	/// OneDigit is a single sprite, while TwoDigit and ThreeDigit are arrays left null here, so
	/// their length is set by whoever fills them; the three root objects above group each digit
	/// layout.
	/// </summary>
	public UISprite OneDigit = null;
	public UISprite[] TwoDigit = null;
	public UISprite[] ThreeDigit = null;
}

/// <summary>
/// ガチャ壁表示用データ
/// </summary>
public class GachaWallObjData
{
	/// <summary>壁モデル一式</summary>
	public GameObject ParentObj
	{
		// These are auto-properties with no initializer, so ParentObj and every list below start
		// null and must be assigned before any Add or indexing.
		get;
		set;
	}
	/// <summary>残り時間表示ラベル</summary>
	public UILabel LeftTimeLabel
	{
		get;
		set;
	}

	/// <summary>壁画像一覧</summary>
	public System.Collections.Generic.List<UITexture> WallTextureList
	{
		get;
		set;
	}

	/// <summary>読み込み中マークUI一覧</summary>
	public System.Collections.Generic.List<UISprite> LoadIndicatorList
	{
		get;
		set;
	}

	/// <summary>壁面オブジェクト初期回転情報</summary>
	public System.Collections.Generic.List<Vector3> InitEulerAnglesList
	{
		// Nothing here keeps this list's length in step with WallTextureList or LoadIndicatorList,
		// so any code that indexes them together must ensure the lengths match itself.
		get;
		set;
	}

	/// <summary>キャラ進化順リスト</summary>
	public System.Collections.Generic.List<int> EvoIndex
	{
		get;
		set;
	}

	/// <summary>背景キャラモデル</summary>
	public System.Collections.Generic.List<ModelBean> CharaModelList
	{
		// The model, animation, weapon and sub-weapon lists are separate properties, and nothing
		// here pairs their entries by index.
		get;
		set;
	}

	/// <summary>背景キャラアニメーション</summary>
	public System.Collections.Generic.List<CharacterAnimationPlayer> CharaAnimList
	{
		get;
		set;
	}

	/// <summary>背景キャラ持っている武器モデル</summary>
	public System.Collections.Generic.List<GameObject> WeaponModelList
	{
		get;
		set;
	}
	/// <summary>背景キャラ持っている補助武器モデル</summary>
	public System.Collections.Generic.List<GameObject> SubWeaponModelList
	{
		get;
		set;
	}

	/// <summary>背景キャラ影オブジェクト</summary>
	public GameObject ShadowModel
	{
		// A single shadow object, unlike the per-character lists above it.
		get;
		set;
	}
}
