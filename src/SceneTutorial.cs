/*
 * Runs the tutorial hub scene between tutorial battles, driven by the static Tutorial.progress
 * value. Initialization waits for the screen; then IsStartOpen decides whether the opening plays
 * and may advance progress, and OnStart plays it and advances progress again. OnUpdate reacts once
 * when the screen animation ends and starts the final story at SelectAge. GoBattle maps progress
 * to a server request. Skips lead either to SceneSelectAge or back to the screen with its shield
 * lifted.
 */
using UnityEngine;



/// <summary>
/// チュートリアルのシーンです.
/// </summary>
public class SceneTutorial : SceneBase
{
    private const string ScreenName = "ScreenTutorial";
    private const string StoryName = "story_tutorial_Finish";

    private ScreenTutorial m_currentScreen;
    /// <summary>
    /// While the screen is still null, every access looks it up again; once found, the result is
    /// kept.
    /// </summary>
    private ScreenTutorial currentScreen
    {
        get
        {
            if (m_currentScreen == null)
            {
                m_currentScreen = ScreenManager.CurrentScreen as ScreenTutorial;
            }
            return m_currentScreen;
        }
    }

    private GarbezaSystemText m_systemText;
    private GarbezaSystemText systemText
    {
        get
        {
            if (m_systemText == null)
            {
                m_systemText = Toolbox.Get<GarbezaSystemText>();
            }
            return m_systemText;
        }
    }

    private MessageBoxManager m_messageBoxManager;
    private MessageBoxManager messageBoxManager
    {
        get
        {
            if (m_messageBoxManager == null)
            {
                m_messageBoxManager = Toolbox.Get<MessageBoxManager>();
            }
            return m_messageBoxManager;
        }
    }


    private bool m_isInitialize;
    private bool m_isAnimationEnd;

    /// <summary>
    /// IsStartOpen recomputes this in OnInitialize, so the initial true is overwritten before
    /// OnStart reads it.
    /// </summary>
    private bool m_isFirst = true;       //シーンで一度きりの処理を行うか


    /// <summary>
    /// 初期化時の処理を行います.
    /// </summary>
    /// @note ここで行った処理は、シーンのステートが "Initialize"の時に行われます.
    protected override void OnCreate()
    {
        ScreenManager.SetScreen(ScreenName, null,
                                () =>
                                {
                                    m_isInitialize = true;
                                });

        Sound.PlayBgm("bgm_023");
    }


    /// <summary>
    /// 初期化を行います
    /// </summary>
    protected override bool OnInitialize()
    {
        // The short-circuit order keeps currentScreen from being read before the SetScreen
        // callback has set m_isInitialize.
        if (!m_isInitialize || !currentScreen.isInitialize)
        {
            return false;
        }

        ScreenMaskFade.FadeResume();

        // This call may advance Tutorial.progress as a side effect.
        m_isFirst = IsStartOpen(Tutorial.progress);

        return true;
    }


    /// <summary>
    /// 開始時の処理を行います.
    /// </summary>
    protected override bool OnStart()
    {
        // Waits for the fade resumed in OnInitialize to finish.
        if (ScreenMaskFade.IsFading())
        {
            return false;
        }

        if (m_isFirst)
        {
            currentScreen.StartOpen();
            // Example: from BattleBasicBefore, progress advances once here. From NameDone, it has
            // already advanced once in IsStartOpen and advances again here.
            Tutorial.progress = Tutorial.GetNext();
        }

        return true;
    }

    /// <summary>
    /// シーンの更新ループ
    /// </summary>
    protected override void OnUpdate()
    {
        //アニメーションが終了したら、一度シールドを解除してタップ操作できるようにする
        //戻るボタンでの離脱や、背景のタップエフェクトを表示できるようにする
        if (!m_isAnimationEnd
        && currentScreen.IsAnimationEnd())
        {
            // At SelectAge the final story plays, and its finish callback leads to SceneSelectAge.
            if (Tutorial.progress == Tutorial.Progress.SelectAge)
            {
                StartStory();
            }
            // m_currentScreen is already filled, because the condition above read currentScreen.
            m_currentScreen.SetFrontShieldOFF();

            //終了したら、一度のみの処理として、フラグを立てる。
            m_isAnimationEnd = true;
        }
    }


    /// <summary>
    /// 終了時の処理を行います.
    /// </summary>
    protected override bool OnTerminate()
    {
        ScreenManager.ClearScreen();
        return true;
    }

