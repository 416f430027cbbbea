/*
 * Drives the title screen. On creation it finds the UI parts under the GUI panel, wires the
 * tap-to-start, cache-clear, transfer and Lobi buttons, and creates four sprite animation players,
 * all stopped. On start it hides the UI and plays the logo intro and the background once. When the
 * background ends, the state becomes Flash. OnUpdate then swaps in the looping background, plays
 * the flash and shows the UI. A tap moves on to the next scene only after the flash completes. The
 * logo keeps looping through a wait action that OnUpdate invokes each frame.
 */
using UnityEngine;
using System;


public class ScreenTitle : GarbezaScreenBase
{
    #region AnimLogo
    /// <summary>
    /// In lasts until the background player's completion callback sets Flash. OnUpdate handles
    /// Flash in a single frame and then sets Finish.
    /// </summary>
    enum AnimState
    {
        In,                               // フェードイン
        Flash,                            // フラッシュ再生中
        Finish,                           // アニメーション終了状態

        NumOfState,
    };

    #region Path

    const string LogoSsaFilePath = "2D/SSAnim/AnimData/opttl_04_anime_ssa";
    const string BackgroundSsaFilePath = "2D/SSAnim/AnimData/opttl_01_anime_ssa";
    const string BackgroundLoopSsaFilePath = "2D/SSAnim/AnimData/opttl_02_anime_ssa";
    const string FlashSsaFilePath = "2D/SSAnim/AnimData/opttl_03_anime_ssa";

    #endregion //#region Path

    #region Const

    /// <summary>
    /// The logo plays frames 0–120 once, then repeats frames 121–210; the two ranges do not
    /// overlap.
    /// </summary>
    const int          LogoNonLoopAnimEndFrame       = 120;                  // ノンループアニメの終了フレーム数.
    const int          LogoLoopAnimStartFrame        = 121;
    const int          LogoLoopAnimEndFrame          = 210;                  // ループアニメの終了フレーム数.

    #endregion //#region Const

    #endregion //#region AnimLogo

    SceneTitle  m_sceneTitle;               //  タイトルシーンをキャッシュ.
    GameObject  m_goGUIScaler;              //  UIScalerフル.

    GameObject       m_goFrontGUIScaler;
    DeviceTransferUI m_deviceTransferUI;

    GarbezaUIButton m_tapToStartButton;        //  TapStart.
    GameObject   m_goTapToStartSpriteParent;

    /// <summary>
    /// Starts as Finish so OnUpdate skips the state machine until PlayStartAnimation sets In.
    /// </summary>
    AnimState m_animState = AnimState.Finish;                   //! 演出の進行状態.
    /// <summary>
    /// Set true when the intro starts and cleared only by the flash completion callback. While
    /// true, the tap-to-start FinishCallback re-enables events but does not change scene.
    /// </summary>
    bool      m_isNotTapToScreen;

    #region AnimLogo

    GarbezaSsSpritePlayer m_logoAnimPlayer;                                         // ロゴアニメの再生を行うアニメプレイヤー.
    GarbezaSsSpritePlayer m_bgAnimPlayer;
    GarbezaSsSpritePlayer m_bgLoopAnimPlayer;
    GarbezaSsSpritePlayer m_flashAnimPlayer;
    /// <summary>
    /// Reset to 0 by PlayStartAnimation and accumulated in OnUpdate only while m_animState is not
    /// Finish.
    /// </summary>
    float              m_playAnimElapsedTime;               // アニメ演出再生時間(秒)

    #endregion //#region AnimLogo

    GarbezaUIText     m_userIdText;            //  ユーザーIDテキスト.
    GarbezaUIText     m_verText;               //  バーージョンテキスト.
    GarbezaUIButton   m_cacheClearButton;      //  キャッシュクリアボタン.
    GarbezaUIButton   m_uIDMButton;            //  UIDMボタン.
    GarbezaUIButton   m_LobiButton;            //  Lobiボタン.

