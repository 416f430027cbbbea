/*
 * Runs the battle scene's loading sequence and then serves the running battle. OnCreateBaseProc
 * prepares the scene, and after it OnInitializeBaseProc is called once per frame, doing a little
 * work each time for the current ABLoadProcess step until it returns true. The steps are: download
 * UI, icon caches, stage bundles, stage objects, player and enemy character bundles, sound banks,
 * and the stop of the home BGM. Download, UI and sound callbacks move m_LoadProcess forward, often
 * with ++, so the enum order is the execution order. The rest of the class throttles taps, records
 * win or lose, routes to the next scene, rebuilds state for a continue, drives sight and fog, and
 * tears objects down, mostly through StaticGameVarbs and the scene's manager components.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public abstract class BaseSceneBattle : SceneBase
{
	protected int respawnFrameCounter = 1;
	public virtual bool enableBattleCameraFocus { get { return PlayerPreference.EnableBattleCameraFocus; } }

	protected const float m_EnemyDistanceTime = 0.33f;
	/// <summary>
	/// Minimum gap in seconds between two accepted taps of the same kind, measured on
	/// Time.realtimeSinceStartup. For example, single taps at 1.00 and 1.20 give a gap of 0.20,
	/// which is not above 0.33, so the second tap is dropped.
	/// </summary>
	private const float AvailableTapTime = 0.33f;

	/// <summary>
	/// 戦闘ロードの進捗状況.
	/// </summary>
	protected enum ABLoadProcess : int
	{
		/// <summary>
		/// Values run in declaration order because several steps and callbacks advance with ++.
		/// Adding, removing or reordering a member changes which step a callback lands on.
		/// "Loading…" members and a few others are waiting states: OnInitializeBaseProc only polls
		/// in them until a callback moves the state on.
		/// </summary>
		LoadInit,
		/// <summary>
		/// Idle state: the state leaves it only when the download UI's Show callback runs ++.
		/// </summary>
		LoadDownloadUI,
		LoadIconBundleCache,
		LoadingIconBundleCache,
		LoadCharaIconBundleCache,
		LoadingCharaIconBundleCache,
		LoadBundleStage,
		LoadMakeStage,
		/// <summary>
		/// Idle states for multi-play guests while ReadPandoraBoxDataCoroutine and
		/// ReadItemBoxDataCoroutine wait for the master's data.
		/// </summary>
		ProvidePandoraBox,
		ProvideItemBox,
		LoadBundleAndMakePlayerCharacters,
		LoadBundleAndMakeEnemyCharacters,
		InitSound,
		LoadingSound,
		/// <summary>
		/// Left either through the FinishHomeBGM callback or, when coming straight from the title,
		/// by OnInitializeBaseProc setting Completed itself.
		/// </summary>
		WaitFinishHomeBGM,
		Completed,
	};


	/// <summary>
	/// Used on multi-play paths (stage info, box data, player count at Completed). It is only read
	/// when the play type is not Single or IsMultiPlay is set.
	/// </summary>
	public PhotonManager m_PhotonManager;
	private ABLoadProcess m_LoadProcess;
	/// <summary>
	/// Gate compared with m_LoadProcess in BattleAssetBundlesDownload. OnCreateBaseProc starts it
	/// at LoadBundleStage so the stage download is allowed. The character steps set it to the
	/// current step just before calling, so at those steps only ABManager.IsDownloading decides
	/// whether a new download starts.
	/// </summary>
	private ABLoadProcess m_CheckLoadProcess;

	/// <summary>
	/// Icon textures keyed by icon id, filled in MakeSinglePlayerCharacter while the player bundles
	/// are still loaded.
	/// </summary>
	public Dictionary<string, Texture2D> iconTexCacheDict;
	/// <summary>
	/// Mini-map texture taken from the "&lt;map id&gt;_m" bundle in MakeStageObjects. It stays null
	/// if that bundle is not available.
	/// </summary>
	public Texture2D MiniMapTexCache;

	/// <summary>
	/// Snapshot of the full download list taken at LoadInit. Each group's names are matched against
	/// it to tell cached bundles from ones that must be downloaded.
	/// </summary>
	private GarbezaAssetManager.BundleIndexInfo[] m_allBundleInfo;
	/// <summary>
	/// Count of names in the current group that are not cached yet. Together with m_progCountNow it
	/// decides m_isNonCacheDownload.
	/// </summary>
	private int m_downloadBundleCount;
	/// <summary>
	/// Progress inside the current group or icon load. It goes back to 0 when the group finishes,
	/// because its count is then folded into m_progCountNowTotal.
	/// </summary>
	private int m_progCountNow;
	private int m_progCountMax;
	/// <summary>
	/// Sum of finished groups and icon loads. The bar shows m_progCountNowTotal + m_progCountNow
	/// out of m_progCountMaxTotal.
	/// </summary>
	private int m_progCountNowTotal;
	/// <summary>
	/// Set once at LoadInit from BattleBundleCountCalculation, after OnCreateBaseProc has trimmed
	/// the bundle name sets.
	/// </summary>
	private int m_progCountMaxTotal;
	private bool m_isNonCacheDownload;
	/// <summary>
	/// Copied from the quest in OnCreateBaseProc and fixed for the whole battle. It decides whether
	/// SightManager is added and whether the sight helpers do anything.
	/// </summary>
	private bool m_isSight;

	/// <summary>
	/// Set once InitBattleSound has queued its bank downloads. IsInitBattleSound also requires that
	/// Sound has finished downloading.
	/// </summary>
	private bool m_battleSound;
	/// <summary>
	/// Filled by an "as" cast in OnCreateBaseProc, so it is null if the current screen is not a
	/// ScreenBattle.
	/// </summary>
	protected ScreenBattle m_NowScreen;

	protected GameStatus gameStatus;
	protected GridConverter gridConverter;
	protected BaseGridMap gridMap;
	protected StageInfo stageInfo;
	/// <summary>
	/// Names of the bundle group downloaded most recently. The Release calls in MakeStageObjects
	/// and in the guest coroutines free whatever group this holds at that moment.
	/// </summary>
	protected string[] m_NowBundleNames;

	protected bool m_fLoadComplete = false;
	protected float m_delta = 0f;
	protected bool m_BGMIntroFlag = false;
	/// <summary>
	/// Makes PlayBattleBgm run only once. InitBattleSound clears it again.
	/// </summary>
	protected bool m_BGMStartFlag = false;
	protected int initStatus;

	protected int initSpanFrame = 2;
	protected int initSpanCounter = 1;
	protected bool m_FinishInit = false;
	protected bool m_isWaitOneFrame = false;
	/// <summary>
	/// Guard so the body of InitBattleProc runs a single time.
	/// </summary>
	protected bool isInitBattleProc = false;
	protected float fadeResumeTimer = 0f;
	protected float fadeResumeTime = 1.5f;
	protected bool isFinishFadeResult = false;
	/// <summary>
	/// Set by InitProcForContinue after its one-second wait.
	/// </summary>
	protected bool m_IsFinishInitForContinue = false;
	protected bool m_IsStartInitForContinue = false;
	protected bool isPlayedGiveUpAnimation = false;
	protected float m_EnemyDistanceTimer;

	public System.Action LoseSelectGiveUp;
	public System.Action LoseSelectContinue;

	/// <summary>
	/// ロード中欄の表示変更.
	/// </summary>
	private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }
	
	/// <summary>
	/// ロードインジケーター関連.
	/// </summary>
	protected LoadIndicatorManager LoadIndicator { get { return Toolbox.Get<LoadIndicatorManager>(); } }

	/// <summary>
	/// Separate timestamps, so single and double taps are throttled independently of each other.
	/// </summary>
	private float lastSingleTapTime = 0f;
	private float lastDoubleTapTime = 0f;
	/// <summary>
	/// Readonly and set to true, so SingleTap and DoubleTap always take the throttled branch.
	/// </summary>
	private readonly bool IsLimitedSequentialTap = true;
	
	public abstract BattleMessageManager messageManager { get; }

	/// <summary>
	/// 戦闘シーンの画面設定.
	/// </summary>
	protected virtual string ScreenName { get{ return "ScreenBattle"; }}

	protected ABLoadProcess NowLoadProcess{ get{ return m_LoadProcess; } }

	/// <summary>
	/// LoadingSound polls this, and InitBattleSound returns early when it is already true.
	/// </summary>
	public bool IsInitBattleSound { get{ return m_battleSound && !Sound.IsDownload; } }

	public bool isSight
	{
		get { return m_isSight; }
	}

	/// <summary>
	/// Cleared in OnCreateBaseProc. When true, SetBattleJudgeScene skips result routing, goes
	/// straight to SceneHome and clears the flag.
	/// </summary>
	public bool IsBattleAfterBackHome
	{
		get;
		set;
	}

	public virtual OperationForcing operationForcing { get { return null; } }

	public EffectManager effectManager
	{
		get { return EffectManager.instance; }
	}

	public AssetBundleManager ABManager
	{
		get { return Toolbox.Get<AssetBundleManager>(); }
	}

	/// <summary>
	/// Undoes the battle-time changes from OnCreateBaseProc: effects go back to the GUI layer, tap
	/// effects are turned back on, and the sound banks loaded for the battle are released.
	/// </summary>
	protected override bool OnTerminate()
	{
		effectManager.InitEffect(GarbezaScreenManager.Layer.GUI);
		Toolbox.Get<TapEffectManager>().isValid = true;
		ReleaseBattleSound();

		return true;
	}

	/// <summary>
	/// Returns false on the first read and true on every later read, which lets a caller wait out
	/// one frame. The flag is never reset here, so a new wait needs m_isWaitOneFrame cleared first.
	/// </summary>
	protected bool IsWaitOneFrame
	{
		get
		{
			if(m_isWaitOneFrame == false)
			{
				m_isWaitOneFrame = true;
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Must run before the first OnInitializeBaseProc call: it sets the screen, the starting state
	/// LoadInit and the download gate LoadBundleStage. It also trims the bundle name sets before
	/// LoadInit counts them.
	/// </summary>
	protected void OnCreateBaseProc()
	{
		LoadIndicator.SetRun(false, LoadIndicatorManager.Type.Loading);
		Toolbox.Get<GarbezaScreenManager>().SetScreen(ScreenName);
		m_NowScreen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;

		// Per-battle flags are reset here, and the screen is kept awake for the whole battle.
		StaticGameVarbs.fGiveUp = 0;
		StaticGameVarbs.fEnableCheckmate = true;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// OnTerminate turns tap effects back on.
		Toolbox.Get<TapEffectManager>().isValid = false;

		m_isSight = StaticGameVarbs.BattleInObjects.Quest.SightEnabled;

		m_LoadProcess = ABLoadProcess.LoadInit;
		m_CheckLoadProcess = ABLoadProcess.LoadBundleStage;
		
		IsBattleAfterBackHome = false;

		// クエストIcon開放に伴いDLからBundle抜く対応
		if(StaticGameVarbs.CharacterResourceDict != null) {
			var battleUnionCharaResource = CharaResourceData.BattleCharaResourceBundleNameList();
			var battleUnionAnimationResource = CharaResourceData.BattleCharaAnimResourceBundleNameList();
			StaticGameVarbs.AsyncBattleIdBundleNames[1].RemoveWhere(battleUnionCharaResource.Contains);
			StaticGameVarbs.AsyncBattleIdBundleNames[1].RemoveWhere(battleUnionAnimationResource.Contains);
			var battleUnitResourceBundleNames = CharaResourceData.BattleUnitResourceBundleNameList();
			StaticGameVarbs.AsyncBattleIdBundleNames[1].RemoveWhere(battleUnitResourceBundleNames.Contains);
			StaticGameVarbs.AsyncBattleIdBundleNames[2].RemoveWhere(battleUnitResourceBundleNames.Contains);
		}

		// ゲームに影響がない範囲でDLアセット拡張子削除
		var allAnimationNameList = modelCreator.GetAllAnimationNameList();
		var headTexNameList = modelCreator.GetHeadTexNameList();
		// Animation names are dropped from every group. Head textures are dropped only from groups
		// 1 and 2, so the stage group 0 keeps them.
		for (int i = 0; i < StaticGameVarbs.AsyncBattleIdBundleNames.Count; ++i)
		{
			StaticGameVarbs.AsyncBattleIdBundleNames[i].RemoveWhere(allAnimationNameList.Contains);
		}
		StaticGameVarbs.AsyncBattleIdBundleNames[1].RemoveWhere(headTexNameList.Contains);
		StaticGameVarbs.AsyncBattleIdBundleNames[2].RemoveWhere(headTexNameList.Contains);
	}

	/// <summary>
	/// Called once per frame. It does the work of the current step, then refreshes the download
	/// bar, and returns true from the frame Completed is handled. Steps that only wait do nothing
	/// until a callback or coroutine changes m_LoadProcess.
	/// </summary>
	protected bool OnInitializeBaseProc()
	{
		switch(m_LoadProcess)
		{
		case ABLoadProcess.LoadInit:
			m_fLoadComplete = false;
			m_downloadBundleCount = 0;
			m_progCountNow = 0;
			m_progCountMax = 0;
			m_progCountNowTotal = 0;
			// The total is fixed here, so any name added to or removed from the groups after this
			// point is not reflected in the bar's maximum.
			m_progCountMaxTotal = BattleBundleCountCalculation();
			m_allBundleInfo = ABManager.GetAllDownloadList().ToArray();
			var data = new QuestData();
			data.MapId = StaticGameVarbs.BattleInObjects.Map.ModelId;
			LoadIndicator.DownloadUI.Show(data, () =>
			{
				m_LoadProcess++;
				return;
			});
			// This ++ moves the state to LoadDownloadUI right away. The Show callback does the
			// second ++ to LoadIconBundleCache once the UI is up.
			m_LoadProcess++;
			break;

		case ABLoadProcess.LoadDownloadUI:
			break;

		// Same two-increment pattern: the ++ below moves into LoadingIconBundleCache, and the
		// loader callback moves on. Without a title transition both increments run in the same
		// frame, going from LoadIconBundleCache straight to LoadCharaIconBundleCache and skipping
		// the polling state.
		case ABLoadProcess.LoadIconBundleCache:
			if(StaticGameVarbs.IsTitleToBattle)
			{
				IconCacheLoader.CreateStartUpLoad(() => 
				{
					m_progCountNow = 0;
					// The finished icon count moves into the running total, and the in-group
					// counter is cleared so the icons are not counted twice.
					m_progCountNowTotal += IconCacheLoader.IsLength();
					m_LoadProcess++;
				});
			}
			else
			{
				m_LoadProcess++;
			}
			m_LoadProcess++;
			break;

		case ABLoadProcess.LoadingIconBundleCache:
			if(StaticGameVarbs.IsTitleToBattle)
			{
				m_progCountNow = IconCacheLoader.IsProgress();
				m_progCountMax = IconCacheLoader.IsLength();
			}
			break;

		// Same pattern, keyed on whether the character icon cache already exists: an existing
		// cache skips the wait.
		case ABLoadProcess.LoadCharaIconBundleCache:
			if (StaticGameVarbs.CharaIconTexCache == null) {
				IconCacheLoader.CreateCharaIconLoad(() =>
				{
					m_progCountNow = 0;
					m_progCountNowTotal += IconCacheLoader.IsLength();
					m_LoadProcess++;
				});
			}
			else
			{
				m_LoadProcess++;
			}
			m_LoadProcess++;
			break;

		case ABLoadProcess.LoadingCharaIconBundleCache:
			if (StaticGameVarbs.CharaIconTexCache == null) {
				m_progCountNow = IconCacheLoader.IsProgress();
				m_progCountMax = IconCacheLoader.IsLength();
			}
			break;

		case ABLoadProcess.LoadBundleStage:
			// Group 0 holds the stage bundles. The InitializeBattle callback sets LoadMakeStage
			// directly instead of using ++.
			BattleAssetBundlesDownload(StaticGameVarbs.AsyncBattleIdBundleNames[0], InitializeBattle);
			break;

		case ABLoadProcess.LoadMakeStage:
			// Runs in one frame and picks the next state itself: player characters, or
			// ProvidePandoraBox for a multi-play guest.
			MakeStageObjects();
			break;

		case ABLoadProcess.ProvidePandoraBox:
			break;

		case ABLoadProcess.ProvideItemBox:
			break;

		case ABLoadProcess.LoadBundleAndMakePlayerCharacters:
			// Matching the gate to this step lets BattleAssetBundlesDownload start the group 1
			// download. Its MakeSinglePlayerCharacter callback then moves on with ++.
			m_CheckLoadProcess = m_LoadProcess;
			BattleAssetBundlesDownload(StaticGameVarbs.AsyncBattleIdBundleNames[1], MakeSinglePlayerCharacter);
			break;

		case ABLoadProcess.LoadBundleAndMakeEnemyCharacters:
			if(PlayerPreference.NoEnemy) {
				// With the NoEnemy preference the enemy group is never downloaded and the state
				// jumps to InitSound.
				m_LoadProcess = ABLoadProcess.LoadBundleAndMakeEnemyCharacters + 1;
				break;
			}
			m_CheckLoadProcess = m_LoadProcess;
			BattleAssetBundlesDownload(StaticGameVarbs.AsyncBattleIdBundleNames[2], MakeSingleEnemysCharacter);
			break;

		case ABLoadProcess.InitSound:
			InitBattleSound();
			m_LoadProcess = ABLoadProcess.LoadingSound;
			break;

		// Once the banks are ready, a battle entered from another scene stops the home BGM first,
		// using one of two track names depending on the tutorial state. FinishHomeBGM then moves
		// WaitFinishHomeBGM on to Completed.
		case ABLoadProcess.LoadingSound:
			if(IsInitBattleSound)
			{
				m_LoadProcess = ABLoadProcess.WaitFinishHomeBGM;

				// ホームのBGM停止
				if(!StaticGameVarbs.IsTitleToBattle)
				{
					if(Tutorial.isInProgress || Tutorial.isViewer)
					{
						Sound.StopBgm("bgm_023", null, FinishHomeBGM);
					}
					else
					{
						Sound.StopBgm("bgm_004", null, FinishHomeBGM);
					}
				}
			}
			break;

		case ABLoadProcess.WaitFinishHomeBGM:
			if(StaticGameVarbs.IsTitleToBattle)
			{
				m_LoadProcess = ABLoadProcess.Completed;
			}
			break;

		case ABLoadProcess.Completed:
			// Multi-play with more than one player shows the reconnect UI after the download UI
			// closes. That callback is dropped if the master is in the disconnected list, if this
			// client is no longer connected, or if a PvP loading disconnect was recorded.
			m_CheckLoadProcess = m_LoadProcess;
			m_fLoadComplete = true;
			// ローディング画面を閉じたときのコールバック.
			Action closedDownloadCallbackCS = null;
			if ((StaticGameVarbs.NowPlayType != PlayType.Single) && (m_PhotonManager.GetPlayerNum() > 1))
			{
				closedDownloadCallbackCS = () => 
				{
					// 通信再開のメッセージ表示.
					LoadIndicator.MultiConnectUI.Open(() => 
					{
						// メッセージボックスが開かれていたら通信中断も閉じる.
						if(Toolbox.Get<MessageBoxManager>().IsOpen)
						{
							LoadIndicator.MultiConnectUI.Close();
						}
					});
				};
				if (m_PhotonManager.ContainsMasterIdInDisconnectedUserList())
				{
					closedDownloadCallbackCS = null;
				}
				if (!m_PhotonManager.IsConnected())
				{
					closedDownloadCallbackCS = null;
				}
				if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp && PvP.StaticStatus.IsLoadingDisconnect) {
					closedDownloadCallbackCS = null;
				}
			}
			LoadIndicator.DownloadUI.Hide(finishCallback:closedDownloadCallbackCS);
			break;
		}

		// 非キャッシュ系のダウンロード中
		m_isNonCacheDownload = (m_downloadBundleCount > 0) && !(m_progCountNow > m_downloadBundleCount);
		// The polling branch of BattleAssetBundlesDownload sets m_progCountNow as max minus queue
		// length, which can go below zero, so it is clamped.
		if(m_progCountNow < 0)
		{
			m_progCountNow = 0;
		}

		// For example, 40 finished in earlier groups plus 7 in the current one, with a total of
		// 120, shows 47/120.
		LoadIndicator.DownloadUI.SetProgressPercent((ulong)(m_progCountNowTotal + m_progCountNow), (ulong)m_progCountMaxTotal, m_isNonCacheDownload);

		return m_fLoadComplete;
	}

	/// <summary>
	/// ホームのBGM通知.
	/// </summary>
	private void FinishHomeBGM()
	{
		m_LoadProcess++;
	}

	/// <summary>
	/// 戦闘ロードのファイルカウント数計算.
	/// </summary>
	private int BattleBundleCountCalculation()
	{
		int count = 0;
		// ステージ/戦闘開始 + キャラ情報 + ユニット情報 + アニメーション.
		for (int numIndex = 0; numIndex < StaticGameVarbs.AsyncBattleIdBundleNames.Count; numIndex++)
		{
			count += StaticGameVarbs.AsyncBattleIdBundleNames[numIndex].Count;
		}

		// タイトルからの引継ぎならアイコンも.
		if(StaticGameVarbs.IsTitleToBattle)
		{
			count += IconCacheLoader.GetStartUpLoadBundleList().Count;
		}

		return count;
	}

	/// <summary>
	/// Called every frame during a download step. The first call whose gate passes starts the
	/// download. Calls made while a download is running only update m_progCountNow from the loader
	/// queue.
	/// </summary>
	private void BattleAssetBundlesDownload(HashSet<string> AsyncBundleNames, Action CreateAction)
	{
		if(!ABManager.IsDownloading && m_LoadProcess == m_CheckLoadProcess)
		{
			// The frame rate goes up to 60 while bundles load and back to 30 in the completion
			// callback.
			Application.targetFrameRate = 60;
			m_NowBundleNames = AsyncBundleNames.ToArray();
			m_progCountNow = 0;
			// The group maximum is taken before the title bundles are merged in and before names
			// are filtered, so the completion callback adds this original group size to the total.
			m_progCountMax = m_NowBundleNames.Length;
			m_downloadBundleCount = 0;

			// キャッシュ系は予めIconCacheLoaderでロードしているが、一方でここでもロードすることでBundleのDownload数がカウントされる.
			// そこで、ステージ/戦闘開始時にかジャストなタイミングで一度だけ出すカウンターをここで出す.
			if(m_LoadProcess == ABLoadProcess.LoadBundleStage && StaticGameVarbs.IsTitleToBattle && StaticGameVarbs.TitleToBattleBaseBundleList != null)
			{
				string[] titleToBattleBundleNames = StaticGameVarbs.TitleToBattleBaseBundleList.Keys.ToArray();
				// 丸々add.
				List<string> mergeNames = new List<string>(m_NowBundleNames.Length + titleToBattleBundleNames.Length);
				mergeNames.AddRange(m_NowBundleNames);
				mergeNames.AddRange(titleToBattleBundleNames);
				m_NowBundleNames = mergeNames.ToArray();
				// The list is cleared after being merged, so the title bundles join the stage
				// download only once.
				StaticGameVarbs.TitleToBattleBaseBundleList = null;
			}

			List<string> uncachedNames = new List<string>();
			List<string> cachedNames = new List<string>();
			// Only names with an entry in the download list survive: a name that matches no entry
			// is left out of the rebuilt m_NowBundleNames and is not requested.
			for(int index = 0; index < m_allBundleInfo.Length; index++)
			{
				for(int nameIndex = 0; nameIndex < m_NowBundleNames.Length; nameIndex++)
				{
					if(string.Equals(m_allBundleInfo[index].FileNameWithoutExtension, m_NowBundleNames[nameIndex]))
					{
						if(ABManager.IsCached(m_allBundleInfo[index]))
						{
							cachedNames.Add(m_NowBundleNames[nameIndex]);
						}
						else
						{
							uncachedNames.Add(m_NowBundleNames[nameIndex]);
							m_downloadBundleCount ++;
						}
					}
				}
			}

			// Uncached names go first so the download is done before the cached loads.
			// m_isNonCacheDownload relies on this order.
			uncachedNames.AddRange(cachedNames);
			m_NowBundleNames = uncachedNames.ToArray();
			ABManager.Download(m_NowBundleNames, (bundle)=>
			{
				m_progCountNow = 0;
				// Releasing happens after CreateAction. At the stage step, InitializeBattle leaves
				// the state at LoadMakeStage, which is not greater than LoadMakeStage, so the
				// stage bundles stay loaded for MakeStageObjects, which releases them itself. The
				// character callbacks move past LoadMakeStage, so their bundles are released here
				// once the characters are built.
				m_progCountNowTotal += m_progCountMax;

				if(CreateAction != null)
				{
					CreateAction();
				}

				// ダウンロードしたバンドルを破棄するタイミング
				if(m_LoadProcess > ABLoadProcess.LoadMakeStage)
				{
					ABManager.Release(m_NowBundleNames);
				}

				Application.targetFrameRate = 30;
			}, () => 
			{
				// On error only a log is written. The state does not move, so loading stays on
				// this step.
				Console.LogError("BattleAssetBundlesDownload: Download Error.", true);
			}, ".bndl");
		}
		else
		{
			// Progress is the group size minus what is still queued. A group of 30 with 12 queued
			// shows 18.
			m_progCountNow = m_progCountMax - Toolbox.Get<GarbezaAssetBundleLoadSystem>().QueueList.Count;
		}
	}

	/// <summary>
	/// Completion callback for the stage bundles. It builds the "Manager" child object holding the
	/// battle manager components used by the later steps. The multi or single message and continue
	/// managers are chosen by play mode, and SightManager is added only when sight is on.
	/// </summary>
	public void InitializeBattle()
	{
		StaticGameVarbs.InitBattleStatic();

		var manager = new GameObject("Manager");
		manager.transform.parent = this.gameObject.transform;
		manager.AddComponent<StageManager>();
		manager.AddComponent<HeartObjManager>();
		manager.AddComponent<ItemBoxManager>();
		manager.AddComponent<PlayerHeartManager>();
		manager.AddComponent<EnemyHeartManager>();
		
		manager.AddComponent<PlayerHeartMachineManager>();
		manager.AddComponent<EnemysHeartMachineManager>();
		manager.AddComponent<CastleManager>();
		manager.AddComponent<PlayerManager>();
		manager.AddComponent<EnemyManager>();
		manager.AddComponent<CameraManager>();
		manager.AddComponent<GridMapHolder>();
		manager.AddComponent<PlayerUnitManager>();
		manager.AddComponent<EnemyUnitManager>();
		
		manager.AddComponent<PandoraBoxManager>();
		manager.AddComponent<SkillManager>();
		manager.AddComponent<BattleMapColor>();
		manager.AddComponent<BattleOrderManager>();
		manager.AddComponent<BattlePauseManager>();
		manager.AddComponent<BattleMissionManager>();
		manager.AddComponent<BattleDamageIconManager>();

		if(StaticGameVarbs.IsMultiPlay)
		{
			manager.AddComponent<MultiBattleMessageManager>();
			manager.AddComponent<MultiContinueManager>();
		}
		else
		{
			manager.AddComponent<BattleMessageManager>();
			manager.AddComponent<SingleContinueManager>();
		}

		if(isSight)
		{
			manager.AddComponent<SightManager>();
		}

		m_LoadProcess = ABLoadProcess.LoadMakeStage;
	}

	/// <summary>
	/// Builds the stage in a fixed order: effects, then grid data from StageManager, the stage
	/// model and its lights, the boxes, heart machines, heart counts, and castle grid and castles,
	/// and finally the mini-map. It then picks the next load state. The castles need gridMap and
	/// stageInfo, so those are read first.
	/// </summary>
	private void MakeStageObjects()
	{
		effectManager.InitBattleEffectDefault();

		gridConverter = this.Get<StageManager>().GetGridConverter();
		gridMap = this.Get<StageManager>().GetGridMap();
		stageInfo = gridMap.GetStageInfo();

		if(StaticGameVarbs.IsMultiPlay)
		{
			m_PhotonManager.SetStageInfo(stageInfo);
		}

		var ownsStage = StageMaker.Instance.CreateStage(StaticGameVarbs.BattleInObjects.Map.ModelId, gridMap.GetStageCenterPosition());
		var ownsStageMlightTransform = ownsStage.transform.FindChild (StaticGameVarbs.BattleInObjects.Map.ModelId + "_mlight");
		var ownsStageSlightTransform = ownsStage.transform.FindChild (StaticGameVarbs.BattleInObjects.Map.ModelId + "_slight");
		// A stage that brings its own main or sub light turns off the scene's matching light. The
		// stage light is then moved under this scene at the origin with the fixed GameConst
		// rotation.
		if (ownsStageMlightTransform != null) {
			this.gameObject.transform.FindChild ("Main Light").gameObject.SetActive (false);
			ownsStageMlightTransform.transform.parent = this.gameObject.transform;
			ownsStageMlightTransform.transform.position = Vector3.zero;
			ownsStageMlightTransform.transform.rotation = Quaternion.Euler (GameConst.MAIN_LGIHT_EULER);
		}
		if (ownsStageSlightTransform != null) {
			this.gameObject.transform.FindChild ("Sub Light").gameObject.SetActive (false);
			ownsStageSlightTransform.transform.parent = this.gameObject.transform;
			ownsStageSlightTransform.transform.position = Vector3.zero;
			ownsStageSlightTransform.transform.rotation = Quaternion.Euler (GameConst.SUB_LIGHT_EULER);
		}
			
		// Boxes are created locally only in single play or by the master. Guests create them later
		// from the master's data in the read coroutines.
		if(StaticGameVarbs.IsMultiPlay)
		{
			if(m_PhotonManager.IsMeMasterClient())
			{
				MakePandoraBox();
				MakeItemBox();
			}
		}
		else
		{
			MakePandoraBox();
			MakeItemBox();
		}

		MakeHeartMachine();
		InitHeartNum();

		RegistCastlePosition();
		MakeCastle();

		var bundle = ABManager.GetBundle(StaticGameVarbs.BattleInObjects.Map.ModelId + "_m");
		if(bundle != null)
		{
			MiniMapTexCache = bundle.LoadAsset<Texture2D>(StaticGameVarbs.BattleInObjects.Map.ModelId + "_m");
		}

		if(StaticGameVarbs.IsMultiPlay)
		{
			// The master writes its box data for guests and moves on to loading characters. A
			// guest waits in ProvidePandoraBox and keeps the stage bundles loaded until a
			// coroutine releases them.
			if(m_PhotonManager.CheckMaster())
			{
				// ルームマスターは自身とゲストからもらった戦闘情報をRoomPropertyに書き込む
				m_PhotonManager.WritePandoraBoxData();
				m_PhotonManager.WriteItemBoxData();
				ABManager.Release(m_NowBundleNames);
				m_LoadProcess = ABLoadProcess.LoadBundleAndMakePlayerCharacters;
			}
			else
			{
				// ゲストはマスターの戦闘情報を確認
				m_LoadProcess = ABLoadProcess.ProvidePandoraBox;
				StartCoroutine(ReadPandoraBoxDataCoroutine());
			}
		}
		else
		{
			ABManager.Release(m_NowBundleNames);
			m_LoadProcess = ABLoadProcess.LoadBundleAndMakePlayerCharacters;
		}

		if(isSight)
		{
			// The fog size is taken from the scale of the stage's "<stage name>_view" child.
			var viewObj = ownsStage.transform.FindChild(ownsStage.name + "_view");
			this.Get<SightManager>().InitializeFog(gridMap, this.Get<CameraManager>().GetCamera(), viewObj.localScale);
		}

		this.Get<BattleDamageIconManager>().SetHideSceneState(true);
	}

	/// <summary>
	/// Guest-side poll, repeated every second, for the master's pandora box data. Losing the
	/// connection ends the wait and goes straight to loading characters. Finding the data, or
	/// seeing the master in the disconnected list, hands over to ReadItemBoxDataCoroutine through
	/// ProvideItemBox.
	/// </summary>
	IEnumerator ReadPandoraBoxDataCoroutine()
	{
		bool waiting = true;
		while(waiting)
		{
			if(!m_PhotonManager.IsConnected())
			{
				waiting = false;
				ABManager.Release(m_NowBundleNames);
				m_LoadProcess = ABLoadProcess.LoadBundleAndMakePlayerCharacters;
				yield break;
			}
			
			// ルームマスターから送られた戦闘情報の確認
			bool existsPandora = m_PhotonManager.ExistsPandoraBoxData();
			if(existsPandora == true)
			{
				waiting = false;
				bool isSpawnPandora = m_PhotonManager.IsSpawnPandoraBox();
				if(isSpawnPandora == true)
				{
					// 出鱈目な位置になっていないかチェック必須
					var boxGrid = m_PhotonManager.GetPandoraBoxGrid();
					var boxList = m_PhotonManager.GetPandoraBoxData();
					// A grid of -1 in either coordinate means there is no usable position, so no
					// box is made, but the hand-over to item boxes still happens.
					if(boxGrid.x != -1 && boxGrid.y != -1)
					{
						StaticGameVarbs.BattleInObjects.Pandora.PandoraBoxGrid = new Vector3(boxGrid.x, 0, boxGrid.y);
						StaticGameVarbs.BattleInObjects.Pandora.PandoraBoxes = boxList;
						MakePandoraBox();
					}
				}

				// 次の情報チェック移動
				m_LoadProcess = ABLoadProcess.ProvideItemBox;
				StartCoroutine(ReadItemBoxDataCoroutine());
			}
			else
			{
				yield return new WaitForSeconds(1.0f);
			}

			// 通信切断され、ルームマスターの戦闘情報が不明になった場合の処置
			if (m_PhotonManager.ContainsMasterIdInDisconnectedUserList())
			{
				waiting = false;

				// 次の情報チェック移動
				m_LoadProcess = ABLoadProcess.ProvideItemBox;
				StartCoroutine(ReadItemBoxDataCoroutine());
			}
		}
	}

	/// <summary>
	/// Same polling pattern for item boxes. Every exit releases the stage bundles and moves on to
	/// loading player characters.
	/// </summary>
	private IEnumerator ReadItemBoxDataCoroutine()
	{
		bool waiting = true;
		while(waiting)
		{
			if(!m_PhotonManager.IsConnected())
			{
				waiting = false;
				ABManager.Release(m_NowBundleNames);
				m_LoadProcess = ABLoadProcess.LoadBundleAndMakePlayerCharacters;
				yield break;
			}

			bool existsItemBox = m_PhotonManager.ExistsItemBoxData();
			if(existsItemBox == true)
			{
				waiting = false;
				bool isSpawnItemBox = m_PhotonManager.IsSpawnItemBox();
				if(isSpawnItemBox == true)
				{
					// ルームマスターが編集したドロップ情報を取得してマッチングさせる必要あり
					var dropDict = m_PhotonManager.GetItemBoxData(StaticGameVarbs.BattleInObjects);
					// The master's drops are matched by character id. Enemies missing from the
					// dictionary keep their own DropId, then the hidden item box models are built
					// from the result.
					if(dropDict != null)
					{
						int enemyCnt = StaticGameVarbs.BattleInObjects.Enemys.Characters.Count;
						for(int i = 0; i < enemyCnt; ++i)
						{
							int charaId = StaticGameVarbs.BattleInObjects.Enemys.Characters[i].Chara.Id;
							if(!dropDict.ContainsKey(charaId)) {
								continue;
							}
							StaticGameVarbs.BattleInObjects.Enemys.Characters[i].Chara.DropId = dropDict[charaId];
						}

						MakeItemBox();
					}
				}

				ABManager.Release(m_NowBundleNames);
				m_LoadProcess = ABLoadProcess.LoadBundleAndMakePlayerCharacters;
			}
			else
			{
				yield return new WaitForSeconds(1.0f);
			}

			// 通信切断され、ルームマスターの戦闘情報が不明になった場合の処置
			if (m_PhotonManager.ContainsMasterIdInDisconnectedUserList())
			{
				waiting = false;
				ABManager.Release(m_NowBundleNames);
				m_LoadProcess = ABLoadProcess.LoadBundleAndMakePlayerCharacters;
			}
		}
	}

	/// <summary>
	/// Only the map ids listed below get an effect: any other id returns early. The effect spawns
	/// at every child of "&lt;first 7 characters of the map id&gt;_e" (for example "fld1020_12"
	/// gives "fld1020_e"), at height 15 with that child's rotation.
	/// </summary>
	protected void ShowStageEffect(string mapId)
	{
		var effId = string.Empty;
		switch(mapId)
		{
		case "fld1010_11":
		case "fld1010_12":
		case "fld1010_13":
		case "fld1010_21":
		case "fld1010_22":
		case "fld1010_23":
			effId = "eff_9005_0_l";
			break;
		case "fld1020_11":
		case "fld1020_12":
		case "fld1020_13":
			effId = "eff_9001_2_l";
			break;
		case "fld1020_21":
		case "fld1020_22":
		case "fld1020_23":
			effId = "eff_9002_2_l";
			break;
		case "fld1030_11":
		case "fld1030_12":
		case "fld1030_13":
			effId = "eff_9003_2_l";
			break;
		case "fld1030_21":
		case "fld1030_22":
		case "fld1030_23":
			effId = "eff_9004_2_l";
			break;
		case "fld1060_11":
		case "fld1060_12":
		case "fld1060_13":
			effId = "eff_9006_0_l";
			break;
		case "fld1060_21":
		case "fld1060_22":
		case "fld1060_23":
			effId = "eff_9007_0_l";
			break;
		case "fld1050_21":
		case "fld1050_22":
		case "fld1050_23":
			effId = "eff_9008_0_l";
			break;
		case "fld1090_11":
		case "fld1090_12":
		case "fld1090_13":
		case "fld1090_21":
		case "fld1090_22":
		case "fld1090_23":
			effId = "eff_9009_0_l";
			break;
		default:
			break;
		}
		if(string.IsNullOrEmpty(effId))
		{
			return;
		}
		
		var rootStage = this.Get<StageManager>().GetStage();
		var effect = rootStage.transform.FindChild(mapId.Substring(0, 7) + "_e");
		for(int index = 0; index < effect.childCount; index++)
		{
			var effectTransform = effect.GetChild(index);
			var rect = new Vector3(effectTransform.position.x, 15f, effectTransform.position.z);
			effectManager.SimpleStartEffect(effId, rect, effectTransform.rotation);
		}
	}

	/// <summary>
	/// A tap is dropped unless more than AvailableTapTime has passed since the last accepted single
	/// tap. The timestamp is updated before the order-mode check, so taps used for orders also
	/// restart the throttle. In Single or MultiPvp play with order mode on, the newest touch
	/// becomes an order target instead of going to the player controller.
	/// </summary>
	public virtual void SingleTap(InputPartsUI btn)
	{
		BattleOrderManager orderManager = this.Get<BattleOrderManager>();
		if(IsLimitedSequentialTap) {
			float timeMillisec = Time.realtimeSinceStartup;
			var firstTap = timeMillisec - lastSingleTapTime;
			if(firstTap > AvailableTapTime) {

				lastSingleTapTime = timeMillisec;

				if (StaticGameVarbs.NowPlayType == PlayType.Single || StaticGameVarbs.NowPlayType == PlayType.MultiPvp) {
					if(orderManager.IsOrderMode)
					{
						var recentTouch = Input.touches[(Input.touchCount -1)];
						orderManager.OrderGoThere(TouchType.Single, recentTouch.position);
						return;
					}
				}

				SingleTapController(btn);
			}
		}
		else
		{
			if (StaticGameVarbs.NowPlayType == PlayType.Single || StaticGameVarbs.NowPlayType == PlayType.MultiPvp) {
				if(orderManager.IsOrderMode)
				{
					var recentTouch = Input.touches[(Input.touchCount -1)];
					orderManager.OrderGoThere(TouchType.Single, recentTouch.position);
					return;
				}
			}

			SingleTapController(btn);
		}
	}

	/// <summary>
	/// Same throttle and order-mode routing as SingleTap, with its own timestamp and
	/// TouchType.Double.
	/// </summary>
	public virtual void DoubleTap(InputPartsUI btn)
	{
		BattleOrderManager orderManager = this.Get<BattleOrderManager>();
		if(IsLimitedSequentialTap) {
			float timeMillisec = Time.realtimeSinceStartup;
			var firstTap = timeMillisec - lastDoubleTapTime;
			if(firstTap > AvailableTapTime) {

				lastDoubleTapTime = timeMillisec;

				if (StaticGameVarbs.NowPlayType == PlayType.Single || StaticGameVarbs.NowPlayType == PlayType.MultiPvp) {
					if(orderManager.IsOrderMode)
					{
						var recentTouch = Input.touches[(Input.touchCount -1)];
						orderManager.OrderGoThere(TouchType.Double, recentTouch.position);
						return;
					}
				}

				DoubleTapController();
			}
		}
		else
		{
			if (StaticGameVarbs.NowPlayType == PlayType.Single || StaticGameVarbs.NowPlayType == PlayType.MultiPvp) {
				if(orderManager.IsOrderMode)
				{
					var recentTouch = Input.touches[(Input.touchCount -1)];
					orderManager.OrderGoThere(TouchType.Double, recentTouch.position);
					return;
				}
			}

			DoubleTapController();
		}
	}

	/// <summary>
	/// Forwards the tap to the current player's controller together with btn.oldpos(). A tap with
	/// no controller is ignored.
	/// </summary>
	protected void SingleTapController(InputPartsUI btn)
	{
		int playerNo = this.Get<PlayerManager>().GetCurrentPlayerNo();
		var controller = this.Get<PlayerManager>().GetPlayerController(playerNo);
		if(controller == null)
		{
			return;
		}
		// 移動予定ポイント表示用の制御
		controller.SingleTap(btn.oldpos());
	}

	protected void DoubleTapController()
	{
		int playerNo = this.Get<PlayerManager>().GetCurrentPlayerNo();
		var controller = this.Get<PlayerManager>().GetPlayerController(playerNo);
		if(controller == null)
		{
			return;
		}
		controller.DoubleTap();
	}

	/// <summary>
	/// Long taps are not throttled: they go straight to the current player's controller, if there
	/// is one.
	/// </summary>
	public virtual void LongTap(InputPartsUI btn)
	{
		int playerNo = this.Get<PlayerManager>().GetCurrentPlayerNo();
		var controller = this.Get<PlayerManager>().GetPlayerController(playerNo);
		if(controller == null)
		{
			return;
		}
		// 移動予定ポイント表示用の制御
		controller.LongTap();
	}

	public GameStatus GetGameState()
	{
		return gameStatus;
	}

	public void SetGameState(GameStatus state)
	{
		gameStatus = state;
	}

	public void SetExitButtonEnable(bool a_value)
	{
		m_NowScreen.ExitButtonEnable(a_value);
	}

	// バトル勝利
	public void SetBattleWin(JudgeType type, JudgeRank rank)
	{
		if(gameStatus == GameStatus.FinishBattle || gameStatus == GameStatus.Battle)
		{
			StaticGameVarbs.judge = BattleJudge.Win;
			StaticGameVarbs.judgeType = type;
			StaticGameVarbs.judgeRank = rank;
			
			StaticGameVarbs.BattleScore.JudgeType = StaticGameVarbs.judgeType;
			CastleParameter cs = this.Get<CastleManager>().GetCastleParameter(BattleSide.Player);
			StaticGameVarbs.BattleScore.LastMyCastleHp = cs.GetCurrentHp();
			BattleMissionManager bmm = this.Get<BattleMissionManager>();
			StaticGameVarbs.BattleMission = new BattleMissionData(); // リザルト用セット
			StaticGameVarbs.BattleMission.AchievedMaxHeart = (bmm.HadMaxHeart) ? 1 : 0;
			StaticGameVarbs.BattleMission.GainHeartNum = bmm.GainHeartCount;
			StaticGameVarbs.BattleMission.KillEnemyNum = bmm.KillEnemyCount;
			StaticGameVarbs.BattleMission.KillEnemyUnitNum = bmm.KillEnemyUnitCount;
			StaticGameVarbs.BattleMission.ReviveCount = bmm.ReviveCount;
			StaticGameVarbs.BattleMission.SummonCount = bmm.SummonCount;
			gameStatus = GameStatus.BattleWin;

			this.Get<BattleDamageIconManager>().SetHideSceneState(true);
		}
	}
	
	// バトル敗北
	public void SetBattleLose(JudgeType type, JudgeRank rank)
	{
		if(gameStatus == GameStatus.FinishBattle || gameStatus == GameStatus.Battle)
		{
			StaticGameVarbs.judge = BattleJudge.Lose;
			StaticGameVarbs.judgeType = type;
			StaticGameVarbs.judgeRank = rank;

			gameStatus = GameStatus.BattleLose;

			this.Get<BattleDamageIconManager>().SetHideSceneState(true);
		}
	}

	/// <summary>
	/// Remaining castle HP as an integer percentage: exactly 100 gives High, 60 or more gives
	/// Middle, anything lower gives Low. For example, 999/1000 gives 99 (Middle), 150/250 gives 60
	/// (Middle), 59/100 gives Low, and a max HP of 0 gives Low.
	/// </summary>
	public JudgeRank GetBattleJudgeRank(BattleSide side)
	{
		var castle = this.Get<CastleManager>().GetCastleParameter(side);
		var nowHp = castle.GetCurrentHp();
		var maxHp = castle.GetMaxHp();
		int castleHpPerMax = 0;
		if(maxHp > 0)
		{
			castleHpPerMax = ((100 * nowHp) / maxHp);
		}
		
		JudgeRank rank = JudgeRank.Low;
		if (castleHpPerMax == 100)
		{
			rank = JudgeRank.High;
		}
		else if(castleHpPerMax >= 60)
		{
			rank = JudgeRank.Middle;
		}
		else if(castleHpPerMax < 60)
		{
			rank = JudgeRank.Low;
		}
		return rank;
	}

	/// <summary>
	/// Makes one inactive item box model for each enemy whose DropId is not 0. The model is keyed
	/// by the enemy's character id and its drop type is taken from the drop id.
	/// </summary>
	protected void MakeItemBox()
	{
		string strItemId = StaticGameVarbs.BattleInObjects.Map.ItemBoxModelId;
		Dictionary<int, int> dropDic = new Dictionary<int, int>();
		for(int index = StaticGameVarbs.BattleInObjects.Enemys.Characters.Count, i = 0; i < index; ++i)
		{
			int charaId = StaticGameVarbs.BattleInObjects.Enemys.Characters[i].Chara.Id;
			int dropId =  StaticGameVarbs.BattleInObjects.Enemys.Characters[i].Chara.DropId;
			if(dropId != 0)
			{
				dropDic[charaId] = dropId;
				var prefab = Toolbox.Get<ModelCreator>().CreateItemBoxModel(strItemId, charaId, ItemBoxManager.IsDropType(dropDic[charaId]));
				prefab.SetActive(false);
			}
		}
	}
	
	public void MakeHeartMachine()
	{
		// タイルの生成
		string strMapId = StaticGameVarbs.BattleInObjects.Map.HeartModelId;
		HeartMachineData playerHeartData = StaticGameVarbs.BattleInObjects.Player.Heart;
		HeartMachineData enemyHeartData = StaticGameVarbs.BattleInObjects.Enemys.Heart;
		this.Get<HeartObjManager>().CreateHeartAndMachine(strMapId, playerHeartData, enemyHeartData);
	}

	/// <summary>
	/// In co-op each player starts with a quarter of the default carry, using integer division, so
	/// 10 becomes 2. The enemy side keeps its full default. Both calls pass 999 as the first
	/// argument.
	/// </summary>
	public void InitHeartNum()
	{
		int defCarry = StaticGameVarbs.BattleInObjects.Player.Heart.DefCarry;
		if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop) {
			defCarry /= 4;
		}
		this.Get<PlayerHeartManager>().InitHeart(999, defCarry);
		this.Get<EnemyHeartManager>().InitHeart(999, StaticGameVarbs.BattleInObjects.Enemys.Heart.DefCarry);
	}

	/// <summary>
	/// Places each castle at the centre of its central grid cell at y = -1, plus the per-battle
	/// offsets. Castle levels stay at 1 when there is no battle data. HP, defence and model come
	/// from stageInfo, and the controller is linked to its parameter object and registered with
	/// CastleManager.
	/// </summary>
	protected void MakeCastle()
	{
		int playerCastleLevel = 1;
		int enemyCastleLevel = 1;
		if (StaticGameVarbs.BattleInObjects != null) {
			playerCastleLevel = StaticGameVarbs.BattleInObjects.Player.Castle.Level;
			enemyCastleLevel = StaticGameVarbs.BattleInObjects.Enemys.Castle.Level;
		}
		
		// プレイヤー側の生成
		var playerCentralGrid = gridMap.ConvertToPoint(gridMap.PlayerCastleCenterGrid);
		float playerX = gridMap.GetGridCenterPositionX(playerCentralGrid.x);
		float playerZ = gridMap.GetGridCenterPositionY(playerCentralGrid.y);
		var playerPos = new Vector3(playerX, -1f, playerZ);

		if (StaticGameVarbs.BattleInObjects != null) {
			playerPos.x += StaticGameVarbs.BattleInObjects.Player.Castle.PosX;
			playerPos.z += StaticGameVarbs.BattleInObjects.Player.Castle.PosY;
		}
		
		this.Get<CastleManager>().CreateFixedCastle(BattleSide.Player, playerCentralGrid, playerPos, stageInfo.GetPlayerCastleModelName(), playerCastleLevel);
		
		var playerParam = this.Get<CastleManager>().GetCastleParameter(BattleSide.Player);
		playerParam.SetInitHp(stageInfo.GetPlayerCastleHp(), stageInfo.GetPlayerCastleDef());
		var playerObj = this.Get<CastleManager>().GetCastle(BattleSide.Player);
		var playerCtrl = playerObj.GetComponent<CastleController>();
		playerCtrl.SetCastleParameter(playerParam);
		this.Get<CastleManager>().SetCastleController(BattleSide.Player, playerCtrl);

		if (isSight)
		{
			// 視界内の初期場所を調整
			var focusOffset = this.Get<CastleManager>().GetPlayerCastleCenterPosition() - playerCtrl.transform.position;
			focusOffset.y = 0.0f;
			this.SetSightObject(playerCtrl.transform, 6.5f, focusOffset); // 視界オブジェクト用
			playerCtrl.outLook = 6f;
			playerCtrl.SetSightVisible(true);
			this.AddSightObject(playerCtrl);
		}

		// Only the player castle is given a damage icon.
		this.Get<BattleDamageIconManager>().AddCastle(playerCtrl);
		
		// 敵側の生成
		var enemyCentralGrid = gridMap.ConvertToPoint(gridMap.EnemyCastleCenterGrid);
		float enemyX = gridMap.GetGridCenterPositionX(enemyCentralGrid.x);
		float enemyZ = gridMap.GetGridCenterPositionY(enemyCentralGrid.y);
		var enemyPos = new Vector3(enemyX, -1f, enemyZ);

		if (StaticGameVarbs.BattleInObjects != null) {
			enemyPos.x += StaticGameVarbs.BattleInObjects.Enemys.Castle.PosX;
			enemyPos.z += StaticGameVarbs.BattleInObjects.Enemys.Castle.PosY;
		}

		this.Get<CastleManager>().CreateFixedCastle(BattleSide.Enemys, enemyCentralGrid, enemyPos, stageInfo.GetEnemyCastleModelName(), enemyCastleLevel);
		
		var enemyParam = this.Get<CastleManager>().GetCastleParameter(BattleSide.Enemys);
		enemyParam.SetInitHp(stageInfo.GetEnemyCastleHp(), stageInfo.GetEnemyCastleDef());
		var enemyObj = this.Get<CastleManager>().GetCastle(BattleSide.Enemys);
		var enemyCtrl = enemyObj.GetComponent<CastleController>();
		enemyCtrl.SetCastleParameter(enemyParam);
		this.Get<CastleManager>().SetCastleController(BattleSide.Enemys, enemyCtrl);
	}

	/// <summary>
	/// Waits until the screen reports it is initialised, then sets up map colouring and the idle
	/// status icon once.
	/// </summary>
	protected void InitBattleProc()
	{
		if(m_NowScreen.IsFinishedInitialize && !isInitBattleProc)
		{
			isInitBattleProc = true;
			var stage = this.Get<StageManager>().GetStage();
			var mapFadeInfo = new MapFadeInfo();
			this.Get<BattleMapColor>().OnInitialize(stage, mapFadeInfo);

			m_NowScreen.SetActiveStatusIcon(false);
			m_NowScreen.ChangeCurrentActionIconSprite(ScreenBattle.ActionIconEnum.Idle);
		}
	}

	protected void MakeSingleCharacter()
	{
		StageMaker.Instance.MakeBattlePlayers(stageInfo, gridMap, StaticGameVarbs.BattleMode);
		StageMaker.Instance.MakeBattleEnemies(stageInfo, gridMap, StaticGameVarbs.BattleMode);
	}

	/// <summary>
	/// Completion callback for the player group. Icon textures are read from the bundles here,
	/// before the download callback releases them. Players are numbered from 1, and the closing ++
	/// moves to the enemy step.
	/// </summary>
	public void MakeSinglePlayerCharacter()
	{
		StageMaker.Instance.MakeBattlePlayers(stageInfo, gridMap, StaticGameVarbs.BattleMode);
		
		effectManager.AddPlayerCharacterEffects();
		if(iconTexCacheDict == null) {
			iconTexCacheDict = new Dictionary<string, Texture2D>();
		}
		if (StaticGameVarbs.CharaIconTexCache == null) {
			StaticGameVarbs.CharaIconTexCache = new Dictionary<string, Texture2D> ();
		}
		int playerNum = this.Get<PlayerManager>().GetPlayerNum();
		for(int index = 0; index < playerNum; ++index)
		{
			var param = this.Get<PlayerManager>().GetPlayerParameter(index + 1);
			var unitManager = this.Get<PlayerUnitManager>().GetIndividualUnitManager(index + 1);
			string textureId = unitManager.unitData.IconId;
			var bundle = ABManager.GetBundle(textureId);
			if(bundle != null)
			{
				iconTexCacheDict[textureId] = bundle.LoadAsset<Texture2D>(textureId);
			}
		}

		m_LoadProcess++;
	}
	
	/// <summary>
	/// Completion callback for the enemy group. Its ++ moves to InitSound.
	/// </summary>
	public void MakeSingleEnemysCharacter()
	{
		StageMaker.Instance.MakeBattleEnemies(stageInfo, gridMap, StaticGameVarbs.BattleMode);

		m_LoadProcess++;
	}

	/// <summary>
	/// Fills four player slots with the sorted valid sender ids. Three ids [7, 3, 9] sort to [3, 7,
	/// 9] and give slots [3, 3, 7, 9], and two ids give [a, a, b, b]. Any other count leaves the
	/// slots at 0. In PvP every slot gets this client's own id. The ids are stored only on the
	/// first run, not after a continue.
	/// </summary>
	protected void MakePlayerPhotonId()
	{
		int[] ids = new int[4];
		int[] validIds = m_PhotonManager.GetValidSenderIdList();
		
		List<int> sorter = new List<int>();
		for (int i = 0; i < validIds.Length; i++)
		{
			sorter.Add(validIds[i]);
		}
		sorter.Sort();
		
		switch(sorter.Count)
		{
		case 1:
			ids[0] = sorter[0];
			ids[1] = sorter[0];
			ids[2] = sorter[0];
			ids[3] = sorter[0];
			break;
		case 2:
			ids[0] = sorter[0];
			ids[1] = sorter[0];
			ids[2] = sorter[1];
			ids[3] = sorter[1];
			break;
		case 3:
			ids[0] = sorter[0];
			ids[1] = sorter[0];
			ids[2] = sorter[1];
			ids[3] = sorter[2];
			break;
		case 4:
			ids[0] = sorter[0];
			ids[1] = sorter[1];
			ids[2] = sorter[2];
			ids[3] = sorter[3];
			break;
		}

		if(StaticGameVarbs.BattleMode == BattleMode.PvP)
		{
			ids[0] = PhotonManager.Instance.GetID();
			ids[1] = PhotonManager.Instance.GetID();
			ids[2] = PhotonManager.Instance.GetID();
			ids[3] = PhotonManager.Instance.GetID();
		}

		if (!StaticGameVarbs.BattleContinue.IsContinued)
		{
			PhotonManager.Instance.SetPlayersPhotonId(ids);
		}
	}

	protected virtual void RegistCastlePosition()
	{
		this.Get<CastleManager>().SetPlayerCastleGridList(gridMap.ConvertToPointList(gridMap.PlayerCastleGridList));
		this.Get<CastleManager>().SetEnemyCastleGridList(gridMap.ConvertToPointList(gridMap.EnemyCastleGridList));
	}

	/// <summary>
	/// Bank names requested by InitBattleSound. ReleaseBattleSound walks the same list.
	/// </summary>
	private List<string> m_soundList = new List<string>();
	/// <summary>
	/// Requests the common battle bank plus one bank per distinct weapon type and character voice
	/// found across players and enemies. Attack and skill sound ids are used directly as bank
	/// names, and skill sounds already in the common bank are skipped. Empty names and duplicates
	/// are never requested.
	/// </summary>
	public void InitBattleSound()
	{
		if(IsInitBattleSound)
		{
			return;
		}
		// 戦闘共通サウンドバンクの追加.
		m_soundList.Add(SoundNames.Instance.GetButtleCommonSEBankName());

		var weaponList = new HashSet<WeaponType>();
		var voiceList = new HashSet<string>();
		var attackList = new HashSet<string>();
		var skillList = new HashSet<string>();
		var pandoraList = new HashSet<string>();
		
		var playerList = StaticGameVarbs.BattleInObjects.Player.Characters;
		for(int i = 0; i < playerList.Count; ++i)
		{
			var statusData = playerList[ i ];
			if(!weaponList.Contains(statusData.Weapon.WeaponType)) 
			{
				weaponList.Add(statusData.Weapon.WeaponType);
			}
			if(!voiceList.Contains(statusData.Chara.ModelId))
			{
				voiceList.Add(statusData.Chara.ModelId);
			}
			if(!attackList.Contains(statusData.Unit.AtkSoundId))
			{
				attackList.Add(statusData.Unit.AtkSoundId);
			}
			if(statusData.Skill != null)
			{
				if(!string.IsNullOrEmpty(statusData.Skill.AttackSeId) && !skillList.Contains(statusData.Skill.AttackSeId) && !SoundNames.Instance.IsInBattleCommonBank(statusData.Skill.AttackSeId))
				{
					skillList.Add(statusData.Skill.AttackSeId);
				}
				if(!string.IsNullOrEmpty(statusData.Skill.DamageSeId) && !skillList.Contains(statusData.Skill.DamageSeId) && !SoundNames.Instance.IsInBattleCommonBank(statusData.Skill.DamageSeId))
				{
					skillList.Add(statusData.Skill.DamageSeId);
				}
				if(!string.IsNullOrEmpty(statusData.Skill.WaitSeId) && !skillList.Contains(statusData.Skill.WaitSeId) && !SoundNames.Instance.IsInBattleCommonBank(statusData.Skill.WaitSeId))
				{
					skillList.Add(statusData.Skill.WaitSeId);
				}
			}
		}

		var enemyList = StaticGameVarbs.BattleInObjects.Enemys.Characters;
		for (int i = 0; i < enemyList.Count; ++i)
		{
			var statusData = enemyList[ i ];
			if(!weaponList.Contains(statusData.Weapon.WeaponType)) 
			{
				weaponList.Add(statusData.Weapon.WeaponType);
			}
 			if(!voiceList.Contains(statusData.Chara.ModelId))
			{
				voiceList.Add(statusData.Chara.ModelId);
			}
			if(!attackList.Contains(statusData.Unit.AtkSoundId))
			{
				attackList.Add(statusData.Unit.AtkSoundId);
			}
			if(statusData.Skill != null)
			{
				if(!string.IsNullOrEmpty(statusData.Skill.AttackSeId) && !skillList.Contains(statusData.Skill.AttackSeId) && !SoundNames.Instance.IsInBattleCommonBank(statusData.Skill.AttackSeId))
				{
					skillList.Add(statusData.Skill.AttackSeId);
				}
				if(!string.IsNullOrEmpty(statusData.Skill.DamageSeId) && !skillList.Contains(statusData.Skill.DamageSeId) && !SoundNames.Instance.IsInBattleCommonBank(statusData.Skill.DamageSeId))
				{
					skillList.Add(statusData.Skill.DamageSeId);
				}
				if(!string.IsNullOrEmpty(statusData.Skill.WaitSeId) && !skillList.Contains(statusData.Skill.WaitSeId) && !SoundNames.Instance.IsInBattleCommonBank(statusData.Skill.WaitSeId))
				{
					skillList.Add(statusData.Skill.WaitSeId);
				}
			}
		}

		if(StaticGameVarbs.BattleInObjects.Pandora != null)
		{
			var pandoraBoxList = StaticGameVarbs.BattleInObjects.Pandora.PandoraBoxes;
			for (int i = 0; i < pandoraBoxList.Count; ++i)
			{
				var statusData = pandoraBoxList[ i ];
				if(!pandoraList.Contains(statusData.SoundId) && !SoundNames.Instance.IsInBattleCommonBank(statusData.SoundId)) 
				{
					pandoraList.Add(statusData.SoundId);
				}
			}
		}

		// 武器.
		foreach(var weaponType in weaponList)
		{
			var key = SoundNames.Instance.GetWeaponSEBankName(weaponType);
			if(!string.IsNullOrEmpty(key) && !m_soundList.Contains(key))
				m_soundList.Add(key);
		}
		// ボイス.
		foreach(var voiceId in voiceList)
		{
			var key = SoundNames.Instance.GetBattleVoiceBankName(voiceId);
			if(!string.IsNullOrEmpty(key) && !m_soundList.Contains(key))
				m_soundList.Add(key);
		}
		// 攻撃.
		foreach(var attackId in attackList)
		{
			if(!string.IsNullOrEmpty(attackId) && !m_soundList.Contains(attackId))
				m_soundList.Add(attackId);
		}
		// スキル.
		foreach(var skillId in skillList)
		{
			if(!string.IsNullOrEmpty(skillId) && !m_soundList.Contains(skillId))
				m_soundList.Add(skillId);
		}

		for(int i = 0; i < m_soundList.Count; ++i)
		{
			Sound.DownloadBank(m_soundList[ i ]);
		}
		
		m_battleSound = true;
		m_BGMIntroFlag = false;
		m_BGMStartFlag = false;
	}
	
	/// <summary>
	/// Releases every bank recorded in m_soundList. Called from OnTerminate.
	/// </summary>
	public void ReleaseBattleSound()
	{
		for(int i = 0; i < m_soundList.Count; ++i)
		{
			Sound.ReleaseBank(m_soundList[ i ]);
		}
	}

	/// <summary>
	/// Runs once per InitBattleSound cycle. It sets the starting RTPC values, then either plays the
	/// quest BGM directly or, if some BGM is already playing, stops it first and plays the quest
	/// BGM in the stop callback.
	/// </summary>
	public void PlayBattleBgm()
	{
		if(m_BGMStartFlag)
		{
			return;
		}

		Sound.SetRTPCParameter(SoundInfo.RtpcParameterType.PlayerCost, 0f);
		Sound.SetRTPCParameter(SoundInfo.RtpcParameterType.EnemyDistance, 10f);
		Sound.SetRTPCParameter(SoundInfo.RtpcParameterType.PlayerHP, 100f);

		m_BGMStartFlag = true;
		if(StaticGameVarbs.BattleInObjects != null && Sound.IsPlayingBgm())
		{
			Sound.StopBgm(StaticGameVarbs.BattleInObjects.Quest.BgmId, null, () => 
			{
				Sound.PlayBgm(StaticGameVarbs.BattleInObjects.Quest.BgmId);
			});
		}
		else if(StaticGameVarbs.BattleInObjects != null)
		{
			Sound.SimplePlayBgm(StaticGameVarbs.BattleInObjects.Quest.BgmId);
		}
	}

	/// <summary>
	/// Player controllers play give-up, and enemy controllers play win and are marked
	/// IsPlayerGiveUp. Controllers already running give-up or in an opening skill are skipped. The
	/// active units of each chosen controller also play give-up.
	/// </summary>
	public void PlayGiveUpAnimation()
	{
		var idPlayerControllerDict = this.Get<PlayerManager>().GetPlayerControllerDictionary();
		foreach(var playerController in idPlayerControllerDict)
		{
			if(!playerController.Value.IsPlayGiveUpAnimationRun() && !BaseStatus.IsOpeningSkill(playerController.Value.GetStatus()))
			{
				playerController.Value.PlayGiveUpAnimation();
				var unitManager = playerController.Value.GetIndividualUnitManager();
				var activeIdxList = unitManager.GetActiveIndexList();
				foreach(var idx in activeIdxList)
				{
					var unitCtrl = unitManager.GetUnitController(idx);
					unitCtrl.PlayGiveUpAnimation();
				}
			}
		}
		
		var idEnemyControllerDict = this.Get<EnemyManager>().GetEnemyControllerDictionary();
		foreach(var enemyController in idEnemyControllerDict)
		{
			if(!enemyController.Value.IsPlayGiveUpAnimationRun() && !BaseStatus.IsOpeningSkill(enemyController.Value.GetStatus()))
			{
				enemyController.Value.PlayWinAnimation();
				enemyController.Value.IsPlayerGiveUp = true;
				var unitManager = enemyController.Value.GetIndividualUnitManager();
				var activeIdxList = unitManager.GetActiveIndexList();
				foreach(var idx in activeIdxList)
				{
					var unitCtrl = unitManager.GetUnitController(idx);
					unitCtrl.PlayGiveUpAnimation();
				}
			}
		}
	}
	
	/// <summary>
	/// Each manager is null-checked first, so this can run on a partly built scene. Players and
	/// enemies are numbered from 1.
	/// </summary>
	protected void DestroyBattleObjects()
	{
		if (this.Get<CastleManager>() != null)
		{
			this.Get<CastleManager>().RemoveCastleAll();
		}
		
		if (this.Get<PlayerManager>() != null)
		{
			int playerNum = this.Get<PlayerManager>().GetPlayerNum();
			for (int index = 0; index < playerNum; ++index)
			{
				var target = this.Get<PlayerManager>().GetPlayer(index + 1);
				if(target != null)
				{
					UnityEngine.Object.Destroy(target);
				}
				this.Get<PlayerManager>().RemovePlayer(index + 1);
			}
		}

		if (this.Get<EnemyManager>() != null)
		{
			int enemyNum = this.Get<EnemyManager>().GetEnemyNum();
			for (int index = 0; index < enemyNum; ++index)
			{
				var target = this.Get<EnemyManager>().GetEnemy(index + 1);
				if(target != null)
				{
					UnityEngine.Object.Destroy(target);
				}
				this.Get<EnemyManager>().RemoveEnemy(index + 1);
			}
		}

		RemoveAllHeartMachines();
		
		if(Toolbox.Get<ModelCreator>() != null)
		{
			Toolbox.Get<ModelCreator>().ClearCacheHeartMachines();
			Toolbox.Get<ModelCreator>().ClearCacheHeart();
		}
		Toolbox.Get<ModelCreator>().ClearCacheItembox();
	}
	
	public void RemoveAllHeartMachines()
	{
		if(this.Get<PlayerHeartMachineManager>() == null || this.Get<EnemysHeartMachineManager>() == null)
		{
			return;
		}
		this.Get<PlayerHeartMachineManager>().RemoveAllHeartMachines();
		this.Get<EnemysHeartMachineManager>().RemoveAllHeartMachines();
	}

	public void WinRequest()
	{
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.BattleWinResult, string.Empty);
	}
	
	/// <summary>
	/// On failure the next-phase button is enabled again so the request can be retried.
	/// </summary>
	public void WinResponsed(bool fSuccess = true)
	{
		if(fSuccess)
		{
			SetGameState(GameStatus.BattleWinAfter);
		}
		else
		{
			m_NowScreen.NextPhaseButtonEnabled(true);
		}
	}

	protected void SetBattleJudgeWin()
	{
		SetBattleJudgeScene(BattleJudge.Win);
	}

	protected void SetBattleJudgeLose()
	{
		SetBattleJudgeScene(BattleJudge.Lose);
	}

	/// <summary>
	/// Stops the quest BGM and, once it has stopped, routes to the win scene.
	/// </summary>
	protected void FinishStopWinJingle()
	{
		Sound.StopBgm(StaticGameVarbs.BattleInObjects.Quest.BgmId, null, SetBattleJudgeWin);
	}

	public void ShowLoseSelect()
	{
		m_NowScreen.SetAllInputRectActive(true);

		
		m_NowScreen.ShowContinueWindow();
	}

	/// <summary>
	/// On success the screen fades out, the BGM stops, and then the lose routing runs. On failure,
	/// single play or the host sees the continue window again. A co-op guest is disconnected and
	/// shown an error, and its OK button posts the battle loss.
	/// </summary>
	public void LoseResponsed(bool isSuccess)
	{
		if(isSuccess)
		{
			ScreenMaskFade.Run(FadeType.ResultLose, Color.black, 1.5f, 1.5f, 1.0f, 0.3f, true, () => 
			{
				Sound.StopBgm(StaticGameVarbs.BattleInObjects.Quest.BgmId, null, SetBattleJudgeLose);
			});
		}
		else
		{
			if (StaticGameVarbs.NowPlayType == PlayType.Single || StaticGameVarbs.IsMultiPlayerHost) {
				m_NowScreen.ShowContinueWindow();
			} else if (StaticGameVarbs.IsMultiCoopGest()) {
				// 通信成功待ちで敗北しても切断にする．
				PhotonManager.Instance.Disconnect();
				var errorMessage = SystemText.GetText("txt_error_02");
				var message = SystemText.GetText("txt_server_0017");
				var buttonMessages = new string[] { SystemText.GetText("txt_sys_0001") };
				Toolbox.Get<MessageBoxManager>().SetActive(errorMessage, message, buttonMessages, null, null, () =>
				{
					Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.BattleLose, string.Empty);
					ScreenManager.SetEventReceiver(false);                            
				});                        
			}
		}
	}

	/// <summary>
	/// On success, after the fade, the continue data (clear time, enemy castle HP and the
	/// IsContinued flag) is saved and the battle scene is loaded again. A multi host first sends
	/// the drop pickups as "key-value" pairs joined by commas, for example {3:101, 5:202} gives
	/// "3-101,5-202". A multi guest does nothing here.
	/// </summary>
	public void ContinueResponsed(bool isSuccess)
	{
		if(isSuccess)
		{
			ScreenMaskFade.Run(FadeType.ResultLose, Color.black, 0.0f, 0.3f, 1.0f, 0.3f, true, () => 
			{
				CastleParameter cs = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetCastleParameter(BattleSide.Enemys);
				StaticGameVarbs.BattleContinue.ClearTimeSec = StaticGameVarbs.BattleScore.ClearTimeSec;
				StaticGameVarbs.BattleContinue.EnemyCastleHp = cs.GetCurrentHp();
				StaticGameVarbs.BattleContinue.IsContinued = true;
				BattlePauseManager pauseMgr = Toolbox.Get<SceneManager>().CurrentScene.Get<BattlePauseManager>();
				if (StaticGameVarbs.IsMultiPlay) { // マルチプレイは全員で再スタートする場合のみ
					if(StaticGameVarbs.IsMultiPlayerHost)
					{
						if (pauseMgr.IsPaused) { // 念のため
							pauseMgr.PauseBattle ();
						}
						string dropPickupIdString = string.Empty;
						if (StaticGameVarbs.BattleContinue.DropPickupIds.Count > 0) {
							foreach (KeyValuePair<int, int> pair in StaticGameVarbs.BattleContinue.DropPickupIds) {
								dropPickupIdString += pair.Key + "-" + pair.Value + ",";
							}
							dropPickupIdString = dropPickupIdString.Substring(0, dropPickupIdString.Length - 1);
						}
						PhotonManager.Instance.SendContinueEventToOthers(PhotonManager.Instance.GetID(), dropPickupIdString, StaticGameVarbs.BattleContinue.EnemyCastleHp);
						SceneMultiBattle multiBattle = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
						multiBattle.InitBattleObjectsForContinue();
						Toolbox.Get<SoundManager>().StopBgmEvent(()=>
						{
							Toolbox.Get<SceneManager>().SetScene("SceneMultiBattle");
						});
					}
				} else {
					if (pauseMgr.IsPaused) { // 念のため
						pauseMgr.PauseBattle ();
					}
					SceneSingleBattle singleBattle = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
					singleBattle.InitBattleObjectsForContinue();
					Toolbox.Get<SoundManager>().StopBgmEvent(()=>
					{
						Toolbox.Get<SceneManager>().SetScene("SceneSingleBattle");
					});
				}
			});
		}
		else
		{
			// On failure a running fade is resumed, and single play or the host sees the continue
			// window again.
			if (ScreenMaskFade.IsFading()) {
				ScreenMaskFade.FadeResume (FadeType.NoneSelected, null);
			}
			if (StaticGameVarbs.NowPlayType == PlayType.Single || StaticGameVarbs.IsMultiPlayerHost)
			{
				m_NowScreen.ShowContinueWindow();
			}
		}
	}

	/// <summary>
	/// Clears the battle objects, then routes. A win goes to SceneChange. A loss in the tutorial
	/// goes to SceneChange. Any other loss restores the stage selection from the lose info, except
	/// for event stages and co-op guests, then goes to chance time if it is set, else posts a home
	/// or stage-list request depending on the login bonus check. PvP goes to chance time or home.
	/// </summary>
	protected void SetBattleJudgeScene(BattleJudge judge)
	{
		ClearBattleObjects();

		if(IsBattleAfterBackHome)
		{
			// 背景に出現したバトル
			StaticGameVarbs.StageAfterOrder = 0;
			StaticGameVarbs.QuestListAfterOrder = null;
			this.SceneManager.SetScene("SceneHome");
			IsBattleAfterBackHome = false;
			return;
		}

		if(judge == BattleJudge.Win)
		{
			SceneChange(BattleJudge.Win);
		}
		else
		{
			if(Tutorial.isFromMenu || Tutorial.isViewer)
			{
				SceneChange(BattleJudge.Lose);
			}
			else
			{
				switch (StaticGameVarbs.BattleMode)
				{
				case BattleMode.Single:
				case BattleMode.Multi:
				default:
					if(StaticGameVarbs.SelectStageData == null)
					{
						StaticGameVarbs.SelectStageData = new StageQuestData();
					}

					if(StaticGameVarbs.IsMultiCoopGest())
					{
						// ゲストの場合は切断済みになり得るのでクエス情報を見ない
						StaticGameVarbs.ResultsInfo.LoseInfo = null;
					}
					else
					{
						if(StaticGameVarbs.SelectStageData.fEvent == false)
						{
							// 戦闘開始時に選択した情報を保持しておく必要がある
							StaticGameVarbs.SelectStageData.Age = StaticGameVarbs.ResultsInfo.LoseInfo.Age;
							StaticGameVarbs.SelectStageData.StageId = StaticGameVarbs.ResultsInfo.LoseInfo.StageId;
							StaticGameVarbs.SelectStageData.Difficulty = StaticGameVarbs.ResultsInfo.LoseInfo.Difficulty;

							StaticGameVarbs.NowPlayType = StaticGameVarbs.ResultsInfo.LoseInfo.PlayType;
						}
					}
	
					if(StaticGameVarbs.ChanceTime != null)
					{
						Toolbox.Get<SceneManager>().SetScene("SceneChanceTime");
					}
					else
					{
						// マルチ・ログインボーナスのために、マルチ・敗北でもHomeにいくようにする.
						if(StaticGameVarbs.CheckLoginBonusDate()) {
							Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
						}
						else {
							Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.StageListWithUD, string.Empty);
						}
					}
					break;
				case BattleMode.PvP:
					if(StaticGameVarbs.ChanceTime != null)
					{
						Toolbox.Get<SceneManager>().SetScene("SceneChanceTime");
					}
					else
					{
						Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
					}
					break;
				}
			}
		}
	}

	public void InitBattleObjectsForContinue() {
		ClearBattleObjects();
	}

	/// <summary>
	/// Tear-down order: damage icons, the pinch handler, battle objects, the screen, and the front
	/// GUI anchor. Unhooking the pinch handler stops gestures from reaching this scene's camera
	/// manager after tear-down.
	/// </summary>
	protected void ClearBattleObjects()
	{
		Console.LogWarning("ClearBattleObjects() start", true);

		var damageIconManager = this.Get<BattleDamageIconManager>();
		if (damageIconManager != null)
		{
			damageIconManager.ClearManager();
		}
		
		var cameraManager = this.Get<CameraManager>();
		if(cameraManager != null)
		{
			IT_Gesture.onPinchE -= cameraManager.CameraViewControl;
		}

		DestroyBattleObjects();

		Toolbox.Get<GarbezaScreenManager>().ClearScreen();

		var alwaysFrontRoot = ScreenManager.GetGameObject("AnchorBattleFront");
		if(alwaysFrontRoot != null)
		{
			ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.FrontGUI, alwaysFrontRoot);
		}
	}

	protected void MakePandoraBox()
	{
		this.Get<PandoraBoxManager>().MakePandoraBox();
	}

	/// <summary>
	/// 戦闘終了後のシーン変更.
	/// </summary>
	/// <param name="judge">判定.</param>
	/// <param name="fSuccess">true = 戦闘終了後の処理に成功.</param>
	public virtual void SceneChange(BattleJudge judge, bool fSuccess = true)
	{
		if(fSuccess)
		{
			if(judge == BattleJudge.Win)
			{
				switch (StaticGameVarbs.BattleMode)
				{
				case BattleMode.Single:
				case BattleMode.Multi:
				default:
					Toolbox.Get<SceneManager>().SetScene("SceneResult");
					break;
				case BattleMode.PvP:
					Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
					break;
				}
			}
			else
			{
				switch (StaticGameVarbs.BattleMode) {
					case BattleMode.Single:
					case BattleMode.Multi:
					default:
						if (StaticGameVarbs.IsMultiPlay && !StaticGameVarbs.IsMultiPlayerHost) {
							Toolbox.Get<ServerConnectManager>().PostRequest (ReqID.UpdateHome, string.Empty);
						} else {
							Toolbox.Get<SceneManager>().SetScene("SceneSelectStage");
						}
						break;
					case BattleMode.PvP:
						Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
						break;
				}
			}
		}
		else
		{
			// マルチプレイは基本戻る際も切断を前提とする.
			if(judge == BattleJudge.Lose)
			{
				LoadIndicator.SetRun(false, LoadIndicatorManager.Type.Loading);

				string errTitle = SystemText.GetText("txt_error_02");
				System.Action[] actions = new System.Action[1]{new Action(()=>
				{
					Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
				})};
				switch (StaticGameVarbs.BattleMode)
				{
				case BattleMode.Single:
				case BattleMode.Multi:
				default:
					if(StaticGameVarbs.IsMultiPlay && !StaticGameVarbs.IsMultiPlayerHost)
					{
						actions = new System.Action[1]{new Action(()=>
						{
							Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
						})};
						string errorMessage = string.Format(SystemText.GetText("txt_server_0008"));
						Toolbox.Get<MessageBoxManager>().SetActive(errTitle, errorMessage, 22, null, actions, true, null, MessageBoxManager.MsBtnActionType.Always);
					}
					else
					{
						actions = new System.Action[1]{new Action(()=>
						{
							Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.StageListWithUD, string.Empty);
						})};
						string errorMessage = string.Format(SystemText.GetText("txt_server_0008"));
						Toolbox.Get<MessageBoxManager>().SetActive(errTitle, errorMessage, 22, null, actions, true, null, MessageBoxManager.MsBtnActionType.Always);
					}
					break;
				case BattleMode.PvP:
					actions = new System.Action[1]{new Action(()=>
					{
						Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
					})};
					string errorMessage2 = string.Format(SystemText.GetText("txt_server_0008"));
					Toolbox.Get<MessageBoxManager>().SetActive(errTitle, errorMessage2, 22, null, actions, true, null, MessageBoxManager.MsBtnActionType.Always);
					break;
				}
			}
		}
	}

	/// <summary>
	/// On a continue, outside PvP, the enemy castle is set back to its saved HP with silent damage
	/// equal to max minus saved. Max 5000 with 1200 saved gives 3800. A saved 0 gives 4999, so the
	/// castle keeps 1 HP. Drops already picked up are recorded again, cleared from their enemies
	/// and recreated as item boxes. The finish flag is set after one second.
	/// </summary>
	public IEnumerator InitProcForContinue() {
		if (StaticGameVarbs.NowPlayType != PlayType.MultiPvp) {
			CastleParameter cPrm = this.Get<CastleManager>().GetCastleParameter(BattleSide.Enemys);
			CastleController cCon = this.Get<CastleManager>().GetCastleController(BattleSide.Enemys);
			int damage = cPrm.GetMaxHp() - StaticGameVarbs.BattleContinue.EnemyCastleHp;
			if (damage == cPrm.GetMaxHp()) {
				damage--;
			}
			if (damage > 0) {
				cCon.SilentDamage(damage);
			}
			// ドロップの取得が記録保存される
			foreach (KeyValuePair<int, int> pair in StaticGameVarbs.BattleContinue.DropPickupIds) {
				int enemyNo = pair.Key;
				int dropID = pair.Value;
				StaticGameVarbs.BattleScore.DropPickupIds.Add(dropID);
				this.Get<EnemyManager>().GetCharacterParameter(enemyNo).SetDropId(0);
				int charaID = this.Get<EnemyManager>().GetCharacterParameter(enemyNo).GetUid();
				this.Get<ItemBoxManager>().CreateItemBoxObject(this.transform.position, charaID, dropID, 1);
			}
		}
		yield return new WaitForSeconds(1.0f);
		m_IsFinishInitForContinue = true;
	}

	public SightController SetSightObject(Transform a_object, float a_outlook)
	{
		return SetSightObject(a_object, a_outlook, Vector3.zero);
	}

	/// <summary>
	/// Returns null without creating anything when sight is off for this battle.
	/// </summary>
	public SightController SetSightObject(Transform a_object, float a_outlook, Vector3 a_offset)
	{
		if(isSight == false)
		{
			return null;
		}
		return this.Get<SightManager>().CreateSight(a_object.name, a_outlook, a_object, a_offset);
	}

	public void AddSightObject(BaseController a_controller)
	{
		if(isSight == false)
		{
			return;
		}
		this.Get<SightManager>().AddSightObject(a_controller);
	}

	/// <summary>
	/// 対象がview上に存在するかを返す.
	/// </summary>
	public bool IsInSight(Point a_point)
	{
		if(isSight == false)
		{
			return true;
		}
		if(this.Get<SightManager>() == null)
		{
			return true;
		}
		return this.Get<SightManager>().IsInSight(a_point);
	}
	
	/// <summary>
	/// Maps player order to icon slots: two players use slots 1 and 4, three use 1, 2 and 4, and
	/// one or four players use their own numbers. For three players, index 2 gives 2 + 2 = 4.
	/// </summary>
	protected void MakeBattleDamageIcon()
	{
		int playerNum = this.Get<PlayerManager>().GetPlayerNum();
		for(int index = 0; index < playerNum; ++index)
		{	
			var itemParam = this.Get<PlayerManager>().GetPlayerParameter(index + 1);
			int position = index + 1;
			if(playerNum == 2 && index == 1)
			{
				position =  index + 3;
			}
			else if(playerNum == 3 && index == 2)
			{
				position = index + 2;
			}
			this.Get<BattleDamageIconManager>().AddCharacter(this.Get<PlayerManager>().GetPlayerController(index + 1), itemParam.GetIconTextureId(), index + 1, position);
		}
	}

	/// <summary>
	/// Shakes the camera with the default settings, whatever effect name comes in.
	/// </summary>
	public void EffectFinish(string e)
	{
		ShakeBattleCamera();
	}

	public void ShakeBattleCamera(ShakeGameObject.ShakeType shakeType = ShakeGameObject.ShakeType.All, float intensity = 0.5f, float attenuation = 0.1f, bool isAutoDelete = false)
	{
		this.Get<CameraManager>().Shake(shakeType, intensity, attenuation, isAutoDelete);
	}

	public void SetBaloonMessage(int a_senderIndex, string a_text)
	{
		m_NowScreen.SetBaloonMessage(a_senderIndex, a_text);
	}

	/// <summary>
	/// Freezes input and camera zoom and sets FinishBattle, the status that SetBattleWin and
	/// SetBattleLose still accept, then puts both sides into their end state.
	/// </summary>
	public void SetFinishBattleState()
	{
		var screen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
		screen.SetAllInputRectActive(false);
		screen.HideGiveUpWindow (HideGiveUpWindowFinish);
		this.Get<CameraManager>().SetActivePinchEvent(false);
		this.Get<CameraManager>().SetActiveOrthographicSize(false);
		SetGameState(GameStatus.FinishBattle);
		SetExitButtonEnable(false);
		this.Get<BattleDamageIconManager>().SetHideSceneState(true);
		this.Get<PlayerManager>().SetGameEndState();
		this.Get<EnemyManager>().SetGameEndState();
	}

	/// <summary>
	/// Called once the give-up window has hidden. It turns the screen's event receiver off if it is
	/// still on.
	/// </summary>
	void HideGiveUpWindowFinish () {
		if (Toolbox.Get<GarbezaScreenManager> ().IsEnableEventReciver) {
			Toolbox.Get<GarbezaScreenManager> ().SetEventReceiver (false);
		}
	}
}
