/*
 * Holds the tutorial's global state and the tables that drive it. Progress is an ordered enum of
 * steps. The progress property reads and writes it in PlayerPreference, or only in memory for a
 * tutorial started from the menu. GetNext, SceneName, GetReqID and GetBattleAge map a step to its
 * successor, scene, battle request and battle age. SetDownload is a coroutine that finds uncached
 * asset bundles, asks whether to download them and then runs RunDownload or goes straight to the
 * finish action, while GoFirstHome and GoHome post the home requests.
 */
using System.Collections;
using System;

/// <summary>
/// チュートリアル制御スクリプト
/// </summary>
public static class Tutorial
{
    /// <summary>
    /// チュートリアル用シーン名
    /// </summary>
    public const string SceneMain = "SceneTutorial";

    /// <summary>
    /// チュートリアルのバトル用シーン名
    /// </summary>
    public const string SceneBattle = "SceneTutorialBattle";

    /// <summary>
    /// プロローグシーン名
    /// </summary>
    public const string ScenePrologue = "ScenePrologue";

    /// <summary>
    /// 着せ替えシーン名
    /// </summary>
    public const string SceneAgreement = "SceneAgreement";

    /// <summary>
    /// 時代選択シーン名
    /// </summary>
    public const string SceneSelectAge = "SceneSelectAge";

    /// <summary>
    /// 名前入力シーン名
    /// </summary>
    public const string SceneInputName = "SceneInputName";

    /// <summary>
    /// ホームシーン名
    /// </summary>
    private const string SceneHomeName = "SceneHome";

    /// <summary>
    /// チュートリアルメニューのシーン名
    /// </summary>
    private const string SceneMenuName = "SceneMenu";

    /// <summary>
    /// ビューワー用シーン名
    /// </summary>
    private const string SceneViewer = "SceneViewerTutorialConfiguration";

    /// <summary>
    /// チュートリアルで選択された時代
    /// </summary>
    /// <remarks>
    /// データが保存されないのでstatic
    /// </remarks>
    private static AgeType m_internalAge;

    /// <summary>
    /// チュートリアルがビューワー上で実行されているか
    /// </summary>
    private static bool m_isViewer = false;

    /// <summary>
    /// チュートリアルで保存されない用進捗変数
    /// </summary>
    private static Progress m_internalProgress = Progress.Default;

    /// <summary>
    /// パンドラボックスの状態
    /// </summary>
    public enum PandoraBox
    {
        FirstStory = 0, // ボックス1つめのストーリーに触れている状態
        FocusBox, // ボックスにフォーカスが合っている状態
        SecondStory, // ボックス2つめのストーリーに触れている状態
        FocusCharacter, // ボックスの中身見えるくらいまでに広げた状態でキャラクター詳細にフォーカスが合っている
        /// <summary>
        /// The explicit 4 equals the implicit value following FocusCharacter (3); adding a member
        /// before End would give that member 4 as well.
        /// </summary>
        End = 4, // 終了状態
    }

    /// <summary>
    /// メニューのシーン名を取得
    /// </summary>
    public static string SceneMenu
    {
        get { return isViewer ? SceneViewer : SceneMenuName; }
    }

    /// <summary>
    /// ホームのシーン名を取得
    /// </summary>
    public static string SceneHome
    {
        get { return SceneHomeName; }
    }

    private static GarbezaSystemText systemText
    {
        get
        {
            return Toolbox.Get<GarbezaSystemText>();
        }
    }

    private static MessageBoxManager messageBoxManager
    {
        get
        {
            return Toolbox.Get<MessageBoxManager>();
        }
    }

    /// <summary>
    /// 進捗状況enum
    /// </summary>
    public enum Progress
    {
        /// <summary>
        /// Steps take values from 0 in declaration order; GetNext adds 1, and the comparisons
        /// against End depend on End staying last.
        /// </summary>
        Default = 0,
        Agreement,               // 利用規約
        Agree,                   // 同意画面
        InputName,               // 名前入力
        NameDone,                // 名前入力完了
        /// <summary>
        /// Each battle lesson has a Before step, the battle itself and an After step; only the
        /// middle one counts as being in battle.
        /// </summary>
        BattleBasicBefore,       // 基礎バトル
        BattleBasic,
        BattleBasicAfter,
        BattleHeartMachineBefore, // 心臓機械
        BattleHeartMachine,
        BattleHeartMachineAfter,
        BattleMultipleOperationBefore, // 多重連携
        BattleMultipleOperation,
        BattleMultipleOperationAfter,
        BattleUnitAndSkillsBefore, // ユニットスキル
        BattleUnitAndSkills,
        BattleUnitAndSkillsAfter,
        FirstBattleEnd,          // 初戦闘終了
        SelectAge,               // 時代選択
        AgeDone,                 // 時代選択完了
        Prologue,                // プロローグ
        PrologueEnd,             // プロローグ終了
        Gacha,
        GachaResult,            // ガチャ
        End,                    // 終了(ホームへ)
    }

