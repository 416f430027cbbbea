/*
 * Creates on-screen damage icons for the castle (index 0) and for players (index 1 and up), stores
 * them by index, and lays them out vertically in every LateUpdate so that icons on the same side
 * do not overlap. For each icon, layout builds an IconRange from its vertical position and
 * extents, clamped between topEnd and lowerEnd. It splits these into left and right lists by side
 * and keeps merging overlapping ranges until none cross. Each remaining range then stacks its
 * icons top to bottom. Start must run first, because it creates the icon dictionary and range
 * lists that AddIcon and LateUpdate use. Taps are forwarded to the battle screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// 被ダメージアイコンマネージャー。
/// </summary>
public class BattleDamageIconManager :MonoBehaviour
{
	/// アイコンプレファブのパス。
	private const string PrefabPath = "2D/Parts/Common/BattleSummnerIconAll";
	/// プレファブ内部拡大オブジェクト名。
	private const string ScalerPath = "AnchorCenter/ScalerPath";
	
	/// 女
	private const string CharacterF001Image = "image_009"; // 現代
	private const string CharacterF002Image = "image_010"; // 過去
	private const string CharacterF003Image = "image_011"; // 未来
	/// 男
	private const string CharacterM001Image = "image_012"; // 現代
	private const string CharacterM002Image = "image_013"; // 過去
	private const string CharacterM003Image = "image_014"; // 未来
	private const string CastleImage = "image_017";
	/// アイコン番号 (index 0 is the castle, players are numbered from 1)
	public static class Type
	{
		/// <summary>
		/// The castle is always registered under index 0. Status icons, tap guides, frames and
		/// screen damage slots skip this index.
		/// </summary>
		public const int Castle = 0;
	}
	/// プレイヤー番号
	private const string FirstImage = "b_b_num01";
	private const string SecondImage = "b_b_num02";
	private const string ThirdImage = "b_b_num03";
	private const string FourthImage = "b_b_num04";

	/// <summary>
	/// A vertical interval with top above bottom; width is top minus bottom and stays positive
	/// while that order holds.
	/// </summary>
	private TimeManager m_timeManager; struct Range
	{
		private float m_top;
		private float m_bottom;

		public Range ( float a_top, float a_bottom )
		{
			m_top = a_top;
			m_bottom = a_bottom;
		}

		public float top { get { return m_top; } set { m_top = value; } }
		public float bottom { get { return m_bottom; } set { m_bottom = value; } }
		public float width { get { return this.top - this.bottom; } }

		public void Set ( float a_top, float a_bottom )
		{
			m_top = a_top;
			m_bottom = a_bottom;
		}

		/// <summary>
		/// Moves the interval inside [a_min, a_max] without changing its width. Example: top 250,
		/// bottom 150, max 220, min -120 becomes top 220, bottom 120. An interval wider than the
		/// bounds, such as width 400 against 340, is centred instead and overhangs both ends by 30.
		/// </summary>
		public void Clamp ( float a_max, float a_min )
		{
			if ( a_max - a_min < m_top - m_bottom )// 範囲が上下限の幅より大きいとき、
			{
				float offset = ( ( m_top - m_bottom ) - a_max + a_min ) / 2f; // はみ出し分を上下に均等に振り分け

				m_bottom = a_min - offset;
				m_top = a_max + offset;
			}
			else if ( a_max < m_top )
			{
				m_bottom -= m_top - a_max;
				m_top = a_max;
			}
			else if ( a_min > m_bottom )
			{
				// The interval lies below a_min, so it is shifted up by the gap.
				m_top -= m_bottom - a_min;
				m_bottom = a_min;
			}
		}

		/// <summary>
		/// True when the intervals overlap or only touch; equal edges count as crossing because the
		/// comparisons are strict.
		/// </summary>
		public bool IsCross ( Range a_range )
		{
			return !( this.top < a_range.bottom || this.bottom > a_range.top );
		}
	}

	/// <summary>
	/// A block of one or more icons stacked without overlap. m_range is the union of the members'
	/// clamped spans, m_total is the sum of their heights, and m_realRange is a span m_total tall,
	/// centred on m_range and clamped to the screen.
	/// </summary>
	private class IconRange
	{
		private List<BattleDamageIconController> m_list;
		private Range m_range;
		private Range m_realRange;
		private float m_total;

		/// <summary>
		/// Initializes a new instance of the <see cref="IconRange"/> class.
		/// 初期化
		/// </summary>
		public IconRange ( BattleDamageIconController a_icon )
		{
			m_list = new List<BattleDamageIconController> ();
			// 範囲初期化。
			m_range = new Range ( 0, 0 );
			m_realRange = new Range ( 0, 0 );

			Initialize ( a_icon );
		}

		public float top { get { return m_realRange.top; } }
		public float bottom { get { return m_realRange.bottom; } }
		public bool isEmpty { get { return m_list.Count <= 0; } }

		public void Clear ()
		{
			m_list.Clear ();
		}

		/// <summary>
		/// Resets the block to hold only this icon; UpdateIconPosition calls it every frame so that
		/// merges from the previous frame do not persist.
		/// </summary>
		public void Initialize ( BattleDamageIconController a_icon )
		{
			m_list.Clear ();
			m_list.Add ( a_icon );

			Range range = new Range (
			a_icon.verticalOriginalPosition + a_icon.Top,
			a_icon.verticalOriginalPosition + a_icon.Bottom );
			range.Clamp ( BattleDamageIconManager.topEnd, BattleDamageIconManager.lowerEnd );

			m_range.Set ( range.top, range.bottom );
			// Clamp keeps the width, so m_total is the icon's full height even when its span was
			// shifted.
			m_total = range.width;

			UpdateRealRange ();
		}

		/// <summary>
		/// Grows m_range equally upward and downward until it is m_total tall. Example: two 40-tall
		/// icons spanning 100..60 and 90..50 give m_range 100..50 (width 50) and total 80, so
		/// offset is 15 and the real range is 115..35 before clamping.
		/// </summary>
		private void UpdateRealRange ()
		{
			float offset = ( m_total - m_range.width ) / 2;

			m_realRange.Set ( m_range.top + offset, m_range.bottom - offset );
			m_realRange.Clamp ( BattleDamageIconManager.topEnd, BattleDamageIconManager.lowerEnd );
		}

		/// <summary>
		/// Absorbs a_range when the two real ranges cross, and returns true so that the caller
		/// repeats its pass. Returns false when this block is empty, when both are the same object,
		/// or when there is no overlap. It does not check whether a_range is empty; UpdateIconSide
		/// skips empty ranges before calling.
		/// </summary>
		public bool MergeRange ( IconRange a_range )
		{
			if ( this.isEmpty )
			{
				return false;
			}

			if ( object.Equals ( this, a_range ) )
			{
				return false;
			}

			if ( !m_realRange.IsCross ( a_range.m_realRange ) )
			{
				return false;
			}

			if ( m_range.top < a_range.m_range.top )
			{
				m_range.top = a_range.m_range.top;
			}

			if ( m_range.bottom > a_range.m_range.bottom )
			{
				m_range.bottom = a_range.m_range.bottom;
			}

			m_total += a_range.m_total;

			m_list.AddRange ( a_range.m_list );

			UpdateRealRange ();

			// Only the icon list is emptied, which makes isEmpty true, so later passes and
			// UpdatePosition skip this range.
			a_range.Clear ();

			return true;
		}

		/// <summary>
		/// Sorts the icons by descending original position, then moves a cursor down from the real
		/// top. Each icon is placed so that its Top edge sits on the cursor, and the cursor then
		/// moves to that icon's Bottom edge, so consecutive icons touch without overlapping.
		/// </summary>
		public void UpdatePosition ()
		{
			if ( this.isEmpty )
			{
				return;
			}

			// 被ダメージアイコン並び順ソート処理
			m_list.Sort ( Sort );

			float top = this.top;

			foreach ( var icon in m_list )
			{
				top -= icon.Top;
				icon.UpdatePosition ( top );
				top += icon.Bottom;
			}
		}

		/// <summary>
		/// 被ダメージアイコン並び順ソート処理メソッド。
		/// </summary>
		public static int Sort ( BattleDamageIconController a, BattleDamageIconController b )
		{
			// 0,-1,1で非等価判定
			return ( int ) Mathf.Sign (
			b.verticalOriginalPosition - a.verticalOriginalPosition );
		}
	}

	/// <summary>
	/// TimeManagerインスタンス取得
	/// </summary>
	private TimeManager timeManager
	{
		// Fetched lazily and cached; lookup is retried on each access while it is still null.
		get
		{
			if ( m_timeManager == null )
			{
				m_timeManager = Toolbox.Get<TimeManager> ();
			}
			return m_timeManager;
		}
	}

	private BaseSceneBattle m_sceneBattle;
	/// <summary>
	/// BaseSceneBattleインスタンス取得
	/// </summary>
	private BaseSceneBattle sceneBattle
	{
		get
		{
			if ( m_sceneBattle == null )
			{
				// Null when the current scene is not a BaseSceneBattle; the cast is retried on
				// each access while it is null.
				m_sceneBattle = Toolbox.Get<SceneManager> ().CurrentScene as BaseSceneBattle;
			}
			return m_sceneBattle;
		}
	}

	private ScreenBattle m_screenBattle;
	/// <summary>
	/// ScreenBattleインスタンス取得
	/// </summary>
	private ScreenBattle screenBattle
	{
		get
		{
			if ( m_screenBattle == null )
			{
				m_screenBattle = Toolbox.Get<GarbezaScreenManager> ().CurrentScreen as ScreenBattle;
			}
			return m_screenBattle;
		}
	}

	private CameraManager m_cameraManager;
	/// <summary>
	/// CameraManagerインスタンス取得
	/// </summary>
	private CameraManager cameraManager
	{
		get
		{
			if ( sceneBattle == null )
			{
				return null;
			}

			if ( m_cameraManager == null )
			{
				// Reads the field directly, which the sceneBattle getter above has just filled.
				m_cameraManager = m_sceneBattle.Get<CameraManager> ();
			}
			return m_cameraManager;
		}
	}

	private BattlePauseManager m_pauseManager;
	/// <summary>
	/// BattlePauseManagerインスタンス取得
	/// </summary>
	private BattlePauseManager pauseManager
	{
		get
		{
			if ( sceneBattle == null )
			{
				return null;
			}

			if ( m_pauseManager == null )
			{
				m_pauseManager = sceneBattle.Get<BattlePauseManager> ();
			}
			return m_pauseManager;

		}
	}

	// Own.
	private Dictionary<int, BattleDamageIconController> m_icons;

	// Range
	private Dictionary<int, IconRange> m_iconRangeList;
	/// <summary>
	/// Rebuilt every frame in UpdateIconPosition from the icons whose side is Left or Right.
	/// </summary>
	private List<IconRange> m_leftIcons;
	private List<IconRange> m_rightIcons;

	// Property.
	public float deltaTime { get { return timeManager==null ? 0 : timeManager.Dt(); } }
	public static float leftEnd { get { return -535f; } }
	public static float rightEnd { get { return  535f; } }
	/// <summary>
	/// topEnd and lowerEnd are the vertical bounds that Range.Clamp receives during layout.
	/// </summary>
	public static float topEnd { get { return  220f; } }
	public static float lowerEnd { get { return -120f; } }
	public static float leftJudgment { get { return -200f; } }
	public static float rightJudgment { get { return 200f; } }
	public Transform baseTransform {
		get
		{
			if ( screenBattle == null )
			{
				return null;
			}
			return screenBattle.battleDamageIconBase;
		}
	}
	/// <summary>ポーズ状態取得</summary>
	public bool isPaused
	{
		get
		{
			if ( pauseManager == null )
			{
				return false;
			}
			return pauseManager.IsPaused;
		}
	}

	/// <summary>
	/// Starts true, and is read and written only through IsHideSceneState and SetHideSceneState.
	/// </summary>
	private bool m_isHidden = true;

	/// <summary>
	/// UnityEngineMethod:被ダメージアイコンマネージャを初期化。
	/// </summary>
	private void Start ()
	{
		// シーンに自身を登録。
		Toolbox.Get<SceneManager> ().CurrentScene.Set ( this );
		// 初期化。
		m_icons = new Dictionary<int, BattleDamageIconController> ();
		// Creates the range lists that LateUpdate clears and fills, so they exist before the first
		// layout pass.
		InitializeIconPosition ();
	}

	/// <summary>
	/// Layout runs first, then screen damage displays are hidden for icons that report no damage.
	/// </summary>
	private void LateUpdate ()
	{
		UpdateIconPosition ();
		UpdateIconDamage ();
	}

	/// <summary>
	/// 被ダメージアイコンを全部削除。
	/// </summary>
	public void ClearManager ()
	{
		// Destroys every icon object and also clears the range tables, so no IconRange keyed by a
		// removed index survives.
		foreach ( var item in m_icons )
		{
			UnityEngine.Object.Destroy ( item.Value.gameObject );
		}
		m_icons.Clear ();
		ClearIconPosition ();
	}

	/// <summary>
	/// キャラクターを登録。
	/// </summary>
	/// <param name="a_iconName">キャラクターのアイコン名</param>
	/// <param name="a_index">プレイヤー番号</param>
	public bool AddCharacter ( PlayerController a_player, string a_iconName, int a_index, int a_iconIndex )
	{
		// The pattern is unanchored, so it can match anywhere in the name. Group 1 is "f" for
		// female and anything else for male; group 2 is "001" for present, "002" for past, and
		// anything else for future. Example: "cha_f_002_icn" gives Female and Past.
		Match match = Regex.Match ( a_iconName, "cha_(.)_(...)_icn" );
		if ( !match.Success )
		{
			return false;
		}

		AgeType age = ( AgeType ) ( ( match.Groups [ 2 ].Value == "001" ) ? AgeType.Present :
		( match.Groups [ 2 ].Value == "002" ) ? AgeType.Past : AgeType.Future );
		GenderType gender = ( GenderType ) ( ( match.Groups [ 1 ].Value == "f" ) ? GenderType.Female : GenderType.Male );

		return AddCharacter ( a_player, age, gender, a_index, a_iconIndex );
	}

	/// <summary>
	/// キャラクターを登録。
	/// </summary>
	/// <param name="a_age">時代</param>
	/// <param name="a_gender">性別</param>
	/// <param name="a_index">プレイヤー番号</param>
	public bool AddCharacter ( PlayerController a_player, AgeType a_age, GenderType a_gender, int a_index, int a_iconIndex )
	{
		// Index 0 is rejected because the castle uses it.
		if ( a_index <= 0 )
		{
			return false;
		}

		// 追加
		var icon = AddIcon ( a_player, a_index );
		if ( icon == null )
		{
			return false;
		}

		// アイコン設定
		icon.SetTarget ( a_player, GetIconName ( a_age, a_gender ), ( a_parts ) => { TapAction ( a_index ); }, GetNumberName ( a_iconIndex ) );
		icon.name = "Player" + a_index;

		return true;
	}

	/// <summary>
	/// 城を登録。
	/// </summary>
	public bool AddCastle ( CastleController a_castle )
	{
		// 追加
		var icon = AddIcon ( a_castle, 0 );
		if ( icon == null )
		{
			return false;
		}

		// アイコン設定
		icon.SetTarget ( a_castle, CastleImage, ( a_parts ) => { TapAction ( 0 ); }, null );
		icon.name = "Castle";

		return true;
	}

	/// <summary>
	/// アイコンを登録とコールバック登録
	/// </summary>
	BattleDamageIconController AddIcon ( BaseController a_target, int a_index )
	{
		// m_icons is null until Start runs, so registration before then returns null.
		if ( m_icons == null )
		{
			return null;
		}

		// 同じ番号がある場合はそれを返す。
		if ( m_icons.ContainsKey ( a_index ) )
		{
			return m_icons [ a_index ];
		}

		// プレファブロード。
		var prefab = Resources.Load<GameObject> ( PrefabPath );
		if ( prefab == null )
		{
			return null;
		}

		// アイコンのオブジェクト生成
		GameObject obj = GameObject.Instantiate<GameObject> ( prefab );
		// The controller is attached at runtime to the fresh instance and given a reference back
		// to this manager.
		BattleDamageIconController icon = obj.AddComponent<BattleDamageIconController> ();

		// 登録
		m_icons.Add ( a_index, icon );
		icon.manager = this;

		return icon;
	}

	private string GetIconName ( AgeType a_age, GenderType a_gender )
	{
		switch ( a_gender )
		{
			// 女
			case GenderType.Female:
				switch ( a_age )
				{
					case AgeType.Present: return CharacterF001Image;
					case AgeType.Past: return CharacterF002Image;
					case AgeType.Future: return CharacterF003Image;
				}
				break;
			// 男
			case GenderType.Male:
				switch ( a_age )
				{
					case AgeType.Present: return CharacterM001Image;
					case AgeType.Past: return CharacterM002Image;
					case AgeType.Future: return CharacterM003Image;
				}
				break;
		}
		// Reached when the gender and age do not match any of the listed combinations.
		return null;
	}

	private string GetNumberName ( int a_index )
	{
		switch ( a_index )
		{
			case 1: return FirstImage;
			case 2: return SecondImage;
			case 3: return ThirdImage;
			case 4: return FourthImage;
		}
		return null;
	}

	/// <summary>
	/// Screen coordinates of the target, or the zero vector when no camera manager is reachable.
	/// </summary>
	public Vector3 GetTargetPosition ( Transform a_target )
	{
		if ( cameraManager == null )
		{
			return Vector3.zero;
		}

		// スクリーン座標を計算
		return cameraManager.WorldToScreen ( a_target.position );
	}

	/// <summary>
	/// 被ダメージアイコン表示。
	/// </summary>
	public void ShowIcon ( int a_index )
	{
		if ( m_icons == null )
		{
			return;
		}
		// 登録済みの番号のみ表示。
		if ( !m_icons.ContainsKey ( a_index ) )
		{
			return;
		}

		// 表示。
		m_icons [ a_index ].Show ();
	}

	/// <summary>
	/// 被ダメージアイコンと数値表示。
	/// </summary>
	public void ShowIconWithDamage ( int a_index )
	{
		if ( m_icons == null )
		{
			return;
		}
		// 登録済みの番号のみ表示。
		if ( !m_icons.ContainsKey ( a_index ) )
		{
			return;
		}

		// 表示。
		m_icons [ a_index ].ShowDamage ();
		// The castle has no screen damage slot; player n uses slot n - 1, so player 1 maps to slot
		// 0.
		if ( a_index == 0 )
		{
			return;
		}
		screenBattle.ShowDamage ( a_index - 1 );
	}

	/// <summary>
	/// 被ダメージアイコンにステータスアイコンを設定。
	/// </summary>
	public void SetStatusIcon ( int a_index, string a_iconName )
	{
		if ( m_icons == null )
		{
			return;
		}
		if ( !m_icons.ContainsKey ( a_index ) )
		{
			return;
		}
		if ( a_index == 0 )
		{
			return;
		}

		m_icons [ a_index ].SetStatusIcon ( a_iconName );
	}

	/// <summary>
	/// ステータスアイコン非表示
	/// </summary>
	public void HideStatusIcon ( int a_index )
	{
		if ( m_icons == null )
		{
			return;
		}
		if ( !m_icons.ContainsKey ( a_index ) )
		{
			return;
		}
		if ( a_index == 0 )
		{
			return;
		}

		m_icons [ a_index ].HideStatusIcon ();
	}

	/// <summary>
	/// 被ダメージアイコンタップ時の挙動
	/// </summary>
	/// <param name="a_index">Index.被ダメージアイコンインデックス</param>
	private void TapAction ( int a_index )
	{
		// A castle tap plays the sound effect and focuses the player's castle; any other tap makes
		// that player current.
		if ( a_index == 0 )
		{
			if ( sceneBattle == null )
			{
				return;
			}
			Toolbox.Get<SoundManager> ().PlaySe ( "Play_se_0003", null );
			screenBattle.FocusPlayerCastle ();
			return;
		}

		if ( screenBattle == null )
		{
			return;
		}
		Toolbox.Get<SoundManager> ().PlaySe ( "Play_se_0003", null );
		screenBattle.ChangeCurrentPlayer ( a_index );
	}

	public bool IsHideSceneState ()
	{
		return m_isHidden;
	}

	public void SetHideSceneState ( bool a_hide )
	{
		m_isHidden = a_hide;
	}

	/// <summary>
	/// タップガイドを非表示。
	/// </summary>
	public void HideTapGuide ()
	{
		// Runs over every icon, the castle included, unlike ShowTapGuide.
		foreach ( var item in m_icons.Values )
		{
			item.SetTapGuideActive ( false );
		}
	}

	/// <summary>
	/// タップガイドを表示。
	/// </summary>
	public void ShowTapGuide ( int a_index )
	{
		if ( a_index == 0 )
		{
			return;
		}

		if ( !m_icons.ContainsKey ( a_index ) )
		{
			return;
		}

		m_icons [ a_index ].SetTapGuideActive ( true );
	}

	/// <summary>
	/// フレームの状態を設定。
	/// </summary>
	/// <param name="a_index">プレイヤー番号。0（城）は無視。</param>
	/// <param name="a_isEnabled">true=active</param>
	public void SetFrameEnabled ( int a_index, bool a_isEnabled )
	{
		if ( a_index == 0 )
		{
			return;
		}
		if ( !m_icons.ContainsKey ( a_index ) )
		{
			return;
		}

		m_icons [ a_index ].SetFrameEnabled ( a_isEnabled );
	}

	/// <summary>
	/// アイコン座標の初期化。
	/// </summary>
	private void InitializeIconPosition ()
	{
		m_leftIcons = new List<IconRange> ();
		m_rightIcons = new List<IconRange> ();
		m_iconRangeList = new Dictionary<int, IconRange> ();
	}

	/// <summary>
	/// アイコン座標を更新。
	/// </summary>
	private void UpdateIconPosition ()
	{
		// リストを空に。
		m_leftIcons.Clear ();
		m_rightIcons.Clear ();

		// 被ダメージアイコンをレンジ整理し。
		foreach ( var icon in m_icons )
		{
			// The existing IconRange for this index is reset rather than replaced. Icons with a
			// side other than Left or Right get a range but join neither list, so they are laid
			// out alone.
			if ( m_iconRangeList.ContainsKey ( icon.Key ) )
			{
				m_iconRangeList [ icon.Key ].Initialize ( icon.Value );
			}
			else
			{
				m_iconRangeList.Add ( icon.Key, new IconRange ( icon.Value ) );
			}

			switch ( icon.Value.side )
			{
				case BattleDamageIconController.Side.Left:
					m_leftIcons.Add ( m_iconRangeList [ icon.Key ] );
					break;
				case BattleDamageIconController.Side.Right:
					m_rightIcons.Add ( m_iconRangeList [ icon.Key ] );
					break;
			}
		}

		UpdateIconSide ( m_leftIcons );
		UpdateIconSide ( m_rightIcons );

		// レンジのポジション更新
		foreach ( var icon in m_iconRangeList.Values )
		{
			icon.UpdatePosition ();
		}
	}

	/// <summary>
	/// 片側のアイコン範囲を統合。
	/// </summary>
	private void UpdateIconSide ( List<IconRange> a_icons )
	{
		// Repeats full pairwise passes until one pass merges nothing, because a merge enlarges a
		// real range and the larger range can then cross a range checked earlier. Each successful
		// merge empties one range, so the loop ends.
		bool isUpdated;
		do
		{
			isUpdated = false;

			for ( int i = 0 ; i < a_icons.Count - 1 ; i ++ )
			{
				if ( a_icons [ i ].isEmpty )
				{
					continue;
				}

				for ( int j = i + 1 ; j < a_icons.Count ; j ++ )
				{
					if ( a_icons [ j ].isEmpty )
					{
						continue;
					}

					isUpdated |= a_icons [ i ].MergeRange ( a_icons [ j ] );
				}
			}
		} while ( isUpdated );
	}

	/// <summary>
	/// アイコン座標をクリア。
	/// </summary>
	private void ClearIconPosition ()
	{
		m_leftIcons.Clear ();
		m_rightIcons.Clear ();
		m_iconRangeList.Clear ();
	}

	/// <summary>
	/// ダメージが入っていないアイコンのダメージ表示を消す。
	/// </summary>
	private void UpdateIconDamage ()
	{
		// Every frame, hides the screen damage slot of each player icon whose isDamage is false;
		// the castle entry is ignored.
		foreach ( var icon in m_icons )
		{
			if ( icon.Key == 0 )
			{
				// 施設
			}
			else
			{
				if ( icon.Value.isDamage )
				{
					// ダメージが入ったアイコン
				}
				else
				{
					// ダメージ表示を非表示。
					screenBattle.HideDamage ( icon.Key - 1 );
				}
			}
		}
	}
}
