/*
 * Drives the battle-point result window. It finds its child UI parts, shows the BP gained or lost,
 * then moves the BP gauge one rank band at a time toward the result, playing a rank-up or
 * rank-down sprite animation each time a band edge is crossed. Callers must run InitClassRankIcon,
 * which sets m_classRankUI, and SetBpAnimInitParameter before PlayBpAnimation. SetAddBpAnimation
 * and SetSubBpAnimation re-enter themselves from gauge and sprite callbacks, changing the shared
 * m_duringRankData until it reaches m_resultRankData. They then copy the result into the player's
 * stored rank and fire the finish callback. Skip raises m_isSkip and jumps the display straight to
 * the result.
 */
using System;
using System.Linq;
using UnityEngine;

public class PvPBpBaseUI : MonoBehaviour
{
	protected CommonOpenClose					m_openClose;		// 開閉コンポーネント
	protected ClassRankIconUI					m_classRankUI;		// クラスランクアイコン
	protected GarbezaUIText						m_className;		// クラス名
	protected GarbezaUIText						m_getBpNum;			// 獲得BPの数値
	protected GarbezaUIText						m_bpDoubleUpText;	// BPダブルアップ
	protected BpExpUI							m_bpExpUI;			// BP獲得UI
	[SerializeField]
	private int									m_rankupChangeStatusTime = 9;	// ランクアップによって切り替える再生
	[SerializeField]
	private int									m_rankdownChangeStatusTime = 14;// ランクダウンによって切り替える再生
	[SerializeField]
	private int									m_gageAnimationSec = 5;			// ゲージ演出時間
	protected BattleJudge						m_battleJudge;					// バトル結果
	/// <summary>
	/// Working data the animation advances step by step; it is a separate instance built in
	/// SetBpAnimInitParameter, so setting its fields leaves m_myRankData's own fields as they were.
	/// </summary>
	protected PvP.BattleRankData				m_duringRankData;				// 遷移中の順位データ
	protected PvP.BattleRankData				m_myRankData;					// 最初の自分の順位データ
	protected PvP.BattleRankData				m_resultRankData;				// 最終の順位データ
	/// <summary>
	/// Master data for m_lastRankId, loaded by PlayBpAnimation; its TargetBp caps every animation
	/// path.
	/// </summary>
	protected PvP.BattleRankData				m_lastRankData;					// 最高ランクの順位データ
	/// <summary>
	/// Wrapped in PlayBpAnimation so it sets itself to null before calling the caller's callback;
	/// every end path checks it for null, so the caller's callback runs at most once per
	/// PlayBpAnimation.
	/// </summary>
	protected System.Action						m_animationFinishCallback;		// 演出終了時コールバック
	protected GarbezaSsSpritePlayer				m_rankUpIconAnim;				// ランクアップアイコンSSA
	protected GarbezaSsSpritePlayer				m_rankDownIconAnim;				// ランクダウンアイコンSSA
	protected GarbezaSsSpritePlayer				m_rankUpTextAnim;				// ランクアップ文字SSA
	protected GarbezaSsSpritePlayer				m_rankDownTextAnim;				// ランクダウン文字SSA
	protected int								m_lastRankId;					// 最高ランクID
	/// <summary>
	/// Set by Skip and read in the gauge-completion callbacks to leave the step-by-step chain.
	/// </summary>
	protected bool 								m_isSkip;						// スキップフラグ

	/// <summary>
	/// Systemテキスト
	/// </summary>
	private GarbezaSystemText sysText { get { return Toolbox.Get<GarbezaSystemText>(); } }
	/// <summary>
	/// ウィンドウを開き終わったか
	/// </summary>
	public bool IsOpen { get { if (m_openClose == null) { return false; } return m_openClose.IsOpen; } }
	/// <summary>
	/// ウィンドウを閉じ終わったか
	/// </summary>
	public bool IsClose { get { if (m_openClose == null) { return false; } return m_openClose.IsClose; } }

