/*
 * Plays a scripted story event as a state machine that Update drives once per frame. Play, called
 * directly or through EventPlay, sets the first state. The states then load text data, download
 * the event's JSON bundle and parse it into a list of command objects. They start downloads for
 * every resource those commands report, wait for the downloads, and run the commands one at a time
 * through OnInitialize, OnUpdate and OnTerminate. Press, Hold, Skip and Cancel act on the current
 * command, and Stop releases resources, empties the list and reports a StoryEventFinish value to
 * the finish callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryEventManager : MonoBehaviour
{
    //====================================================================================================
    /*すばやさ**/ public float FastSpeed { get { return m_fastSpeed; } }
    //====================================================================================================
    /*メッセージフェード**/ public float MessageFadeSpeed { get { return m_messageFadeCount; } }
    /*キャラフェード**/ public float CharaFadeSpeed { get { return m_charaFadeCount; } }
    /*キャラ演出イン**/ public float CharaFrameInSpeed { get { return m_charaFrameInCount; } }
    /*キャラ演出アウト**/ public float CharaFrameOutSpeed { get { return m_charaFrameOutCount; } }
    /*キャラ演出中央Y座標**/ public float CharaPosY { get { return m_charaPosY; } }
    
    /*BGM切り替え**/ public bool BgmChange { set { m_bgmChange = value; } }

    //====================================================================================================
    /*現在の画面**/ public StoryEventUI CurrentScreen { get { return m_screen; } }
    //====================================================================================================
    /*プレイストーリーID**/ static public string PlayStoryID { get; set; }

    /// <summary>
    /// Position in m_commandList of the command being run. CurrentCommand becomes null once this
    /// reaches the list's count, which is how the end of the story is detected, and Stop resets it
    /// to 0.
    /// </summary>
    private int m_commandListIndex;

    private StoryEventUI m_screen;
    private List<IStoryEventCommand> m_commandList = new List<IStoryEventCommand>();

    private string m_storyEventId = string.Empty;
    private string m_storyEventFileName = string.Empty;
    private string m_storyEventTitle = string.Empty;

    /// <summary>
    /// StateStoryAnalyze fills these three lists from each command's resource lists, without
    /// duplicates or empty names. They are downloaded once the screen exists, and Stop releases and
    /// clears them.
    /// </summary>
    private List<string> m_storyBundleList       = new List<string>();       // イベント再生で使用するリソース一覧.
    private List<string> m_soundBundleList       = new List<string>();       // イベント再生で使用するボイス一覧.
    private List<string> m_bgmBundleList         = new List<string>();       // イベント再生で使用するBGM一覧.

    /// <summary>
    /// Number of sound bank downloads still running. It is set to the sound list's count before the
    /// downloads start, each completion callback decrements it, and StateInitialize waits until it
    /// is no longer above zero.
    /// </summary>
    private int m_voiceCounter;

    /// <summary>
    /// Set by Cancel and Skip. StateCancel and StateSkip call Stop only while this is true, and
    /// Stop sets it back to false.
    /// </summary>
    private bool m_eventClose;                  // イベント終了.
    /// <summary>
    /// While true, Update returns before running State, so the story freezes in whatever state it
    /// was in. ErrorStop sets it, and Cancel and Skip clear it.
    /// </summary>
    private bool m_errorStop;                   // (エラー時)処理停止.
    /// <summary>
    /// Becomes true inside the screen-creation callback in StateStoryAnalyze, after the resource
    /// downloads have been started. Skip accepts a request once it is true, even before commands
    /// start executing.
    /// </summary>
    private bool m_storyInit;

    /// <summary>
    /// Example: at 60 frames per second, a Time.deltaTime of about 0.0167 becomes about 0.167 while
    /// fast mode is on, so a 1 second fade finishes in about 0.1 seconds.
    /// </summary>
    private float m_fastSpeed = 10f;               // タップ押しっぱなしによるコマンド進行時間加算倍率.

    [SerializeField] private float m_charaPosY; // キャラ表示位置調整.

    [SerializeField] private float m_messageFadeCount = 1f;     // メッセージフェード時間.
    [SerializeField] private float m_charaFadeCount = 0.5f;     // キャラフェード時間.
    [SerializeField] private float m_charaFrameInCount = 1f;    // キャラフレームイン時間.
    [SerializeField] private float m_charaFrameOutCount = 0.7f; // キャラフレームアウト時間.

    // 表示処理状態.
    private GarbezaScreenManager.Layer m_layer = GarbezaScreenManager.Layer.FrontGUI;

    /// <summary>
    /// Result passed to FinishCallback. Play sets Init and the end of StateStoryAnalyze sets Exec.
    /// Reaching the end of the command list sets Finish, Skip sets Skip and Cancel sets Cancel,
    /// each before Stop runs.
    /// </summary>
    private StoryEventFinish m_finishState;
    /// <summary>
    /// When true, Stop first starts a screen fade and waits in StateFadeWait. That state clears the
    /// flag and calls Stop again, so the second call takes the immediate cleanup path.
    /// </summary>
    private bool m_finishFade;
    /// <summary>
    /// When set to true through BgmChange, Stop delays the finish callback and
    /// SetEventReceiver(true) until the StopBgmEvent callback runs. Play resets it to false.
    /// </summary>
    private bool m_bgmChange;

    // アセットバンドルローダー.
    private GarbezaAssetBundleLoader m_loader;

    // イベントコマンド一覧.
    private readonly Dictionary<StoryEventCommandType, string> CommandInfo = new Dictionary<StoryEventCommandType, string>()
    {
        { StoryEventCommandType.Initialize  ,"初期化" },
        { StoryEventCommandType.Talk        ,"会話" },
        { StoryEventCommandType.PlayBGM     ,"BGM再生" },
        { StoryEventCommandType.StopBGM     ,"BGM停止" },
        { StoryEventCommandType.PlaySE      ,"SE再生" },
        { StoryEventCommandType.PlayVoice   ,"ボイス再生" },
        { StoryEventCommandType.Tap         ,"タップ" },
        { StoryEventCommandType.TalkTap     ,"会話タップ待ち" },
        { StoryEventCommandType.Wait        ,"ウェイト" },
        { StoryEventCommandType.Action      ,"アクション" },
        { StoryEventCommandType.Clear       ,"クリア" },
    };

    //====================================================================================================
    /**
     * 状態.
     */
    //====================================================================================================
    private System.Action State { get; set; }
    /// <summary>
    /// Play builds this wrapper around the caller's callback. Every place that invokes it sets it
    /// to null right afterwards, so each Play reports at most once.
    /// </summary>
    private System.Action<StoryEventFinish> FinishCallback { get; set; }

    //====================================================================================================
    /**
     * イベントコマンド.
     */
    //====================================================================================================
    private IStoryEventCommand CurrentCommand
    {
        // An empty list or an index past the end yields null rather than throwing.
        // StateCommandInitialize and StateCommandTerminate use that null to finish the story.
        get { return (m_commandListIndex < m_commandList.Count) ? m_commandList[m_commandListIndex] : null; }
    }

    //====================================================================================================
    /**
     * プロパティ.
     */
    //====================================================================================================
    private bool IsInitialized { get { return State != null; } }
    /// <summary>
    /// A story counts as running whenever State holds a handler, so Play returns early until Stop
    /// sets State to null. IsExecute is true only while State is StateCommandExecute, not during
    /// loading, cancel, skip or fade states.
    /// </summary>
    private bool IsExecute { get { return State == StateCommandExecute; } }

    /// <summary>
    /// Values reported to the finish callback; m_finishState describes which step sets each one.
    /// </summary>
    public enum StoryEventFinish
    {
        Init = 0,   // 初期状態.
        Exec,       // 実行中.
        Finish,     // 通常終了.
        Skip,       // スキップによる終了.
        Cancel,     // キャンセルによる終了.
    }

    /// <summary>
    /// True once the screen has been created and resource downloads have been started for a story.
    /// </summary>
    public bool IsStoryStart
    {
        get { return m_storyInit; }
    }

    //====================================================================================================
    /**
     * Unityイベントハンドラ.
     */
    //====================================================================================================

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
    }

    /// <summary>
    /// 開始
    /// </summary>
    private void Start()
    {
        // The loader is added here. Play only sets a state, and the states that use m_loader run
        // from Update, which Unity calls after Start.
        m_loader = Utility.SetComponent<GarbezaAssetBundleLoader>(gameObject);
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        if (m_errorStop)
        {
            return;
        }

        if (State != null)
        {
            // Each state method may replace State, and a newly set state runs on the following
            // Update, not immediately.
            State();
        }
    }

    /// <summary>
    /// 破棄
    /// </summary>
    private void OnDestroy()
    {
        QualityManager.UnloadUnusedAssets();
    }

    //====================================================================================================
    /**
     * 外部から呼ぶメソッド.
     */
    //====================================================================================================

    /// <summary>
    /// ストーリーイベント再生開始
    /// </summary>
    /// <param name="storyEventId"></param>
    public static void EventPlay(string storyEventId, bool autoFade, bool finishFade, System.Action<StoryEventFinish> finishCallback = null, GarbezaScreenManager.Layer targetLayer = GarbezaScreenManager.Layer.FrontGUI)
    {
        // Reuses the scene object named "StoryEvent" if one is found, and otherwise instantiates
        // it from the Resources prefab. Repeated calls therefore share one object while it can be
        // found.
        GameObject obj = GameObject.Find("StoryEvent");
        if (obj == null)
        {
            GameObject prefab = Resources.Load("2D/Parts/StoryEvent/StoryEvent") as GameObject;
            obj = GarbezaUIUtility.CreateGameObject("StoryEvent", null, prefab);
        }
        // If no StoryEventManager is obtained, the call ends without playing anything.
        var storyManager = Utility.SetComponent(obj, "StoryEventManager") as StoryEventManager;
        if (storyManager != null)
        {
            PlayStoryID = storyEventId; //再生しているストーリーイベントを保持しておく

            storyManager.m_layer = targetLayer;

            // With autoFade, the story starts only from the callback given to ScreenMaskFade.Run.
            // In both branches the ID is passed as both ID and title, and the wrapper allows
            // finishCallback to be null.
            if (autoFade)
            {
                ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0f, 0.3f, 1f, 0.3f, true, () => {
                    storyManager.Play(storyEventId, storyEventId, finishFade, (StoryEventFinish finishState)=> {
                        if (finishCallback != null)
                        {
                            finishCallback(finishState);
                        }
                    });
                });
            }
            else
            {
                storyManager.Play(storyEventId, storyEventId, finishFade, (StoryEventFinish finishState) => 
                {
                    if (finishCallback != null)
                    {
                        finishCallback(finishState);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Lookup only: returns null when no "StoryEvent" object exists, instead of creating one as
    /// EventPlay does.
    /// </summary>
    public static StoryEventManager GetStoryEventManager()
    {
        GameObject obj = GameObject.Find("StoryEvent");
        if (obj == null)
        {
            return null;
        }
        return Utility.SetComponent(obj, "StoryEventManager") as StoryEventManager;
    }

    /// <summary>
    /// ストーリーイベントを再生する.
    /// </summary>
    /// <param name="storyEventId"></param>
    /// <param name="storyEventTitle"></param>
    public void Play(string storyEventId, string storyEventTitle, bool finishFade, System.Action<StoryEventFinish> finishCallback = null)
    {
        Console.Log("### Play : " + storyEventId);
        // The finish state and fade flag are set before the IsInitialized check. A call made while
        // a story is running is otherwise ignored, but it still changes these two values for the
        // running story.
        m_finishState = StoryEventFinish.Init;
        m_finishFade = finishFade;
        if (IsInitialized)
        {
            return;
        }
        m_storyEventId = storyEventId;
        // Example: ID "ev01" gives "ev01Json". That name is the bundle downloaded, the asset
        // loaded from it and the top-level key of the parsed JSON.
        m_storyEventFileName = storyEventId + "Json";
        m_storyEventTitle = storyEventTitle;
        m_bgmChange = false;

        // Wrapped so that callers can pass null; the wrapper itself stays non-null until it is
        // invoked and cleared.
        FinishCallback = new System.Action<StoryEventFinish>((StoryEventFinish finishState) => {
            if (finishCallback != null)
            {
                finishCallback(finishState);
            }
        });

        // Nothing loads here; the first state runs on the next Update.
        State = StateClearScreen;
    }

    /// <summary>
    /// ストーリーイベントを停止し終了する.
    /// </summary>
    public void Stop()
    {
        // Stop on an idle manager does nothing.
        if (!IsInitialized)
        {
            return;
        }

        // フェードアウト用の待機状態.
        if (m_finishFade)
        {
            // The first Stop only starts the fade and returns. Resources are released when
            // StateFadeWait calls Stop again after clearing m_finishFade.
            State = StateFadeWait;
            ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0f, 0.3f, 1f, 0.3f, true);
            return;
        }

        // 停止する.
        State = null;

        // State is already null here, so Update stops running states and a new Play is accepted.
        // The story bundle is removed under the same name it was downloaded with.
        m_screen.ClearScreen();
        m_loader.RemoveBundle(m_storyEventFileName);

        m_commandList.Clear();
        m_commandListIndex = 0;

        // Cleared only after RemoveBundle above has used the name.
        m_storyEventFileName = string.Empty;

        // With a BGM change, the finish callback and SetEventReceiver(true) run inside the
        // StopBgmEvent callback instead of at the end of this method.
        if ( m_bgmChange )
        {
            // The BGM names are copied because m_bgmBundleList is cleared further down, and the
            // callback works from the copy.
            var bgmBundles = m_bgmBundleList.ToArray();
            Toolbox.Get<SoundManager>().StopBgmEvent(() =>
            {
                foreach (var bundle in bgmBundles)
                {
                    Toolbox.Get<SoundManager>().ReleaseBank(bundle);
                }

                if (FinishCallback != null)
                {
                    FinishCallback(m_finishState);
                    FinishCallback = null;
                }

                Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);

            });
        }

        foreach (var bundle in m_soundBundleList)
        {
            Toolbox.Get<SoundManager>().ReleaseBank(bundle);
        }

        // Bundles gathered in StateStoryAnalyze are removed from the loader. The lists are then
        // cleared so the next story gathers its own.
        m_loader.RemoveBundleFromList(m_storyBundleList.ToArray()); //ストーリー内で使った物を削除する。
        m_loader.RemoveBundleFromList(m_bgmBundleList.ToArray()); //ストーリー内で使った物を削除する。

        SoundManager sm = Toolbox.Get<SoundManager>();
        foreach (var bundle in m_soundBundleList.ToArray()) //ストーリー内で使った音声(SE、ボイス)を削除する。
        {
            sm.ReleaseBank(bundle);
        }

        m_storyBundleList.Clear();

        m_soundBundleList.Clear();
        m_bgmBundleList.Clear();

        // Reset so that the cancel and skip states wait for a new request in the next story.
        m_eventClose = false;

        // Without a BGM change, the callback runs synchronously here after all cleanup, followed
        // by SetEventReceiver(true) on the screen manager.
        if (!m_bgmChange)
        {
            if (FinishCallback != null)
            {
                FinishCallback(m_finishState);
                FinishCallback = null;
            }

            Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
        }
    }

    public void Cancel()
    {
        // Accepted only while commands are being updated and one is current. The current command
        // gets OnTerminate at once, and StateCancel calls Stop on the next Update because
        // m_eventClose is already true. Clearing m_errorStop lets Update run that state.
        if (!IsExecute)
        {
            return;
        }

        if (CurrentCommand == null)
        {
            return;
        }

        m_finishState = StoryEventFinish.Cancel;
        State = StateCancel;
        if (CurrentCommand != null)
        {
            CurrentCommand.OnTerminate();
        }
        m_eventClose = true;
        m_errorStop = false;
    }

    public void Skip()
    {
        // Logs the execution flag, current command type, state method name and index before
        // deciding.
        Console.Log(string.Format( "@@@ Exec : {0} , Command : {1}({3}) , State : {2}" , IsExecute , (CurrentCommand != null) ? CurrentCommand.Type.ToString() : "null" , (State != null) ? this.State.Method.Name : "null" , m_commandListIndex));

        // Accepted while commands run, and also earlier once resource loading has started
        // (m_storyInit), provided a current command exists. From there it behaves like Cancel but
        // reports Skip.
        if (!IsExecute && !m_storyInit)
        {
            return;
        }

        if (CurrentCommand == null)
        {
            return;
        }

        m_finishState = StoryEventFinish.Skip;
        State = StateSkip;
        if (CurrentCommand != null)
        {
            CurrentCommand.OnTerminate();
        }
        m_eventClose = true;
        m_errorStop = false;
    }

    public void ErrorStop()
    {
        // Freezes the state machine without any cleanup. Cancel and Skip clear the flag when they
        // are accepted.
        m_errorStop = true;
    }

    public void Press(bool flg)
    {
        if (!IsExecute)
        {
            return;
        }

        if (CurrentCommand == null)
        {
            return;
        }

        // The command decides what a press means. A release (flg false) also turns off fast mode,
        // while a press leaves fast mode unchanged.
        CurrentCommand.OnPress(flg);
        if (!flg)
        {
            m_screen.IsFast = false;
        }
    }

    public void Hold(bool flg)
    {
        if (!IsExecute)
        {
            return;
        }

        if (CurrentCommand == null)
        {
            return;
        }

        CurrentCommand.OnHold(flg);
        // Fast mode follows the hold state, and StateCommandExecute then multiplies the frame time
        // by m_fastSpeed.
        m_screen.IsFast = flg;
    }

    /// <summary>
    /// ストーリーイベントを解析する.
    /// </summary>
    /// <param name="filename"></param>
    public static string ParseStoryEvent(string filename)
    {
        string analyzeData = string.Empty;

        return analyzeData;
    }

    /// <summary>
    /// コマンドクラス生成.
    /// </summary>
    /// <param name="commandString"></param>
    /// <returns></returns>
    private IStoryEventCommand CreateCommandClass(string commandString)
    {
        // Compares the JSON command name against CommandInfo in turn and sets Type to match the
        // class created. An unknown name is logged and null is returned, and StateStoryAnalyze
        // then drops that entry.
        IStoryEventCommand command = null;

        if (commandString == CommandInfo[StoryEventCommandType.Initialize])
        {
            command = new StoryEventCommandInitialize();
            command.Type = StoryEventCommandType.Initialize;
        }
        else if (commandString == CommandInfo[StoryEventCommandType.Talk]) {
            command = new StoryEventCommandTalk();
            command.Type = StoryEventCommandType.Talk;
        }
        else if (commandString == CommandInfo[StoryEventCommandType.PlayBGM]) {
            command = new StoryEventCommandPlayBGM();
            command.Type = StoryEventCommandType.PlayBGM;
        }
        else if (commandString == CommandInfo[StoryEventCommandType.StopBGM]) {
            command = new StoryEventCommandStopBGM();
            command.Type = StoryEventCommandType.StopBGM;
        }
        else if (commandString == CommandInfo[StoryEventCommandType.PlaySE]) {
            command = new StoryEventCommandPlaySE();
            command.Type = StoryEventCommandType.PlaySE;
        }
        else if (commandString == CommandInfo[StoryEventCommandType.PlayVoice]) {
            command = new StoryEventCommandPlayVoice();
            command.Type = StoryEventCommandType.PlayVoice;
        }
        else if (commandString == CommandInfo[StoryEventCommandType.Tap]) {
            command = new StoryEventCommandTap();
            command.Type = StoryEventCommandType.Tap;
        }
        else if (commandString == CommandInfo[StoryEventCommandType.Wait]) {
            command = new StoryEventCommandWait();
            command.Type = StoryEventCommandType.Wait;
        }
        else if (commandString == CommandInfo[StoryEventCommandType.Action]) {
            command = new StoryEventCommandAction();
            command.Type = StoryEventCommandType.Action;
        }
        else if (commandString == CommandInfo[StoryEventCommandType.Clear]) {
            command = new StoryEventCommandClear();
            command.Type = StoryEventCommandType.Clear;
        }
        else
        {
            Console.LogError("command not found. [ " + commandString + " ]");
        }
        return command;
    }

    //====================================================================================================
    /**
     * 状態遷移.
     */
    //====================================================================================================

    /// <summary>
    /// 画面リソース削除.
    /// </summary>
    private void StateClearScreen()
    {
        // StateDownload is set first so that later Update calls stay idle instead of restarting
        // the load while the callbacks below are pending.
        State = StateDownload;

        SystemTextUtility.LoadStoryEvent( () => {

            // In edit mode the bundle download is skipped and analysis starts directly.
            if (PlayerPreference.StoryEditMode)
            {
                State = StateStoryAnalyze;

                return;
            }

            // StoryEventのバンドルをダウンロードする.
            m_loader.DownloadBundle(m_storyEventFileName, (assetBundle) =>
            {
                // Analysis begins only from the download callback; until then StateDownload keeps
                // the machine idle.
                State = StateStoryAnalyze;
            }, ".bndl");
        });
    }

    /// <summary>
    /// StoryEvent再生用のアセットバンドルのダウンロード待ち.
    /// </summary>
    private void StateDownload()
    {
        // ダウンロード中
    }

    /// <summary>
    /// StoryEvent解析.
    /// </summary>
    private void StateStoryAnalyze()
    {
        TextAsset textAsset = null;
        string analyzeData = string.Empty;
        if (PlayerPreference.StoryEditMode)
        {
            // 実機デバック用 定義解析用の処理.
            analyzeData = ParseStoryEvent(m_storyEventFileName + ".txt");
        }
        else
        {
            // 通常処理.
            var bundleHandle = m_loader.GetBundleHandle(m_storyEventFileName);
            // A missing handle or bundle leaves textAsset null, which takes the error path below.
            AssetBundle assetBundle = (bundleHandle != null) ? bundleHandle.AssetBundle : null;
            if (assetBundle != null)
            {
                textAsset = assetBundle.LoadAsset(m_storyEventFileName) as TextAsset;
            }

            if (textAsset == null)
            {
                Console.LogError("StoryEventManager::StateStoryAnalyze() textAsset is null.");
                // Setting State to null makes the manager idle, so Play is accepted again. The
                // finish callback, still reporting Init, is deferred to the callback given to the
                // error message box.
                State = null;
                Toolbox.Get<LoadIndicatorManager>().SetRun(false, LoadIndicatorManager.Type.Loading);
                Toolbox.Get<MessageBoxManager>().SetActive("error", "StateStoryAnalyze: textAsset is null.", null, () => {

                    if (FinishCallback != null)
                    {
                        FinishCallback(m_finishState);
                        FinishCallback = null;
                    }
                });
                return;
            }
            analyzeData = textAsset.text;
        }

        var analyzeJson = (IDictionary)JsonFx.Json.JsonReader.Deserialize(analyzeData);
        if (analyzeJson == null)
        {
            Console.LogError("StoryEventManager::StateStoryAnalyze() json is null.");
            // Clears the state and reports the finish, so this state does not run again.
            State = null;
            if (FinishCallback != null)
            {
                FinishCallback(m_finishState);
                FinishCallback = null;
            }
            return;
        }

        // The root must hold an object under m_storyEventFileName, and that object's keys "1", "2"
        // and so on are the commands in play order.
        var json = (IDictionary)analyzeJson[m_storyEventFileName];
        if (json == null)
        {
            Console.LogError("StoryEventManager::StateStoryAnalyze() story is null.");
            State = null;
            if (FinishCallback != null)
            {
                FinishCallback(m_finishState);
                FinishCallback = null;
            }
            return;
        }

        // Numbering starts at 1 and stops at the first missing number. With keys "1", "2" and "4",
        // only the first two commands are read.
        var jsonCommandIndex = 1;
        bool isTalk = false; //会話かどうか
        while (true)
        {
            if (json.Contains(jsonCommandIndex.ToString()) == false)
            {
                break;
            }

            IStoryEventCommand command = null;
            // Fourteen argument slots, one per argument key, default to empty strings so that
            // commands can index any slot without a null check.
            List<string> arguments = new List<string>() { string.Empty, string.Empty, string.Empty, string.Empty ,
                                                           string.Empty, string.Empty, string.Empty, string.Empty ,
                                                           string.Empty, string.Empty, string.Empty, string.Empty ,
                                                           string.Empty, string.Empty };

            var commandQuery = (IDictionary)json[jsonCommandIndex.ToString()];
            foreach (string key in commandQuery.Keys)
            {
                string value = commandQuery[key] as string;
                
                switch (key)
                {
                    case "コマンド":
                        command = CreateCommandClass(value);
                        // isTalk is taken from the name itself, so it applies to the command just
                        // created and decides below whether a tap wait follows it.
                        isTalk = value == CommandInfo[StoryEventCommandType.Talk] ? true : false;
                        break;

                    case "引数1":
                    case "引数2":
                    case "引数3":
                    case "引数4":
                    case "引数5":
                    case "引数6":
                    case "引数7":
                    case "引数8":
                    case "引数9":
                    case "引数10":
                    case "引数11":
                    case "引数12":
                    case "引数13":
                    case "引数14":
                        // Example: "引数3" becomes 3 - 1 = 2, so the fourteen argument keys map to
                        // slots 0 to 13.
                        int argumentIndex = int.Parse(key.Replace("引数", string.Empty)) - 1;
                        arguments[argumentIndex] = value;
                        break;

                    default:
                        // Unknown keys are logged and ignored, and the command is still built from
                        // the rest of its keys.
                        Console.LogError("illegal key. [ " + key + " ]");
                        break;
                }
            }

            // Entries whose command name was missing or unknown are not added, but numbering still
            // moves on to the next entry.
            if (command != null)
            {
                command.Arguments = arguments.ToArray();

                // 紡ぐものがたり追加.
                if (command is StoryEventCommandInitialize)
                {
                    // Slot 4, filled from "引数5" if present, is overwritten with the title passed
                    // to Play.
                    command.Arguments[4] = m_storyEventTitle;
                }

                m_commandList.Add(command);

                if( isTalk )
                {
                    // 次のコマンドがタップ待ち以外のコマンドだったらタップ待ち用のコマンドをパースの途中で挿入する.
                    bool insert = IsTalkTapEvent(json, jsonCommandIndex);
                    if (insert)
                    {
                        AddTalkTapEvent();
                    }
                }
            }

            jsonCommandIndex++;
        }

        // The lists are rebuilt from the parsed commands. Each name is kept once and null or empty
        // names are skipped, so a bundle that several commands use is downloaded and released
        // once.
        m_storyBundleList.Clear();
        m_soundBundleList.Clear();
        m_bgmBundleList.Clear();
        foreach(var command in m_commandList)
        {
            var bundles = command.GetResourceList();
            if(bundles != null)
            {
                foreach(var bundle in bundles)
                {
                    if( string.IsNullOrEmpty(bundle ))
                    {
                        continue;
                    }
                        
                    if( !m_storyBundleList.Contains(bundle))
                    {
                        m_storyBundleList.Add(bundle);
                    }
                }
            }

            var sounds = command.GetSoundBundleList();
            if (sounds != null)
            {
                foreach (var sound in sounds)
                {
                    if (string.IsNullOrEmpty(sound))
                    {
                        continue;
                    }

                    if (!m_soundBundleList.Contains(sound))
                    {
                        m_soundBundleList.Add(sound);
                    }
                }
            }

            var bgms = command.GetBgmBundleList();
            if(bgms != null)
            {
                foreach(var bgm in bgms)
                {
                    if (string.IsNullOrEmpty(bgm))
                    {
                        continue;
                    }

                    if (!m_bgmBundleList.Contains(bgm))
                    {
                        m_bgmBundleList.Add(bgm);
                    }
                }
            }
        }

        // StateInitialize waits until m_screen is assigned inside this callback.
        StoryEventUI.CreateStoryEvent(gameObject, m_layer, () => {
            // Binds the screen back to this manager and the event ID before any command runs.
            m_screen = gameObject.GetComponent<StoryEventUI>();
            m_screen.StoryEventManager = this;
            m_screen.StoryEventId = m_storyEventId;

            foreach (var bundle in m_storyBundleList)
            {
                m_loader.DownloadBundle(bundle, null, ".bndl");
            }

            SoundManager sm = Toolbox.Get<SoundManager>();
            // The counter is set before any download starts, so a download that completes inside
            // DownloadBank still decrements from the full count.
            m_voiceCounter = m_soundBundleList.Count;
            foreach(var bundle in m_soundBundleList)
            {
                sm.DownloadBank(bundle, () => {
                    m_voiceCounter--;
                });
            }

            foreach (var bundle in m_bgmBundleList)
            {
                m_loader.DownloadBundle(bundle, null, ".bndl");
            }

            m_storyInit = true;
        });

        // These run right after CreateStoryEvent is called, without waiting for its callback.
        m_finishState = StoryEventFinish.Exec;
        State = StateInitialize;
    }

    /// <summary>
    /// StoryEventの初期化待ち.
    /// </summary>
    private void StateInitialize()
    {
        // Waits across frames, first for the screen, then for the bundle loader to finish, then
        // for every sound bank. Fast mode is reset on each frame once the screen exists.
        if (m_screen == null)
        {
            return;
        }
        m_screen.IsFast = false;

        if (m_loader.IsLoading)
        {
            return;
        }

        if (m_voiceCounter>0)
        {
            return;
        }

        State = StateCommandInitialize;
    }

    /// <summary>
    /// 初期化が終わっていなければ初期化を実行し、実行状態にを変化させる.
    /// </summary>
    private void StateCommandInitialize()
    {
        // With an empty command list, this finishes the story at once with Finish.
        if (CurrentCommand == null)
        {
            m_finishState = StoryEventFinish.Finish;
            Stop();
            return;
        }
        // OnInitialize runs once per command, one frame before its first OnUpdate.
        CurrentCommand.OnInitialize();
        State = StateCommandExecute;
    }

    /// <summary>
    /// StoryEventのコマンドリストの実行.
    /// </summary>
    private void StateCommandExecute()
    {
        // Calls EnabelButton(true) on every frame while the screen reports IsSkipValid as false.
        if (!m_screen.IsSkipValid)
        {
            m_screen.EnabelButton(true);
        }

        // Fast mode ends as soon as the screen no longer reports a press, even if Hold was not
        // called with false.
        if (m_screen.IsFast && !m_screen.IsPressed)
        {
            m_screen.IsFast = false;
        }

        // The same scaled time goes to the screen as DT, which StoryEventMessage uses for its
        // fades, so fast mode speeds those up too.
        float dt = (!m_screen.IsFast) ? Time.deltaTime : Time.deltaTime * m_fastSpeed;
        
        m_screen.DT = dt;

        // A true result means the command is done. Termination and the move to the next command
        // happen on the next frame.
        if (CurrentCommand.OnUpdate(dt))
        {
            State = StateCommandTerminate;
        }
    }

    /// <summary>
    /// コマンド更新終了.
    /// 現在のコマンドを終了状態にしてインクリメントし次ぎコマンドの初期化状態に変化させる.
    /// コマンド実行が終了していればストーリ終了処理に変化する.
    /// </summary>
    private void StateCommandTerminate()
    {
        // OnTerminate runs before the index advances. After the last command the index equals the
        // count, CurrentCommand is null and the story stops with Finish.
        if (CurrentCommand != null)
        {
            CurrentCommand.OnTerminate();
        }
        ++m_commandListIndex;

        if (CurrentCommand != null)
        {
            State = StateCommandInitialize;
        }
        else
        {
            m_finishState = StoryEventFinish.Finish;
            Stop();
        }
    }

    /// <summary>
    /// フェードアウト待ち.
    /// </summary>
    private void StateFadeWait()
    {
        // Waits until ScreenMaskFade.IsFadePause returns true. Stop then runs again with
        // m_finishFade cleared, so this time it cleans up instead of starting another fade.
        if (!ScreenMaskFade.IsFadePause())
        {
            return;
        }

        m_finishFade = false;
        Stop();
    }

    /// <summary>
    /// キャンセル処理.
    /// </summary>
    private void StateCancel()
    {
        // Cancel sets m_eventClose before switching here, so Stop runs on the first frame in this
        // state.
        if (m_eventClose)
        {
            Stop();
        }
    }

    /// <summary>
    /// スキップ処理.
    /// </summary>
    private void StateSkip()
    {
        // Works like StateCancel; Skip sets m_eventClose first, and only the reported finish
        // state, Skip, differs.
        if (m_eventClose)
        {
            Stop();
        }
    }

    //====================================================================================================
    /**
     * デバッグ用情報取得.
     */
    //====================================================================================================
    private string DebugInfo()
    {
        string output = string.Empty;

        // 表示する行数.
        const int LineNum = 50;
        // タップ待ちを表示するか.
        const bool TapListHide = true;
        // 解析結果のコマンドリストの番号.
        int no = 0;

        output += "[FFFF00]StoryEvent[FFFFFF]\n" + m_storyEventFileName.Replace("Json", string.Empty) + "\n";
        output += "\n";
        output += "[FFFF00]Command[FFFFFF]\n";
        for (int i = 0; i < m_commandList.Count; ++i)
        {
            if (m_commandList[i].Type != StoryEventCommandType.TalkTap)
            {
                ++no;
            }

            if (Mathf.Clamp(m_commandListIndex - LineNum, 0, int.MaxValue) - i > 0)
            {
                continue;
            }

            bool isCurrent = false;

            bool _TapListHide = TapListHide;
            if( Toolbox.Get<DebugManager>().Programer["devuser"].Flag ){
                _TapListHide = false;
            }

            if (i == m_commandListIndex)
            {
                isCurrent = true;
            }

            if( _TapListHide )
            {
                if (m_commandList[i].Type == StoryEventCommandType.TalkTap)
                {
                    continue;
                }

                if (i == m_commandListIndex - 1 && m_commandList[i + 1].Type == StoryEventCommandType.TalkTap)
                {
                    isCurrent = true;
                }
            }

            output += (isCurrent ? "[00FFFF]" : "[FFFFFF]") + no.ToString() + " : " + CommandInfo[m_commandList[i].Type] + " / " + m_commandList[i].DebugInfo() + "[FFFFFF]" + "\n";
        }

        return output;
    }

    //====================================================================================================
    /**
     * 会話定義にタップ待ち定義を自動で挿入するための処理.
     */
    //====================================================================================================

    /// <summary>
    /// タップ待ち用のイベントを挿入する必要があるか解析する.
    /// </summary>
    /// <param name="story"></param>
    /// <param name="commandNo"></param>
    /// <returns></returns>
    private bool IsTalkTapEvent(IDictionary story, int commandNo)
    {
        // Looks at the next numbered entry. A tap wait is inserted when the next command name is
        // anything other than Wait, even if it is Tap, and also when there is no next entry. A
        // next entry without a "コマンド" string gives no tap wait.
        bool insert = false;
        var queryNext = (IDictionary)story[(commandNo + 1).ToString()];
        if (queryNext != null)
        {
            string nextCommand = queryNext["コマンド"] as string;
            if (nextCommand != null && nextCommand != CommandInfo[StoryEventCommandType.Wait])
            {
                insert = true;
            }
        }
        else
        {
            insert = true;
        }
        return insert;
    }

    /// <summary>
    /// 会話待ち用のイベントを挿入する.
    /// </summary>
    private void AddTalkTapEvent()
    {
        // Uses the tap command class but marks it TalkTap so it can be told apart from scripted
        // taps; no arguments are assigned here.
        IStoryEventCommand command = new StoryEventCommandTap();
        command.Type = StoryEventCommandType.TalkTap;
        m_commandList.Add(command);
    }
}