    /// <summary>
    /// 進捗取得
    /// </summary>
    public static Progress progress
    {
        get
        {
            // セーブしない挙動を実装
            if (isFromMenu)
            {
                return m_internalProgress;
            }

            // ビューワー上では保存しない
            if (isViewer)
            {
                return m_internalProgress;
            }

            // Only a tutorial that was not started from the menu reads the saved value.
            return PlayerPreference.TutorialProgress;
        }
        set
        {
            // セーブしない挙動を実装
            if (isFromMenu)
            {
                // A replay from the menu keeps its steps in m_internalProgress so the player's
                // saved progress is not overwritten; Reset does not clear m_internalProgress.
                m_internalProgress = value;
                return;
            }


            // ビューワー上では保存しない
            if (isViewer)
            {
                m_internalProgress = value;
                return;
            }

            PlayerPreference.TutorialProgress = value;
        }
    }

    /// <summary>
    /// 現在の進捗の次を取得する
    /// </summary>
    /// <returns>次の進捗</returns>
    public static Progress GetNext()
    {
        return GetNext(progress);
    }

    /// <summary>
    /// 引数で指定した進捗の次を取得する
    /// </summary>
    /// <param name="a_progress">指定した進捗</param>
    /// <returns>次の進捗</returns>
    public static Progress GetNext(Progress a_progress)
    {
        // 1つ次へ加算
        if (a_progress < Progress.End)
        {
            // Clamped at End: GetNext(GachaResult) and GetNext(End) both give End.
            return a_progress + 1;
        }

        return Progress.End;
    }

    /// <summary>
    /// 選択されている時代を設定
    /// </summary>
    public static AgeType age
    {
        // Held only in a static field and not written to storage here, so the chosen age is lost
        // when the process ends.
        get { return m_internalAge; }
        set { m_internalAge = value; }
    }

    /// <summary>
    /// 時代を文字列型で取得
    /// </summary>
    /// <param name="a_ageType">取得したい時代</param>
    /// <returns>渡した時代に対応した文字列型</returns>
    public static string GetAgeString(AgeType a_ageType)
    {
        // Any age other than Present or Future, including Another, maps to "Past".
        switch (a_ageType)
        {
            case AgeType.Present:
                return "Current";
            case AgeType.Future:
                return "Future";
            default:
                return "Past";
        }
    }

    /// <summary>
    /// チュートリアルがメニューから開始されているか
    /// </summary>
    public static bool isFromMenu
    {
        // While true, progress is kept in memory instead of PlayerPreference; Reset clears it.
        get;
        set;
    }

    /// <summary>
    /// チュートリアルがビューワー上で実行されているか
    /// </summary>
    public static bool isViewer
    {
        get
        {
            return false;
        }
        set
        {
            m_isViewer = value;
        }
    }

    /// <summary>
    /// チュートリアルが進行中か
    /// </summary>
    public static bool isInProgress
    {
        get
        {
            // Reads the saved progress directly, not the progress property, so a menu replay does
            // not change isInProgress or isEnd.
            return PlayerPreference.TutorialProgress < Progress.End;
        }
    }
    /// <summary>
    /// チュートリアルが終了しているか
    /// </summary>
    public static bool isEnd
    {
        get
        {
            return PlayerPreference.TutorialProgress >= Progress.End;
        }
    }

