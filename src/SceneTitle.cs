/*
 * Handles the title scene. OnCreate shows the title screen, attaches a PluginCatchMessage
 * component and starts the title music, and OnStart waits until the music callback has fired.
 * SendStartCheck decides what happens at start: a changed server target leads to a cache clear, a
 * first user in the tutorial requests user status, and a stored battle token offers a choice
 * between resume and home. Otherwise the home request is sent. The response handlers SceneChange
 * and TutorialUserSetupResponse then reset static parameters and set the next scene.
 */
using UnityEngine;


/// <summary>
/// タイトル、ローディングのシーンです.
/// </summary>
public class SceneTitle : SceneBase
{
    const string NextSceneName = "SceneLoadResource";

    /// <summary>
    /// Set by the PlayBgm callback; OnStart returns false until it is true.
    /// </summary>
    bool m_bgmInit;


    //スロットルで飛んでくるURLスキーム
    public PluginCatchMessage m_PluginMessage;

    
    GarbezaSystemText SystemText
    {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    MessageBoxManager MessageBox
    {
        get { return Toolbox.Get<MessageBoxManager>(); }
    }
    
    

    /// <summary>
    /// 初期化時の処理を行います.
    /// </summary>
    /// @note ここで行った処理は、シーンのステートが "Initialize"の時に行われます.
    protected override void OnCreate()
    {
        Toolbox.Get<GarbezaScreenManager>().SetScreen("ScreenTitle", null, null);

        // スキーム受け取りオブジェクトを取得。
        m_PluginMessage = Utility.SetComponent<PluginCatchMessage>(this.gameObject);

        Sound.PlayBgm("bgm_001", () => { m_bgmInit = true; });
    }


    /// <summary>
    /// 開始時の処理を行います.
    /// </summary>
    protected override bool OnStart()
    {
        if (!m_bgmInit) return false;
        return true;
    }



    /// <summary>
    /// シーンの更新ループ
    /// </summary>
    protected override void OnUpdate() { }


    /// <summary>
    /// 終了時の処理を行います.
    /// </summary>
    protected override bool OnTerminate()
    {
        Toolbox.Get<GarbezaScreenManager>().ClearScreen();
        return true;
    }



    private void RequestSceneHome()
    {
        // Clearing the token drops any pending battle, so a later SendStartCheck will not offer to
        // resume it.
        PlayerPreference.BattleToken = string.Empty;

        ScreenMaskFade.DefaultRun(FadeType.Normal,
                                  () => {
                                        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.FirstUpdateHome, string.Empty);
                                      });
    }

