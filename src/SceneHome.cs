/*
 * Builds and runs the home scene: OnCreate resets shared game state and picks character positions,
 * then OnInitialize is polled as a state machine that creates the screen, downloads model bundles,
 * rebuilds characters and castle, and loads icon bundles while feeding one combined progress bar.
 * OnStart takes two calls, the first preparing the screen and the second opening the fade and
 * enabling input. OnUpdate then steps a one-way display sequence (chance time, news, login bonus,
 * push token, voice, input enable) that pauses on m_IsHomeShowWaiting until a popup callback or a
 * public method clears it. OnTerminate tears down the user data objects, voice, effects, models
 * and screen. Most data is read from and written to StaticGameVarbs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SceneHome : SceneBase
{
    public const string FILE_DEF_PATH = "AnchorCenter/UIScaler";
    public const string PLAYER_ALL_PATH = "AnchorCenter/UIScaler/PlayerAll";
    /// <summary>
    /// Combines a character model id and a voice template into a sound bank name, for example
    /// "{modelId}_{template}"; VoicePlayFormat then prefixes that bank name to form the event
    /// played.
    /// </summary>
    const string VoiceBankFormat = "{0}_{1}";
    const string VoicePlayFormat = "Play_{0}";

    /// <summary>
    /// Loading steps polled by OnInitialize; the code advances most of them with += 1, so the
    /// declaration order is the execution order. ModelCachedPrpcess sits after End and is reached
    /// only by direct assignment when models are already loaded.
    /// </summary>
    protected enum LoadProcess
    {
        Init,
        LoadScreen,
        LoadBundleModel,
        LoadingBundleModel,
        LoadIconBundleCache,
        LoadingIconBundleCache,
        LoadIconBundleCacheCompleted,
        End,
        ModelCachedPrpcess,
    }
    /// <summary>
    /// Display steps run by InHomeShowProcess after the scene is shown; they also advance with +=
    /// 1, so reordering members changes the sequence. HomeShowProcess exposes the current step.
    /// </summary>
    public enum ShowProcess
    {
        Init,
        ChanceTimeResume,
        News,
        LoginBonus,
        OrderPushNotifyToken,
        CheckPushNotifyToken,
        PlayVoice,
        ReceiverEnable,
        Completed,
    }

    GarbezaAssetManager.BundleIndexInfo[] m_allBundleInfo;
    //ターゲット画面生成のステータス
    LoadProcess m_LoadProcess;
    //バンドル名リスト
    string[] m_BundleNames;

    //処理時間更新用タイマー
    float m_waitTime = 0f;
    //途中ダウンロードバンドルをカウントする //テスト用:ダウンロード時のみプログレスバー表示するため用
    int m_downloadBundleCount = 0;

    //処理継続成功判定用
    int m_progCountNow = 0;
    /// <summary>
    /// Progress of the current phase only: model bundles during the download, icon bundles during
    /// the icon phase; reset to zero between phases.
    /// </summary>
    int m_progCountMax = 0;
    //全バンドル数考慮のプログレス処理
    //現在の合計プログレス数
    int m_progCountNowTotal = 0;
    /// <summary>
    /// Sum of model bundles (zero when cached) and start-up icon bundles, fixed once per load by
    /// HomeBundleCountCalculation.
    /// </summary>
    int m_progCountMaxTotal = 0;
    //パーセント表示に使用する判定[ゲームを始めるの表示状態を担当]
    bool m_isNonCacheDownload = false;
    /// <summary>
    /// True when character models, castle model and both background effects are already present, so
    /// the bundle download and model build steps can be skipped.
    /// </summary>
    bool m_IsModelCached = false;
    //ホーム画面表示時の処理
    bool m_IsScreenShow = false;

    /// <summary>
    /// Position assigned to each character age group, filled by RandomOrder and read in
    /// UpdateCharacterModel; every age in the character list must have an entry or the lookup there
    /// throws.
    /// </summary>
    Dictionary<AgeType, IdleAnimType> m_ageOrder;
    /// <summary>
    /// Fallback voice templates picked by GetHomeVoice: indexes 0 and 1 for the morning and day
    /// backgrounds, 2 and 3 for the night background.
    /// </summary>
    static readonly string[] VoiceId = { "hm108", "hm109", "hm110", "hm111" };

    public ScreenHome currentScreen { get; set; }
	ShowProcess m_ShowProcess = ShowProcess.Init;
	//遅延表示リクエストの保留用
    bool m_IsHomeShowWaiting = false;
	//キャラ生成用の制御
	public int ScreenCharaMax { get; set; }

	bool m_IsCheckToken = false;
	bool isWaitOneFrame = false;
	bool m_IsUpdateBadge = false;
	private bool m_modelInit = false;

	/* Tutorial */
	bool m_isTutorialStory = false;

    GameObject m_castle;

    string m_bankName;

    SceneManager m_sceneManager;
    GarbezaScreenManager m_screenManager;
    ServerConnectManager m_serverConnectManager;
    AssetBundleManager m_abBanager;
    MessageBoxManager m_messageBox;
    GarbezaSystemText m_systemText;
    RubyPurchaseManager m_rubyPurchaseMgr;

    public static string BgEffectNameNoon { get { return "eff_8001_2_l"; } }
    public static string BgEffectNameNight { get { return "eff_8005_0_l"; } }

    public ShowProcess HomeShowProcess { get { return m_ShowProcess; } }

    /// <summary>
    /// This and the following manager properties look the manager up through Toolbox on first use
    /// and keep the reference for later calls.
    /// </summary>
    SceneManager SceneMgr
    {
        get
        {
            if (m_sceneManager == null)
            {
                m_sceneManager = Toolbox.Get<SceneManager>();
            }
            return m_sceneManager;
        }
    }

    GarbezaScreenManager ScreenMgr
    {
        get
        {
            if (m_screenManager == null)
            {
                m_screenManager = Toolbox.Get<GarbezaScreenManager>();
            }
            return m_screenManager;
        }
    }

    ServerConnectManager ServerConnectMgr
    {
        get
        {
            if (m_serverConnectManager == null)
            {
                m_serverConnectManager = Toolbox.Get<ServerConnectManager>();
            }
            return m_serverConnectManager;
        }
    }

    AssetBundleManager ABManager
    {
        get
        {
            if (m_abBanager == null)
            {
                m_abBanager = Toolbox.Get<AssetBundleManager>();
            }
            return m_abBanager;
        }
    }

    MessageBoxManager MessageBox
    {
        get
        {
            if (m_messageBox == null)
            {
                m_messageBox = Toolbox.Get<MessageBoxManager>();
            }
            return m_messageBox;
        }
    }

    GarbezaSystemText SystemText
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

    RubyPurchaseManager RubPurchaseyMgr
    {
        get
        {
            if (m_rubyPurchaseMgr == null)
            {
                m_rubyPurchaseMgr = Toolbox.Get<RubyPurchaseManager>();
            }
            return m_rubyPurchaseMgr;
        }
    }

    EffectManager effectManager
    {
        get { return EffectManager.instance; }
    }

	/// <summary>
	/// Runs once per scene entry before OnInitialize is polled; RandomOrder must run here because
	/// HomeBundleCountCalculation and UpdateCharacterModel both read m_ageOrder.
	/// </summary>
	protected override void OnCreate()
	{
        //PvCounterTest
        PvCountSetter.SetIncrement(PvCountTypes.Home);
        ScreenCharaMax = 0;
		m_LoadProcess = LoadProcess.Init;
		m_ShowProcess = ShowProcess.Init;
		isWaitOneFrame = false;
		//共通ステータスの初期化
		StaticGameVarbs.SelectCharaId = 0;
		StaticGameVarbs.GachaSendAfterId = 0;
		//ガチャのチュートリアル後だった場合、画面をセットするときに移動しているのでProgressを戻しておく
		if (Tutorial.progress == Tutorial.Progress.Gacha)
		{
			Tutorial.progress = Tutorial.Progress.PrologueEnd;
		}
		else if (Tutorial.progress == Tutorial.Progress.GachaResult)
		{
			Tutorial.progress = Tutorial.Progress.End;
		}

		RandomOrder();

		// Child object carrying the HomeCharacterManager that UpdateCharacterModel registers
		// characters with and OnTerminate removes.
		GameObject manager = new GameObject("Manager");
		manager.transform.parent = this.gameObject.transform;
		manager.AddComponent<HomeCharacterManager>();

        // Input stays off until the second OnStart call turns it back on.
        ScreenMgr.SetEventReceiver(false);

        InitializeHomeSound();

        StaticGameVarbs.BattleContinue = null;
	}


    /// <summary>
    /// Called repeatedly until it returns true; each call runs one step of m_LoadProcess and then
    /// refreshes the progress bar.
    /// </summary>
    protected override bool OnInitialize()
    {
        switch (m_LoadProcess)
        {
            case LoadProcess.Init:
                // On suspend, play time counting and local notifications are handled; on resume,
                // DeviceResumeRequestAction posts the home or play time request.
                SuspendResumeProc.SetAction(
                () => 
                {
                    StaticGameVarbs.SuspendPlayTimeCount();
                    StaticGameVarbs.SuspendSetLocalNotify();
                },
                () =>
                {
                    DeviceResumeRequestAction();
                },
                null);

                m_downloadBundleCount = 0;
                m_progCountNow = 0;
                m_progCountMax = 0;
                m_progCountNowTotal = 0;
                //ロードバンドル数計算算出
                m_progCountMaxTotal = HomeBundleCountCalculation();

                // Index of all downloadable bundles, used by LoadModelBundles to tell cached
                // bundles from ones that must be fetched.
                m_allBundleInfo = ABManager.GetAllDownloadList().ToArray();

                // m_IsScreenShow was set by HomeBundleCountCalculation just above; when true the
                // loading indicator is stopped and the download UI is shown before the screen is
                // created.
                if (m_IsScreenShow) {
                    Toolbox.Get<LoadIndicatorManager>().SetRun(false, LoadIndicatorManager.Type.Loading);
                    Toolbox.Get<LoadIndicatorManager>().DownloadUI.Show(false, () => {
                        CallScreenCreateFlow();
                    });
                }
                else {
                    CallScreenCreateFlow();
                }

                // Moves to LoadScreen, where nothing happens until the screen creation callback
                // advances the state again.
                m_LoadProcess += 1;
                break;
            case LoadProcess.LoadScreen:
                //実際の生成バンドルのロード処理はScreenCreateモジュールにより行われる
                //コールバックメソッドが呼ばれたらステートを次に進める
                break;
            //3Dモデル生成に必要なバンドルのダウンロードを開始する
            case LoadProcess.LoadBundleModel:
                // Starts the asynchronous download; its callback builds the models and moves
                // LoadingBundleModel on to LoadIconBundleCache.
                LoadModelBundles();
                m_LoadProcess += 1;
                break;
            //3Dモデル生成に必要なバンドルのダウンロードが完了するまでプログレスを更新し続ける
            case LoadProcess.LoadingBundleModel:
                //現在残りのダウンロードバンドル数を計算
                m_progCountNow = m_progCountMax - Toolbox.Get<GarbezaAssetBundleLoadSystem>().QueueList.Count;
                break;
            case LoadProcess.LoadIconBundleCache:
                // The callback folds the icon bundle count into the running total, resets the
                // phase counter and advances from LoadingIconBundleCache to
                // LoadIconBundleCacheCompleted.
                IconCacheLoader.CreateStartUpLoad(() => {
                    m_progCountNow = 0;
                    m_progCountNowTotal += IconCacheLoader.IsLength();
                    m_LoadProcess += 1;
                });
                // Moves to LoadingIconBundleCache right away, so progress polling starts while the
                // icon load runs.
                m_LoadProcess += 1;                
                break;
            //画像生成に必要なバンドルのダウンロードが完了するまでプログレスを更新し続ける
            case LoadProcess.LoadingIconBundleCache:
                m_progCountNow = IconCacheLoader.IsProgress();
                m_progCountMax = IconCacheLoader.IsLength();
                break;
            case LoadProcess.LoadIconBundleCacheCompleted:
                // Holds the completed bar on screen for half a second of accumulated frame time
                // before moving to End.
                m_waitTime += Time.deltaTime;
                if (0.5f <= m_waitTime) {
                    m_waitTime = 0f;
                    m_LoadProcess += 1;
                    if (m_IsScreenShow) {
                        Toolbox.Get<LoadIndicatorManager>().DownloadUI.Hide(null);
                    }
                    // Clears the title-to-home flag, so the next HomeBundleCountCalculation shows
                    // the download UI only when models are not cached.
                    StaticGameVarbs.IsTitleToHome = false;
                }
                break;
            // Reached only from the screen creation callback when models are cached;
            // ModelCachedFlow rebuilds models and jumps to the icon step, skipping the model
            // download.
            case LoadProcess.ModelCachedPrpcess:
                ModelCachedFlow();
                break;
        }

        //非キャッシュDL数=ローカルにバンドルが持ち合わせないもののDL数）
        //非キャッシュDLが存在するかの判定
        m_isNonCacheDownload = (0 < m_downloadBundleCount && m_progCountNow <= m_downloadBundleCount) ? true : false;

        //負の予想処理 対策
        if (m_progCountNow < 0)
        {
            // Keeps the displayed count from going backwards when the queue holds more items than
            // this phase requested.
            m_progCountNow = 0;
        }

        // The bar shows the finished phases' total plus the current phase, for example 10 model
        // bundles done plus 2 of 5 icons gives 12 of 15. The non-cache flag is true while uncached
        // bundles exist and progress has not passed their count; since uncached bundles are
        // downloaded first, with 3 uncached and 7 cached it is true for 0 to 3 and false from 4.
        if (m_IsScreenShow) {
            Toolbox.Get<LoadIndicatorManager>().DownloadUI.SetProgressPercent((ulong)(m_progCountNowTotal + m_progCountNow), (ulong)m_progCountMaxTotal
                , m_isNonCacheDownload);
        }

        // Reaching End tells the caller loading is done; ModelCachedPrpcess, though declared after
        // End, returns false here.
        return m_LoadProcess == LoadProcess.End ? true : false;
    }


	/// <summary>
	/// Returns false on the first call after setting up the background effect, user data, class
	/// rank and tutorial shield, so the screen renders one frame behind the mask; the second call
	/// opens the fade, starts BGM and enables input.
	/// </summary>
	protected override bool OnStart()
	{
		//最初に１フレーム処理のみを追加し、目隠しを表示しておく
		if(!isWaitOneFrame)
		{
			UnityEngine.Application.targetFrameRate = 30;

            effectManager.StartEffect2DChild(BgEffectName, currentScreen.effectLocator);

            currentScreen.ShowUpdateUserData();

            currentScreen.MakeClassRankUI();

			isWaitOneFrame = true;

            // The shield is put up in tutorial and viewer modes, which also stop InHomeShowProcess
            // from running.
            if(Tutorial.isInProgress || Tutorial.isViewer) {
                currentScreen.EnableTutorialShield();
            }

			return false;
		}
		//画面タップ可能に
		//カーテンを開く

		ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);

		Sound.PlayBgm("bgm_004");

		ScreenMgr.SetEventReceiver(true);

		return true;
	}


    /// <summary>
    /// Display steps only advance while no fade is running, so popups do not open under a
    /// transition.
    /// </summary>
    protected override void OnUpdate()
    {
        //ホーム画面リクエスト等の表示シーケンス
        if(!ScreenMaskFade.IsFading())
        {
            InHomeShowProcess();
            // Badges are refreshed once, after no server request is in flight; SceneStatusReload
            // clears the flag so they refresh again.
            if (!m_IsUpdateBadge && !ServerConnectMgr.IsRequestConnecting())
            {
                UpdateMenuBadge();
                m_IsUpdateBadge = true;
            }
        }
        // Before the gacha step of the tutorial, UpdateTutorial plays the home story once.
        if(Tutorial.progress < Tutorial.Progress.Gacha)
        {
            UpdateTutorial();
        }

        if (m_modelInit)
        {
            this.Get<HomeCharacterController>().PlayIdle1Anim();
            m_modelInit = false;
        }

        UpdateCheckAndroidBackKey();
    }


    /// <summary>
    /// Hides the user data anchor, destroys the user detail object, stops voice and effects,
    /// removes the home background, releases character and castle resources, removes the character
    /// manager and clears the screen, in that order.
    /// </summary>
    protected override bool OnTerminate()
    {
        //ユーザデータ用変数
        GameObject userData = ScreenMgr.GetGameObject("AnchorUserData");
        userData.SetActive(false);
        //ユーザ詳細データ
        GameObject userDetail = ScreenMgr.GetGameObject("AnchorUserDetail");
        ScreenMgr.RemoveObjectDestroy(GarbezaScreenManager.Layer.FrontGUI, userDetail);

        // Must run before the screen is cleared; StopVoice decides between a stop event and a
        // direct bank release from m_ShowProcess.
        StopVoice();

        effectManager.StopEffect();

        ScreenMgr.CurrentScreen.RemoveBgObject(GameConst.BG_ANCHOR_HOME_ROOT);

		CharaResourceData.SceneReleaseAllCharaResource();
		StaticGameVarbs.CastleResource.SceneReleaseResource();

        this.Get<HomeCharacterManager>().Remove();

        ScreenMgr.ClearScreen(null);
        return true;
    }
    #region 公開メソッド
    /// <summary>
    /// ホームのログインボーナスの完了表示を登録し表示シーケンスを進行させる
    /// </summary>
    public void FinishLoginBonus()
    {
        // Clears the pause set when the login bonus opened and moves from LoginBonus to the next
        // step; emptying the login bonus data keeps the step from reopening after
        // SceneStatusReload.
        m_IsHomeShowWaiting = false;
        StaticGameVarbs.GetShowLoginBnsData = null;
        m_ShowProcess += 1;

        ScreenMgr.SetEventReceiver(false);
    }
    public void CancelChanceTimeRequest()
    {
        // Drops the chance time right so ChanceTimeResume does not ask again, then unpauses and
        // advances the sequence.
        StaticGameVarbs.PlayerUserStatus.ChanceTimeRight = false;
        m_IsHomeShowWaiting = false;
        m_ShowProcess += 1;
    }
    /// <summary>
    /// Maps a home menu button to the server request or scene change for that destination; most
    /// destinations are reached through a posted request rather than a direct scene change.
    /// </summary>
    public void SendHomeMenuButton(string sceneName)
    {
        //チュートリアル中の特殊な移動をチェック
        //　ガチャショップに移動して２枚目が排出されるすり抜けバグ対策
        if (Tutorial.isInProgress || Tutorial.isViewer)
        {
            // In tutorial or viewer mode, heading to the gacha shop clears this preference, which
            // makes the switch below post GachaUpdate instead of ShopUpdate.
            if (sceneName == "SceneGachaShop")
            {
                PlayerPreference.InGachaShopMem=false;
            }
        }
		//ホームボタンはホスト判定なので念のためにfalse化しておく
		StaticGameVarbs.IsMultiPlayerHost = false;
        //リクエストを投げて次の画面へ
        switch (sceneName)
        {
            case "SceneSelectStage":
                ServerConnectMgr.PostRequest(ReqID.StageList, string.Empty);
                break;
            case "SceneMultiSelectCharacter":
                // When the carry item check returns true, the move is abandoned and no play type
                // or request is set.
                if (StaticGameVarbs.CheckCarryItemOver(GarbezaScreenManager.Layer.FrontGUI))
                {
                    return;
                }
                StaticGameVarbs.NowPlayType = PlayType.MultiCoop;
                ServerConnectMgr.PostRequest(ReqID.QuestCharaList, string.Empty);
                break;
            case "ScenePvPSelectCharacter":
                if (StaticGameVarbs.CheckCarryItemOver(GarbezaScreenManager.Layer.FrontGUI))
                {
                    return;
                }
                StaticGameVarbs.NowPlayType = PlayType.MultiPvp;
                ServerConnectMgr.PostRequest(ReqID.QuestCharaList, string.Empty);
                break;
            case "SceneGachaShop":
                if (PlayerPreference.InGachaShopMem)
                {
                    //更新が必要ならばガチャショップを見るガチャマスターデータも同時に更新する
                    ServerConnectMgr.PostRequest(ReqID.ShopUpdate, string.Empty);
                }
                else
                {
                    //ガチャデータ更新のみ
                    ServerConnectMgr.PostRequest(ReqID.GachaUpdate, string.Empty);
                }

                break;
            case "SceneRuby":
                ServerConnectMgr.PostRequest(ReqID.RubyShopUpdate, string.Empty);
                break;
            // No transition for this destination; input is turned back on so the home screen stays
            // usable.
            case "SceneGuild":
                Console.LogWarning("遷移先:未実装");
                ScreenMgr.SetEventReceiver(true);
                break;
            case "ScenePost":
                ServerConnectMgr.PostRequest(ReqID.PostUpdate, string.Empty);
                break;
            case "SceneMission":
                ServerConnectMgr.PostRequest(ReqID.MissionUpdate, string.Empty);
                break;
            case "SceneOption":
                // The option button opens SceneMenu, not a scene named after the button.
                SceneChange("SceneMenu");
                break;
			case "SceneNews":
				// News opens in a web view; when it closes, the saved news time is updated and
				// badges are recalculated.
				currentScreen.OpenWebViewUI((bool isLinkClose) => {
					UpdateNewsBadge();
				});
				break;
            default:
                // Any other name is used directly as the scene to push.
                SceneChange(sceneName);
                break;
        }
    }

    public void SendCharaStatusButton()
    {
        ServerConnectMgr.PostRequest(ReqID.CharacterDetails, string.Empty);
    }

    /// <summary>
    /// Input is restored after a failed request; if the sequence is still at ChanceTimeResume, the
    /// chance time prompt is shown again so the paused step can be answered.
    /// </summary>
    public void ResponsedError()
    {
        ScreenMgr.SetEventReceiver(true);
        if (m_ShowProcess == ShowProcess.ChanceTimeResume)
        {
            ShowChanceTimeResumeMessage();
        }
    }

    /// <summary>
    /// Pushes the named scene once the fade curtain is closed; the status screen gets a longer 1.0
    /// second curtain with a normal fade, the gacha scene a 1.0 second curtain with the wave fade,
    /// and every other scene 0.5 seconds with the wave fade.
    /// </summary>
    public void SceneChange(string sceneName)
    {
		//ガチャと、ステータス画面には特殊演出があります
		//ステータスは時間がかかるので、それに合わせる

		float fadeCurtTime = 0.5f;
		FadeType fadeMode = FadeType.LeftWave;
		if(sceneName == "SceneCharacterStatus")
		{
			fadeCurtTime = 1.0f;
			fadeMode = FadeType.Normal;
		}
		if(sceneName == "SceneGacha")
		{
            fadeCurtTime = 1.0f;
		}

		ScreenMaskFade.Run(fadeMode, Color.black, 0, 0.3f, fadeCurtTime, 0.3f, true,
            ()=> {
				Toolbox.Get<SceneManager>().PushScene(sceneName, null);

             }, true);
    }

    /// <summary>
    /// Restarts the display sequence and badge refresh from the beginning, reapplies sound state
    /// and a new voice, and reinitializes the background, without reloading bundles.
    /// </summary>
    public void SceneStatusReload()
    {
		ScreenManager.SetEventReceiver(true);
		m_ShowProcess = ShowProcess.Init;
		m_IsHomeShowWaiting = false;
        m_IsUpdateBadge = false;
        InitializeHomeSound();
        currentScreen.InitializeBg();
    }

    /// <summary>
    /// Chooses the background effect from the service status: types 0 and 1 use the noon effect, 2
    /// the night effect; a missing status or an unknown type falls back to noon with a log.
    /// </summary>
    static string BgEffectName
    {
        get
        {
			if(StaticGameVarbs.ServiceStatus == null)
			{
				Console.LogWarning("ServiceStatus Null Error");
				return BgEffectNameNoon;
			}

			switch (StaticGameVarbs.ServiceStatus.HomeBgType)//切り替え
			{
				default:
					Console.LogError("StaticGameVarbs.ServiceStatus.HomeBgType == Not Id!");
					return BgEffectNameNoon;
				case 0:
					return BgEffectNameNoon;
				case 1:
					return BgEffectNameNoon;
				case 2:
					return BgEffectNameNight;
			}
		}
	}


    /// <summary>
    /// Lists only the effects not yet enabled in EffectManager, one instance each, so the bundle
    /// list merged from it fetches just what is missing.
    /// </summary>
    public static Dictionary<string, int> GetHomeEffectList() {
        Dictionary<string, int> eff = new Dictionary<string, int>();
        if (!EffectManager.instance.IsEnable("eff_tex"))
        {
            Toolbox.Get<ModelCreator>().AddEffectList("eff_tex", 1, ref eff);
        }
        if (!EffectManager.instance.IsEnable(BgEffectNameNoon))
        {
            Toolbox.Get<ModelCreator>().AddEffectList(BgEffectNameNoon, 1, ref eff);
        }
        if (!EffectManager.instance.IsEnable(BgEffectNameNight))
        {
            Toolbox.Get<ModelCreator>().AddEffectList(BgEffectNameNight, 1, ref eff);
        }

        //イベントEFF
        if (!EffectManager.instance.IsEnable("eff_1106_0_l"))
        {
            Toolbox.Get<ModelCreator>().AddEffectList("eff_1106_0_l", 1, ref eff);
        }

        return eff;
    }


	public bool IsCompleteHomeShowProcess()
	{
		return m_ShowProcess == ShowProcess.Completed;
	}
    #endregion



	/// <summary>
	/// On device resume local notifications are cancelled; with the purchase window closed, a
	/// passed login bonus date triggers a home update and closes any open login bonus, otherwise
	/// play time is posted. With the window open the same choice waits until it hides.
	/// </summary>
	void DeviceResumeRequestAction()
	{
		NativeUnityPlugin.CancelAllLocalNotify();

		if(!Toolbox.Get<RubyPurchaseManager>().IsWindowActive)
		{
			if(StaticGameVarbs.CheckLoginBonusDate())
			{
				Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
                currentScreen.ForceCloseLoginBonus();
			}
			else
			{
				Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.PlayTimeCounter, string.Empty);
			}
		}
		else
		{
			Toolbox.Get<RubyPurchaseManager>().SetHideFinishCallback(()=>{
				if(StaticGameVarbs.CheckLoginBonusDate())
				{
					ScreenManager.SetEventReceiver(false);
					Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
				}
				else
				{
					Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.PlayTimeCounter, string.Empty);
				}
			});
		}
	}
    /// <summary>
    /// The callback advances the load state one step to LoadBundleModel and stores the new screen;
    /// when models are cached it instead jumps to ModelCachedPrpcess.
    /// </summary>
    void CallScreenCreateFlow()
    {
        //画面生成
        ScreenMgr.SetScreen("ScreenHome", null, () => {
            m_LoadProcess += 1;
            currentScreen = ScreenMgr.CurrentScreen as ScreenHome;
            if (m_IsModelCached) {
                m_LoadProcess = LoadProcess.ModelCachedPrpcess;
                return;
            }
        });
    }

    /// <summary>
    /// Decides whether models are cached and whether to show the download UI, fills m_BundleNames
    /// when a download is needed, and returns model bundle count plus start-up icon bundle count,
    /// for example 10 plus 5 gives 15.
    /// </summary>
    int HomeBundleCountCalculation()
    {

        int bundleCount = 0;


        // All four checks must hold: every home character model is present, the castle resource
        // exists with the current castle model, and both background effects are enabled.
        m_IsModelCached =
            CharaResourceData.HomeCharacterListAllModelResourceCheck(m_ageOrder) &&
            null != StaticGameVarbs.CastleResource && StaticGameVarbs.CastleResource.CastleModel.name == StaticGameVarbs.HomeCastleStatus.ModelId &&
            effectManager.IsEnable(BgEffectNameNoon) && effectManager.IsEnable(BgEffectNameNight);

        // The download UI appears when coming from the title or when bundles must be loaded; a
        // cached return from another scene shows none.
        m_IsScreenShow = (StaticGameVarbs.IsTitleToHome || !m_IsModelCached);

        if (!m_IsModelCached) {
            // Missing home effects and, when present, the title-to-battle bundles are merged into
            // the home bundle list, whose keys become the names to download.
            StaticGameVarbs.MergedBundleNameList(ref StaticGameVarbs.homeBundleNameList, GetHomeEffectList());
            if (null != StaticGameVarbs.TitleToBattleBaseBundleList) {
                StaticGameVarbs.MergedBundleNameList(ref StaticGameVarbs.homeBundleNameList, StaticGameVarbs.TitleToBattleBaseBundleList);
            }

            m_BundleNames = StaticGameVarbs.homeBundleNameList.Keys.ToArray();

            bundleCount += m_BundleNames.Length;
        }

        bundleCount += IconCacheLoader.GetStartUpLoadBundleList().Count;
        return bundleCount;
    }

    /// <summary>
    /// Raises the frame rate for loading, orders bundle names so uncached ones come first,
    /// downloads them all, and in the callback builds characters, icons, effects and castle before
    /// releasing the bundles.
    /// </summary>
    void LoadModelBundles() {
        Application.targetFrameRate = 60;

        m_downloadBundleCount = 0;
        // Progress maximum is taken from the name list before it is matched against the download
        // index.
        m_progCountMax = m_BundleNames.Length;

        List<string> nonCacheSortBundleList = new List<string>();
        List<string> cacheSortBundleList = new List<string>();

        for (int index = 0; index < m_allBundleInfo.Length; index++) {
            for (int index2 = 0; index2 < m_BundleNames.Length; index2++) {
                // Each bundle name is compared with every index entry; cached matches go to one
                // list and uncached ones to another, and each uncached match increases the
                // download count that the progress flag uses.
                if (string.Equals(m_allBundleInfo[index].FileNameWithoutExtension, m_BundleNames[index2])) {
                    if (ABManager.IsCached(m_allBundleInfo[index])) {
                        cacheSortBundleList.Add(m_BundleNames[index2]);
                    }
                    else {
                        nonCacheSortBundleList.Add(m_BundleNames[index2]);
                        m_downloadBundleCount++;
                    }
                }
            }
        }
        //結合
        nonCacheSortBundleList.AddRange(cacheSortBundleList);
        // Uncached names first, then cached ones, so the uncached part of the download finishes
        // within the first m_downloadBundleCount steps.
        m_BundleNames = nonCacheSortBundleList.ToArray();



        //ダウンロードを開始する
        ABManager.Download(m_BundleNames, (AssetBundle[] bundle) => {
            //モデル生成なのでプログレスをリセット
            m_progCountNow = 0;
            //合計を更新
            m_progCountNowTotal += m_progCountMax;
            // Characters are built before the castle, and the bundles are released only after
            // every model and effect has been created from them.
            UpdateCharacterModel();
            IconCacheLoader.UpdateCharacter();
            List<EffectManager.InitData> initData = new List<EffectManager.InitData>();
            initData.Add(new EffectManager.InitData(BgEffectNameNoon, 1));
            initData.Add(new EffectManager.InitData(BgEffectNameNight, 1));
            initData.Add(new EffectManager.InitData("eff_1106_0_l", 1));
            effectManager.AddEffect(initData);
            UpdateCastleModel();
            ABManager.Release(m_BundleNames);


            // Moves from LoadingBundleModel to LoadIconBundleCache.
            m_LoadProcess += 1;
        }, null, ".bndl");


    }



	/// <summary>
	/// Places a model for each character in its position slot, reusing a slot that already holds
	/// the right costume, and passes slot to list index pairs to the screen for collision setup.
	/// </summary>
	void UpdateCharacterModel()
	{
        //Characterリソース数と、リクエストが違う場合生成済のリソースを全て消す
        if (0 != ScreenCharaMax && ScreenCharaMax != StaticGameVarbs.CharacterList.Count) {
            GameObject charaAll = currentScreen.GetCharactersRoot();
            if (null == charaAll)
            {
                return;
            }

            charaAll.SetActive(false);

            for (int idx = 0; idx < ScreenCharaMax; idx++) {

                GameObject chara = currentScreen.GetCharacter(charaAll.transform, 1 + idx);
                if(null != chara) {
                    foreach(Transform t in chara.transform) {
                        GameObject.Destroy(t.gameObject);
                    }
                }
            }
        }
        // Remembered so the next rebuild can tell whether the count changed.
        ScreenCharaMax = StaticGameVarbs.CharacterList.Count;

        GameObject charasActive = currentScreen.GetCharactersRoot();

        if (null == charasActive)
        {
            return;
        }
        charasActive.SetActive(true);

        Dictionary<int, int> hitDictionary = new Dictionary<int, int>();

        foreach (CharaStatusData statusData in StaticGameVarbs.CharacterList)
        {
            string modelId = statusData.Chara.ModelId;
            AgeType age = ModelCreator.GetCharaAge(modelId);
            // Slot index comes from the age group's position and the character's gender, so two
            // characters mapping to one index would make the Add below throw on the repeated key.
            IdleAnimType dispPos = m_ageOrder[age];
            GenderType gender = ModelStaticData.GetGenderType(modelId);
            int index = HomeCharacterManager.GetPositionIndex(dispPos, gender);
            GameObject charaParent = currentScreen.GetCharacter(charasActive.transform, index);

            if (null == charaParent)
            {
                continue;
            }
            GameObject shadow = currentScreen.GetCharacterShadow(charasActive.transform, index);

            if (null == shadow)
            {
                continue;
            }

            hitDictionary.Add(index, StaticGameVarbs.CharacterList.IndexOf(statusData));

            string costumeId = statusData.Costume.ModelId;
            // A child already named after the costume means this slot is current and is skipped
            // without recreating or reregistering it; otherwise the slot's first child is detached
            // and destroyed before the new model is made.
            Transform cModelTransform = charaParent.transform.FindChild(costumeId);
            if (null == cModelTransform)
            {
                if (0 < charaParent.transform.childCount) {
                    Transform oldModelTransform = charaParent.transform.GetChild(0);
                    oldModelTransform.parent = null;
                    GameObject.Destroy(oldModelTransform.gameObject);
                }
            }
            else {
                continue;
            }

            AnimationType animType = modelCreator.GetIdleAnimationType(dispPos);
            int charId = statusData.Chara.Id;
            //生成メソッドが２Dエフェクトを生成しーの終了後に陰影を生成するので、並びを考慮してBODYとSHADOWを分けた
            ModelBean model = modelCreator.CreateCharacterCacheModelNoneAdd2D(charId, charaParent.transform, modelId, costumeId, string.Empty, animType, dispPos).Model;
            GameObject body = model.Body;
            //平常時アニメーションのコントローラーを取得
            HomeCharacterController charCon = Utility.SetComponent<HomeCharacterController>(body);
            charCon.SetAnimationPlayer(StaticGameVarbs.CharacterResourceDict[charId].CharaAnim);
            modelCreator.CreateShadowAdd2D(shadow.transform, charId);

            //プロジェクトに追加する際は、デバッグクラスをプロジェクトから除外しないようでお願いいたします
            if (Toolbox.Get<DebugManager>().Programer["devtester"].Flag)
            {
                this.SceneManager.CurrentScene
                    .Get<HomeCharacterDebugManager>()
                    .AddHccDict(index, charCon);
                //デバック情報を保存する(ID、位置NO)
                charCon.SetModelId(modelId);
                charCon.SetPositionNo(index);
            }
            else
            {
                this.SceneManager.CurrentScene
                    .Get<HomeCharacterManager>()
                    .Regist(dispPos, gender, charCon);
            }
        }

        //プロジェクトに追加する際は、デバッグクラスをプロジェクトから除外しないようでお願いいたします
        if (Toolbox.Get<DebugManager>().Programer["devtester"].Flag && ScreenCharaMax == 6)
        {
            this.SceneManager.CurrentScene
                .Get<HomeCharacterDebugManager>()
                .RegistPair();
        }
        currentScreen.ShowUpdateCharaCollision(hitDictionary);
    }

	/// <summary>
	/// Builds the castle under its 3D anchor, plays the move animation on each child Animation that
	/// has one, sets up the castle collision and attaches the event effect to the castle; nothing
	/// happens when the anchor path is absent.
	/// </summary>
	void UpdateCastleModel()
	{
		GameObject parent = ScreenMgr.GetGameObject("AnchorHome");
		GameObject objCastle = null;
		if(!Utility.FindChildNullCheck(parent.transform, "AnchorCenter/UIScaler/CastleAll/3DCastle", out objCastle))
		{
			return;
		}
        m_castle = modelCreator.CreateCastleCacheModelNoneAdd2D(objCastle, BattleSide.Player,
            CastleManager.Status.None, StaticGameVarbs.HomeCastleStatus.ModelId, StaticGameVarbs.HomeCastleStatus.Level);

        foreach (Animation anim in m_castle.GetComponentsInChildren<Animation>())
        {
            if (null == anim["move"])
            {
                continue;
            }
            anim.Play("move");
        }

		currentScreen.ShowUpdateCastleCollision();

        effectManager.StartEffectChild("eff_1106_0_l", m_castle.transform);
	}

    /// <summary>
    /// Collects badge counts for post, mission and news and passes them to the screen; a menu with
    /// a zero count gets no entry.
    /// </summary>
    void UpdateMenuBadge() {
        Dictionary<ScreenHome.SubMenuType, int> dic = new Dictionary<ScreenHome.SubMenuType, int>();

        int cnt = 0;
        if (0 < StaticGameVarbs.PlayerUserStatus.PostUnreadCount) {
            cnt = StaticGameVarbs.PlayerUserStatus.PostUnreadCount;
            dic[ScreenHome.SubMenuType.Post] = cnt;
        }
        cnt = StaticGameVarbs.NotReceiveMissionRewardCount();
        if (0 < cnt) {
            dic[ScreenHome.SubMenuType.Mission] = cnt;
        }

        // The news badge shows 1 only when the stored last-read time parses and is earlier than
        // the server's news update time; an unparsable stored value gives no news badge.
        DateTime lastUpdateNewsTime;
        if(DateTime.TryParse(PlayerPreference.LastUpdateNewsTime, out lastUpdateNewsTime))
        {
        	if(StaticGameVarbs.UpdateNewsTime > lastUpdateNewsTime)
			{
				dic[ScreenHome.SubMenuType.News] = 1;
			}
			else
			{
				dic.Remove(ScreenHome.SubMenuType.News);
			}
		}

        currentScreen.ShowUpdateBadge(dic);
    }



	/// <summary>
	/// Stores the current news update time as last read, so the recalculation that follows compares
	/// against it.
	/// </summary>
	void UpdateNewsBadge()
    {
        PlayerPreference.LastUpdateNewsTime = StaticGameVarbs.UpdateNewsTime.ToString();
        UpdateMenuBadge();
    }

    /// <summary>
    /// Runs at most one step per frame; while m_IsHomeShowWaiting is true, or in tutorial or viewer
    /// mode, nothing advances.
    /// </summary>
    void InHomeShowProcess()
    {
        if(m_IsHomeShowWaiting)
        {
            return;
        }

        //ガチャ以外のリクエストは保留し、実行を待機させる表示シーケンスを管理するシーケンス制御

        if (Tutorial.isInProgress || Tutorial.isViewer)
        {
            return;
        }


        switch (m_ShowProcess)
        {
            // Input is turned off for the whole sequence and only re-enabled while a popup waits
            // for the player, and for good at ReceiverEnable.
            case ShowProcess.Init:
                m_ShowProcess += 1;
                ScreenMgr.SetEventReceiver(false);

                //NEWSを表示するより前に若干早めに起動する以下のものはここ
                if (Toolbox.Get<WebViewManager>().IsOpenWebView()) {
                    Toolbox.Get<WebViewManager>().Close();
                }

                break;
            case ShowProcess.ChanceTimeResume:
                //チャンスタイムを表示するフラグが立っている場合
                if (StaticGameVarbs.PlayerUserStatus.ChanceTimeRight)
                {
                    m_IsHomeShowWaiting = true;
                    ShowChanceTimeResumeMessage();
                }
				else if(Toolbox.Get<MessageBoxManager>().IsOpen)
				{
					m_IsHomeShowWaiting = true;
				}
                else
                {
                    m_ShowProcess += 1;
                }

                break;
            case ShowProcess.News:
                // News opens once per session flag; its close callback marks it seen and advances
                // the step, but when closed through a link the pause stays set and the sequence
                // holds at LoginBonus.
                if (!StaticGameVarbs.InHomeOpenNewsInfo)
                {
                    ScreenMgr.SetEventReceiver(true);
                    currentScreen.OpenWebViewUI((bool isLinkClose) => {
                        UpdateNewsBadge();
                        StaticGameVarbs.InHomeOpenNewsInfo = true;
                        if (!isLinkClose) {
                            m_IsHomeShowWaiting = false;
                        }
                        m_ShowProcess += 1;

                        ScreenMgr.SetEventReceiver(false);
                    });
                    m_IsHomeShowWaiting = true;
                }
                else
                {
                    m_ShowProcess += 1;
                }
                break;
            case ShowProcess.LoginBonus:
                // The login bonus popup opens only when server data is waiting; FinishLoginBonus
                // clears the pause and advances.
                if (null != StaticGameVarbs.GetShowLoginBnsData)
                {
                    ScreenMgr.SetEventReceiver(true);
                    StaticGameVarbs.MyLoginBonusData = new LoginBonusData(StaticGameVarbs.GetShowLoginBnsData);
                    currentScreen.OpenLoginBonus();
                    m_IsHomeShowWaiting = true;
                }
                else
                {
                    m_ShowProcess += 1;
                }
                break;
            case ShowProcess.OrderPushNotifyToken:
                //同じ内容の場合即座にインクリメント
                string id = GCM.GetRegistrationId();
                Console.Log("##GCM: " + (string.IsNullOrEmpty(id) ? "no registration id" : "registration id received"));

				if(!string.Equals(PlayerPreference.PushNotifyToken, id))
				{
					PlayerPreference.PushNotifyToken = id;
					ServerConnectMgr.PostRequest(ReqID.UserPushNotifyKey, string.Empty);
				}
				m_ShowProcess += 1;
                // Advances two steps, straight to PlayVoice.
                m_ShowProcess += 1;
                break;
            case ShowProcess.CheckPushNotifyToken:
                m_ShowProcess += 1;
                break;
            case ShowProcess.PlayVoice:
                // When the voice bank has not finished downloading, PlayVoice returns false and
                // the step moves on without sound.
                PlayVoice();
                m_ShowProcess += 1;
                break;
            case ShowProcess.ReceiverEnable:
                ScreenMgr.SetEventReceiver(true);
                m_ShowProcess += 1;
                break;
            case ShowProcess.Completed:
            default:
                break;
        }
    }

    /// <summary>
    /// Coroutine that waits the given seconds, then runs the action once.
    /// </summary>
    IEnumerator DelayNotifyCheck(float waitTime, Action action)
    {
        yield return new WaitForSeconds(waitTime);
        action.Invoke();
    }

    /// <summary>
    /// Sets the sound state to the home menu, the player's age in lower case and a time of day from
    /// the background type, then starts the voice download; an unknown background type logs an
    /// error and leaves the time state unchanged.
    /// </summary>
    void InitializeHomeSound()
    {
        string age = StaticGameVarbs.PlayerUserStatus.MyAge.ToString();
        age = age.ToLower();
        Sound.SetStateParameter("menu", "home");
        Sound.SetStateParameter("history", age);
		switch(StaticGameVarbs.ServiceStatus.HomeBgType)
		{
			default:
				Console.LogError("StaticGameVarbs.ServiceStatus.HomeBgType == Not Id!");
				break;
			case 0:
				Sound.SetStateParameter("time", "morning");
				break;
			case 1:
				Sound.SetStateParameter("time", "day");
				break;
			case 2:
				Sound.SetStateParameter("time", "night");
				break;                
		}

        StartVoice();
    }
    /// <summary>
    /// Plays the age-specific home tutorial story once; when it ends, tutorial progress moves to
    /// Gacha, which stops further calls from OnUpdate, and the gacha button and tap guide are
    /// enabled.
    /// </summary>
    void UpdateTutorial()
    {
        if(m_isTutorialStory)
        {
            return;
        }

        m_isTutorialStory = true;

        string storyID = "story_tutorial_Home_" + Tutorial.GetAgeString(StaticGameVarbs.SelectAgeData);
		StoryEventManager.EventPlay(storyID, false, false, (StoryEventManager.StoryEventFinish a_finishState) =>
        {
			if (a_finishState == StoryEventManager.StoryEventFinish.Skip) PvCountSetter.SetDictSkipStoryID(StoryEventManager.PlayStoryID);
            Tutorial.progress = Tutorial.Progress.Gacha;
            currentScreen.ShowTapGuide();
            currentScreen.EnableGachaButton();
        }, GarbezaScreenManager.Layer.TopGUI);
    }

    /// <summary>
    /// Gives each distinct age group a random position by partial shuffle: the pick range starts at
    /// half the character count, and after each pick the last remaining position moves into the
    /// taken slot. With 6 characters the range is 3; picking 1 gives Pos2, then Pos3 moves to index
    /// 1, leaving Pos1 and Pos3 for the next age.
    /// </summary>
    void RandomOrder()
    {
        m_ageOrder = new Dictionary<AgeType, IdleAnimType>();
        int randCount = StaticGameVarbs.CharacterList.Count / 2;
        //並びをここに記す
        IdleAnimType[] dispPos = { IdleAnimType.Pos1, IdleAnimType.Pos2, IdleAnimType.Pos3 };

        //各年代毎に並びを割り振る

        foreach (CharaStatusData cData in StaticGameVarbs.CharacterList)
        {
            AgeType age = ModelCreator.GetCharaAge(cData.Chara.ModelId);


            //年齢が無ければ登録
            if (m_ageOrder.ContainsKey(age))
            {
                continue;
            }

            //ポジションをランダムに取得
            int rand = UnityEngine.Random.Range(0, randCount);
            //順序保持辞書に登録
            m_ageOrder.Add(age, dispPos[rand]);

            //並び替え
			//取得した場所に置いてある値を
			//残りインデックスの後ろに入れ替える
            randCount--;
            dispPos[rand] = dispPos[randCount];
        }
    }

    void RequestChanceTimeInfo()
    {
        ScreenMgr.SetEventReceiver(false);
        ServerConnectMgr.PostRequest(ReqID.ChanceTimeInfo, string.Empty);
    }

    /// <summary>
    /// Answering no only closes the prompt, leaving the sequence paused at ChanceTimeResume; yes
    /// turns input off and posts the chance time info request.
    /// </summary>
    void ShowChanceTimeResumeMessage()
    {
        ScreenMgr.SetEventReceiver(true);
        MessageBox.SetActive(SystemText.GetText("ChanceTime_Home_Message_0001"), SystemText.GetText("ChanceTime_Home_Message_0002"), () =>
        {
            //NO
            return;
        },
        () =>
        {
            //YES
            RequestChanceTimeInfo();
        });
    }

    void UpdateCheckAndroidBackKey()
    {
        //Android端末のみ動作
        //戻るボタン操作判定
        if (RuntimePlatform.Android == Application.platform && Input.GetKeyUp(KeyCode.Escape))
        {
            ClickBackKey();
        }
    }
    /// <summary>
    /// The back key does nothing unless the tutorial is finished, the display sequence is complete,
    /// scene and screen are stable with input enabled, no request or fade is running, and no user
    /// detail, web view, purchase window or message box is open.
    /// </summary>
    void ClickBackKey()
    {
        if (Tutorial.progress != Tutorial.Progress.End                  // チュートリアル中
            || ShowProcess.Completed != m_ShowProcess                   // 初回BOOT中
            || !SceneMgr.IsStable || !ScreenMgr.IsStable                // 各種非同期処理チェック
            || !ScreenMgr.IsEnableEventReciver                          // EventReceiverチェック
            || ServerConnectMgr.IsRequestConnecting() || ScreenMaskFade.IsFading()
            || currentScreen.IsUserDetailAcitve                         // user-detail開いてたら
            || Toolbox.Get<WebViewManager>().IsOpenWebView() || RubPurchaseyMgr.IsWindowActive
            || MessageBox.CurrentPopupState != MessageBoxManager.PopupState.Close
            ) return;

        ShowCheckReturnToTitleMessage();
    }
    /// <summary>
    /// Button index 1 schedules BGM stop and the fade to the title for when the message box has
    /// finished closing; button index 0 sets no action.
    /// </summary>
    void ShowCheckReturnToTitleMessage()
    {
        MessageBoxManager.MsgData messageData = new MessageBoxManager.MsgData();
        messageData.TitleText = SystemText.GetText("txt_home_message_0001"); ;
        messageData.Text = SystemText.GetText("txt_home_message_0002"); ;
        messageData.BtnActs = new MessageBoxManager.BtnActData[2];
        messageData.BtnActs[0] = new MessageBoxManager.BtnActData();
        messageData.BtnActs[0].BtnName = SystemText.GetText("txt_sys_0008"); ;
        messageData.BtnActs[1] = new MessageBoxManager.BtnActData();
        messageData.BtnActs[1].BtnName = SystemText.GetText("txt_sys_0007"); ;
        messageData.BtnActs[1].Act = () =>
        {
            MessageBox.CloseCompetedCallback = () => {
                // サウンド再生停止指示
                Sound.StopBgm();

                // フェード終了後にタイトルへ戻る
                ScreenMaskFade.DefaultRun(FadeType.LeftWave, () => {
                    this.SceneManager.SetScene("SceneTitle");
                }, true);
            };
        };
        MessageBox.SetActive(messageData);
    }
    #region ModelCachedStep:archive
    /// <summary>
    /// Cached path: characters and castle are rebuilt from already loaded resources, then the state
    /// jumps to the icon step; the frame rate stays at 30 because no download runs.
    /// </summary>
    void ModelCachedFlow()
    {

        UpdateCharacterModel();
        UpdateCastleModel();

        Application.targetFrameRate = 30;
        m_LoadProcess = LoadProcess.LoadIconBundleCache;
    }
    #endregion
	#region Voice Func
    /// <summary>
    /// Clears the bank name in tutorial so PlayVoice and StopVoice do nothing. A pending login
    /// bonus resets the stored voice time zone, so the highest time zone is chosen again; a random
    /// character's model id and a chosen template form the bank name.
    /// </summary>
    void StartVoice()
    {
		if(Tutorial.isInProgress) { m_bankName = null; return; }
		if (null == StaticGameVarbs.CharacterList) return;
		if (null != StaticGameVarbs.GetShowLoginBnsData) PlayerPreference.HomeVoiceLastTimeZone = 0;
		var modelIdList = new List<string>();
		foreach (var busto in StaticGameVarbs.CharacterList) modelIdList.Add(busto.Chara.ModelId);
        string modelId = modelIdList[UnityEngine.Random.Range(0, modelIdList.Count)];
        string formatTemplete = GetRandomHomeVoice();

        DownloadBank(string.Format(VoiceBankFormat, modelId, formatTemplete));
	}
	void DownloadBank(string a_bankName)
	{
		// m_bankName is set only when the download completes, so PlayVoice before then is a no-op.
		Sound.DownloadBank(a_bankName, () => { m_bankName = a_bankName; });
	}
	bool PlayVoice()
	{
		if (null == m_bankName) return false;
		Sound.PlayVoice(string.Format(VoicePlayFormat, m_bankName));
		return true;
	}
    /// <summary>
    /// Once the sequence has completed a voice may be playing, so a stop event is played and the
    /// bank is released in its callback; the name is copied locally so that callback releases this
    /// bank even if m_bankName later changes.
    /// </summary>
    void StopVoice()
    {
		if (null == m_bankName) return;
		if (m_ShowProcess == ShowProcess.Completed)
		{
			string bankName = m_bankName;
			Sound.PlayVoice("Stop_homevoice", () => { Sound.ReleaseBank(bankName); });
		}
		else
		{
			Sound.ReleaseBank(m_bankName);
		}
    }
	/// <summary>
	/// Groups server voices by time zone and sums their weights, picks the highest zone if it
	/// differs from the stored one (storing it) and zone 0 otherwise, then draws a weighted
	/// template. With weights 3 and 5, a draw of 4 gives 4 minus 3 is 1, then 1 minus 5 is
	/// negative, so the second is chosen. No list, no zone 0 group or no hit falls back to
	/// GetHomeVoice.
	/// </summary>
	string GetRandomHomeVoice() {
		if (null == StaticGameVarbs.HomeVoiceList) return GetHomeVoice();
		var dictPerTimeZone = new Dictionary<int /*timeZone*/, int /*weight*/>();
		var dictBankNameListPerTimeZone = new Dictionary<int /*timeZone*/, List<HomeVoiceData>>();
		int candidateTimeZone = 0;
		foreach(var homeVoice in StaticGameVarbs.HomeVoiceList)
		{
			if (false == dictBankNameListPerTimeZone.ContainsKey(homeVoice.TimeZone)) {
				dictBankNameListPerTimeZone.Add(homeVoice.TimeZone, new List<HomeVoiceData>());
				dictPerTimeZone.Add(homeVoice.TimeZone, 0);
			}
			dictBankNameListPerTimeZone[homeVoice.TimeZone].Add(homeVoice);
			dictPerTimeZone[homeVoice.TimeZone] += homeVoice.Weight;
			if (candidateTimeZone < homeVoice.TimeZone) candidateTimeZone = homeVoice.TimeZone;
		}
		if (PlayerPreference.HomeVoiceLastTimeZone != candidateTimeZone) {
			PlayerPreference.HomeVoiceLastTimeZone = candidateTimeZone;
		} else {
			candidateTimeZone = 0;
		}
		if (false == dictBankNameListPerTimeZone.ContainsKey(candidateTimeZone)) return GetHomeVoice();
		int rand = UnityEngine.Random.Range(0, dictPerTimeZone[candidateTimeZone]);
		foreach (var homeVoiceInterval in dictBankNameListPerTimeZone[candidateTimeZone]) {
			rand -= homeVoiceInterval.Weight;
			if (rand < 0) return homeVoiceInterval.BankFormatName;
		}
		return GetHomeVoice();
	}
    /// <summary>
    /// Chooses by local hour, counting 11 to 21 as day: morning and day backgrounds give index 1 in
    /// that range and 0 otherwise, the night background gives 2 and 3; at 23 with the night
    /// background the index is 3.
    /// </summary>
    string GetHomeVoice() {
		int voiceDataIndex = 0;
		int nowHour = System.DateTime.Now.Hour;
		//ホームの背景によってホームボイスを切り替える
		switch(StaticGameVarbs.ServiceStatus.HomeBgType){//切り替え
			default:
				Console.LogError("StaticGameVarbs.ServiceStatus.HomeBgType == Not Id!");
				voiceDataIndex = (11 <= nowHour && nowHour < 22) ? 1 : 0;
				break;
			case 0://朝モード
			case 1://昼モード
				voiceDataIndex = (11 <= nowHour && nowHour < 22) ? 1 : 0;
				break;
			case 2://夜モード
				voiceDataIndex = (11 <= nowHour  && nowHour < 22) ? 2 : 3;//ホームボイスデータの参照[夜参照]
				break;
		}
		return VoiceId[voiceDataIndex];
	}
	#endregion //Voice Func
    /// <summary>
    /// Builds a short status text with the current display step, using bracketed color markup.
    /// </summary>
    string DebugPage()
    {
        string msg = "[FFFF00]HomeInfo[-]\n";
        msg += string.Format("[00ffff]ShowProcess[-] = {0}", m_ShowProcess);
        return msg;
    }
}