    public static bool isInTutorialBattle
    {
        get
        {
            // Only the four in-battle steps count; their Before and After steps return false.
            switch (progress)
            {
                case Progress.BattleBasic:
                case Progress.BattleHeartMachine:
                case Progress.BattleMultipleOperation:
                case Progress.BattleUnitAndSkills:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// 状態をリセット
    /// </summary>
    public static void Reset()
    {
        // Only these two flags are cleared; age and the in-memory progress keep their values.
        isFromMenu = false;
        isDownloadWindow = false;
    }

    /// <summary>
    /// ダウンロード画面表示中か
    /// </summary>
    public static bool isDownloadWindow
    {
        // Cleared by RunDownload's finish and cancel callbacks and by Reset.
        get;
        set;
    }

    /// <summary>
    /// 進捗から、どのシーンに件のアイディエーションがあるか
    /// </summary>
    /// <returns>シーン名</returns>
    public static string SceneName()
    {
        return SceneName(progress);
    }

    /// <summary>
    /// 進捗から、どのシーンに件のアイディエーションがあるか
    /// </summary>
    /// <param name="a_progress">調べる進捗</param>
    /// <returns>該当するシーン名</returns>
    public static string SceneName(Progress a_progress)
    {
        // Steps without a case here, which are NameDone, every Battle step and FirstBattleEnd,
        // fall to SceneMain; for example BattleHeartMachineAfter gives "SceneTutorial".
        switch (a_progress)
        {
            case Progress.Default:
            case Progress.Agreement:
                return SceneAgreement;

            case Progress.Agree:
            case Progress.InputName:
                return SceneInputName;

            case Progress.SelectAge:
                return SceneSelectAge;

            case Progress.AgeDone:
            case Progress.Prologue:
                return ScenePrologue;

            // From PrologueEnd onward the tutorial continues in the home scene.
            case Progress.PrologueEnd:
            case Progress.Gacha:
            case Progress.GachaResult:
            case Progress.End:
                return SceneHome;

            default:
                return SceneMain;
        }
    }

    public static ReqID? GetReqID(Progress a_progress)
    {
        switch (a_progress)
        {
            // Only the four in-battle steps have a begin request; every other step returns null,
            // meaning no battle request.
            case Progress.BattleBasic:
                return ReqID.BeginBattleTutorial1;

            case Progress.BattleHeartMachine:
                return ReqID.BeginBattleTutorial2;

            case Progress.BattleMultipleOperation:
                return ReqID.BeginBattleTutorial3;

            case Progress.BattleUnitAndSkills:
                return ReqID.BeginBattleTutorial4;

            default:
                return null;
        }
    }

    public static AgeType GetBattleAge(Progress a_progress)
    {
        switch (a_progress)
        {
            // Gives each lesson's battle age; BattleHeartMachine and BattleUnitAndSkills share
            // Present, and any other step gives Another.
            case Progress.BattleBasic:
                return AgeType.Past;
            case Progress.BattleHeartMachine:
                return AgeType.Present;
            case Progress.BattleMultipleOperation:
                return AgeType.Future;
            case Progress.BattleUnitAndSkills:
                return AgeType.Present;

            default:
                return AgeType.Another;
        }
    }

    /// <summary>
    /// Yields during the scan so a long bundle list is spread over several frames, then either
    /// shows a confirmation dialog or, when every bundle is cached, calls a_finishAction at once.
    /// </summary>
    public static IEnumerator SetDownload(Action a_finishAction)
    {
        // プレイヤー情報を非表示
        UnityEngine.GameObject anchorUserData = Toolbox.Get<GarbezaScreenManager>().GetGameObject("AnchorUserData");
        if (anchorUserData != null)
        {
            // Hides the user info anchor while the download dialog is shown; it is not reactivated
            // in this method.
            anchorUserData.SetActive(false);
        }

        AssetBundleManager abMgr = Toolbox.Get<AssetBundleManager>();

        var fullList = abMgr.GetAllDownloadList();
        var nonCachedList = new System.Collections.Generic.List<GarbezaAssetManager.BundleIndexInfo>();

        // Time budget from Utility.FrameToTime(3); once the scan exceeds it, the loop yields one
        // frame and restarts the clock.
        var oneFrameSecond = Utility.FrameToTime(3);
        var startTime = UnityEngine.Time.realtimeSinceStartup;
        for (var i = 0; i < fullList.Count; i++)
        {
            if (!Toolbox.Get<AssetBundleManager>().IsCached(fullList[i]))
            {
                nonCachedList.Add(fullList[i]);
            }

            if (UnityEngine.Time.realtimeSinceStartup - startTime > oneFrameSecond)
            {
                startTime = UnityEngine.Time.realtimeSinceStartup;
                yield return null;
            }
        }

        // The loading indicator is switched off before the dialog appears, and RunDownload's
        // callbacks switch it back on.
        Toolbox.Get<LoadIndicatorManager>().SetRun(false, LoadIndicatorManager.Type.Loading);

        // 非キャッシュ対象がいる場合、
        if (nonCachedList.Count > 0)
        {
            // Only the uncached bundles are sized, timed and offered for download.
            GarbezaAssetManager.BundleIndexInfo[] bundleList = nonCachedList.ToArray();

            // 予測DL時間を算出する
            DownloadUtility.DownloadTimes downloadTimes = DownloadUtility.CalcDownloadSecond(bundleList);
            ulong totalSize = 0;

            for (int i = 0; i < bundleList.Length; i++){
                totalSize += bundleList[i].Size;
            }

            var msgData = new MessageBoxManager.MsgData();
            // The format text receives four arguments: total size, then the estimated times over
            // 3G, LTE and Wi-Fi from CalcDownloadSecond.
            string alertMessage = string.Format(systemText.GetText("txt_option_0021")
                                               , DownloadUtility.ConvertMemorySizeToText(totalSize)
                                               , DownloadUtility.ConvertDownloadTimeText(downloadTimes.m_3G)
                                               , DownloadUtility.ConvertDownloadTimeText(downloadTimes.m_LTE)
                                               , DownloadUtility.ConvertDownloadTimeText(downloadTimes.m_WiFi));

            alertMessage += "\n\n" + systemText.GetText("TutorialDownLoad001");
            msgData.TitleText = systemText.GetText("txt_option_0020");
            msgData.Text = alertMessage;
            msgData.FontSize = 22;

            msgData.BtnActs = new MessageBoxManager.BtnActData[2];
            msgData.BtnActs[0] = new MessageBoxManager.BtnActData();
            msgData.BtnActs[0].BtnName = systemText.GetText("txt_sys_0008");
            // The first button skips the download by handing a_finishAction to the message box's
            // close callback rather than calling it from inside the button action.
            msgData.BtnActs[0].Act = () =>
            {
                messageBoxManager.CloseCompetedCallback = a_finishAction;
            };
            msgData.BtnActs[1] = new MessageBoxManager.BtnActData();
            msgData.BtnActs[1].BtnName = systemText.GetText("txt_sys_0007");
            // The second button starts the download through the close callback and records the
            // choice with PvCountSetter.
            msgData.BtnActs[1].Act = () =>
            {
                messageBoxManager.CloseCompetedCallback = () =>
                {
                    RunDownload(bundleList, a_finishAction);
                };
                PvCountSetter.SetIncrement(PvCountTypes.OptionAllDownload); // PVカウント
            };

            messageBoxManager.SetActive(msgData);
        }
        else
        {
            // Nothing to download, so the tutorial continues immediately.
            if (a_finishAction != null)
            {
                a_finishAction();
            }
        }
    }

    private static void RunDownload(GarbezaAssetManager.BundleIndexInfo[] bundleList, Action a_finishAction)
    {
        // The download screen is configured in the push completion callback, once it is
        // CurrentScreen; cancelling is enabled.
        Toolbox.Get<GarbezaScreenManager>().PushScreen("ScreenDownload", null, () =>
        {
            var screenDownload = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenDownload;
            screenDownload.BundleList = bundleList;
            screenDownload.IsCancelEnable = true;

            // 完了時コールバック設定
            screenDownload.FinishCallback = () =>
            {
                // Finish and cancel do the same cleanup and both call a_finishAction, so the
                // tutorial continues whether or not the download completes.
                isDownloadWindow = false;
                Toolbox.Get<LoadIndicatorManager>().SetRun(true, LoadIndicatorManager.Type.Loading); // BG Loading On
                Console.Log("ALL Bundle Download Finish");
                a_finishAction();
            };            

            // キャンセルコールバック設定
            screenDownload.CancelCallback = () =>
            {
                isDownloadWindow = false;
                Toolbox.Get<LoadIndicatorManager>().SetRun(true, LoadIndicatorManager.Type.Loading); // BG Loading On
                Console.Log("ALL Bundle Download Cancel");
                a_finishAction();
            };
        });
    }

    public static void GoFirstHome()
    {
        // Posts the first home update with an empty body and sends a tracking event; GoHome posts
        // ReqID.UpdateHome instead and sends no event.
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.FirstUpdateHome, string.Empty);
        Toolbox.Get<PartytrackManager>().SendEvent(58209);	// プロローグ完了（※暫定でチュートリアル完了ログとしている）
    }

    public static void GoHome()
    {
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
    }

}