    private void RequestResumeBattle()
    {
        ScreenMaskFade.DefaultRun(FadeType.Normal,
                                  () => {
                                      Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.ResumeBattlePlay, string.Empty);
                                  });
    }


    /// <summary>
    /// キャッシュクリアを行います
    /// </summary>
    public void CacheClear()
    {
        ScreenManager.SetEventReceiver(false);
        Toolbox.Get<LoadIndicatorManager>().SetRun(true, LoadIndicatorManager.Type.Loading);
        // Each step starts only in the previous step's callback: fade, clear screens, clear
        // scenes, clean Unity's asset bundle cache, clear the master cache, then FinishCacheClear.
        ScreenMaskFade.DefaultRun(FadeType.LeftWave,
                                  () => {
                                        ScreenManager.ClearScreen(() => {
                                            this.SceneManager.ClearScene(() => {
                                                Caching.CleanCache();
                                                StaticGameVarbs.MasterCacheClear(() => {
                                                    FinishCacheClear();
                                                });
                                            });
                                        });
                                  });
    }


    void FinishCacheClear()
    {
        ScreenManager.SetEventReceiver(true);
        Toolbox.Get<LoadIndicatorManager>().SetRun(false, LoadIndicatorManager.Type.Loading);
        MessageBoxManager.MsgData data = new MessageBoxManager.MsgData();
        string message = string.Format(SystemText.GetText("txt_option_0019"));
        data.TitleText = SystemText.GetText("txt_option_0018");
        data.Text = message;
        data.FontSize = 22;
        data.BtnActs = new MessageBoxManager.BtnActData[1];
        data.BtnActs[0] = new MessageBoxManager.BtnActData();
        data.BtnActs[0].BtnName = SystemText.GetText("txt_sys_0001");
        // After the single button is handled, the music stops and the game restarts from
        // SceneWarning, which moves on to SceneTitle.
        MessageBox.SetActive(data, true, () => { Toolbox.Get<SoundManager>().StopBgm(() => { Toolbox.Get<SceneManager>().SetScene(new SceneManager.SceneParameter("SceneWarning")); }); });
    }

    /// <summary>
    /// 起動時処理
    /// </summary>
    public void SendStartCheck()
    {
        // Example: if the last recorded target differs from the current one, a warning appears
        // whose action clears the cache and stores the current target. FirstLaunch is excluded, so
        // the first run skips this. This branch returns early, so the play time count is not
        // started.
        if (PlayerPreference.LastApiAccessTarget != RequestClient.AccessTarget.FirstLaunch && PlayerPreference.LastApiAccessTarget != RequestClient.NowApiAccessTarget)
        {
            string title = SystemText.GetText("txt_sys_0020");
            string message = string.Format(SystemText.GetText("txt_server_0016"), PlayerPreference.LastApiAccessTarget, RequestClient.NowApiAccessTarget);
            Toolbox.Get<MessageBoxManager>().SetActive(title, message, (System.Action)null,
                () =>
                {
                    CacheClear();
                    PlayerPreference.LastApiAccessTarget = RequestClient.NowApiAccessTarget;
                });
            return;
        }

        PlayerPreference.LastApiAccessTarget = RequestClient.NowApiAccessTarget;

        // A first user who is not in tutorial progress gets no request here.
        if (PlayerPreference.FirstUser)
        {
            if (Tutorial.isInProgress)
            {
                ScreenMaskFade.DefaultRun(FadeType.LeftWave, 
                                          () => Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UserAndServiceStatus, string.Empty));
            }
        }
        else if (string.IsNullOrEmpty(PlayerPreference.BattleToken) == false)
        {
            //UIに使用するテキストの設定
            string title = SystemText.GetText("txt_title_0005");
            string message = SystemText.GetText("ResumeBattle_001");
            
            string[] btnNames = new string[] {  SystemText.GetText("txt_sys_0008"), 
                                                SystemText.GetText("ResumeBattle_002")
            };
            // Button order matches btnNames: the first returns home and discards the battle token,
            // and the second resumes the battle.
            System.Action[] acts = new System.Action[] {   RequestSceneHome, 
                                                           RequestResumeBattle
            };

            //実際にメッセージボックス生成
            MessageBox.SetActive(title, message, 22, btnNames, acts, true, (System.Action)null, MessageBoxManager.MsBtnActionType.Always);
            
        }
        else
        {
            //	ユーザー情報更新
            RequestSceneHome();
        }

        // All three branches above reach this call; the target mismatch branch does not.
        StaticGameVarbs.StartPlayTimeCount();
    }


    /// <summary>
    /// チュートリアルユーザーの作成
    /// </summary>
    /// <param name="fSuccess"></param>
    public void TutorialUserSetupResponse(bool fSuccess)
    {
        if(fSuccess)
        {
            //　チュートリアルへの遷移
            GotoTutorial();
        }
    }
    
    
	/// <summary>
	/// シーンチェンジ
	/// </summary>
	/// <param name="fSuccess"></param>
    public void SceneChange(bool fSuccess, string sceneName = NextSceneName)
    {
        // Input is turned back on for both outcomes.
        ScreenManager.SetEventReceiver(true);
        if (fSuccess)
        {
            StaticGameVarbs.TitleInitStaticParams();
            Toolbox.Get<SceneManager>().SetScene(sceneName);

        }
        else
        {
            ScreenMaskFade.FadeResume();
            // On failure the title stays, the fade resumes and the battle flag is cleared.
            StaticGameVarbs.IsTitleToBattle = false;
        }
    }

    /// <summary>
    /// シーン遷移
    /// </summary>
    public void GotoTutorial()
    {
        StaticGameVarbs.TitleInitStaticParams();
        Toolbox.Get<SceneManager>().SetScene(Tutorial.SceneName());
    }
}
