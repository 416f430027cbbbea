/*
 * Runs a chance-time offer screen whose layout and actions depend on
 * StaticGameVarbs.ChanceTime.CurrentChanceType: a gacha draw, a ruby discount sale or a warehouse
 * extension. OnCreate finds the owning SceneChanceTime, prepares the user-data anchor and calls
 * InitializeCommon, which looks up the UI parts and wires their callbacks. Network work goes
 * through the scene's Request methods, and the scene reports back through the public Response
 * methods. The close button and the home button's confirm dialog both call RequestEndChanceTime.
 * On success, ChangeScene uses m_isResume, m_isHomeButtonClick and the versus-result flags to pick
 * either the home scene or a stage-list request, which ends in the stage-select scene.
 */
using System;
using UnityEngine;

/// <summary>
/// スクリーン: チャンスタイム
/// </summary>
/// <version> Ver.1.0.0 </version>
public class ScreenChanceTime: GarbezaScreenBase
{

    /// <summary> シーン </summary>
    private SceneChanceTime m_scene = null;

    /// <summary> アンカー </summary>
    private GameObject m_goAnchorUserData = null;

    /// <summary> タイトルテキスト </summary>
    private GarbezaUIText m_titleText = null;

    /// <summary> あそぶボタン </summary>
    private GarbezaUIButton m_playButton = null;

    /// <summary> ガチャボタン </summary>
    private ChanceTimeGachaButton m_playGachaButton = null;

    /// <summary> お知らせテキスト</summary>
    private GarbezaUIText m_salesText = null;

    /// <summary> 提供割合リストボタン </summary>
    private GarbezaUIButton m_gachaProvideButton = null;

    /// <summary> 提供割合リストウィンドウ </summary>
    private GachaProvideListUI m_gachaProvideUI = null;

    /// <summary> ガチャ最終確認ウィンドウ </summary>
    private GachaFainalConfirmUI m_gachaFainalConfirmUI = null;

    /// <summary> とじるボタン </summary>
    private GarbezaUIButton m_noButton = null;

    /// <summary> ホームボタン </summary>
    private CommonHomeUI m_homeButton = null;

    /// <summary> ホームボタンが押されてるかどうか</summary>
    private bool m_isHomeButtonClick = false;

    /// <summary> 戻ってきた時かどうか</summary>
    private bool m_isResume = false;

    /// <summary> バナー </summary>
    private WWWImageLoader m_banner = null;

    /// <summary> メッセージボックスマネージャ </summary>
    private MessageBoxManager MessageBox
    { get { return Toolbox.Get<MessageBoxManager>(); } }

    /// <summary> システムテキスト </summary>
    private GarbezaSystemText SystemText
    { get { return Toolbox.Get<GarbezaSystemText>(); } }

    /// <summary>
    /// ルビー購入マネージャ
    /// </summary>
    private RubyPurchaseManager RubyPurchaseMgr
    { get { return Toolbox.Get<RubyPurchaseManager>(); } }

    /// <summary>
    /// 倉庫数増加マネージャ
    /// </summary>
    private WarehouseExtensionManager WarehouseExtensionMgr
    { get { return Toolbox.Get<WarehouseExtensionManager>(); } }

    /// <summary>
    /// 作成処理
    /// </summary>
    protected override void OnCreate()
    {
        // The `as` cast yields null when the current scene is not a SceneChanceTime; every
        // callback wired later relies on m_scene.
        m_scene = Toolbox.Get<SceneManager>().CurrentScene
            as SceneChanceTime;

        // Returning here skips InitializeCommon, so no button is wired and every UI field stays
        // null.
        if (m_scene == null)
        {
            Console.LogError("Not CurrentScene SceneChanceTime");
            return;
        }

        // An anchor already held by the screen manager is reused, and a new one is built from the
        // prefab only when none exists.
        m_goAnchorUserData = ScreenManager.GetGameObject("AnchorUserData");
        // AnchorUserDataアンカー生成
        if (m_goAnchorUserData == null)
        {
            // The anchor is created under the FrontGUI panel, so it draws above the GUI-layer
            // AnchorChanceTime content.
            m_goAnchorUserData = GarbezaUIUtility.CreateGameObject
            (
                "AnchorUserData",
                ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI),
                "2D/Parts/Common/AnchorUserData"
            );

            // アンカーを開放対象ゲームオブジェクトとして登録（画面が閉じた時に公開される）
            ScreenManager.AddObject
            (
                GarbezaScreenManager.Layer.FrontGUI,
                m_goAnchorUserData, false
            );
        }

