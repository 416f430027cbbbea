/*
 * Lists up to eight joinable PvP rooms as scroll items and lets the player pick one, reload the
 * list or leave. OnCreate binds the back and home buttons and the passcode, then the scroll parts,
 * and leaves reload disabled. The scene supplies rooms through ReInitializeScroll, which reuses,
 * creates or hides pooled items; clicking an item sends its room and lobby names to the scene.
 * Reload disables its button and asks the scene for a new list. OnUpdate re-enables the button
 * only after MinReloadWaitTime seconds have passed and every visible item reports IsStable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// スクリーン：PVP対戦相手の選択
/// </summary>
public class ScreenPvPOpponentSelect : GarbezaScreenBase
{
	/// <summary> 最大対戦相手数 </summary>
	public const int MaxOpponent = 8;
	/// <summary> 再読み込み時のスクロールの最小待機時間 </summary>
	private const float MinReloadWaitTime = 3.0f;
	/// <summary> スクロールアイテムをドラッグ可能にする対戦相手数 </summary>
	private const int MinDragValidOpponentNum = 3;

    private ScenePvPOpponentSelect          m_scene         = null; //!< 使用シーン

	private GameObject						m_goScaler;				//!< スケーラー

	private	GarbezaUIButton				m_backButton		= null;	//!< 戻るボタン

    private	CommonHomeUI				m_homeButton		= null;	//!< ホームボタン

    private	GarbezaUIText					m_passCodeText		= null;	//!< パスコードテキスト

	private UIScrollView				m_scrollView		= null;	//!< スクロールビュー
	private UIGrid						m_scrollGrid		= null;	//!< スクロールグリッド
	private GameObject					m_goScrollDragPats	= null;	//!< スクロールのドラッグパーツ
	/// <summary>
	/// Items are pooled and never removed. Index i always holds room i, and the pool grows only up
	/// to MaxOpponent.
	/// </summary>
	private readonly List<PvPOpponentSelectScrollParts>	m_oppenentList		= new List<PvPOpponentSelectScrollParts>();	//!< 対戦相手リスト

	private GarbezaUIButton				m_reloadButton		= null;	//!< 再読み込みボタン

	/// <summary>
	/// Seconds left before the reload button may come back. It can go slightly below zero.
	/// </summary>
	private float						m_reloadWaitTime	= 0.0f;	//!< 再読み込み時の待機時間
	/// <summary>
	/// True from ReloadButtonDisable until OnUpdate re-enables the button.
	/// </summary>
	private bool						m_isReloadWait		= false;//!< 再読み込み待機中か


    private SceneManager SceneMgr { get { return Toolbox.Get<SceneManager>(); } }


    /// <summary>
    /// 生成の処理
    /// </summary>
    protected override void OnCreate()
    {
        m_scene = SceneMgr.CurrentScene as ScenePvPOpponentSelect;

		InitializeCommon();
	}

    /// <summary>
    /// 初期化の処理
    /// </summary>
    protected override bool OnInitialize()
    {
        // フェード処理
        ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);

        return true;
    }

    /// <summary>
    /// 開始の処理
    /// </summary>
    protected override bool OnStart()
    {
        if( ScreenMaskFade.IsFading() ) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 更新の処理
    /// </summary>
    protected override void OnUpdate()
	{
		// Works in two stages: the timer first counts down from 3 seconds, and after that the
		// button waits further until every active item is stable. Hidden items are ignored.
		if( m_isReloadWait ) {
			// 残り時間を減らす
			if( m_reloadWaitTime > 0.0f ) {
				// Can step below zero on the last frame; the <= check below covers that.
				m_reloadWaitTime -= Time.deltaTime;
			}
			if( m_reloadWaitTime <= 0.0f ) {
				// 各スクロールアイテムがストップ状態になっているか
				bool isScrollStop = true;
				for( int i = 0; i < m_oppenentList.Count; i++ ) {
					if( m_oppenentList[i].gameObject.activeSelf && !m_oppenentList[i].IsStable ) {
						isScrollStop = false;
						break;
					}
				}

				if( isScrollStop ) {
					m_isReloadWait = false;
					m_reloadButton.SetEnable( true, true );
				}
			}
		}
	}

	/// <summary>
    /// 停止の処理
    /// </summary>
    protected override bool OnStop()
    {
        return true;
    }

    /// <summary>
    /// 終了の処理
    /// </summary>
    protected override bool OnTerminate()
    {
		// Finishes every pooled item, hidden ones included.
		for( int i = 0; i < m_oppenentList.Count; i++ ) {
            m_oppenentList[i].Finish();
		}
	    
        return true;
    }


	/// <summary>
	/// スクロールリストを再初期化する
	/// </summary>
	public void ReInitializeScroll( List<MultiSendData> multiRoomList )
	{
		// スクロール初期化前に終了処理を呼んでおく
		for( int i = 0; i < m_oppenentList.Count; i++ ) {
			m_oppenentList[i].Finish();
		}

		// multiRoomList must not be null, since its Count is read directly.
		int roomCount = multiRoomList.Count;
		// Always runs MaxOpponent times, and rooms beyond eight are ignored. Example: with 3 rooms
		// and 5 pooled items, items 0–2 are shown and filled, items 3–4 are hidden, and indexes
		// 5–7 do nothing.
		for( int i = 0; i < MaxOpponent; i++ ) {
			if( i < roomCount ) {
				if( i < m_oppenentList.Count ) {
					// 新しくパーツ作る必要は無いので再表示
					m_oppenentList[i].gameObject.SetActive( true );
				}
				else {
					// A new item is created under the grid, and its index equals the current pool
					// size, i.
					PvPOpponentSelectScrollParts script = PvPOpponentSelectScrollParts.Create( m_scrollGrid.gameObject, "PvPOpponentSelectScrollParts" );
					// クリック時に処理
					script.ClickCallback = ( clickTarget ) => {
                        // Reads the clicked item's current MultiData, so a reused item reports the
                        // room it was last filled with.
                        MultiSendData data = clickTarget.MultiData;
                        if ( data != null )
                            m_scene.SelectedAnOpponent( data.RoomName, data.LobbyName );
					};

					m_oppenentList.Add( script );
				}

				// データセットして表示をさせる
				m_oppenentList[i].Initilaize( multiRoomList[i] );

				// スクロールアイテムのドラッグ可能条件を達成しているか
				bool isDragValid = ( roomCount >= MinDragValidOpponentNum );
				// Every shown item gets the same flag. With 1 or 2 rooms it is false; with 3 or
				// more it is true.
				m_oppenentList[i].DragScrollViewEnable = isDragValid;
			}
			else {
				if( i < m_oppenentList.Count ) {
					// ルーム無い場合の見えなくする処理
					m_oppenentList[i].gameObject.SetActive( false );
				}
			}
		}

		// Drag parts are shown only for an odd room count. For example, 3 rooms show them and 4
		// rooms hide them.
		if( ( roomCount % 2 ) != 0 ) {
			m_goScrollDragPats.SetActive( true );
		}
		else {
			m_goScrollDragPats.SetActive( false );
		}

        // Hierarchyの最後に配置（表示順序を意識させないため）
        m_goScrollDragPats.transform.SetSiblingIndex( roomCount );

		// The grid is laid out after the drag parts were moved to index roomCount, and then the
		// scroll view is returned to its start position.
		m_scrollGrid.Reposition();
		m_scrollView.ResetPosition();

	}


	/// <summary>
	/// 共通項目の初期化
	/// </summary>
	private void InitializeCommon()
	{
		GameObject panel = ScreenManager.GetPanel( GarbezaScreenManager.Layer.GUI );
		// Each failed lookup returns early and leaves the remaining fields unbound.
		if( !Utility.FindChildNullCheck( panel.transform, "AnchorPvPOpponentSelect/" + GameConst.FILE_DEF_PATH, out m_goScaler ) ) {
			return;
		}

		if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( m_goScaler, "BackAll/UIButton_Back", out m_backButton ) ) {
			return;
		}
		// The scene disconnects first, and the scene is popped only when the fade finishes.
		m_backButton.FinishCallback = ( button ) => {
			// 切断処理
            m_scene.ProcDisconnectAct();
			// トランジション
			ScreenMaskFade.DefaultRun( FadeType.LeftWave, () => {
					Toolbox.Get<SceneManager>().PopScene();
				},
				true );
		};
		Utility.DisableMultipleInput( m_backButton );

        if( !Utility.FindChildAndComponentNullCheck<CommonHomeUI>( m_goScaler, "GlobalMenuButtonAll", out m_homeButton ) ) {
            return;
        }
        //ボタン音制御
        m_homeButton.IsSendDone = false;
        // The scene disconnects before the done signal is sent, because IsSendDone is off.
        m_homeButton.CheckFinishCallback = ( )=> {
            m_scene.ProcDisconnectAct();
            m_homeButton.SendDoneButton();
        };

        if( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( m_goScaler, "PassCodeAll/PassNum", out m_passCodeText ) ) {
			return;
		}
        // Null or empty passcodes show the system text txt_sys_0023.
        if ( string.IsNullOrEmpty(StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType]))
        {
            m_passCodeText.Text = (Toolbox.Get<GarbezaSystemText>()).GetText("txt_sys_0023");
        }
        else
        {
            m_passCodeText.Text = StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType];
        }

        InitializeScroll();
	}

	/// <summary>
	/// スクロール初期化
	/// </summary>
	private void InitializeScroll()
	{
		// All four parts are required; otherwise no reload callbacks are set.
		if( !Utility.FindChildAndComponentNullCheck<UIScrollView>( m_goScaler, "ScrollAll/ScrollView", out m_scrollView ) || !Utility.FindChildAndComponentNullCheck<UIGrid>( m_scrollView.gameObject, "Grid", out m_scrollGrid ) || !Utility.FindChildNullCheck( m_scrollGrid.transform, "DragParts", out m_goScrollDragPats ) || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( m_goScaler, "ReloadBtn", out m_reloadButton ) ) {
			return;
		}
		// Screen input events are turned off on click and back on in the finish callback, just
		// before the reload starts.
		m_reloadButton.ClickCallback = ( button ) => {
			ScreenManager.SetEventReceiver( false );
		};
		m_reloadButton.FinishCallback = ( button ) => {
			ScreenManager.SetEventReceiver( true );
			ReloadOpponent();
		};

		// Reload starts disabled, so the first press is possible only after 3 seconds and once the
		// items are stable.
		ReloadButtonDisable();
	}

	/// <summary>
	/// 対戦相手のリストを再読み込みする
	/// </summary>
	private void ReloadOpponent()
	{
		// Disabling first restarts the 3-second wait and blocks repeated presses while the scene
		// updates the list.
		ReloadButtonDisable();
		
        m_scene.RoomListUpdateDoneButton();
	}

	/// <summary>
	/// 再読み込みボタンを無効状態にする
	/// </summary>
	private void ReloadButtonDisable()
	{
		m_reloadButton.SetEnable( false, true );
		m_reloadWaitTime = MinReloadWaitTime;
		m_isReloadWait = true;
	}
}
