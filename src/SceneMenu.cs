/*
 * Runs the menu scene. On creation it sets sound state parameters, preloads the menu screen,
 * attaches a plugin message receiver and counts a page view, and it reports initialization only
 * once the screen has loaded. Public methods navigate with a fade: pushing a scene, setting the
 * home or title scene, or entering the tutorial or battle flow. The login bonus request disables
 * input until its response, which opens the bonus on the menu screen when that screen is current.
 */
using UnityEngine;
/// <summary>
/// SceneMenu シーン用のスクリプト.
/// </summary>
public class SceneMenu : SceneBase
{
    private const string ScreenName = "ScreenMenu";
    private bool m_isInitialize = false;

    /// <summary>現在の画面</summary>
    private ScreenMenu currentScreen { get; set; }
    /// <summary>
    /// Set only by ToTutorial, so termination keeps Tutorial.isFromMenu when leaving for a
    /// tutorial.
    /// </summary>
    private bool m_isTutorial;

    /// <summary>
    /// 生成時の処理.
    /// </summary>
    protected override void OnCreate()
    {
        Sound.SetStateParameter("menu", "customize");
        Sound.SetStateParameter("time", "day");

        // 事前にスクリーンを読み込んでおく
        ScreenManager.SetScreen(ScreenName, null, () =>
        {
            m_isInitialize = true;
        });


		m_PluginMessage = Utility.SetComponent<PluginCatchMessage>(this.gameObject);

		PvCountSetter.SetIncrement( PvCountTypes.HomeMenu );
    }

    /// <summary>
    /// 初期化処理.
    /// </summary>
    /// <returns></returns>
    protected override bool OnInitialize()
    {
        return m_isInitialize;
    }

    /// <summary>
    /// 動作開始.
    /// </summary>
    /// <returns></returns>
    protected override bool OnStart()
    {
        Sound.PlayBgm("bgm_004", null);
        return true;
    }

    /// <summary>
    /// 毎フレームの処理.
    /// </summary>
    protected override void OnUpdate()
    {
    }

    /// <summary>
    /// 動作終了.
    /// </summary>
    /// <returns></returns>
    protected override bool OnTerminate()
    {
        // Leaving by any other route clears the flag set in ToTutorial.
        if (!m_isTutorial)
        { Tutorial.isFromMenu = false; }
        ScreenManager.ClearScreen();
        return true;
    }

    /// <summary>
    /// シーン切り替え.
    /// </summary>
    /// <param name="a_sceneName">a_sceneName.</param>
    public void SceneChange(string a_sceneName)
    {
        ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
        {
            // Pushing keeps the menu on the stack, so the new scene can return to it.
            SceneManager.PushScene(a_sceneName);
        });
    }

    /// <summary>
    /// シーンを戻る
    /// </summary>
    public void PopScene()
    {
        ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
        {
            // Returns by setting the home scene directly, not by popping the scene stack.
            SceneManager.SetScene(SceneType.SceneHome.ToString());
        });
    }
    public void ReturnToTitle()
    {
        Sound.StopBgm();
        ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
        {
            SceneManager.SetScene(SceneType.SceneTitle.ToString());
        });
    }

    public void RequestLoginBonus()
    {
        ScreenManager.SetEventReceiver(false);
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.LoginBonus, string.Empty);
    }

    /// <summary>
    /// ログインボーナスの新着情報を取得
    /// </summary>
    /// <param name="fSuccess"></param>
    public void ResponsedLoginBonus(bool fSuccess)
    {
        ScreenManager.SetEventReceiver(true);
        if (fSuccess)
        {
            // currentScreen is fetched here because nothing else assigns it; an option screen
            // being current is accepted silently, while any other screen is logged as an error.
            this.currentScreen = ScreenManager.CurrentScreen as ScreenMenu;

            if (this.currentScreen != null)
            {
                this.currentScreen.OpenLoginBonus();
            }
            else if ((ScreenManager.CurrentScreen as ScreenOption) == null)
            {
                Console.LogError("Not Current ScreenMenu");
            }
        }
        else
        {

        }
    }

    /// <summary>
    /// チュートリアルシーンへ遷移
    /// </summary>
    public void ToTutorial(Tutorial.Progress a_progress)
    {
        m_isTutorial = true;
        Tutorial.isFromMenu = true;
        Tutorial.progress = a_progress;
        // Progress values with no request ID go straight to the prologue after the music stops;
        // others store the battle age and post the matching request, with the nullable ID cast to
        // ReqID.
        if (Tutorial.GetReqID(a_progress) == null)
        {
			Sound.StopBgmEvent(() => {
	            ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
	            {
	                SceneManager.SetScene(SceneType.ScenePrologue.ToString());
	            });});
        }
        else
        {
            Tutorial.age = Tutorial.GetBattleAge(a_progress);
            Toolbox.Get<ServerConnectManager>().PostRequest((ReqID)Tutorial.GetReqID(a_progress), string.Empty);
        }
    }

    public void SceneGoToBattle()
    {
		// The fade starts only once the music has stopped, then the tutorial battle scene is set.
		Sound.StopBgmEvent(() => {
	        ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
	        {
	            SceneManager.SetScene(SceneType.SceneTutorialBattle.ToString());
	        });
		});
    }

	public PluginCatchMessage	m_PluginMessage;
}
