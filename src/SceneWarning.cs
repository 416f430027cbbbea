/*
 * Shows the warning screen and resumes the fade one call after start. OnUpdate then counts time
 * spent outside fades, and after m_sceneChangeTime seconds it fades to white and pushes
 * SceneTitle.
 */
using UnityEngine;


/// <summary>
/// 警告のシーンです.
/// </summary>
public class SceneWarning : SceneBase
{
    private const string ScreenName = "ScreenWarning";
    private const string NextSceneName = "SceneTitle";

    bool m_isInitialize;
    bool m_isWaitOneFrame;

    /// <summary>
    /// Seconds of non-fading time before moving on. As a public field, it can be set from the Unity
    /// Inspector.
    /// </summary>
    public float m_sceneChangeTime = 3f;
    float m_conter;

    /// <summary>
    /// ScreenWarning
    /// </summary>
    ScreenWarning               currentScreen
    {
        get;set;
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
            currentScreen = ScreenManager.CurrentScreen as ScreenWarning;
            m_isInitialize = true;
        });
    }


    /// <summary>
    /// 初期化を行います
    /// </summary>
    protected override bool OnInitialize()
    {
        return m_isInitialize;
    }


    /// <summary>
    /// 開始時の処理を行います.
    /// </summary>
    protected override bool OnStart()
    {
        // The first call only sets the flag and returns false, delaying the fade and input by one
        // call.
        if(!m_isWaitOneFrame)
        {
            m_isWaitOneFrame = true;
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
        // Time spent fading is not counted.
        if(ScreenMaskFade.IsFading())
        {
            return;
        }

        m_conter += Time.deltaTime;

        // Example: at 60 frames per second each frame adds about 0.0167, so the default of 3 is
        // passed after about 180 frames outside a fade.
        if(m_conter > m_sceneChangeTime)
        {
            SceneChange();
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


    /// <summary>
    /// タイトルへ遷移します
    /// </summary>
    public void SceneChange()
    {
		ScreenMaskFade.Run(FadeType.Normal, Color.white, 0f, 0.3f, 0f, 0.15f, true,
                      ()=>Toolbox.Get<SceneManager>().PushScene(NextSceneName), false);
    }
}
