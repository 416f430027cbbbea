/*
 * Result screen that owns a BP window, created at runtime under BPUIPos, and a rematch panel found
 * under RematchAll, and passes calls on to both. Init must run before the BP methods, since it
 * builds the BP window with its rank icon and closes the rematch panel. The BP window needs
 * SetParameter before PlayBpAnimation, and BpAnimationSkip has effect only once the window has
 * finished opening. Each forwarder logs an error and does nothing, or returns false or null, when
 * its target is missing, so IsBpWindowOpen and IsBpWindowClose are both false before Init.
 */
using System;
using UnityEngine;

/// <summary>
/// 強制的に帰還・通常用リザルト
/// </summary>
public class PvPNormalResultUI : PvPBaseResultUI
{
	/// <summary>
	/// Created by InitBp rather than found in the prefab, so it is null until Init runs.
	/// </summary>
	private PvPBpBaseUI m_BpUI;
	/// <summary>
	/// Looked up once in Awake; each rematch forwarder below checks it for null.
	/// </summary>
	private PvPRematchAllUI m_RematchAllUI;

	/// <summary>
	/// ボタン取得
	/// </summary>
	public GarbezaUIButton YesBtn { get { if( m_RematchAllUI == null ) { return null; } return m_RematchAllUI.YesBtn; } }
	/// <summary>
	/// Like YesBtn, these return null when the rematch panel was not found.
	/// </summary>
	public GarbezaUIButton NoBtn { get { if( m_RematchAllUI == null ) { return null; } return m_RematchAllUI.NoBtn; } }
	public GarbezaUIButton StopBtn { get { if( m_RematchAllUI == null ) { return null; } return m_RematchAllUI.StopBtn; } }

	/// <summary>
	/// BP演出ウィンドウが開いているか
	/// </summary>
	public bool IsBpWindowOpen { get { if( m_BpUI == null ) { return false; } return m_BpUI.IsOpen; } }
	/// <summary>
	/// BP演出ウィンドウが閉じているか
	/// </summary>
	public bool IsBpWindowClose { get { if( m_BpUI == null ) { return false; } return m_BpUI.IsClose; } }


