/*
 * Drives the stage-select scene. OnCreate sets the sound state parameters and requests the
 * ScreenSelectStage screen. OnInitialize then steps a small load state machine that downloads the
 * system sound bank and waits for the screen before showing its stages. Button handlers post
 * server requests, and the response handlers and SceneChange finish the flow. The solo and multi
 * handlers store the next scene name in m_NextSceneName, which SceneChange pushes after a fade, so
 * one of them must run before SceneChange.
 */
using UnityEngine;
using System;

/// <summary>
/// ストーリー読了、ストーリーボス編成選択、ストーリーボス探究パートへのシーンです.
/// </summary>
public class SceneSelectStage : SceneBase
{
    private const string SoundBankName = "se_sys_home";


    /// <summary>
    /// ABのロードを行う進捗状況
    /// </summary>
    private enum ABLoadProcess
    {
        //! 初期化
        Init = 0,
        //! SEのダウンロード,
        LoadSE,
        //! SEの展開
        LoadSECache,
        //! スクリーンの作成
        CreateScreen,
        //! 完了
        Completed,
    }

    /// <summary>
    /// スクリーンインスタンス
    /// </summary>
    ScreenSelectStage currentScreen;

    //! シーン遷移時の、遷移先のシーン名を保持しておく場所


    private string m_NextSceneName;


    /// <summary>
    /// Holds the current load step. It is reset to Init at the end of OnCreate and moved forward
    /// only by IsUpdateCompleted and the bank download callback.
    /// </summary>
    private ABLoadProcess LoadProcess;

    /// <summary>
    /// 初期化時の処理を行います.
    /// </summary>
    /// @note ここで行った処理は、シーンのステートが "Initialize"の時に行われます.
    protected override void OnCreate()
    {
        PvCountSetter.SetIncrement(PvCountTypes.QuestStageSelect);
        // 先にシーン名を空にしておく
        m_NextSceneName = string.Empty;

        // とりあえずスクリーンを取得しておく --------------------------------------------------
        ScreenManager.SetScreen("ScreenSelectStage", null,
                                () =>
                                {
                                    // とりあえず、スクリーンを取得しておく
                                    currentScreen = ScreenManager.CurrentScreen as ScreenSelectStage;
                                });

        Sound.SetStateParameter("menu", "quest");
        // Boss stages get a fixed history value, and every other age is passed as its enum name.
        if (StaticGameVarbs.SelectStageData.Age == AgeType.Another)
        {   //ストーリーボスの場合、専用の時代へ遷移
            Sound.SetStateParameter("history", "boss_11");
        }
        else
        {
            Sound.SetStateParameter("history", StaticGameVarbs.SelectStageData.Age.ToString());
        }

        // Values 0, 1 and 2 map to morning, day and night. Any other value logs an error and
        // leaves the time parameter unset.
        switch (StaticGameVarbs.ServiceStatus.HomeBgType)
        {
            case 0:
                Sound.SetStateParameter("time", "morning");
                break;
            case 1:
                Sound.SetStateParameter("time", "day");
                break;
            case 2:
                Sound.SetStateParameter("time", "night");
                break;
            default:
                Console.LogError("StaticGameVarbs.ServiceStatus.HomeBgType == Not Id!", true);
                break;
        }
        LoadProcess = ABLoadProcess.Init;
    }

    /// <summary>
    /// 初期化を行います
    /// </summary>
    protected override bool OnInitialize()
    {
        // IsUpdateCompleted moves at most one step per call, so initialization finishes only after
        // repeated calls reach Completed.
        return IsUpdateCompleted();
    }


    /// <summary>
    /// 開始時の処理を行います.
    /// </summary>
    protected override bool OnStart()
    {
        Sound.PlayBgm("bgm_004");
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
        ScreenManager.ClearScreen();
        return true;
    }


    /// <summary>
    /// SEの展開が完了したときに使用する.
    /// </summary>
    bool IsUpdateCompleted()
    {
        bool res = false;


        // Trace: Init becomes LoadSE. LoadSE starts the download and moves to LoadSECache, which
        // idles until the download callback moves it to CreateScreen. CreateScreen waits for a
        // task-ready screen, shows the stages and moves on, and Completed then returns true. If
        // the callback fires synchronously, the two increments still leave the process at
        // CreateScreen.
        switch (LoadProcess)
        {
            case ABLoadProcess.Init:
            default:
                LoadProcess++;
                break;
            case ABLoadProcess.LoadSE:
                Toolbox.Get<SoundManager>().DownloadBank(SoundBankName, () =>
                {
                    LoadProcess++;
                });
                LoadProcess++;
                break;
            case ABLoadProcess.LoadSECache:
                break;
            case ABLoadProcess.CreateScreen:
                // currentScreen stays null until the SetScreen callback in OnCreate runs.
                if (currentScreen != null && currentScreen.IsTaskPlayer)
                {
                    currentScreen.ShowUpdateStages();
                    LoadProcess++;
                }
                break;
            case ABLoadProcess.Completed:
                res = true;
                break;
        }

        return res;
    }



    public void PopSceneButton()
    {
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome,string.Empty);
    }


    /// <summary>
    /// 通信を行います
    /// </summary>
    public void UpdateEventList()
    {
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.EventList,string.Empty);
    }


    /// <summary>
    /// 通信を行います。
    /// </summary>
    public void UpdateQuestList()
    {
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.QuestList,string.Empty);
    }


    /// <summary>
    /// 通信を行います
    /// </summary>
    public void StaminaRubySend()
    {
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.StaminaRuby,string.Empty);
    }


    public void SendSoloButton()
    {
        // The name is stored here and used by SceneChange after the character list response.
        m_NextSceneName = "SceneSingleSelectCharacter";
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.QuestCharaList, string.Empty);
    }

    public void SendMultiButton()
    {
        m_NextSceneName = "SceneMultiSelectCharacter";
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.QuestCharaList, string.Empty);
    }


    public void SceneChange()
    {
        // The scene is pushed rather than replaced, so this scene stays beneath the character
        // select scene.
        ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.3f, 0.3f, 0.5f, 0.3f, true, () =>
                     this.SceneManager.PushScene(m_NextSceneName), true);
    }


    /// <summary>
    /// 決められた発言番号を再生したかどうかを確認するレスポンス
    /// </summary>
    /// <param name="fSuccess">If set to <c>true</c> f success.</param>
    public void ResponsedAlreadyRead(bool fSuccess)
    {
        // Input and the fade are restored whether or not the request succeeded; only success
        // continues the story flow on the screen.
        ScreenManager.SetEventReceiver(true);
        ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
        Sound.PlayBgm("bgm_004");
        if (fSuccess)
        {
            currentScreen.StoryAlreadyReadAfter();
        }
    }
}
