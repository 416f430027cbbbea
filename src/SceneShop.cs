/*
 * Runs the shop scene. OnCreate flags the player as in the gacha shop and sets up ScreenShop. The
 * public methods pair a request that turns input off with a response handler that turns it back
 * on. The gacha response either swaps back to an existing SceneGacha or pushes a new one, and the
 * purchase response hands its result to the cached screen.
 */
using UnityEngine;
using System;



/// <summary>
/// ガチャ、交換所、課金などのシーンです.
/// </summary>
public class SceneShop : SceneBase
{
    /// <summary>
    /// スクリーンインスタンス
    /// </summary>
    ScreenShop m_screen;
    

    /// <summary>
    /// 初期化時の処理を行います.
    /// </summary>
    /// @note ここで行った処理は、シーンのステートが "Initialize"の時に行われます.
    protected override void OnCreate()
    {
        PvCountSetter.SetIncrement(PvCountTypes.Shop);
        PlayerPreference.InGachaShopMem = true;
        ScreenManager.SetScreen("ScreenShop", null,
                                () =>
                                {
                                    // とりあえず、スクリーンを取得しておく
                                    m_screen = ScreenManager.CurrentScreen as ScreenShop;


                                    Sound.SetStateParameter("menu", "customize");
                                });

    }


    /// <summary>
    /// 初期化を行います
    /// </summary>
    protected override bool OnInitialize()
    {
        return true;
    }

    /// <summary>
    /// 開始時の処理を行います.
    /// </summary>
    protected override bool OnStart()
    {
        return true;
    }

    /// <summary>
    /// シーンの更新ループ
    /// </summary>
    protected override void OnUpdate() { }


    /// <summary>
    /// 中断時の処理を行います.
    /// </summary>
    protected override bool OnStop()
    {
        Toolbox.Get<GarbezaScreenManager>().ClearScreen(null);
        return true;
    }

    /// <summary>
    /// 終了時の処理を行います.
    /// </summary>
    protected override bool OnTerminate()
    {
        // Returning false holds the scene in termination until the screen manager reports that it
        // is stable.
        if (Toolbox.Get<GarbezaScreenManager>().IsStable == false)
        {
            return false;
        }

        return true;
    }


    public void BackScene()
    {
        ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0f, 0.3f, 1f, 0.3f, true, () =>
                           {
                               Toolbox.Get<SceneManager>().PopScene();
                          }, true);

    }


    /// <summary>
    /// Input stays off until ResponsedSceneChangeToGacha turns it back on.
    /// </summary>
    public void SendGachaSceneChange()
    {
        ScreenManager.SetEventReceiver(false);
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.GachaUpdate, string.Empty);

    }

    public void ResponsedSceneChangeToGacha(bool fSuccess)
    {
        ScreenManager.SetEventReceiver(true);

        if (fSuccess)
        {
            ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0f, 0.3f, 1f, 0.3f, true, () =>
            {
                // When the scene parameter at index 1 already names SceneGacha, the current and
                // previous scenes are replaced instead of pushing another SceneGacha on top.
                if (this.SceneManager.GetSceneParameter(1).SceneName.Equals("SceneGacha"))
                {
                    this.SceneManager.ReplaceCurrentAndPrevScene();
                }
                else
                {
                    Toolbox.Get<SceneManager>().PushScene("SceneGacha");
                }
            }, true);
        }
        else
        {
            // On failure no scene change happens; the fade is only resumed.
            ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
        }
    }


    public void BuySend()
    {
        ScreenManager.SetEventReceiver(false);
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.ShopBuySend, string.Empty);
    }

    public void ResponsedBuySend(bool fSuccess)
    {
        ScreenManager.SetEventReceiver(true);
        // m_screen is set by the SetScreen callback in OnCreate and must be non-null here.
        m_screen.FinishConnectPurchase(fSuccess);
    }
}
