/*
 * Wires the equipment menu's buttons at creation. The back button and every button child of
 * ButtonAll block screen input when clicked, then on finish either route through the current
 * SceneEquipment or change scene. The lifecycle overrides do no work and report ready immediately.
 */
using System;
using UnityEngine;

/// <summary>
/// 装備ホームメニュースクリーン(VisualizeScene)
/// </summary>
public class ScreenEquipment : GarbezaScreenBase
{
    /// <summary>
    /// 読み込みパス.
    /// </summary>
    private const string ScalerPath = "AnchorCenter/UIScaler";
    private const string BackButtonPath = "AnchorCenter/UIScaler/BackButtonAll/UIButton_Back";

    SceneEquipment scene;

    protected override void OnCreate()
    {
        scene = Toolbox.Get<SceneManager>().CurrentScene as SceneEquipment;

        GameObject anchorEquipment = Toolbox.Get<GarbezaScreenManager>().GetGameObject("AnchorEquipment");

        // BackButton
        GarbezaUIButton backButton = null;
        // The lookup is relative to the AnchorEquipment object. If it fails, the back button is
        // left unwired, but the child buttons are still set up.
        if (Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(anchorEquipment, BackButtonPath, out backButton))
        {
            //SE作りたいので、押したときにスレッドが通るように変更
            backButton.ClickCallback = delegate(GarbezaUIButton btton)//押したときに
            {
                //スワイプさせない
                ScreenManager.SetEventReceiver(false);
            };

            backButton.FinishCallback = delegate (GarbezaUIButton button)
            {
                // When there is no home bundle name list, or a castle change is in progress, the
                // scene handles the home transition itself instead of the wave fade into
                // SceneHome.
                if (StaticGameVarbs.homeBundleNameList == null)
                {
                    scene.SendHomeButton();
                    return;
                }

                //キャッスル回転する時の迷子処理
                if (StaticGameVarbs.IsCastleChange)
                {
                    scene.SendHomeButton();
                    return;
                }

                ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0f, 0.3f, 1f, 0.3f,true,
                    delegate () { Toolbox.Get<SceneManager>().SetScene("SceneHome",null); }
                );
            };
        }


        //ホーム画面に戻らないボタンイベント追加
        GameObject home;
        if (Utility.FindChildNullCheck(anchorEquipment.transform, GameConst.FILE_DEF_PATH + "/ButtonAll", out home))
        {
            for (int i = 0; i < home.transform.childCount; ++i)
            {
                Transform child = home.transform.GetChild(i);

                // Children without a GarbezaUIButton are skipped.
                if (child == null || (backButton = child.gameObject.GetComponent<GarbezaUIButton>()) == null)
                {
                    continue;
                }

                backButton.ClickCallback = delegate (GarbezaUIButton btton)//押したときに
                {
                    //スワイプさせない
                    ScreenManager.SetEventReceiver(false);
                };

                backButton.FinishCallback = delegate (GarbezaUIButton button)
                {
                    // The target scene comes from the button's object name before its first
                    // underscore. A button named Shop_01 sends SceneShop, and a name with no
                    // underscore is used whole.
                    string buttonName = ((UnityEngine.Object)button).name;

                    string[] splitText = buttonName.Split('_');

                    if (splitText[0] == null)
                    {
                        return;
                    }
                    buttonName = "Scene" + splitText[0];
                    scene.SendButtonAction(buttonName);
                };
            }
        }
    }

    /// <summary>初期化処理.</summary>
    protected override bool OnInitialize()
    {
        return true;
    }

    /// <summary>起動処理.</summary>
    protected override bool OnStart()
    {
        return true;
    }

    protected override void OnUpdate()
    {
    }

    /// <summary>停止処理.</summary>
    protected override bool OnStop()
    {
        return true;
    }

    /// <summary>終了処理.</summary>
    protected override bool OnTerminate()
    {
        return true;
    }
}