        {
            // FindChildNullCheck returns false and leaves goUserAll null when the child is
            // missing; in that case nothing is hidden and creation carries on.
            GameObject goUserAll = null;
            if (Utility.FindChildNullCheck
            (
                m_goAnchorUserData.transform,
                GameConst.FILE_DEF_PATH
                + "/" + "UserAll",    // UserAll固定
                out goUserAll
            ))
            {
                goUserAll.SetActive(false);
            }
        }

        // This must run even for a reused anchor, because ResponseStageListWithUD and
        // ResponseGachaSend deactivate it before leaving the scene.
        m_goAnchorUserData.gameObject.SetActive(true);

        // Runs only after m_scene has been found, because the button callbacks wired there call
        // into the scene.
        InitializeCommon();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override bool OnInitialize()
    {
        // Fades in; OnStart refuses to start while this fade is still running.
        ScreenMaskFade.FadeResume(FadeType.NoneSelected);

        // BGM再生
        SoundManager soundMgr = Toolbox.Get<SoundManager>();

        // The second argument is passed as null, so no extra option is given to PlayBgm.
        soundMgr.PlayBgm(
            "bgm_004",
            null);

        return true;
    }

    /// <summary>
    /// 開始
    /// </summary>
    /// <returns>trueを返すと開始されます。</returns>
    protected override bool OnStart()
    {
        // Returning false keeps the screen from starting until ScreenMaskFade reports that no fade
        // is in progress.
        if (ScreenMaskFade.IsFading() == true)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 毎フレーム呼ばれる更新処理
    /// </summary>
    protected override void OnUpdate()
    {

    }

    /// <summary>
    /// 停止
    /// </summary>
    /// <returns>trueを返すと終了されます。</returns>
    protected override bool OnStop()
    {
        return true;
    }

    /// <summary>
    /// 終了
    /// </summary>
    /// <returns>trueを返すと終了されます。</returns>
    protected override bool OnTerminate()
    {
        // Clears the purchase-finish callback that InitializeCommon or ShowGachaCheckMessage may
        // have set on the shared manager, so it no longer holds a lambda that calls into this
        // screen.
        RubyPurchaseMgr.SetPurchaseFinishCallback(null);
        return true;
    }




    /// <summary>
    /// チャンスタイム終了通信レスポンス
    /// </summary>
    public void ResponseEndChanceTime(bool isSuccess)
    {
        // ChangeScene reads m_isHomeButtonClick, so on success the flag must still hold the value
        // the home dialog set.
        if (isSuccess)
        {
            // シーン遷移
            ChangeScene();
        }
        else
        {
            // Resets the flag after a failed end request, so a later close through the no button
            // is not taken as a home request.
            m_isHomeButtonClick = false;
        }
    }

    /// <summary>
    /// ステージリストウィズユーザーデータ通信レスポンス
    /// </summary>
    public void ResponseStageListWithUD(bool isSuccess)
    {
        // A failed response does nothing here, and the screen stays as it is.
        if (isSuccess)
        {
            // The scene is switched inside the fade-completion callback, after the wave covers the
            // screen. StaticGameVarbs.ChanceTime is nulled because SetScene replaces the scene;
            // InitializeCommon would log an error and stop if it were entered with this value
            // null.
            ScreenMaskFade.DefaultRun(
                FadeType.LeftWave,
                () =>
            {

                // 画面を閉じる
                m_goAnchorUserData.gameObject.SetActive(false);

                // 静的変数破棄
                StaticGameVarbs.ChanceTime = null;

                // シーンをステージ選択に設定
                Toolbox.Get<SceneManager>().SetScene("SceneSelectStage");

            }, true);
        }
    }

    /// <summary>
    /// ガチャ送信レスポンス
    /// </summary>
    public void ResponseGachaSend(bool isSuccess)
    {
        if (isSuccess)
        {
            // Unlike the stage-list path, this uses PushScene and leaves
            // StaticGameVarbs.ChanceTime in place.
            ScreenMaskFade.DefaultRun(
                FadeType.LeftWave,
                () =>
            {

                // 画面を閉じる
                m_goAnchorUserData.gameObject.SetActive(false);

                // シーンをガチャリザルトに遷移
                Toolbox.Get<SceneManager>().PushScene("SceneGachaResult");

            }, true);
        }
    }

    /// <summary>
    /// ガチャ詳細表示レスポンス
    /// </summary>
    public void ResponseGachaDetail(bool isSuccess)
    {
        if (isSuccess)
        {
            // m_gachaProvideUI is assigned only in Gacha mode. This response comes from
            // RequestGachaDetail, which only the Gacha-mode provide button hands to UIInitializer.
            m_gachaProvideUI.ShowProvideList();

            // The page-view count is raised only after the list has been shown.
            PvCountSetter.SetIncrement(PvCountTypes.GachaDetail);
        }
    }




    /// <summary>
    /// コモン初期化
    /// </summary>
    private void InitializeCommon()
    {
        // NULLチェック
        if (StaticGameVarbs.ChanceTime == null)
        {
            // Returning here leaves every UI field null and every button unwired.
            Console.LogError("StaticGameVarbs.ChanceTime null");
            return;
        }

        // Stored for ChangeScene; when it is true, the chance time always ends by going to the
        // home scene.
        m_isResume = StaticGameVarbs.ChanceTime.IsResume;

        GameObject goScreenPanel =
            ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);

        GameObject goAnchorChanceTime = null;
        // The anchor path is AnchorChanceTime followed by GameConst.FILE_DEF_PATH under the GUI
        // panel; without it, no part can be found and setup stops.
        if (!Utility.FindChildNullCheck
        (
            goScreenPanel.transform,
            // AnchorChanceTimeアンカー固定
            "AnchorChanceTime" + "/"
            + GameConst.FILE_DEF_PATH,
            out goAnchorChanceTime
        ))
        {
            return;
        }

        // The || chain short-circuits. If PlayButton is missing, m_homeButton and m_titleText are
        // already set, but the lookups after it never run and their fields stay null before the
        // return.
        if (
            !Utility.FindChildAndComponentNullCheck<CommonHomeUI>
            (
                goAnchorChanceTime,
                "GlobalMenuButtonAll",	// HomeButton固定
                out m_homeButton
            )
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>
            (
                goAnchorChanceTime,
                "ContentsAll"       + "/"
                + "TitleAll"        + "/"
                + "UILabel",        // ヘッダテキスト固定
                out m_titleText
            )
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>
            (
                goAnchorChanceTime,
                "ContentsAll"   + "/"
                + "PlayButton",     // 押下ボタン固定
                out m_playButton
            )
            || !Utility.FindChildAndComponentNullCheck
            <ChanceTimeGachaButton>
            (
                goAnchorChanceTime,
                "ContentsAll"   + "/"
                + "PlayGachaButton",
                // ガチャで遊ぶボタン固定
                out m_playGachaButton
            )
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>
            (
                goAnchorChanceTime,
                "ContentsAll"   + "/"
                + "Text",           // お知らせテキスト固定
                out m_salesText
            )
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>
            (
                goAnchorChanceTime,
                "ContentsAll"   + "/"
                + "NoButton",       // キャンセルボタン固定
                out m_noButton
            )
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>
            (
                goAnchorChanceTime,
                "ContentsAll"   + "/"
                + "GachaProvideList",       // 提供割合ボタン固定
                out m_gachaProvideButton
            )
            || !Utility.FindChildAndComponentNullCheck<WWWImageLoader>
            (
                goAnchorChanceTime,
                "ContentsAll"       + "/"
                + "BannerTexture",  // バナー固定
                out m_banner
            )
        )
        {
            return;
        }

        //---------チャンスタイムタイトル---------
        switch (StaticGameVarbs.ChanceTime.CurrentChanceType)
        {
            // An unknown type only logs, and the title keeps the SystemID it had in the prefab.
            default:
                Console.LogError(
                    "Illegal ChanceType "
                    + StaticGameVarbs.ChanceTime.CurrentChanceType);
                break;

            case ChanceTimeData.ChanceType.Gacha:
                // Each chance type maps to its own title text key, set through SystemID.
                m_titleText.SystemID = "ChanceTime_Title_0001";
                break;

            case ChanceTimeData.ChanceType.RubyDiscountSale:
                m_titleText.SystemID = "ChanceTime_Title_0002";
                break;

            case ChanceTimeData.ChanceType.WarehouseExtension:
                m_titleText.SystemID = "ChanceTime_Title_0003";
                break;
        }

        //---------ホームボタン制御---------
        m_homeButton.IsSendDone = false;
        // The home button does not leave directly: with IsSendDone false, its finish step opens
        // the end-chance-time dialog, whose second button sets m_isHomeButtonClick.
        m_homeButton.CheckFinishCallback = () =>
        {
            ShowEndChanceTimeMessage();
        };

        // Gacha mode uses the dedicated gacha button and hides the generic play button.
        if (StaticGameVarbs.ChanceTime.CurrentChanceType
            == ChanceTimeData.ChanceType.Gacha)
        {
            //---------送信ボタン制御---------
            m_playButton.gameObject.SetActive(false);

            //---------ガチャ制御---------
            m_playGachaButton.Button.ClickCallback = (button) =>
            {
                // Input is switched off on press and back on in FinishCallback, before the
                // confirmation flow opens.
                ScreenManager.SetEventReceiver(false);
            };

            m_playGachaButton.Button.FinishCallback = (button) =>
            {
                ScreenManager.SetEventReceiver(true);
                ShowGachaCheckMessage();
            };

            // Only Buttons[0] is used, and ShowGachaCheckMessage reads the same entry, so the
            // button and the confirm dialog show the same count and price.
            m_playGachaButton.Initialize
            (
                StaticGameVarbs.ChanceTime.Gacha.Buttons[0]
            );
        }
        else
        {
            // Ruby sale and warehouse modes hide the gacha button and use m_playButton instead.
            m_playGachaButton.gameObject.SetActive(false);

            //---------送信ボタン制御---------
            m_playButton.ClickCallback = (button) =>
            {
                // Input stays off from the press until FinishCallback runs.
                ScreenManager.SetEventReceiver(false);
            };

            m_playButton.FinishCallback = (button) =>
            {
                // This base handler is assigned with =, so the type-specific handlers added below
                // with += run after input is switched back on.
                ScreenManager.SetEventReceiver(true);
            };

            // Adds each type's follow-up action; a Gacha type never reaches this else branch.
            switch (StaticGameVarbs.ChanceTime.CurrentChanceType)
            {
                default:
                    Console.LogError(
                        "Illegal ChanceType "
                        + StaticGameVarbs.ChanceTime.CurrentChanceType);
                    break;

                    //---------ルビー購入チェック---------
                case ChanceTimeData.ChanceType.RubyDiscountSale:

                    //---------ルビー購入完了コールバック--
                    RubyPurchaseMgr.SetPurchaseFinishCallback
                    (
                        () =>
                        {
                            //ルビー購入画面閉じる
                            RubyPurchaseMgr.Hide();

                            //ボタン無効化
                            DisablePlayButton();

                            // 買い終え後の遷移先設定
                            RubyPurchaseMgr.SetHideFinishCallback
                            (
                                ChangeScene
                            );
                        }
                    );

                    //---------送信ボタン完了コールバック制御---------
                    m_playButton.FinishCallback
                    += (button) =>
                    {
                        // Opens the purchase UI. When a purchase completes, the callback
                        // registered above hides the UI, disables the button and sets ChangeScene
                        // to run once hiding has finished.
                        RubyPurchaseMgr.Show(false);
                    };

                    break;

                    //---------倉庫拡張チェック---------
                case ChanceTimeData.ChanceType.WarehouseExtension:

                    //---------送信ボタン完了コールバック制御-----
                    m_playButton.FinishCallback
                    += (button) =>
                    {
                        // The finish callback is registered again on every press, after the window
                        // opens. An extension completes through hide, then disabling the button,
                        // then ChangeScene after hiding ends.
                        WarehouseExtensionMgr.ShowWarehouseWindow();
                        WarehouseExtensionMgr.SetExtendWarehouseFinishCallback
                        (
                            () =>
                            {
                                //ウィンドウ閉じる
                                WarehouseExtensionMgr.Hide();

                                //ボタン無効化
                                DisablePlayButton();

                                // 遷移先設定
                                WarehouseExtensionMgr.SetHideFinishCallback
                                (
                                    ChangeScene
                                );
                            }
                        );
                    };

                    break;
            }

            // Button label keys per type; an unknown type keeps the prefab label.
            switch (StaticGameVarbs.ChanceTime.CurrentChanceType)
            {
                default:
                    Console.LogError(
                       "Illegal ChanceType "
                       + StaticGameVarbs.ChanceTime.CurrentChanceType);
                    break;

                case ChanceTimeData.ChanceType.RubyDiscountSale:
                    m_playButton.SystemID = "ChanceTime_Button_002";
                    break;

                case ChanceTimeData.ChanceType.WarehouseExtension:
                    m_playButton.SystemID = "ChanceTime_Button_003";
                    break;
            }
        }

        //---------キャンセルボタン制御---------
        m_noButton.ClickCallback = (button) =>
        {
            // Input is switched off on press, and FinishCallback does not switch it back on before
            // the end request.
            ScreenManager.SetEventReceiver(false);
        };

        m_noButton.FinishCallback = (button) =>
        {
            // m_isHomeButtonClick stays false on this path, so ChangeScene decides only from
            // m_isResume and the versus-result checks.
            m_scene.RequestEndChanceTime();
        };

        if (StaticGameVarbs.ChanceTime.CurrentChanceType
            == ChanceTimeData.ChanceType.Gacha)
        {
            // Gacha mode builds the provide-list anchor on the FrontGUI panel, and it holds both
            // the rate list and the final confirm window.
            GameObject goAnchorGachaProvideItem =
                GarbezaUIUtility.CreateGameObject
            (
            "AnchorGachaProvideItem",
            ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI),
            "2D/Parts/AnchorGachaProvideItem"
            );
            ScreenManager.AddObject
            (
                GarbezaScreenManager.Layer.FrontGUI,
                goAnchorGachaProvideItem,
                true
            );

            GameObject goGachaProvideUIAnchor = null;
            // Each early return in this block also skips the sales text and banner setup at the
            // end of InitializeCommon.
            if (!Utility.FindChildNullCheck
            (
                goAnchorGachaProvideItem.transform,
                // GachaProvideListUIアンカー固定
                GameConst.FILE_DEF_PATH,
                out goGachaProvideUIAnchor
            ))
            {
                return;
            }

            // m_gachaProvideUI is the target of ResponseGachaDetail's ShowProvideList call.
            if (!Utility.FindChildAndComponentNullCheck
                    <GachaProvideListUI>
            (
                goGachaProvideUIAnchor,
                "Root",
                out m_gachaProvideUI
            ))
            {
                return;
            }

            // Input is switched off on press; this handler does not switch it back on.
            m_gachaProvideButton.ClickCallback = (button) =>
            {
                ScreenManager.SetEventReceiver(false);
            };

            // UIInitializer gets RequestGachaDetail, and its response shows the list through
            // ResponseGachaDetail.
            m_gachaProvideButton.FinishCallback = (button) =>
            {
                // ガチャ提供割合UIの初期化
                m_gachaProvideUI.UIInitializer
                (
                    StaticGameVarbs.ChanceTime.Gacha,
                    m_scene.RequestGachaDetail		// 詳細表示用の通信を渡す
                );
            };

            // ShowGachaCheckMessage needs this window for both the shortage prompt and the normal
            // confirm.
            if (!Utility.FindChildAndComponentNullCheck
                    <GachaFainalConfirmUI>
            (
                goGachaProvideUIAnchor,
                "FinalConfirmAll",
                out m_gachaFainalConfirmUI
            ))
            {
                return;
            }
        }
        else
        {
            // The rate-list button applies only to Gacha mode.
            m_gachaProvideButton.gameObject.SetActive(false);
        }