	/// <summary>
	/// 初期化
	/// </summary>
	protected virtual void Awake() {
		// Each lookup returns early on failure, so every field after a failed lookup stays null
		// and m_lastRankId stays 0.
		if (!Utility.FindChildAndComponentNullCheck<CommonOpenClose>( gameObject, "WindowAll", out m_openClose ) ) { return; }
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>		( m_openClose.gameObject, "ClassAll/ClassName", out m_className ) ) { return; }
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>		( m_openClose.gameObject, "GetBPAll/Num", out m_getBpNum ) ) { return; }
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>		( m_openClose.gameObject, "GetBPAll/Double", out m_bpDoubleUpText ) ) { return; }
		if (!Utility.FindChildAndComponentNullCheck<BpExpUI>		( m_openClose.gameObject, "UserBPAll/BarAll", out m_bpExpUI ) ) { return; }
		if (!Utility.FindChildAndComponentNullCheck<GarbezaSsSpritePlayer>( m_openClose.gameObject, "ClassAll/UP_NameAnimation", out m_rankUpTextAnim ) ) { return; }
		if (!Utility.FindChildAndComponentNullCheck<GarbezaSsSpritePlayer>( m_openClose.gameObject, "ClassAll/Down_NameAnimation", out m_rankDownTextAnim ) ) { return; }
		if (!Utility.FindChildAndComponentNullCheck<GarbezaSsSpritePlayer>( m_openClose.gameObject, "ClassAll/UP_IconAnimation", out m_rankUpIconAnim ) ) { return; }
		if (!Utility.FindChildAndComponentNullCheck<GarbezaSsSpritePlayer>( m_openClose.gameObject, "ClassAll/Down_IconAnimation", out m_rankDownIconAnim ) ) { return; }

		// The last key in the rank master's enumeration order is taken as the final rank; an empty
		// master would give index -1 and throw.
		int[] allRank = PvP.BattleRankMaster.GetAllRankData().Keys.ToArray();
		m_lastRankId = allRank[ allRank.Length - 1 ];
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected virtual void Update() {
	}

	/// <summary>
	/// BP演出のパラメータをセット
	/// </summary>
	/// <param name="myRankData">開始時に自分ランクデータ</param>
	/// <param name="judge">バトルの勝敗</param>
	/// <param name="isRematchEnabled">リマッチ可能か</param>
	public virtual void SetBpAnimInitParameter( PvP.BattleRankData myRankData, PvP.BattleRankData resultRankData, BattleJudge judge, bool isRematchEnabled ) {
		m_myRankData = myRankData;
		m_duringRankData = new PvP.BattleRankData( m_myRankData );
		m_resultRankData = resultRankData;
		m_battleJudge = judge;
		// Shows the starting rank before the gauge moves; this needs m_classRankUI from
		// InitClassRankIcon.
		SetParameter( m_duringRankData );

		// BPの獲得ポイント
		m_getBpNum.Text	= ( resultRankData.NowBp - myRankData.NowBp).ToString();

		// リマッチ可能な場合はBPがダブルアップ
		if( isRematchEnabled && judge == BattleJudge.Win ) {
			// The double-up label appears only for a win with rematch enabled; a loss or any other
			// judge hides it even when rematch is possible.
			m_bpDoubleUpText.gameObject.SetActive( true );
		} else {
			m_bpDoubleUpText.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// クラスランクをセット
	/// </summary>
	/// <param name="rankData">ランクデータ</param>
	protected virtual void SetParameter( PvP.BattleRankData rankData ) {
		m_classRankUI.SetClassRankData( rankData );
		m_bpExpUI.SetBpPrm( rankData );
		// Fills the txt_sys_0032 format string with RankText as argument 0 and Title as argument
		// 1.
		m_className.Text = string.Format( sysText.GetText( "txt_sys_0032"), rankData.RankText, rankData.Title );
	}

	/// <summary>
	/// ランクの切り替え :主に表示データを変化させる初期化
	/// </summary>
	protected virtual void UpdateRankUpDownStatus() {
		// 初期のランクIDは0なので補正
		if( m_duringRankData.RankId < 1 ) {
			// Adds 1 once, so an id of 0 becomes 1 before the master lookup.
			m_duringRankData.RankId++;
		}
		// ランクIDがズレないように自分のBP情報を保持しておく
		PvP.BattleRankData nextRankData = PvP.BattleRankMaster.GetRankData( m_duringRankData.RankId );
		if( nextRankData == null ) {
			// With no master entry, the display is left as it was and not refreshed.
			Console.LogError( "UpdateRankUpDownStatus nextRankData = null" );
			return;
		}

		// 上書きできない情報だけ入れておく
		m_duringRankData.TexName = nextRankData.TexName;
		// Only display fields come from the master; RankId and NowBp stay those of
		// m_duringRankData.
		m_duringRankData.RankText = nextRankData.RankText;
		m_duringRankData.Title = nextRankData.Title;
		// Called with the BP the animation has reached so far.
		m_duringRankData.SetUserRankDataFormat( m_duringRankData.NowBp );

		SetParameter( m_duringRankData );
	}


	/// <summary>
	/// BP演出の再生
	/// </summary>
	/// <param name="finishCallback">演出終了時に呼ぶコールバック</param>
	public virtual void PlayBpAnimation( System.Action finishCallback = null ) {
		m_animationFinishCallback = () => {
			m_animationFinishCallback = null;
			if( finishCallback != null ) {
				finishCallback();
			}
			return;
		};

		// Reloaded on each call from the m_lastRankId set in Awake.
		m_lastRankData = PvP.BattleRankMaster.GetRankData( m_lastRankId );

		// 最終ランク優先
		if( m_duringRankData.NowBp >= m_lastRankData.TargetBp ) {
			// Already at or above the final rank's threshold: finish at once, with no gauge
			// animation and without UpdateMyBpRank.
			if( m_animationFinishCallback != null ) {
				m_animationFinishCallback();
			}
			return;
		}

		// Equal BP takes the add path, whose end condition then finishes at once and still runs
		// UpdateMyBpRank.
		if( m_resultRankData.NowBp >= m_duringRankData.NowBp ) {
			SetAddBpAnimation();
		} else {
			SetSubBpAnimation();
		}
	}

	/// <summary>
	/// スキップ
	/// </summary>
	public virtual void Skip() {
		// BP演出中でない場合は何もしない
		if( !m_openClose.IsOpen ) {
			// Skip is ignored until the window has finished opening.
			return;
		}

		// スキップフラグを立てて
		m_isSkip = true;

		// スキップを呼ぶ
		m_bpExpUI.EndAnimation();
		// FixBp snaps the display to the result; when the running gauge step's completion callback
		// runs, it sees m_isSkip and ends the chain instead of stepping on.
		FixBp();
	}

	/// <summary>
	/// クラママのランクアイコンの生成・初期化
	/// </summary>
	public void InitClassRankIcon() {
		GameObject rankIconParent = null;
		// Without the ClassAll/ClassRankIconPosition anchor, m_classRankUI stays null.
		if( !Utility.FindChildNullCheck( m_openClose.transform, "ClassAll/ClassRankIconPosition", out rankIconParent ) ) { return; }

		GameObject rankIconObj = null;
		// Reuses a ClassRankIconUI found under the anchor, and creates one only when none is
		// found.
		if( !Utility.FindChildNullCheckThrough( rankIconParent.transform, "ClassRankIconUI" , out rankIconObj ) ) {
			m_classRankUI = ClassRankIconUI.CreateUI( rankIconParent );
		} else if( !Utility.ComponentNullCheck<ClassRankIconUI>( rankIconObj, out m_classRankUI ) ) { return; }
		
		// Depth is taken from the anchor's local z position.
		m_classRankUI.ZtoDepth( rankIconParent.transform.localPosition.z );
	}

	/// <summary>
	/// ウィンドウを開く
	/// </summary>
	/// <param name="finishCallback">開き終わった時に呼ぶコールバック</param>
	public void Open(  System.Action finishCallback = null ) {
		// Open and Close do nothing if Awake did not find WindowAll.
		if( m_openClose == null ) {
			return;
		}

		m_openClose.Open( finishCallback );
	}

	/// <summary>
	/// ウィンドウを閉じる
	/// </summary>
	/// <param name="finishCallback">閉じ終わった時に呼ぶコールバック</param>
	public void Close( System.Action finishCallback = null ) {
		if( m_openClose == null ) {
			return;
		}

		m_openClose.Close( finishCallback );
	}

	public bool IsPlayBpAnimation() {
		// The non-short-circuit | evaluates all five flags; the result is true while the gauge or
		// any of the four rank SSAs is playing.
		return 	m_bpExpUI.IsPlayAnimation |
			m_rankUpIconAnim.IsPlaying |
			m_rankDownIconAnim.IsPlaying |
			m_rankUpTextAnim.IsPlaying |
			m_rankDownTextAnim.IsPlaying;
	}

	/// <summary>
	/// ランクアップ/ダウンSSAの再生
	/// </summary>
	protected void PlayRankUpDownSsa( System.Action fastFinishCallback = null, System.Action secondFinishCallback = null ) {
		// All four SSAs must exist; otherwise neither callback runs, so a chain waiting on them
		// stops without calling its finish callback.
		if( m_rankUpIconAnim == null || m_rankDownIconAnim == null || m_rankUpTextAnim == null || m_rankDownTextAnim == null ) {
			Console.LogError( "PlayRankUpDownSsa null" );
			return;
		}

		// The direction follows the battle result, not the BP direction: Win plays rank-up, Lose
		// plays rank-down, and any other judge logs and runs neither callback.
		switch( m_battleJudge ) {
		case BattleJudge.Win:
			PlayRankUpSsa( fastFinishCallback, secondFinishCallback );
			break;
		case BattleJudge.Lose:
			PlayRankDownSsa( fastFinishCallback, secondFinishCallback );
			break;
		default:
			Console.LogError( "PlayRankUpDownSsa m_battleJudge = " + m_battleJudge );
			break;
		}
	}

	/// <summary>
	/// ランクアップSSAの再生
	/// </summary>
	protected void PlayRankUpSsa( System.Action fastFinishCallback = null, System.Action secondFinishCallback = null ) {
		// The first stage runs frames 0 to m_rankupChangeStatusTime (9 by default); its callback
		// swaps the shown rank through fastFinishCallback, then plays the rest up to GetMaxFrame,
		// after which secondFinishCallback continues the chain.
		m_rankUpIconAnim.Play( 0, m_rankupChangeStatusTime, false, () => {
			if( fastFinishCallback != null ) {
				fastFinishCallback();
			}
			m_rankUpIconAnim.Play( m_rankupChangeStatusTime, m_rankUpIconAnim.GetMaxFrame(), false, () => {
				if( secondFinishCallback != null ) {
					secondFinishCallback();
				}
				return;
			} );
			return;
		} );
		// The text SSA starts alongside the icon and has no callback attached.
		m_rankUpTextAnim.Play( false );
	}

	/// <summary>
	/// ランクダウンSSAの再生
	/// </summary>
	protected void PlayRankDownSsa( System.Action fastFinishCallback = null, System.Action secondFinishCallback = null ) {
		// Same two-stage split as PlayRankUpSsa, at m_rankdownChangeStatusTime (14 by default).
		m_rankDownIconAnim.Play( 0, m_rankdownChangeStatusTime, false, () => {
			if( fastFinishCallback != null ) {
				fastFinishCallback();
			}
			m_rankDownIconAnim.Play( m_rankdownChangeStatusTime, m_rankDownIconAnim.GetMaxFrame(), false, () => {
				if( secondFinishCallback != null ) {
					secondFinishCallback();
				}
				return;
			} );
			return;
		} );
		m_rankDownTextAnim.Play( false );
	}

	/// <summary>
	/// BP増加演出の開始
	/// </summary>
	protected void SetAddBpAnimation() {
		// 終了条件
		if( m_duringRankData.NowBp >= m_lastRankData.TargetBp || m_duringRankData.NowBp >= m_resultRankData.NowBp ) {
			// Ends when the final threshold or the result BP is reached; this is the normal exit,
			// and it writes the result into the player's stored rank before the finish callback.
			UpdateMyBpRank();
			if( m_animationFinishCallback != null ) {
				m_animationFinishCallback();
			}
			return;
		}

		// 現在のBP情報
		int prevTargetBp = PvP.BattleRankMaster.GetRankTargetBp( m_duringRankData.RankId );
		int nowTargetBp = PvP.BattleRankMaster.GetRankTargetBp( m_duringRankData.RankId + 1 );
		// 加算後のBP
		int targetNowBp = m_resultRankData.NowBp;

		// レベルアップするかどうか
		bool isLevelUp = false;
		bool maxRankFlag = false;

		// 最終ランクの場合
		if( (m_duringRankData.RankId + 1) == m_lastRankData.RankId ) {
			// When the next rank is the final one, its threshold comes from m_lastRankData and
			// maxRankFlag marks the step.
			nowTargetBp = m_lastRankData.TargetBp;
			maxRankFlag = true;	// 最終ランクに移行する場合は例外処理する
		}

		// レベルアップする場合
		if( nowTargetBp <= targetNowBp ) {
			// Clamp to the band edge when the result passes it. Example: rank 2 with thresholds
			// 100 and 300, NowBp 250, result 350: this step animates 250 to 300 and levels up; the
			// next call uses the rank 3 band, say 300 to 600, animates 300 to 350, and the call
			// after that ends.
			targetNowBp = nowTargetBp;
			isLevelUp = true;
		}

		// Play_se_0008 and Stop_se_0008 bracket each gauge step.
		PlaySe( "Play_se_0008" );
		m_bpExpUI.PlayAddBpExpAnimation( m_duringRankData.NowBp, targetNowBp, prevTargetBp, nowTargetBp, m_gageAnimationSec, maxRankFlag, () => {
			PlaySe( "Stop_se_0008" );

			// スキップ処理
			if( m_isSkip ) {
				// On skip, the rank-up SSAs are stopped and the display and stored rank jump to
				// the result, dropping the remaining steps.
				m_rankUpIconAnim.Stop();
				m_rankUpTextAnim.Stop();
				FixBp();
				UpdateMyBpRank();
				if( m_animationFinishCallback != null ) {
					m_animationFinishCallback();
				}
				return;
			}

			// The BP reached is committed before the next step is chosen, since the next call
			// reads it.
			m_duringRankData.NowBp = targetNowBp;
			// ゲージが振りきれた時はレベルアップしてしまう
			if( isLevelUp ) {
				if( maxRankFlag ) {
					// Reaching the final threshold neither advances RankId nor plays the SSA; the
					// re-entered call meets the end condition because NowBp now equals that
					// threshold.
					SetAddBpAnimation();
				} else {
					m_duringRankData.RankId = m_duringRankData.RankId + 1;
					// RankId is raised first, so the midpoint UpdateRankUpDownStatus loads the new
					// rank's display data; the next band starts when the SSA ends.
					PlayRankUpDownSsa( UpdateRankUpDownStatus, SetAddBpAnimation );
				}
			} else {
				// No band edge crossed: refresh the display, then re-enter, which ends because
				// NowBp now equals the result.
				UpdateRankUpDownStatus();
				SetAddBpAnimation();
			}
			return;
		} );

	}

	/// <summary>
	/// BP減少演出の開始
	/// </summary>
	protected void SetSubBpAnimation() {
		// 終了条件
		if( m_duringRankData.NowBp >= m_lastRankData.TargetBp || m_duringRankData.NowBp <= m_resultRankData.NowBp ) {
			// Ends once BP has fallen to the result; the final-threshold test is shared with the
			// add path.
			UpdateMyBpRank();
			if( m_animationFinishCallback != null ) {
				m_animationFinishCallback();
			}
			return;
		}

		// 現在のBP情報
		int prevTargetBp = PvP.BattleRankMaster.GetRankTargetBp( m_duringRankData.RankId );
		int nowTargetBp = PvP.BattleRankMaster.GetRankTargetBp( m_duringRankData.RankId + 1 );
		// 減算後のBP
		int targetNowBp = m_resultRankData.NowBp;

		// レベルダウンするかどうか
		bool isLevelDown = false;
		bool maxRankFlag = false;

		// 最終ランクの場合
		if( (m_duringRankData.RankId + 1) == m_lastRankData.RankId ) {
			nowTargetBp = m_lastRankData.TargetBp;
			maxRankFlag = true;	// 最終ランクに移行する場合は例外処理する
		}

		// レベルダウンする場合
		if( targetNowBp < prevTargetBp && prevTargetBp > 0) {
			// Falling below the current rank's threshold clamps to it, except where that threshold
			// is 0 or less. Example: rank 3 starting at 300, NowBp 320, result 200: animates 320
			// to 300 and drops to rank 2 (say from 100), then animates 300 to 200 and ends.
			targetNowBp = prevTargetBp;
			isLevelDown = true;
		}

		PlaySe( "Play_se_0008" );
		m_bpExpUI.PlaySubBpExpAnimation( m_duringRankData.NowBp, targetNowBp, prevTargetBp, nowTargetBp, m_gageAnimationSec, maxRankFlag, () => {
			PlaySe( "Stop_se_0008" );

			// スキップ処理
			if( m_isSkip ) {
				// Mirrors the add path's skip handling, using the rank-down SSAs.
				m_rankDownIconAnim.Stop();
				m_rankDownTextAnim.Stop();
				FixBp();
				UpdateMyBpRank();
				if( m_animationFinishCallback != null ) {
					m_animationFinishCallback();
				}
				return;
			}

			m_duringRankData.NowBp = targetNowBp;
			// ゲージが振りきれた時はレベルダウンしてしまう
			if( isLevelDown ) {
				// RankId drops before the SSA, so its midpoint refresh shows the lower rank.
				m_duringRankData.RankId = m_duringRankData.RankId - 1;
				PlayRankUpDownSsa( UpdateRankUpDownStatus, SetSubBpAnimation );
			} else {
				UpdateRankUpDownStatus();
				SetSubBpAnimation();
			}
			return;
		} );

	}

	/// <summary>
	/// BPゲージ演出終了時のBP情報の修正
	/// </summary>
	protected void FixBp() {
		// Copies every rank field of the result into the working data and redraws, so the window
		// shows the final state whatever step the animation had reached.
		m_duringRankData.NowBp = m_resultRankData.NowBp;
		m_duringRankData.PrevBp = m_resultRankData.PrevBp;
		m_duringRankData.TargetBp = m_resultRankData.TargetBp;
		m_duringRankData.Title = m_resultRankData.Title;
		m_duringRankData.TexName = m_resultRankData.TexName;
		m_duringRankData.RankId = m_resultRankData.RankId;
		m_duringRankData.RankText = m_resultRankData.RankText;

		SetParameter( m_duringRankData );
	}

	/// <summary>
	/// 手元BPランク情報を更新
	/// </summary>
	protected void UpdateMyBpRank() {
		// Changes the shared player status object in place, so other readers of MyBpRank see the
		// new rank; it is called only on paths that end the animation chain.
		PvP.BattleRankData userRankData = StaticGameVarbs.PlayerUserStatus.MyBpRank;

		userRankData.NowBp = m_resultRankData.NowBp;
		userRankData.PrevBp = m_resultRankData.PrevBp;
		userRankData.TargetBp = m_resultRankData.TargetBp;
		userRankData.Title = m_resultRankData.Title;
		userRankData.TexName = m_resultRankData.TexName;
		userRankData.RankId = m_resultRankData.RankId;
		userRankData.RankText = m_resultRankData.RankText;
	}

	/// <summary>
	/// SEの再生
	/// </summary>
	/// <param name="seId">再生SEID</param>
	protected void PlaySe( string seId ) {
		Toolbox.Get<SoundManager>().PlaySe( seId );
	}

	/// <summary>
	/// UIの呼び出しを行う
	/// </summary>
	/// <param name="parentObj">親になるGameObject</param>
	/// <param name="name">生成時のGameObject名</param>
	/// <returns>PvPのBPの基本表示クラスのコンポーネント</returns>
	public static PvPBpBaseUI CreateUI( GameObject parentObj, string name = "BPUI" ) {
		PvPBpBaseUI result = null;

		string RESOURCE_PATH = GameConst.PVPRESULT_RESOURCE_PATH + "BPAllUI";
		GameObject obj = GarbezaUIUtility.CreateGameObject( name, parentObj, RESOURCE_PATH );
		// Returns null if the BPAllUI prefab cannot be created under parentObj.
		if( obj == null ) {
			Console.LogError( "Miss bpUI Create" );
			return null;
		}
		// The component is obtained through Utility.SetComponent on the new object.
		result = Utility.SetComponent<PvPBpBaseUI>( obj );

		return result;
	}
}