    /// <summary>
    /// Non-null only between the end of one logo segment and the start of the next loop segment.
    /// OnUpdate invokes it every frame, and it clears itself once it starts playback.
    /// </summary>
    Action m_logoAnimLoopWaitState;             //! ロゴループアニメの再生までの待機ステート

    /// <summary>
    /// Fetched from Toolbox on every access rather than cached.
    /// </summary>
    GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

    protected override void OnCreate()
    {
        InitializeOnCreate();
    }

    protected override bool OnInitialize()
    {
        return true;
    }

    protected override bool OnStart()
    {
        ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);  // フェードアウトしているかもしれないので回復させる.
        // The UI is hidden before the intro starts and is shown again only by the Flash case in
        // OnUpdate.
        SetUIEnable(false);
        PlayStartAnimation();

        return true;
    }

    /// <summary>
    /// 更新.
    /// </summary>
    protected override void OnUpdate()
    {
        #region AnimLogo

        // The elapsed time only advances during In and Flash, because Finish skips this block.
        if(m_animState != AnimState.Finish)
        {
            m_playAnimElapsedTime += Time.deltaTime;

            // 状態に応じて処理をする.
            switch(m_animState)
            {
            default:
                Console.LogError("Illegal AnimState = " + m_animState, true);
                break;

            case AnimState.In:
                break;

            // Runs once: the case ends by setting Finish, so the background swap and flash start
            // happen in a single frame.
            case AnimState.Flash:
                // 背景を消す
                if(m_bgAnimPlayer != null)
                {
                    m_bgAnimPlayer.Stop();
                }
                // それで出てくる背景アニメを再生
                if(m_bgLoopAnimPlayer != null)
                {
                    m_bgLoopAnimPlayer.Play(true, null);
                }
                // 強力なフラッシュを再生
                m_flashAnimPlayer.Play(false, 
                    () => {
                        m_isNotTapToScreen = false;
                        m_animState = AnimState.Finish;
                    });

                // The UI becomes visible as soon as the flash starts, but taps only advance after
                // the flash's completion callback has run.
                SetUIEnable(true);
                m_animState = AnimState.Finish;
                break;
            }
        }

        // ロゴループアニメの再生までの待機ステート
        if( m_logoAnimLoopWaitState != null ){
            m_logoAnimLoopWaitState.Invoke();
        }

        #endregion //#region AnimLogo

    }

    protected override bool OnStop()
    {
        return true;
    }

    protected override bool OnTerminate()
    {
        return true;
    }

    /// <summary>
    /// Formats the userId into the system text template txt_title_0001. Does nothing if the text
    /// element was not found during creation.
    /// </summary>
    public void ShowUserId( string userId )
    {
        if(m_userIdText != null)
        {
            m_userIdText.Text = string.Format(SystemText.GetText("txt_title_0001"), userId);
        }
    }

    void InitializeOnCreate()
    {
        // Each failed lookup below returns early and leaves every later field null, which is why
        // SetUIEnable and PlayStartAnimation null-check them. The Flash state is only reachable
        // through the background player's callback, so if the players were never created, the
        // unchecked flash player is never reached.
        m_sceneTitle = Toolbox.Get<SceneManager>().CurrentScene as SceneTitle;
        if(m_sceneTitle == null)
        {
            Console.LogError("Not CurrentScene SceneTitle", true);
            return;
        }

        ///////////////////////////////////
        // UIScaler
        GameObject anchorTitle = ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);

        // === TitleAll 画面下部メニュー ===
        if(!Utility.FindChildNullCheck(anchorTitle.transform, "AnchorTitle/" + GameConst.FILE_DEF_PATH, out m_goGUIScaler))
        {
            return;
        }

        // === TapToStartButton ===
        if(!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "TapToStartButton", out m_tapToStartButton) ||
           !Utility.FindChildNullCheck(m_tapToStartButton.transform, "Root/TitleAll", out m_goTapToStartSpriteParent))
        {
            return;
        }

        // The click handler disables the screen's event receiver, and the finish handler
        // re-enables it, so other input is blocked between the two.
        m_tapToStartButton.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };

        m_tapToStartButton.FinishCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(true);

            if(!m_isNotTapToScreen)
            {
                Toolbox.Get<SoundManager>().PlaySe( "PLAY_SE_0004" );    // TapToStartボタンの音を再生.
                SendNextScene();
            }
        };

        // === UserID ===
        if(!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goGUIScaler, "UserId", out m_userIdText))
        {
            return;
        }

        // tapt4-102の仕様
        // 起動時にIDが設定済みの場合表示させる
        if( PlayerPreference.UserId != string.Empty )
        {
            ShowUserId( PlayerPreference.UserId );
        }

        // === Version ===
        if(!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goGUIScaler, "Version", out m_verText))
        {
            return;
        }

        // The native plugin's version string is formatted into the template txt_title_0002.
        string verName = NativeUnityPlugin.GetApplicationVersion();

        m_verText.Text = string.Format(SystemText.GetText("txt_title_0002"), verName);

        // === CacheClear ===
        if(!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "CacheClear", out m_cacheClearButton))
        {
            return;
        }

        // キャッシュクリアのメッセージボックスを起動
        m_cacheClearButton.FinishCallback = (button) =>
        {
            MessageBoxManager.MsgData md = new MessageBoxManager.MsgData();
            string text = string.Format(SystemText.GetText("CacheClear_002"));

            md.TitleText = SystemText.GetText("CacheClear_001");
            md.Text = text;
            md.FontSize = 22;
            md.BtnActs = new MessageBoxManager.BtnActData[2];
            md.BtnActs[0] = new MessageBoxManager.BtnActData();
            md.BtnActs[0].BtnName = SystemText.GetText("CacheClear_003");
            md.BtnActs[1] = new MessageBoxManager.BtnActData();
            md.BtnActs[1].BtnName = SystemText.GetText("CacheClear_004");

            md.BtnActs[1].Act = m_sceneTitle.CacheClear;

            Toolbox.Get<MessageBoxManager>().SetActive(md);
        };

        Utility.DisableMultipleInput(m_cacheClearButton);

        ///////////////////////////////////
        // Animation
        m_logoAnimPlayer = GarbezaSsSpritePlayer.Create(LogoSsaFilePath, m_goGUIScaler);
        m_logoAnimPlayer.Stop();    // 最初は何もない.
        m_logoAnimPlayer.UIParts.IsSpecialRenderQueue = true;
        m_logoAnimPlayer.UIParts.SpecialRenderQueue   = 5;     // BGの上で、UIより下
        m_bgAnimPlayer = GarbezaSsSpritePlayer.Create(BackgroundSsaFilePath, m_goGUIScaler);
        m_bgAnimPlayer.Stop();
        m_bgLoopAnimPlayer = GarbezaSsSpritePlayer.Create(BackgroundLoopSsaFilePath, m_goGUIScaler);
        m_bgLoopAnimPlayer.Stop();
        m_flashAnimPlayer = GarbezaSsSpritePlayer.Create(FlashSsaFilePath, m_goGUIScaler);
        m_flashAnimPlayer.Stop();
        m_flashAnimPlayer.UIParts.IsSpecialRenderQueue = true;
        m_flashAnimPlayer.UIParts.SpecialRenderQueue = 2; // BGの上で他UIの下

        InitializeDeviceTransferUI();
    }

    void InitializeDeviceTransferUI()
    {
        // Does nothing if the AnchorTransfer object is absent. The Lobi and UIDM buttons are
        // looked up under m_goGUIScaler, not under the transfer anchor. A failure at any step
        // leaves the later buttons unwired and the plugin message callback unset.
        GameObject anchorTitle = ScreenManager.GetGameObject("AnchorTransfer");
        if(anchorTitle != null)
        {
            if(!Utility.FindChildNullCheck(anchorTitle.transform, GameConst.FILE_DEF_PATH, out m_goFrontGUIScaler) ||
               !Utility.FindChildAndComponentNullCheck<DeviceTransferUI>(m_goFrontGUIScaler, "Root", out m_deviceTransferUI))
            {
                return;
            }

            if(!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "Lobi", out m_LobiButton))
            {
                return;
            }

            m_LobiButton.FinishCallback =
                (button) =>{
                    NativeUnityPlugin.LobiCommunityOpen();
                };

            Utility.DisableMultipleInput(m_LobiButton);

            if(!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "UIDMButton", out m_uIDMButton))
            {
                return;
            }

            m_uIDMButton.FinishCallback =
                (button) =>{
                    m_deviceTransferUI.UIInitializer();
                };

            Utility.DisableMultipleInput(m_uIDMButton);

            // m_sceneTitle is non-null here, because InitializeOnCreate returns before this call
            // when the current scene is not a SceneTitle. Native plugin messages are forwarded to
            // the transfer UI.
            m_sceneTitle.m_PluginMessage.SetCatchMessageCallback(
                (message) =>{
                    Console.LogWarning("ScreenTitle: SetCatchMessage = " + message, true);

                    m_deviceTransferUI.SetCatchMessage(message);
                });
        }
    }

    #region AnimLogo

    void PlayStartAnimation()
    {
        // Blocks scene-changing taps until the flash completes. The logo's completion starts the
        // loop cycle, and the background's completion moves the state to Flash.
        m_animState = AnimState.In;
        m_playAnimElapsedTime = 0f;
        m_isNotTapToScreen = true;

        // ロゴの特殊演出を再生.
        if(m_logoAnimPlayer != null)
        {
            m_logoAnimPlayer.Play(0, LogoNonLoopAnimEndFrame, false, 
                () => {
                    SetLogoAnimLoopWait();
                });
        }
        if(m_bgAnimPlayer != null)
        {
            m_bgAnimPlayer.Play(false, 
                () => {
                    m_animState = AnimState.Flash;
                });
        }
    }

    // ロゴの非ループアニメ再生終了後に呼ばれる待機アクションを設定する
    void SetLogoAnimLoopWait(){
        // With waitTime at 0, the first invocation drops it below zero and starts the loop segment
        // on the next OnUpdate. Each call captures a fresh local, so every cycle starts its wait
        // from 0.
        float waitTime = 0f;
        m_logoAnimLoopWaitState = () => {
            waitTime -= Time.deltaTime;
            if(waitTime <= 0f){
                // Cleared before Play so the action runs once per cycle. The segment's completion
                // callback installs the next action, which repeats frames 121–210 indefinitely.
                m_logoAnimLoopWaitState = null;
                m_logoAnimPlayer.Play( LogoLoopAnimStartFrame, LogoLoopAnimEndFrame, false, 
                    () => {
                        SetLogoAnimLoopWait();
                    });
            }
        };
    }

    #endregion //#region AnimLogo

    // UIの設定.
    void SetUIEnable(bool isEnable)
    {
        // Every element is null-checked because InitializeOnCreate may have stopped before finding
        // it.
        if(m_goTapToStartSpriteParent != null)
        {
            m_goTapToStartSpriteParent.SetActive(isEnable);
        }
        if(m_userIdText != null)
        {
            m_userIdText.gameObject.SetActive(isEnable);
        }
        if(m_verText != null)
        {
            m_verText.gameObject.SetActive(isEnable);
        }
        if(m_cacheClearButton != null)
        {
            m_cacheClearButton.gameObject.SetActive(isEnable);
        }
        if(m_uIDMButton != null)
        {
            m_uIDMButton.gameObject.SetActive(isEnable);
        }
        if(m_LobiButton != null)
        {
            m_LobiButton.gameObject.SetActive(isEnable);
        }
    }

    // シーン移行の糸口を作る.
    void SendNextScene()
    {
        // Looks up the current scene again instead of using m_sceneTitle, logging an error and
        // doing nothing if that scene is not a SceneTitle.
        SceneTitle sceneTitle = Toolbox.Get<SceneManager>().CurrentScene as SceneTitle;
        if(sceneTitle == null)
        {
            Console.LogError("scene error ! @ ScreenTitle", true);
            return;
        }

        sceneTitle.SendStartCheck();
    }
}