        //---------テキスト設定---------
        m_salesText.Text = StaticGameVarbs.ChanceTime.SalesText;

        //---------バナー設定---------
        m_banner.Initialize
        (
            StaticGameVarbs.ChanceTime.BannerURL
        );

    }

    /// <summary>
    /// ガチャ確認メッセージ表示
    /// </summary>
    private void ShowGachaCheckMessage()
    {
        // Guard against a chance time with no gacha data; no dialog is shown in that case.
        GachaData gachaData = StaticGameVarbs.ChanceTime.Gacha;
        if (gachaData == null)
        {
            Console.LogError("StaticGameVarbs.ChanceTime.Gacha null");
            return;
        }

        string gachaName = gachaData.Name;
        // Reads Buttons[0], the same entry the gacha button was initialized with.
        int playCnt = gachaData.Buttons[0].Count;
        GachaCostType costUnit = gachaData.Buttons[0].Type;
        int cost = gachaData.Buttons[0].Price;
        // have starts at 0 and the unit text starts as the ruby text; both are overwritten for the
        // Ruby and Gold cases.
        int have = 0;
        string costUnitText = SystemText.GetText("txt_gacha_0002");

        switch (costUnit)
        {
            // An unknown cost type shows nothing. Input was already switched back on in the
            // button's FinishCallback.
            default:
                Console.LogError("Illegal GachaCostType " + costUnit);
                return;

            // ストーン
            case GachaCostType.Ruby:

                have = StaticGameVarbs.PlayerUserStatus.Ruby;
                costUnitText = SystemText.GetText("txt_gacha_0002");

                break;

            // ゴールド
            case GachaCostType.Gold:

                have = StaticGameVarbs.PlayerUserStatus.Gold;
                costUnitText = SystemText.GetText("txt_gacha_0003");

                break;
        }

        MessageBoxManager.MsgData dat = new MessageBoxManager.MsgData();

        // Example: holding 30 with a price of 50 takes this branch. With Ruby, a shortage confirm
        // opens that leads to purchasing; with Gold, only an information box appears.
        if (have < cost)
        {
            if (costUnit == GachaCostType.Ruby)
            {
                // ルビーの時
                string message = string.Format
                    (
                        SystemText.GetText("txt_gacha_0007"),
                        gachaName,
                        playCnt
                    );

                // OK closes the confirm, then opens the ruby purchase UI. The hide-finish callback
                // calls this method again, so holdings are re-read and the shortage check is
                // repeated.
                m_gachaFainalConfirmUI.SetClickCallback
                (
                    ()
                    =>
                    {
                        m_gachaFainalConfirmUI.Close
                        ( () =>
                            {
                                // Only hides the purchase UI after a purchase; going on to the
                                // gacha check is left to the hide-finish callback.
                                RubyPurchaseMgr.SetPurchaseFinishCallback
                                ( () =>
                                    {
                                        RubyPurchaseMgr.Hide();
                                    }
                                );

                                // ルビーを購入させる
                                RubyPurchaseMgr.Show(false);

                                // 購入終えた後に、ガチャ確認文を表示する用に設定。
                                RubyPurchaseMgr.SetHideFinishCallback
                                ( () =>
                                    {
                                        // If rubies are still short after purchasing, this shows
                                        // the shortage confirm again.
                                        ShowGachaCheckMessage();
                                    }
                                );
                            }
                        );
                    }
                    ,
                    () =>
                    {
                        // Cancel just closes the window, with an empty completion.
                        m_gachaFainalConfirmUI.Close
                        (
                            () =>
                            {
                            }
                        );
                    }
                );

                // The window is filled with the held and required amounts before it opens.
                m_gachaFainalConfirmUI.ShortageShowSetting
                (
                    message,
                    have,
                    cost
                );

                m_gachaFainalConfirmUI.Open(null);
            }
            else
            {
                // The gold-shortage text is formatted with the unit text chosen in the switch
                // above.
                string message = string.Format
                    (
                        SystemText.GetText("txt_gacha_0004"),
                        costUnitText
                    );

                dat.TitleText = SystemText.GetText
                    ("txt_gacha_0001");
                dat.Text = message;
                dat.FontSize = 22;

                // One button with no Act, so pressing it only closes the box.
                dat.BtnActs = new MessageBoxManager.BtnActData[1];

                dat.BtnActs[0] = new MessageBoxManager.BtnActData();
                dat.BtnActs[0].BtnName =
                    SystemText.GetText("txt_sys_0001");

                MessageBox.SetActive
                (
                    dat,
                    true,
                    null
                );
            }

            // Returning keeps the shortage case from reaching the normal confirm below.
            return;
        }

        // 所持金処理
        {
            // 持ちきれない時
            if (StaticGameVarbs.CheckCarryItemOver
                (
                    GarbezaScreenManager.Layer.FrontGUI
                ))
            {
                // When CheckCarryItemOver reports too many carried items, no confirm opens and no
                // gacha request is sent.
                return;
            }
        }

        // Uses the same text key and arguments as the ruby shortage prompt.
        string strMessage = string.Format
            (
                SystemText.GetText("txt_gacha_0007"),
                gachaName,
                playCnt
            );

        // Tells ShowSetting whether the cost is in rubies; every other cost type gets false.
        bool isRubyFrag = costUnit == GachaCostType.Ruby;

        // Text and amounts are set, then callbacks, then the window opens.
        m_gachaFainalConfirmUI.ShowSetting
        (
            strMessage,
            have,
            cost,
            isRubyFrag
        );

        m_gachaFainalConfirmUI.SetClickCallback
        (
            ()
            =>
            {
                m_gachaFainalConfirmUI.Close
                (
                    () =>
                    {
                        // The draw request is sent only after the window has finished closing; its
                        // result comes back through ResponseGachaSend.
                        m_scene.RequestGachaSend();
                    }
                );
            }
            ,
            ()
            =>
            {
                m_gachaFainalConfirmUI.Close
                (
                    () =>
                    {
                    }
                );
            }
        );

        m_gachaFainalConfirmUI.Open(null);
    }

    /// <summary>
    /// チャンスタイム終了メッセージ表示
    /// </summary>
    private void ShowEndChanceTimeMessage()
    {
        // Input is switched on before the dialog opens, so its buttons respond.
        ScreenManager.SetEventReceiver(true);

        MessageBoxManager.MsgData dat = new MessageBoxManager.MsgData();

        dat.TitleText = SystemText.GetText
            ("ChanceTime_Message_0001");
        dat.Text = SystemText.GetText
            ("ChanceTime_Message_0002");
        dat.FontSize = 22;

        // Two buttons: the first has no Act and just closes the box, so the player stays on this
        // screen.
        dat.BtnActs = new MessageBoxManager.BtnActData[2];

        dat.BtnActs[0] = new MessageBoxManager.BtnActData();

        dat.BtnActs[0].BtnName =
            SystemText.GetText("ChanceTime_Message_0003");

        dat.BtnActs[1] = new MessageBoxManager.BtnActData();

        dat.BtnActs[1].BtnName =
            SystemText.GetText("ChanceTime_Message_0004");

        // The home choice sets the flag now but waits to send the end request until the box has
        // finished closing.
        dat.BtnActs[1].Act = () =>
        {
            // ホームボタン押下状態に変更
            m_isHomeButtonClick = true;

            // Assigned with =, which replaces any close callback already set on the shared
            // MessageBoxManager.
            MessageBox.CloseCompetedCallback =
                () =>
                {
                    m_scene.RequestEndChanceTime();
                }
                ;
        }
        ;

        MessageBox.SetActive
        (
            dat,
            true,
            null
        );
    }


    /// <summary>
    /// プレイボタン無効化
    /// </summary>
    private void DisablePlayButton()
    {
        // isChangeColor is set to true here. This runs both after a purchase or extension and again in
        // ChangeScene, which guards against a second press during the transition.
        m_playButton.SetEnable(
            flg: false, isChangeColor: true);
    }

    /// <summary>
    /// シーン遷移
    /// </summary>
    private void ChangeScene()
    {
        // ボタン無効化
        DisablePlayButton();

        // isVsResult becomes true for a coop guest result or for MultiPvp play; each of these
        // sends the player home.
        bool isVsResult = false;

        if (StaticGameVarbs.ResultsInfo != null)
        {
            if (
                StaticGameVarbs.ResultsInfo.IsCoopLoseGest
                || StaticGameVarbs.ResultsInfo.IsCoopWinGest
            )
            {
                isVsResult = true;
            }
        }

        if (
            StaticGameVarbs.NowPlayType == PlayType.MultiPvp
        )
        {
            isVsResult = true;
        }

        // Example: m_isResume is false, no home press and no versus result, so the stage-list
        // request runs, and ResponseStageListWithUD then moves to stage select. If any one flag is
        // true, the player goes straight to the home scene.
        if (
            m_isResume
            || m_isHomeButtonClick
            || isVsResult
        )
        {
            m_scene.TransitionHomeScene();
        }
        else
        {
            m_scene.RequestStageListWithUD();
        }
    }
}
