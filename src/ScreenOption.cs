/*
 * Runs an options screen whose controls live under a scaler object that OnCreate finds and that
 * OnInitialize wires up through InitializeCommon. Three sliders write SE, BGM and voice volume
 * straight to the SoundManager, and a pair of buttons stores the battle camera focus flag in
 * PlayerPreference. The other buttons each open a MessageBoxManager dialog, and the real work
 * starts from the Yes action or from CloseCompetedCallback once the dialog has closed. The bulk
 * download list is built by a coroutine only on the first press and kept in m_downloadInfo. Cache
 * clearing and user reset each switch off screen event receiving before they start their
 * asynchronous work.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//---------------------------------------------
// オプション画面
//---------------------------------------------
public class ScreenOption : GarbezaScreenBase
{
	//---- ゲーム内コンポーネント ----
	// スケーラー
	GameObject m_goScaler = null;
	// 戻るボタン
	GarbezaUIButton m_backButton = null;
	// メニューボタン
	CommonHomeUI m_homeButton = null;
	// 一括ダウンロードボタン
	GarbezaUIButton m_downloadButton = null;
	// キャッシュ残量
	GarbezaUIButton m_cacheClearButton = null;
	// ユーザーリセット
	GarbezaUIButton m_userRestButton = null;
	// 初期化ボタン
	GarbezaUIButton m_defaultButton = null;
	// 計算中表示
	GameObject m_goCalcDownloadIndicator = null;
	// ダウンロード情報
	DownloadInfo m_downloadInfo = null;
	// プッシュ通知[ON]ボタン
	GarbezaUIButton m_pushNoticeOnButton = null;
	// プッシュ通知[OFF]ボタン
	GarbezaUIButton m_pushNoticeOffButton = null;
	// バトルカメラのフォーカス[ON]ボタン
	GarbezaUIButton m_battleCameraFocusOnButton = null;
	// バトルカメラのフォーカス[OFF]ボタン
	GarbezaUIButton m_battleCameraFocusOffButton = null;
	// SEスライドバー
	OptionSlideBarUI m_seSlideBar = null;
	// BGMスライドバー
	OptionSlideBarUI m_bgmSlideBar = null;
	// ボイススライドバー
	OptionSlideBarUI m_voiseSlideBar = null;

	// ボタンのスプライト名
	const string SelectSpriteName = "button_grn";
	/// <summary>
	/// The two sprite names for a two-button toggle: the button that matches the current setting
	/// gets SelectSpriteName, and the other one gets NotSelectSpriteName.
	/// </summary>
	const string NotSelectSpriteName = "button_gry";

	//---------------------------------------------
	// プロパティ
	//---------------------------------------------
	private GarbezaSystemText SystemText
	{
		get
		{
			// Each property calls Toolbox.Get on every access and keeps no reference, so every use
			// goes back to the service lookup.
			return Toolbox.Get<GarbezaSystemText>();
		}
	}
	private MessageBoxManager MessageBox
	{
		get
		{
			return Toolbox.Get<MessageBoxManager>();
		}
	}
	private SoundManager SoundMgr
	{
		get
		{
			return Toolbox.Get<SoundManager>();
		}
	}

	//---------------------------------------------
	// ダウンロード情報
	//---------------------------------------------
	private class DownloadInfo
	{
		/// <summary>
		/// Only the bundles that IsCached reported as not cached when the list was built. An empty
		/// array means the dialog says there is nothing to download.
		/// </summary>
		public GarbezaAssetManager.BundleIndexInfo [] m_bundleList;
		/// <summary>
		/// Estimated download times, read through the m_3G, m_LTE and m_WiFi fields. These are
		/// filled in only when ClacDownloadSecond calls back.
		/// </summary>
		public DownloadUtility.DownloadTimes m_downloadTimes;
		/// <summary>
		/// The sum of Size over m_bundleList. It starts at the ulong default of 0 and is added to
		/// once, in the ClacDownloadSecond callback.
		/// </summary>
		public ulong m_totalSize;
	}

	//---------------------------------------------
	protected override void OnCreate()
	{

		// Adds one to the MenuOption page counter each time this screen is created.
		PvCountSetter.SetIncrement(PvCountTypes.MenuOption);
		// シーンのセットアップ
		GameObject root = ScreenManager.GetPanel( GarbezaScreenManager.Layer.GUI );

		// m_goScaler is the root for every path lookup in InitializeCommon, so this lookup has to
		// succeed before OnInitialize runs.
		if ( !Utility.FindChildNullCheck( root.transform, "AnchorOption/" + GameConst.FILE_DEF_PATH, out m_goScaler ) )
		{
			return;
		}
	}
	
	//---------------------------------------------
	protected override bool OnInitialize()
	{
		// All controls are wired before the fade resumes, so they are already set up when the
		// screen appears.
		InitializeCommon();

		ScreenMaskFade.FadeResume(FadeType.NoneSelected);

		return true;
	}
	
	//---------------------------------------------
	protected override bool OnStart()
	{
		// フェードアウト中は入れなくする
		if ( ScreenMaskFade.IsFading() )
		{
			// The screen refuses to start while ScreenMaskFade reports a fade in progress.
			return false;
		}

		return true;
	}
	
	//---------------------------------------------
	protected override void OnUpdate()
	{
	}
	
	//---------------------------------------------
	protected override bool OnStop()
	{
		return true;
	}

	//---------------------------------------------
	protected override bool OnTerminate()
	{
		return true;
	}

	//---------------------------------------------
	private void InitializeCommon()
	{
		// 戻るボタン
		if ( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( m_goScaler, "BackAll/BackButton", out m_backButton ) ||
			 !Utility.FindChildAndComponentNullCheck<CommonHomeUI>( m_goScaler, "TitleAll/GlobalMenuButtonAll", out m_homeButton ) )
		{
			// Each lookup that fails returns from the whole method. Every control after it in this
			// method is then left without callbacks, so the order of the sections decides what
			// still works.
			return;
		}

		m_backButton.FinishCallback = ( button ) =>
		{
			// The pop runs in the fade's completion callback, so the screen is removed only after
			// the LeftWave fade has run.
			ScreenMaskFade.DefaultRun( FadeType.LeftWave, () =>
									  {
										  ScreenManager.PopScreen();
									  } );
		};
		Utility.DisableMultipleInput( m_backButton );

		// SE音量
		if ( !Utility.FindChildAndComponentNullCheck<OptionSlideBarUI>( m_goScaler, "SEAll/VolumeAll", out m_seSlideBar ) )
		{
			return;
		}
		// The slider value is a float, and the cast truncates it before SetVolume. For example, a
		// Current of 57.8 sets a volume of 57. With Min 0 and Max 100, the stored volume stays
		// within 0 to 100.
		m_seSlideBar.ChangedValueCallback = ( slideBar ) =>
		{
			int value = ( int )slideBar.Current;
			SoundMgr.SetVolume( SoundCategory.SE, value );
		};
		m_seSlideBar.Min = 0f;
		m_seSlideBar.Max = 100f;
		// The slider starts at the volume the SoundManager already holds. The BGM and voice
		// sliders below follow the same pattern with their own categories.
		m_seSlideBar.Current = SoundMgr.GetVolume( SoundCategory.SE );

		// BGM音量
		if ( !Utility.FindChildAndComponentNullCheck<OptionSlideBarUI>( m_goScaler, "BGMAll/VolumeAll", out m_bgmSlideBar ) )
		{
			return;
		}
		m_bgmSlideBar.ChangedValueCallback = ( slideBar ) =>
		{
			int value = ( int )slideBar.Current;

			SoundMgr.SetVolume( SoundCategory.BGM, value );
		};
		m_bgmSlideBar.Min = 0f;
		m_bgmSlideBar.Max = 100f;
		m_bgmSlideBar.Current = SoundMgr.GetVolume( SoundCategory.BGM );

		// ボイス音量
		if ( !Utility.FindChildAndComponentNullCheck<OptionSlideBarUI>( m_goScaler, "VOICEAll/VolumeAll", out m_voiseSlideBar ) )
		{
			return;
		}
		m_voiseSlideBar.ChangedValueCallback = ( slideBar ) =>
		{
			int value = ( int )slideBar.Current;

			SoundMgr.SetVolume( SoundCategory.Voice, value );
		};
		m_voiseSlideBar.Min = 0f;
		m_voiseSlideBar.Max = 100f;
		m_voiseSlideBar.Current = SoundMgr.GetVolume( SoundCategory.Voice );


		// プッシュ通知
		GameObject pushNoticeTopGo = null;
		if ( !Utility.FindChildNullCheck( m_goScaler.transform, "PushNoticeAll", out pushNoticeTopGo ) ||
			 !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( pushNoticeTopGo, "ButtonON", out m_pushNoticeOnButton ) ||
			 !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( pushNoticeTopGo, "ButtonOFF", out m_pushNoticeOffButton ) )
			{
				return;
			}
			pushNoticeTopGo.SetActive( false);	// プッシュ通知は現時点でOFFで固定


		// バトルカメラのフォーカス
		GameObject battleCameraTopGo = null;
		if ( !Utility.FindChildNullCheck( m_goScaler.transform, "BattleCameraAll", out battleCameraTopGo ) ||
			 !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( battleCameraTopGo, "ButtonON", out m_battleCameraFocusOnButton ) ||
			 !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( battleCameraTopGo, "ButtonOFF", out m_battleCameraFocusOffButton ) )
		{
			return;
		}

		// Each focus button adds one to its own page counter, then saves the new flag and
		// refreshes both buttons through SetBattleCameraFocusEnable.
		m_battleCameraFocusOnButton.FinishCallback = ( GarbezaUIButton button ) =>
		{
			PvCountSetter.SetIncrement(PvCountTypes.OptionCameraFocusOn);
			SetBattleCameraFocusEnable( true );
		};
		Utility.DisableMultipleInput( m_battleCameraFocusOnButton );

		m_battleCameraFocusOffButton.FinishCallback = ( GarbezaUIButton button ) =>
		{
			PvCountSetter.SetIncrement(PvCountTypes.OptionCameraFocusOff);
			SetBattleCameraFocusEnable( false );
		};
		Utility.DisableMultipleInput( m_battleCameraFocusOffButton );

		// The initial button look comes from the stored preference, and this call does not write
		// the preference back.
		SetBattleCameraFocusButtonEnable( PlayerPreference.EnableBattleCameraFocus );

		// 一括ダウンロード
		if (! Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goScaler, "ButtonAll/DownloadButton", out m_downloadButton) ||
			! Utility.FindChildNullCheck(m_goScaler.transform, "CalcDownloadIndicator", out m_goCalcDownloadIndicator)        )
		{
			return;
		}
		// This is the only button here that also sets a ClickCallback. It turns off the screen
		// manager's event receiving, while FinishCallback starts the download confirmation.
		m_downloadButton.ClickCallback = ( button ) =>
		{
			ScreenManager.SetEventReceiver( false );		// 以降のイベントを受け付けない
		};
		m_downloadButton.FinishCallback = ( button ) =>
		{
			ConfirmDownload();
		};

		// The indicator stays hidden until CreateDownloadInfo shows it for the scan.
		m_goCalcDownloadIndicator.SetActive( false);		// 計算中表示は最初は隠す

		// キャッシュクリア
		if ( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( m_goScaler, "ButtonAll/CacheClearButton", out m_cacheClearButton ) )
		{
			return;
		}
		m_cacheClearButton.FinishCallback = ( button ) =>
		{
			ConfirmCacheClear();
		};
		Utility.DisableMultipleInput( m_cacheClearButton );

		// ユーザーリセット
		if ( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( m_goScaler, "ButtonAll/UserResetButton", out m_userRestButton ) )
		{
			return;
		}
		m_userRestButton.FinishCallback = ( button ) =>
		{
			ConfirmUserReset();
		};
		Utility.DisableMultipleInput( m_userRestButton );

		// 設定状態を初期化
		if ( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( m_goScaler, "ButtonAll/DefaultButton", out m_defaultButton ) )
		{
			return;
		}
		m_defaultButton.FinishCallback = ( button ) =>
		{
			ConfirmOptionDefault();
		};
		Utility.DisableMultipleInput( m_defaultButton );
	}

	//---------------------------------------------
  // 一括ダウンロードの確認開始
  //---------------------------------------------
  private void ConfirmDownload()
  {
    // The first press starts the scan coroutine, and the coroutine shows the dialog itself when it
    // ends. Later presses show the dialog from the stored m_downloadInfo without scanning again.
    if ( m_downloadInfo == null )
    {
      StartCoroutine( CreateDownloadInfo() );
    }
    else
    {
      ShowDownloadMessage();
    }
  }

  //---------------------------------------------
  // ダウンロード情報を作成
  //---------------------------------------------
  private IEnumerator CreateDownloadInfo()
  {
    // 計算中表示
    m_goCalcDownloadIndicator.SetActive( true );

    AssetBundleManager abMgr = Toolbox.Get<AssetBundleManager>();

    // ダウンロードリストを取得
    List<GarbezaAssetManager.BundleIndexInfo> fullList = abMgr.GetAllDownloadList();

    // キャッシュされてないアセットのみにする
    var nonCachedList = new List<GarbezaAssetManager.BundleIndexInfo>();
    // The scan loop measures real time since its last yield. Once that passes one frame's
    // duration, it yields and resets the timer. For example, if oneFrameSecond were 0.033 and the
    // IsCached checks had taken 0.04 s, the coroutine would pause here and go on next frame.
    float oneFrameSecond = Utility.FrameToTime( 1 );
    // realtimeSinceStartup ignores Time.timeScale, so the time budget holds even if game time is
    // scaled or paused.
    float startTime = UnityEngine.Time.realtimeSinceStartup;
    for ( int i = 0; i < fullList.Count; i++ )
    {
      // A bundle is kept only when IsCached returns false, so the array built below lists just
      // what still has to be fetched.
      if ( ! Toolbox.Get<AssetBundleManager>().IsCached( fullList[ i ] ) )
      {
        nonCachedList.Add( fullList[ i ] );
      }

      // カクつき防止
      if ( ( UnityEngine.Time.realtimeSinceStartup - startTime ) > oneFrameSecond )
      {
        startTime = UnityEngine.Time.realtimeSinceStartup;
        yield return null;
      }
    }

    // ダウンロード情報を格納
    m_downloadInfo = new DownloadInfo();
    // The bundle list is stored before the timing coroutine starts, because the callback below
    // reads m_bundleList to add up the sizes.
    m_downloadInfo.m_bundleList = nonCachedList.ToArray();

    // ダウンロード所要時間を計算
    StartCoroutine(
      DownloadUtility.ClacDownloadSecond( m_downloadInfo.m_bundleList,
      downloadTimes =>
      {
        // ダウンロード所要時間を格納
        m_downloadInfo.m_downloadTimes = downloadTimes;

        // The indicator is hidden only when the time estimate is ready, so it covers both the
        // cache scan and the timing calculation.
        m_goCalcDownloadIndicator.SetActive( false );

        // 容量の総和を計算
        for ( int i = 0; i < m_downloadInfo.m_bundleList.Length; i++ )
        {
          // For example, two bundles with Size 1,200,000 and 800,000 give an m_totalSize of
          // 2,000,000. That total is then turned into text for the dialog.
          m_downloadInfo.m_totalSize += m_downloadInfo.m_bundleList[ i ].Size;
        }

        // 確認ダイアログを表示
        ShowDownloadMessage();

      }, false ) );
  }

  //---------------------------------------------
  // ダウンロードメッセージを表示
  //---------------------------------------------
  private void ShowDownloadMessage()
  {
    MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();

    msgData.TitleText = SystemText.GetText( "txt_option_0020" );

    // With bundles left to fetch, the text key's format string gets four values: the total size as
    // text, then the 3G, LTE and WiFi time texts, as placeholders 0 to 3. With an empty list, a
    // one-button notice is shown instead.
    if ( m_downloadInfo.m_bundleList.Length > 0 )
    {
      // 容量、3G、LTE、WiFi
      string messageText = string.Format( SystemText.GetText( "txt_option_0021" ),
					  DownloadUtility.ConvertMemorySizeToText( m_downloadInfo.m_totalSize ),
					  DownloadUtility.ConvertDownloadTimeText( m_downloadInfo.m_downloadTimes.m_3G ),
					  DownloadUtility.ConvertDownloadTimeText( m_downloadInfo.m_downloadTimes.m_LTE ),
					  DownloadUtility.ConvertDownloadTimeText( m_downloadInfo.m_downloadTimes.m_WiFi ) );

      msgData.Text = messageText;
      msgData.FontSize = 22;

      // Slot 0 holds the negative choice and slot 1 the positive one, as in the other two-button
      // dialogs here except FinalConfirmUserReset.
      msgData.BtnActs = new MessageBoxManager.BtnActData[ 2 ];

      // No
      msgData.BtnActs[ 0 ] = new MessageBoxManager.BtnActData();
      msgData.BtnActs[ 0 ].BtnName = SystemText.GetText( "txt_sys_0008" );
      msgData.BtnActs[ 0 ].Act = () =>
      {
        // ザセツ
      };

      // Yes
      msgData.BtnActs[ 1 ] = new MessageBoxManager.BtnActData();
      msgData.BtnActs[ 1 ].BtnName = SystemText.GetText( "txt_sys_0007" );
      // Yes does not start the download at once. It sets CloseCompetedCallback, so RunDownload
      // runs after the message box has closed, while the page counter goes up right at the press.
      msgData.BtnActs[ 1 ].Act = () =>
      {
        MessageBox.CloseCompetedCallback = () =>
        {
          RunDownload( m_downloadInfo.m_bundleList );
        };
				PvCountSetter.SetIncrement(PvCountTypes.OptionAllDownload);
      };

    }
    else
    {
      // すでにキャッシュ済みなので、ダウンロードの必要なし
      msgData.Text = SystemText.GetText( "txt_option_0030" );
      msgData.FontSize = 22;

      msgData.BtnActs = new MessageBoxManager.BtnActData[ 1 ];

      msgData.BtnActs[ 0 ] = new MessageBoxManager.BtnActData();
      msgData.BtnActs[ 0 ].BtnName = SystemText.GetText( "txt_sys_0001" );
      msgData.BtnActs[ 0 ].Act = () =>
      {
      };
    }

    // The dialog is only queued here. The action for each choice runs later, when its button is
    // pressed.
    MessageBox.SetActive( msgData, true );
  }

  //---------------------------------------------
  // ダウンロードを開始し、そのまま完了終点をする
  //---------------------------------------------
  private void RunDownload( GarbezaAssetManager.BundleIndexInfo [] bundleList )
	{
		// The download screen is pushed after the Normal fade has run. It is then set up in the
		// push-completion callback, when it has become CurrentScreen.
		ScreenMaskFade.DefaultRun( FadeType.Normal, () =>
								  {
									  Toolbox.Get<GarbezaScreenManager>().PushScreen( "ScreenDownload", null, () =>
									  {
										  // The as cast gives null if the current screen is not a
										  // ScreenDownload, so the next line relies on the pushed
										  // screen already being current.
										  ScreenDownload downloadScreen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenDownload;
										  downloadScreen.BundleList = bundleList;
										  downloadScreen.IsCancelEnable = true;
										  // The finish and cancel callbacks only log a line.
										  // Cancelling is allowed through IsCancelEnable.
										  downloadScreen.FinishCallback = () =>
										  {
											  Console.Log( "ALL Bundle Download Finish" );
										  };
										  downloadScreen.CancelCallback = () =>
										  {
											  Console.Log( "ALL Bundle Download Cancel" );
										  };
									  } );
								  } );
  }

  //---------------------------------------------
  // キャッシュ削除の確認
  //---------------------------------------------
  private void ConfirmCacheClear()
  {
    MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();

    string messageText = string.Format( SystemText.GetText( "txt_option_0017" ) );

    msgData.TitleText = SystemText.GetText( "txt_option_0016" );
    msgData.Text = messageText;
    msgData.FontSize = 22;

    msgData.BtnActs = new MessageBoxManager.BtnActData[ 2 ];

    // いいえ
    msgData.BtnActs[ 0 ] = new MessageBoxManager.BtnActData();
    msgData.BtnActs[ 0 ].BtnName = SystemText.GetText( "CacheClear_003" );
    msgData.BtnActs[ 0 ].Act = () =>
    {
      // ザセツ
    };

    // はい
    msgData.BtnActs[ 1 ] = new MessageBoxManager.BtnActData();
    msgData.BtnActs[ 1 ].BtnName = SystemText.GetText( "CacheClear_004" );
    // Event receiving is switched off and the loading indicator started before the fade, so
    // nothing else can be used while the cache is cleared.
    msgData.BtnActs[ 1 ].Act = () =>
    {
      // 以降のイベントを受け付けない
      ScreenManager.SetEventReceiver( false );

      // ローディング表示開始
      Toolbox.Get<LoadIndicatorManager>().SetRun( true, LoadIndicatorManager.Type.Loading );

      // Each step starts in the completion callback of the step before it. Screens are cleared,
      // then the scene, and only then is the asset bundle cache wiped with Caching.CleanCache and
      // the master cache cleared.
      ScreenMaskFade.DefaultRun( FadeType.LeftWave, () =>
      {
        // 画面のリソースを破棄
        ScreenManager.ClearScreen( () =>
        {
          // 背景・カメラのリソースを破棄
          Toolbox.Get<SceneManager>().ClearScene( () =>
          {
            // キャッシュクリア
            Caching.CleanCache();
            // FinishCacheClear runs only after MasterCacheClear calls back, so it is the one place
            // where event receiving and the loading indicator are restored after a cache clear.
            StaticGameVarbs.MasterCacheClear( () => { FinishCacheClear();} );
          });
        });
      });
    };

    MessageBox.SetActive( msgData, true );
  }

  //---------------------------------------------
  // キャッシュクリア終了
  //---------------------------------------------
  private void FinishCacheClear()
  {
    // イベントの受け付けを再開
    ScreenManager.SetEventReceiver( true );

    // ローディング表示終了
    Toolbox.Get<LoadIndicatorManager>().SetRun( false, LoadIndicatorManager.Type.Loading );

    MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();

    string messageText = string.Format( SystemText.GetText( "txt_option_0019" ) );

    msgData.TitleText = SystemText.GetText( "txt_option_0018" );
    msgData.Text = messageText;
    msgData.FontSize = 22;

    msgData.BtnActs = new MessageBoxManager.BtnActData[ 1 ];

    msgData.BtnActs[ 0 ] = new MessageBoxManager.BtnActData();
    msgData.BtnActs[ 0 ].BtnName = SystemText.GetText( "txt_sys_0001" );

    // The callback passed as the third argument stops the BGM and, once that has finished,
    // switches to the scene named SceneWarning. After a cache clear, the screen therefore moves on
    // to that scene and does not come back to the options.
    MessageBox.SetActive( msgData, true, () =>
    {
      Toolbox.Get<SoundManager>().StopBgm( () =>
      {
        Toolbox.Get<SceneManager>().SetScene( new SceneManager.SceneParameter( "SceneWarning" ) );
      });
    });
  }

  //---------------------------------------------
  // ユーザーリセットの確認開始
  //---------------------------------------------
  private void ConfirmUserReset()
  {
    MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();

    string messageText = string.Format( SystemText.GetText( "txt_option_0023" ) );

    msgData.TitleText = SystemText.GetText( "txt_option_0022" );
    msgData.Text = messageText;
    msgData.FontSize = 22;

    msgData.BtnActs = new MessageBoxManager.BtnActData[ 2 ];

    // No
    msgData.BtnActs[ 0 ] = new MessageBoxManager.BtnActData();
    msgData.BtnActs[ 0 ].BtnName = SystemText.GetText( "txt_sys_0008" );
    msgData.BtnActs[ 0 ].Act = () =>
    {
      // ザセツ
    };

    // Yes
    msgData.BtnActs[ 1 ] = new MessageBoxManager.BtnActData();
    msgData.BtnActs[ 1 ].BtnName = SystemText.GetText( "txt_sys_0007" );
    // The final confirmation opens from CloseCompetedCallback, so it is set up only after this
    // first dialog has finished closing.
    msgData.BtnActs[ 1 ].Act = () =>
    {
      MessageBox.CloseCompetedCallback = () =>
      {
        FinalConfirmUserReset();
      };
    };

    MessageBox.SetActive( msgData, true );
  }


  //---------------------------------------------
  // ユーザーリセットの確認
  //---------------------------------------------
  private void FinalConfirmUserReset()
  {
    MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();

    string messageText = string.Format( SystemText.GetText( "txt_option_0025" ) );

    msgData.TitleText = SystemText.GetText( "txt_option_0024" );	// ユーザーリセット

    msgData.TitleFontSize = 22;

    msgData.Text = messageText;
    msgData.FontSize = 22;

    msgData.BtnActs = new MessageBoxManager.BtnActData[ 2 ];

    msgData.BtnActs[ 0 ] = new MessageBoxManager.BtnActData();
    msgData.BtnActs[ 0 ].BtnName = SystemText.GetText( "txt_sys_0007" );
		// In this dialog Yes is in slot 0, with the YES_BTN_NAME sprite and its own sound, and No
		// is in slot 1. That is the reverse of the other dialogs in this screen.
		msgData.BtnActs[ 0 ].SEName	  = "PLAY_SE_0001";	// 肯定のボタン押下音
    msgData.BtnActs[ 0 ].Act = () =>
    {
      // The reset request is sent only after this dialog has closed. It is the second Yes in a
      // row.
      MessageBox.CloseCompetedCallback = () =>
      {
        // ユーザーリセット接続
        ConnectUserResetRun();
      };
    };
    msgData.BtnActs[ 0 ].SpriteName = GameConst.YES_BTN_NAME;

    msgData.BtnActs[ 1 ] = new MessageBoxManager.BtnActData();
    msgData.BtnActs[ 1 ].BtnName = SystemText.GetText( "txt_sys_0008" );
    msgData.BtnActs[ 1 ].SpriteName = GameConst.NO_BTN_NAME;
		msgData.BtnActs[ 1 ].SEName	  = "PLAY_SE_0002";	// 否定のボタン押下音
    msgData.BtnActs[ 1 ].Act = () =>
    {
      // ザセツ
    };


    MessageBox.SetActive( msgData, true );

  }

  //---------------------------------------------
  // ユーザーリセット接続を開始します
  //---------------------------------------------
  private void ConnectUserResetRun()
  {
    // Event receiving is switched off before the ResetRun request is posted with an empty payload.
    // Nothing in this method turns it back on.
    ScreenManager.SetEventReceiver( false );			// イベントを受け付けない
    Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.ResetRun, string.Empty );
  }

  //---------------------------------------------
  // 初期化の確認
  //---------------------------------------------
  void ConfirmOptionDefault()
  {
    MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();

    string messageText = string.Format( SystemText.GetText( "txt_option_0027" ) );

    msgData.TitleText = SystemText.GetText( "txt_option_0026" );
    msgData.Text = messageText;
    msgData.FontSize = 22;

    msgData.BtnActs = new MessageBoxManager.BtnActData[ 2 ];

    // No
    msgData.BtnActs[ 0 ] = new MessageBoxManager.BtnActData();
    msgData.BtnActs[ 0 ].BtnName = SystemText.GetText( "txt_sys_0008" );
    msgData.BtnActs[ 0 ].Act = () =>
    {
      // ザセツ
    };

    // Yes (初期化する)
    msgData.BtnActs[ 1 ] = new MessageBoxManager.BtnActData();
    msgData.BtnActs[ 1 ].BtnName = SystemText.GetText( "txt_sys_0007" );
    // Defaults are applied as soon as Yes is pressed. The completion notice waits on
    // CloseCompetedCallback until the dialog has closed.
    msgData.BtnActs[ 1 ].Act = () =>
    {
      SetDefaultOption();

      MessageBox.CloseCompetedCallback = () =>
      {
        FinishOptionDefault();
      };
    };

    MessageBox.SetActive( msgData, true );
  }

  //---------------------------------------------
  // ゲーム設定を初期状態にするメソッド
  //---------------------------------------------
  private void SetDefaultOption()
  {
    // 各
    m_seSlideBar.Current = 100;		// SE
    // All three sliders are set to 100, the top of their 0 to 100 range.
    m_bgmSlideBar.Current = 100;		// BGM
    m_voiseSlideBar.Current = 100;		// ボイス

    // 詳細
    SoundMgr.SetVolume( SoundCategory.SE, 100 );			// 上とは別に　SE
    // The volumes are also set on the SoundManager directly, so they become 100 whether or not
    // setting Current fires ChangedValueCallback.
    SoundMgr.SetVolume( SoundCategory.BGM, 100 );			// 上とは別に　BGM
    SoundMgr.SetVolume( SoundCategory.Voice, 100 );		// 上とは別に　ボイス

    // バトルカメラのフォーカス
    SetBattleCameraFocusEnable( true );
  }

  //---------------------------------------------
  // ゲーム設定の初期化終了
  //---------------------------------------------
  private void FinishOptionDefault()
  {
    MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();

    string messageText = string.Format( SystemText.GetText( "txt_option_0029" ) );

    msgData.TitleText = SystemText.GetText( "txt_option_0028" );
    msgData.Text = messageText;
    msgData.FontSize = 22;

    // The single button gets only a BtnName and no Act.
    msgData.BtnActs = new MessageBoxManager.BtnActData[ 1 ];

    msgData.BtnActs[ 0 ] = new MessageBoxManager.BtnActData();
    msgData.BtnActs[ 0 ].BtnName = SystemText.GetText( "txt_sys_0001" );

    MessageBox.SetActive( msgData, true );
  }

  //---------------------------------------------
  // プッシュ通知の登録可否
  //---------------------------------------------
  private bool IsNotifyRegistered()
  {
    bool isSuccess = true;

    isSuccess = GCM.IsRegistered();

    return isSuccess;
  }

	//---------------------------------------------
  // プッシュ通知を有効にするかどうかを設定
  //---------------------------------------------
  private void SetPushNoticeEnable( bool isEnable )
  {
    if ( isEnable )
    {
      // 通知を受け取る設定
      GCM.Register();
      GCM.SetRegisteredOnServer( true );

      // プッシュ通知用トークン
      string newRegistrationId = GCM.GetRegistrationId();

      // 前回のトークンと異なる場合、サーバーにトークンの更新を通知
      if ( ! string.Equals( PlayerPreference.PushNotifyToken, newRegistrationId ) )
      {
        PlayerPreference.PushNotifyToken = newRegistrationId;
        Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.UserPushNotifyKey, string.Empty );
      }
    }
    else
    {
      // プッシュ通知を受け取らない設定
      GCM.Unregister();
      GCM.SetRegisteredOnServer( false );

      PlayerPreference.PushNotifyToken = string.Empty;
    }

    SetPushNoticeButtonEnable( isEnable );
  }

  private void SetPushNoticeButtonEnable( bool isEnable )
  {
    m_pushNoticeOnButton.SpriteName = isEnable ? SelectSpriteName : NotSelectSpriteName;
    m_pushNoticeOnButton.SetEnable( ! isEnable );

    m_pushNoticeOffButton.SpriteName = isEnable ? NotSelectSpriteName : SelectSpriteName;
    m_pushNoticeOffButton.SetEnable( isEnable );
  }

  /// <summary>
  /// Saves the flag to PlayerPreference first and then refreshes both buttons, so what is stored
  /// and what is shown stay in step.
  /// </summary>
  private void SetBattleCameraFocusEnable( bool isEnable )
  {
    PlayerPreference.EnableBattleCameraFocus = isEnable;
    SetBattleCameraFocusButtonEnable( isEnable );
  }

  private void SetBattleCameraFocusButtonEnable( bool isEnable )
  {
    // The button for the current state gets SelectSpriteName and is disabled, and the other gets
    // NotSelectSpriteName and is enabled. For example, with isEnable true, On shows
    // SelectSpriteName and cannot be pressed, while Off can, so only a change of setting is
    // possible.
    m_battleCameraFocusOnButton.SpriteName = isEnable ? SelectSpriteName : NotSelectSpriteName;
    m_battleCameraFocusOnButton.SetEnable( ! isEnable );

    m_battleCameraFocusOffButton.SpriteName = isEnable ? NotSelectSpriteName : SelectSpriteName;
    m_battleCameraFocusOffButton.SetEnable( isEnable );
  }
}