    public bool IsStartOpen(Tutorial.Progress a_progress)
    {
        // Before states and FirstBattleEnd open without changing progress. After states and
        // NameDone step progress first. Any other state returns false and leaves progress
        // unchanged.
        switch (a_progress)
        {
            case Tutorial.Progress.BattleBasicBefore:
            case Tutorial.Progress.BattleHeartMachineBefore:
            case Tutorial.Progress.BattleMultipleOperationBefore:
            case Tutorial.Progress.BattleUnitAndSkillsBefore:
            case Tutorial.Progress.FirstBattleEnd:
                return true;

            case Tutorial.Progress.NameDone:
            case Tutorial.Progress.BattleBasicAfter:
            case Tutorial.Progress.BattleHeartMachineAfter:
            case Tutorial.Progress.BattleMultipleOperationAfter:
            case Tutorial.Progress.BattleUnitAndSkillsAfter:
                Tutorial.progress = Tutorial.GetNext();
                return true;

            default:
                return false;
        }
    }

    private void StartStory()
    {
        StoryEventManager.EventPlay(StoryName, false, false, (StoryEventManager.StoryEventFinish a_finishState) =>
        {
            if (a_finishState == StoryEventManager.StoryEventFinish.Skip)
            {
                // スキップ時カウントアップ
                PvCountSetter.SetDictSkipStoryID(StoryEventManager.PlayStoryID);
            }

            GoSelectAge();
        }, GarbezaScreenManager.Layer.TopGUI);
    }

    public void GoBattle()
    {
        // No battle is started once progress has reached SelectAge.
        if (Tutorial.progress == Tutorial.Progress.SelectAge)
        {
            return;
        }

        GoBattle(Tutorial.progress);
    }

    private void GoBattle(Tutorial.Progress a_progress)
    {
        ReqID? reqID = Tutorial.GetReqID(a_progress);

        // A progress value with no request id goes straight to age selection.
        if (!reqID.HasValue)
        {
            GoSelectAge();
            return;
        }

        Tutorial.age = Tutorial.GetBattleAge(a_progress);

        Toolbox.Get<ServerConnectManager>().PostRequest(reqID.Value, string.Empty);
    }

    public void SceneGoToBattle()
    {
        ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
        {
            this.SceneManager.SetScene("SceneTutorialBattle");
        });
    }

    /// <summary>
    /// 時代選択シーンへ飛ばす
    /// </summary>
    private void GoSelectAge()
    {
        ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
        {
            this.SceneManager.SetScene("SceneSelectAge");
        });
    }


    public void TutorialSkipOpen()
    {
        if (Tutorial.progress == Tutorial.Progress.SelectAge)
        {
            return;
        }

        MessageBoxManager.MsgData data = new MessageBoxManager.MsgData();

        data.TitleText = this.systemText.GetText("TutorialSkip004");
        data.Text = this.systemText.GetText("TutorialSkip001");
        data.FontSize = 22;

        data.BtnActs = new MessageBoxManager.BtnActData[2];
        data.BtnActs[0] = new MessageBoxManager.BtnActData();
        data.BtnActs[0].BtnName = this.systemText.GetText("TutorialSkip002");
        data.BtnActs[0].SEName = "PLAY_SE_0001";
        // The first button has no action; only the second starts the skip.
        data.BtnActs[0].Act = null;

        data.BtnActs[1] = new MessageBoxManager.BtnActData();
        data.BtnActs[1].BtnName = this.systemText.GetText("TutorialSkip003");
        data.BtnActs[1].SEName = "PLAY_SE_0001";
        data.BtnActs[1].Act = OnSkipButton;

        Toolbox.Get<MessageBoxManager>().SetActive(data, true, null);
        currentScreen.SetFrontShieldOFF();
    }


    private void OnSkipButton()
    {
        SendTutorialSkip();
    }

    /// <summary>
    /// チュートリアルスキップを送る
    /// </summary>
    public void SendTutorialSkip()
    {
        // The shield blocks taps while the skip request is pending, and ResponsedTutorialSkip
        // lifts it again on failure.
        currentScreen.SetFrontShieldON();

        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.BattleTutorialSkip, string.Empty);
    }

    /// <summary>
    /// 時代選択シーンへ戻るボタン
    /// </summary>
    public void ResponsedTutorialSkip(bool fSuccess)
    {
        if (fSuccess)
        {
            GoSelectAge();
        }
        else
        {
            currentScreen.SetFrontShieldOFF();
        }

    }
}