	/// <summary>
	/// UIの初期化
	/// </summary>
	protected override void Awake( ) {
		base.Awake();

		if( !Utility.FindChildAndComponentNullCheck<PvPRematchAllUI>( gameObject, "RematchAll", out m_RematchAllUI ) ) { return; }
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init() {
		base.Init();
		// Builds the BP window and its rank icon, which PvPBpBaseUI needs before its parameters
		// are set.
		InitBp();
		// The rematch panel starts closed.
		m_RematchAllUI.Close();
	}

	/// <summary>
	/// BPUIの初期化
	/// </summary>
	public void InitBp() {
		// クラランク表示位置取得
		GameObject bpUiPos = null;
		// Without a BPUIPos child, m_BpUI stays null and each BP forwarder logs and returns.
		if( !Utility.FindChildNullCheck( gameObject.transform, "BPUIPos", out bpUiPos ) ) { return; }
		// 上位UIの生成
		m_BpUI = PvPBpBaseUI.CreateUI( bpUiPos, "BPUI" );
		// Must follow creation: it supplies the rank icon that the BP window's SetParameter draws
		// into.
		m_BpUI.InitClassRankIcon();
	}

	/// <summary>
	/// リマッチUIの開閉
	/// </summary>
	public void OpenRematchUI( System.Action finishCallback = null ) {
		if( m_RematchAllUI == null ) {
			Console.LogError( "OpenRematchUI m_RematchAllUI null");
			return;
		}
		// The matching-wait display is hidden before each open.
		m_RematchAllUI.SetActiveMatchingWait( false );
		m_RematchAllUI.Open( finishCallback );
	}
	public void CloseRematchUI( System.Action finishCallback = null) {
		if( m_RematchAllUI == null ) {
			Console.LogError( "CloseRematchUI m_RematchAllUI null" );
			return;
		}
		m_RematchAllUI.Close( finishCallback );
	}

	/// <summary>
	/// リマッチのパラメータセット
	/// </summary>
	/// <param name="judge">勝敗</param>
	/// <param name="rematchOpponentState">相手のリマッチ状態</param>
	/// <param name="consumptionRuby">消費ルビ</param>
	/// <param name="nowRuby">現在所持ルビ</param>
	/// <param name="rematchCountDown">カウント数</param>
	public void SetRematchParameter( BattleJudge judge, PvpRematchType rematchOpponentState, int consumptionRuby, int nowRuby, int rematchCountDown ) {
		if( m_RematchAllUI == null ) {
			Console.LogError( "SetRematchParameter m_RematchAllUI null" );
			return;
		}
		m_RematchAllUI.SetParameter( judge, rematchOpponentState, consumptionRuby, nowRuby, rematchCountDown );
	}
	/// <summary>
	/// リマッチの文字セット(リマッチ抽選中・抽選結果表示)
	/// </summary>
	/// <param name="judge">勝敗</param>
	/// <param name="rematchOpponentState">相手のリマッチ状態</param>
	public void SetRematchMatchingStateText( BattleJudge judge, PvpRematchType rematchOpponentState ) {
		if( m_RematchAllUI == null ) {
			Console.LogError( "SetSMatchingStateText m_RematchAllUI null" );
			return;
		}
		m_RematchAllUI.SetMatchingStateText( judge, rematchOpponentState );
	}
	/// <summary>
	/// リマッチの初回開始画面表示
	/// </summary>
	/// <param name="judge">勝敗</param>
	/// <param name="consumptionRuby">消費ルビ</param>
	public void SetRematchStartText( BattleJudge judge, int consumptionRuby ) {
		if( m_RematchAllUI == null ) {
			Console.LogError( "SetRematchStartText m_RematchAllUI null" );
			return;
		}
		m_RematchAllUI.SetRematchStartText( judge, consumptionRuby );
	}

	/// <summary>
	/// リマッチUIの全体開閉
	/// </summary>
	/// <param name="tf">開閉</param>
	public void SetActiveRematchUI( bool tf ) {
		if( m_RematchAllUI == null ) {
			Console.LogError( "SetActiveRematchUI m_RematchAllUI null" );
			return;
		}
		// Toggles the whole rematch content, whereas SetActiveMatchingWait and
		// SetActiveRematchStartAll each toggle one part.
		m_RematchAllUI.SetActiveContentsAll( tf );
	}
	/// <summary>
	/// マッチング中UIの開閉
	/// </summary>
	/// <param name="tf">開閉</param>
	public void SetActiveMatchingWait( bool tf ) {
		if( m_RematchAllUI == null ) {
			Console.LogError( "SetActiveMatchingWait m_RematchAllUI null" );
			return;
		}
		m_RematchAllUI.SetActiveMatchingWait( tf );
	}
	/// <summary>
	/// リマッチ画面の開閉
	/// </summary>
	/// <param name="tf">開閉</param>
	public void SetActiveRematchStartAll( bool tf ) {
		if( m_RematchAllUI == null ) {
			Console.LogError( "SetActiveRematchStartAll m_RematchAllUI null" );
			return;
		}
		m_RematchAllUI.SetActiveRematchStartAll( tf );
	}

	/// <summary>
	/// リマッチ時マッチング中SSAの開始
	/// </summary>
	public void MatchingWaitPlay() {
		if( m_RematchAllUI == null ) {
			Console.LogError( "MatchingWaitPlay m_RematchAllUI = null" );
			return;
		}
		m_RematchAllUI.MatchingWaitPlay();
	}

	/// <summary>
	/// リマッチ時マッチング中SSAの終了
	/// </summary>
	public void MatchingWaitStop() {
		if( m_RematchAllUI == null ) {
			Console.LogError( "MatchingWaitStop m_RematchAllUI = null" );
			return;
		}
		m_RematchAllUI.MatchingWaitStop();
	}

	/// <summary>
	/// リマッチのカウントダウンの開始
	/// </summary>
	/// <param name="timeOutCallback">カウント終了時のコールバック</param>
	public void RematchCountdownPlay( System.Action timeOutCallback = null) {
		if( m_RematchAllUI == null ) {
			Console.LogError( "RematchCountdownPlay m_RematchAllUI = null" );
			return;
		}
		// timeOutCallback is passed to the rematch panel unchanged.
		m_RematchAllUI.CountdownPlay( timeOutCallback );
	}

	/// <summary>
	/// リマッチのカウントダウンの終了
	/// </summary>
	public void RematchCountdownStop() {
		if( m_RematchAllUI == null ) {
			Console.LogError( "RematchCountdownStop m_RematchAllUI = null" );
			return;
		}
		m_RematchAllUI.CountdownStop();
	}

	/// <summary>
	/// BPUIの開閉
	/// </summary>
	public void OpenBpUI( System.Action finishCallback = null ) {
		if( m_BpUI == null ) {
			Console.LogError( "OpenBpUI m_BpUI null");
			return;
		}
		m_BpUI.Open( finishCallback );
	}

	/// <summary>
	/// BP演出のパラメータセット
	/// </summary>
	/// <param name="myRankData">バトル開始時の自分のランクデータ</param>
	/// <param name="judge">勝敗</param>
	/// <param name="isRematchEnabled">リマッチが可能かどうか</param>
	public void SetParameter( PvP.BattleRankData myRankData, PvP.BattleRankData resultRankData, BattleJudge judge, bool isRematchEnabled ) {
		if( m_BpUI == null ) {
			Console.LogError( "SetParameter m_BpUI null" );
			return;
		}
		// Passes both rank snapshots on; the BP window stores them and builds its working data, so
		// this must come before PlayBpAnimation.
		m_BpUI.SetBpAnimInitParameter( myRankData, resultRankData, judge, isRematchEnabled );
	}
	/// <summary>
	/// BP演出の再生
	/// </summary>
	/// <param name="finishCallback">演出終了時に呼ぶコールバック</param>
	public void PlayBpAnimation( System.Action finishCallback = null ) {
		if( m_BpUI == null ) {
			Console.LogError( "PlayBpAnimation m_BpUI null" );
			return;
		}
		// finishCallback runs at most once, either when the BP chain ends or at once if BP is
		// already at the final rank's threshold.
		m_BpUI.PlayBpAnimation( finishCallback );
	}
	/// <summary>
	/// BP演出のスキップ
	/// </summary>
	public void BpAnimationSkip() {
		if( m_BpUI == null ) {
			Console.LogError( "BpAnimationSkip m_BpUI null" );
			return;
		}
		// The BP window ignores this until it has finished opening.
		m_BpUI.Skip();
	}

	/// <summary>
	/// BPUIの開閉
	/// </summary>
	public void CloseBpUI( System.Action finishCallback = null ) {
		if( m_BpUI == null ) {
			Console.LogError( "CloseBpUI m_BpUI null" );
			return;
		}
		m_BpUI.Close( finishCallback );
	}

	/// <summary>
	/// BP演出中か
	/// </summary>
	/// <returns></returns>
	public bool IsPlayBpAnimation() {
		if( m_BpUI == null ) {
			Console.LogError( "IsPlayBpAnimation m_BpUI null" );
			// Reports no animation, after logging, when the BP window is missing.
			return false;
		}
		return m_BpUI.IsPlayBpAnimation();
	}

	/// <summary>
	/// BP演出表示の開閉の切り替え
	/// </summary>
	public void SetBpWindowActive( bool tf ) {
		if( m_BpUI == null ) {
			Console.LogError( "SetBpWindowActive m_BpUI null" );
			return;
		}
		// Toggles the BP window's GameObject directly, without its open or close animation.
		m_BpUI.gameObject.SetActive( tf );
	}

	/// <summary>
	/// UIの呼び出しを行う
	/// </summary>
	/// <param name="parentObj">親になるGameObject</param>
	/// <param name="name">生成時のGameObject名</param>
	/// <returns>PvPの通常リザルトのUIクラスコンポーネント</returns>
	public static PvPNormalResultUI CreateNormalResultUI( GameObject parentObj, string name = "NormalResultUI" ) {
		PvPNormalResultUI result = null;

		string RESOURCE_PATH = GameConst.PVPRESULT_RESOURCE_PATH + "PvPNormalResultUI";
		GameObject obj = GarbezaUIUtility.CreateGameObject( name, parentObj, RESOURCE_PATH );
		// Null when the PvPNormalResultUI prefab cannot be created under parentObj.
		if( obj == null ) {
			Console.LogError( "Miss normalResultUI Create" );
			return null;
		}
		// The component is obtained through Utility.SetComponent on the new object.
		result = Utility.SetComponent<PvPNormalResultUI>( obj );

		return result;
	}
}
