/*
 * Shows the terms of service screen. OnCreate requests the screen, and OnInitialize waits for it
 * and then loads the agreement text bundle into it. OnStart waits one extra call before resuming
 * the fade and enabling input.
 */
using UnityEngine;


/// <summary>
/// SceneTermsOfService
/// </summary>
public class SceneTermsOfService : SceneBase
{
    const string ScreenName = "ScreenTermsOfService";

    bool m_isInitialize;
    bool m_isTextLoaded;
    bool isWaitOneFrame;


    ScreenTermsOfService        currentScreen
    {
        get; set;
    }


    public virtual bool isAgreement
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// 初期化時の処理を行います.
    /// </summary>
    /// @note ここで行った処理は、シーンのステートが "Initialize"の時に行われます.
    protected override void OnCreate()
    {
        ScreenManager.SetScreen(ScreenName, null,
        () =>
        {
            currentScreen = ScreenManager.CurrentScreen as ScreenTermsOfService;
            m_isInitialize = true;
        });
    }


    /// <summary>
    /// 初期化を行います
    /// </summary>
    protected override bool OnInitialize()
    {
        // The text can only be placed after the SetScreen callback has stored currentScreen.
        if (!m_isInitialize)
        {
            return false;
        }

        SystemTextUtility.LoadBundle("Agreement_TextJson",
        () =>
        {
            currentScreen.SetAgreementText("Agree_Text_001");
            m_isTextLoaded = true;
        });

        // This is true only after the bundle callback has set the agreement text on the screen.
        return m_isTextLoaded;
    }


    /// <summary>
    /// 開始時の処理を行います.
    /// </summary>
    protected override bool OnStart()
    {
        // The first call only sets the flag and returns false, so the fade resume and input enable
        // happen on the following call.
        if (!isWaitOneFrame)
        {
            isWaitOneFrame = true;
            return false;
        }

        ScreenMaskFade.FadeResume();
        ScreenManager.SetEventReceiver(true);
        return true;
    }


    /// <summary>
    /// シーンの更新ループ
    /// </summary>
    protected override void OnUpdate()
    {
    }


    /// <summary>
    /// 終了時の処理を行います.
    /// </summary>
    protected override bool OnTerminate()
    {
        ScreenManager.ClearScreen();
        return true;
    }

    public virtual void SceneChange()
    {

    }

    public virtual void PopScene()
    {
        // Pops back to the previous scene once the fade has run.
        ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
                                  this.SceneManager.PopScene());
    }
}
