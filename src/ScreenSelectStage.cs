/*
 * Runs the stage and quest selection screen. OnCreate queues setup steps on a TaskPlayer: find the
 * UI under two anchors, wire button callbacks, load event banner images and wait for the map to
 * initialize. Each frame, OnUpdate runs any deferred panel-open action one frame late. It then
 * checks, on first show and after story or unlock flags are set, whether battle results or a read
 * story unlocked quests or stages. Normal quests flow through ShowUpdateQuestList, and event
 * quests through ShowUpdateEventAll and ShowUpdateQuestEventList. Tapping a quest writes the
 * choice into StaticGameVarbs.SelectStageData and opens a popup, the stamina window or a story.
 * Clicks turn input off with SetEventReceiver(false), and the callbacks that end each animation or
 * popup turn it back on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScreenSelectStage : GarbezaScreenBase
{
	/// <summary>
	/// Set in OnCreate with an "as" cast, so it is null if the current scene is not a
	/// SceneSelectStage. Button callbacks reach PopSceneButton, UpdateQuestList and UpdateEventList
	/// through it.
	/// </summary>
	private SceneSelectStage currentScene;

	/// <summary>
	/// Set by QuestMenuBtnCallback when the tapped quest is an event battle or event story.
	/// SetSelectStageData copies it into SelectStageData.fEvent.
	/// </summary>
	private bool m_EventFlag;
	/// <summary>
	/// Scratch result of the latest null check. It is reused across init steps.
	/// </summary>
	private bool m_IsObj;

	/// <summary>
	/// True until the first UpdateQuestUnlockCheck pass after the fade. That pass handles links and
	/// battle results once.
	/// </summary>
	private bool m_InFirstShow = true;
	/// <summary>
	/// A position in StageMaster.GetStageList(m_SelectAge), not a stage id.
	/// StageMaster.GetStageIndex converts between the two.
	/// </summary>
	private int m_SelectStageIndex;
	/// <summary>
	/// Index into the quest list last passed to QuestMenuBtnCallback. The time-warp Yes button
	/// reads m_QuestList[m_NowDifficulty][m_QuestIndex] with it.
	/// </summary>
	private int m_QuestIndex;
	/// <summary>
	/// Index into EventInfo.GetList(). GetEventIndex returns -1 when the id is not found, and most
	/// callers then fall back to 0, the first event.
	/// </summary>
	private int m_SelectEventIndex;
	/// <summary>
	/// -1 means no stage unlock is pending. StoryAlreadyReadAfter copies sqData.StageId into it.
	/// UpdateQuestUnlockCheck treats 0 and positive values differently, and SetUnlockStages resets
	/// it to -1.
	/// </summary>
	private int m_NextUnlockStageId = -1;
	/// <summary>
	/// Cleared to 0 when the normal quest list is shown. Set to the Id of the event whose quests
	/// are displayed.
	/// </summary>
	private int m_SelectEventId;

	/// <summary>
	/// Polled by WaitingLoadBanner. Set directly when there are no banners, or by
	/// LoadBannerListFinish.
	/// </summary>
	private bool m_IsBannerLoadFinish;
	/// <summary>
	/// Copied from ClearInfo.IsPvPUnlock after a cleared battle. UnlockPvpCheck shows its message
	/// once and then clears it.
	/// </summary>
	private bool m_IsPvPUnlockShow;

	/// <summary>
	/// Replaced in CreateInitProc by the saved age. SwitchAgeEventSettings treats Future as no age
	/// chosen.
	/// </summary>
	private AgeType m_SelectAge = AgeType.Future;
	/// <summary>
	/// Keeps AgeType.Length until a history button or the last-age unlock assigns a real age.
	/// </summary>
	private AgeType m_NextAge = AgeType.Length;
	private QuestDifficulty m_NowDifficulty;
	private QuestDifficulty m_EventNowDifficulty;

	/// <summary>
	/// m_go and m_goFront are the two anchors that every child lookup starts from. m_obj holds
	/// whatever child was found last.
	/// </summary>
	private GameObject m_go;
	private GameObject m_goFront;
	private GameObject m_obj;
	private TaskPlayer m_taskPlayer;						// 各イニシャライズ用
	private WWWImageLoader m_ImgLoader;

	/// <summary>
	/// Quests of the current stage grouped by difficulty. ShowUpdateQuestList replaces it from
	/// QuestListMaster.
	/// </summary>
	private Dictionary<QuestDifficulty, List<QuestData>> m_QuestList = new Dictionary<QuestDifficulty, List<QuestData>>();
	/// <summary>
	/// Quests of the selected event grouped by difficulty, taken from eventData.Quest.
	/// </summary>
	private Dictionary<QuestDifficulty, List<QuestData>> m_EventQuestList = new Dictionary<QuestDifficulty, List<QuestData>>();

	// 解放などで読み込みが不確定な場合に使用
	private Action UpdateQuestState;
	/// <summary>
	/// Makes OnUpdate delay UpdateQuestState by one frame. The first frame sets this flag, and the
	/// next frame runs the action and clears both.
	/// </summary>
	private bool m_onewait;

	public bool IsTaskPlayer
	{
		get
		{
			// True only while m_taskPlayer is null. OnInitialize returns this value to report that
			// setup is done.
			return m_taskPlayer == null;
		}
	}

	// システムテキスト取得
	public GarbezaSystemText sysText
	{
		get
		{
			return Toolbox.Get<GarbezaSystemText>();
		}
	}
	public Map2DAnimation MapAnim
	{
		get
		{
			// Null until QuestEventListSettings has attached MapAllUI.
			if(m_MapAllUI != null){
				return m_MapAllUI.MapAnim;
			}
			
			return null;
		}
	}

	/// <summary>
	/// These three flags ask UpdateQuestUnlockCheck to act on a later frame. Each one is cleared
	/// when handled, and they are checked in declaration order.
	/// </summary>
	public bool ReadStoryShowQuest { get; set; }
	public bool ReadStoryShowStage { get; set; }
	public bool ReadStoryShowUpdateUnlock { get; set; }

	private SoundManager SoundMgr { get { return Toolbox.Get<SoundManager>(); } }

	// ステージ・クエスト選択ポップアップ
	private UnlockMessageBoxUI m_UnlockMessageBoxUI;
	/// <summary>
	/// Popup that asks solo or multiplayer before a battle starts. It is opened from
	/// QuestMenuBtnCallback or the time-warp Yes button.
	/// </summary>
	private SoloMultiMessegeBoxUI m_SoroMultiMessegeBoxUI;
	private TimeWrapMassegeBoxUI m_TimeWrapMassegeBoxUI;
	/// <summary>
	/// Home menu button on the front anchor, attached in CreateInitProc.
	/// </summary>
	public CommonHomeUI m_CommonHome;
	private HistoryAllUI m_HistoryAllUI;
	private QuestAllUI m_QuestAllUI;
	private EventQuestAllUI m_EventQuestAllUI;
	private EventListAllUI m_EventListAllUI;
	private MapAllUI m_MapAllUI;
	/// <summary>
	/// Campaign data for normal stages comes from StageMaster.CpData, and for the open event from
	/// eventData.CpData. Both feed the difficulty and age badges.
	/// </summary>
	private QuestCampaignData m_QuestCampaignData;
	private QuestCampaignData m_EventQuestCampaignData;

	/// <summary>
	/// 生成時に呼び出される初期化処理
	/// </summary>
	protected override void OnCreate()
	{
		// Cached once here. Some popup callbacks fetch the scene again instead of using this
		// field.
		currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectStage;
		// 各初期化
		m_taskPlayer = Utility.SetComponent<TaskPlayer>(gameObject);
		// Order matters. CreateInitProc finds the anchors and the event index that the later tasks
		// read, and MapInitWaiting needs the MapAllUI that QuestEventListSettings attaches.
		m_taskPlayer.AddTask(CreateInitProc);

		m_taskPlayer.AddTask(LoadBannerImage);
		// Returns false until the banner load started by LoadBannerImage has finished.
		m_taskPlayer.AddTask(WaitingLoadBanner);

		m_taskPlayer.AddTask(PopUpInit);

		m_taskPlayer.AddTask(SwitchAgeEventSettings);
		m_taskPlayer.AddTask(QuestEventListSettings);
		m_taskPlayer.AddTask(MapInitWaiting);

		// Last task, which returns true at once.
		m_taskPlayer.AddTask(() => {
			return true;
		});

		m_taskPlayer.PlayTask(true);
	}

	/// <summary>
	/// テクスチャ読み込みが必要ならしてから初期化完了になるまで毎フレーム呼ばれる
	/// </summary>
	/// <returns><c>true</c>, if initialize was done, <c>false</c> otherwise.</returns>
	protected override bool OnInitialize()
	{
		return IsTaskPlayer;
	}
	/// <summary>
	/// 開始時に呼び出される初期化処理
	/// </summary>
	protected override bool OnStart()
	{
		// シーン遷移時、画面を暗いフェードに設定し明るい画面に復帰させる
		ScreenMaskFade.FadeResume(FadeType.NoneSelected);

		return true;
	}

	/// <summary>
	/// 毎フレーム呼び出される
	/// </summary>
	protected override void OnUpdate()
	{
		// Nothing is processed until the screen has a manager.
		if (ScreenManager == null)
		{
			return;
		}

		// A panel open deferred by ShowUpdateQuestList or ShowUpdateEventAll runs here on a later
		// frame.
		if (UpdateQuestState != null)
		{
			if (m_onewait)
			{
				UpdateQuestState();
				UpdateQuestState = null;
				m_onewait = false;
			}
			else
			{
				m_onewait = true;
			}
		}

		// Runs every frame, but it returns at once during fades and when no first-show or story
		// flag is set.
		UpdateQuestUnlockCheck();
	}

	/// <summary>
	/// 停止時に呼び出される終了処理
	/// </summary>
	protected override bool OnStop()
	{
		return true;
	}

	/// <summary>
	/// 消滅時に呼び出される終了処理
	/// </summary>
	protected override bool OnTerminate()
	{
		// Releases the map textures. This assumes QuestEventListSettings found MapAll.
		m_MapAllUI.MapAnim.ReleaseTexDict();

		return true;
	}

	/// <summary>
	/// 最初の初期化
	/// </summary>
	/// <returns>初期化完了</returns>
	private bool CreateInitProc()
	{
		m_InFirstShow = true;
		// Restores the last selection. The saved stage id becomes an index within the saved age.
		m_SelectAge = StaticGameVarbs.SelectStageData.Age;
		m_SelectStageIndex = StageMaster.GetStageIndex(m_SelectAge, StaticGameVarbs.SelectStageData.StageId);
		m_NowDifficulty = StaticGameVarbs.SelectStageData.Difficulty;
		m_EventNowDifficulty = StaticGameVarbs.SelectStageData.EventDifficulty;
		m_SelectEventId = StaticGameVarbs.SelectStageData.EventId;

		// リンクタイプがイベントだったら選択されたイベントを表示
		if (LinkCommander.IsEventLink)
		{
			// An event link overrides the event to show. This index also picks the banners that
			// LoadBannerImage loads.
			m_SelectEventIndex = EventInfo.GetEventIndex(LinkCommander.LinkEventId);
		}

		m_go = ScreenManager.GetGameObject("AnchorSelectStage");
		m_goFront = ScreenManager.GetGameObject("AnchorSelectStageFront");

		GarbezaUIButton backButton = null;

		// 戻るボタン
		if (Utility.FindChildNullCheck(m_go.transform, GameConst.FILE_DEF_PATH + "/BackButtonAll/Home", out m_obj))
		{
			// If the back button lacks its component, the task returns false and reports no
			// completion.
			m_IsObj = Utility.ComponentNullCheck(m_obj, out backButton);
			if (!m_IsObj) 
			{
				return false;
			}

			// A click blocks input. The finish callback leaves the scene through
			// currentScene.PopSceneButton.
			backButton.ClickCallback = (GarbezaUIButton button) =>
			{
				ScreenManager.SetEventReceiver(false);
			};
			backButton.FinishCallback = (GarbezaUIButton button) =>
			{
				currentScene.PopSceneButton();
			};
		}

		// 前面のHome
		if (Utility.FindChildNullCheck(m_goFront.transform, GameConst.FILE_DEF_PATH + "/ScreenTitleAll/GlobalMenuButtonAll", out m_obj))
		{
			m_CommonHome = Utility.SetComponent<CommonHomeUI>(m_obj);
		}

		return true;
	}

	// ポップアップの生成と初期化
	private bool PopUpInit()
	{
		// 解放時メッセージボックス
		if (Utility.FindChildNullCheck(m_goFront.transform, GameConst.FILE_DEF_PATH + "/UnlockMessegeBox", out m_obj))
		{
			// A found object without UnlockMessageBoxUI fails the task. A missing object leaves
			// m_UnlockMessageBoxUI null and setup continues.
			if (!Utility.ComponentNullCheck(m_obj, out m_UnlockMessageBoxUI) ) return false;
			m_UnlockMessageBoxUI.gameObject.SetActive(false);
		}

		// マルチ・ソリメッセージボックス
		if (Utility.FindChildNullCheck(m_goFront.transform, GameConst.FILE_DEF_PATH + "/SoloMultiMessegeBox", out m_obj))
		{
			m_SoroMultiMessegeBoxUI = Utility.SetComponent<SoloMultiMessegeBoxUI>(m_obj);
			// Multi marks the player as a MultiCoop host before the scene sends the request.
			// Single sets Solo and not host.
			m_SoroMultiMessegeBoxUI.MultiBtn.ClickCallback = (GarbezaUIButton button) =>
			{
				ScreenManager.SetEventReceiver(false);
			};
			m_SoroMultiMessegeBoxUI.MultiBtn.FinishCallback = (GarbezaUIButton button) =>
			{
				StaticGameVarbs.NowPlayType = PlayType.MultiCoop;
				StaticGameVarbs.IsMultiPlayerHost = true;
				SceneSelectStage CurScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectStage;
				CurScene.SendMultiButton();
			};
			m_SoroMultiMessegeBoxUI.SingleBtn.ClickCallback = (GarbezaUIButton button) =>
			{
				ScreenManager.SetEventReceiver(false);
			};
			m_SoroMultiMessegeBoxUI.SingleBtn.FinishCallback = (GarbezaUIButton button) =>
			{
				StaticGameVarbs.NowPlayType = PlayType.Solo;
				StaticGameVarbs.IsMultiPlayerHost = false;
				SceneSelectStage CurScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectStage;
				CurScene.SendSoloButton();
			};
			// Tapping the shield around the popup closes it with a sound. SoroMultiReverseFinished
			// then hides it and turns input back on.
			m_SoroMultiMessegeBoxUI.InputShield.InputParts.ClickCallback = (InputPartsUI inp) =>
			{
				ScreenManager.SetEventReceiver(false);

				m_SoroMultiMessegeBoxUI.TwOpneClose.Close(() => { SoroMultiReverseFinished(); });
				SoundMgr.PlaySe("PLAY_SE_0007", inp.gameObject);
			};

			// Hidden until a battle quest is tapped.
			m_SoroMultiMessegeBoxUI.gameObject.SetActive(false);
		}

		// タイム・ワープメッセージボックス
		m_IsObj = Utility.FindChildNullCheck(m_goFront.transform, GameConst.FILE_DEF_PATH + "/TimeWarpMessegeBox", out m_obj);
		if(!m_IsObj)
		{
			return false;
		}
		m_TimeWrapMassegeBoxUI = Utility.SetComponent<TimeWrapMassegeBoxUI>(m_obj);
		m_TimeWrapMassegeBoxUI.NoBtn.ClickCallback = (GarbezaUIButton button) =>
		{
			ScreenManager.SetEventReceiver(false);
		};
		// No closes the popup and turns input back on without picking a quest.
		m_TimeWrapMassegeBoxUI.NoBtn.FinishCallback = (GarbezaUIButton button) =>
		{
			m_TimeWrapMassegeBoxUI.Close(() =>
			{
				m_TimeWrapMassegeBoxUI.gameObject.SetActive(false);
				ScreenManager.SetEventReceiver(true);
			});
		};
		m_TimeWrapMassegeBoxUI.YesBtn.ClickCallback = (GarbezaUIButton button) =>
		{
			ScreenManager.SetEventReceiver(false);
		};
		// Yes sets EnableNewAgeChangePopUp, so QuestMenuBtnCallback no longer shows this popup. It
		// then picks the quest tapped earlier through m_QuestIndex and moves on to the solo/multi
		// popup.
		m_TimeWrapMassegeBoxUI.YesBtn.FinishCallback = (GarbezaUIButton button) =>
		{
			PlayerPreference.EnableNewAgeChangePopUp = true;
			m_TimeWrapMassegeBoxUI.Close(() =>
			{
				m_TimeWrapMassegeBoxUI.gameObject.SetActive(false);
			});
			QuestData questData = m_QuestList[m_NowDifficulty][m_QuestIndex];
			SetSelectStageData(questData, m_NowDifficulty, m_EventNowDifficulty);
			m_SoroMultiMessegeBoxUI.gameObject.SetActive(true);
			m_SoroMultiMessegeBoxUI.TwOpneClose.Open(() => { ForwardFinished(); });
			SoundMgr.PlaySe("PLAY_SE_0006", m_goFront);
		};
		m_TimeWrapMassegeBoxUI.gameObject.SetActive(false);

		return true;
	}

	// 時代切り替え、イベント選択初期設定
	private bool SwitchAgeEventSettings()
	{
		GameObject obj = null;
		if (Utility.FindChildNullCheck(m_go.transform, GameConst.FILE_DEF_PATH + "/HistoryAll", out obj))
		{
			m_HistoryAllUI = Utility.SetComponent<HistoryAllUI>(obj);

			// 歴史ボタンのコールバック
			AgeType[] ageTypeArray = m_HistoryAllUI.HistoryBtnDict.Keys.ToArray();
			for (int i = 0; i < ageTypeArray.Length; i++)
			{
				m_HistoryAllUI.HistoryBtnDict[ageTypeArray[i]].ClickCallback = (GarbezaUIButton button) =>
				{
					ScreenManager.SetEventReceiver(false);
				};
				m_HistoryAllUI.HistoryBtnDict[ageTypeArray[i]].FinishCallback = (GarbezaUIButton button) =>
				{
					// The target age is parsed from the button's GameObject name. ChangeAge then
					// closes the open panels before switching.
					m_NextAge = MapAllUI.StringToAge(button.name); //ボタンの歴史名が入ってる
					// ステージUIを閉じてから多重アニメを防止する.
					ChangeAge(m_NextAge);
				};
			}
		}

		// イベントボタンのコールバック
		m_HistoryAllUI.EventBtn.ClickCallback = (GarbezaUIButton button) =>
		{
			// While a server request is running or the map is animating, the click turns off the
			// button's sound and animation. The finish callback then sees IsEnableSE false and
			// ignores the tap.
			if (Toolbox.Get<ServerConnectManager>().IsRequestConnecting() || m_MapAllUI.MapAnim.IsAnimation)
			{
				button.IsEnableSE = false;
				button.IsEnableAnimation = false;
			}
			else
			{
				button.IsEnableSE = true;
				button.IsEnableAnimation = true;
			}
			Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
		};
		m_HistoryAllUI.EventBtn.FinishCallback = (GarbezaUIButton button) =>
		{
			// Also returns while a request is still in flight, so ChangeEvent never starts during
			// a connection.
			if (Toolbox.Get<ServerConnectManager>().IsRequestConnecting() || !button.IsEnableSE)
			{
				return;
			}
			ChangeEvent();
		};

		// 時代が選択されていなかった場合は、自身の歴史を開く
		if (m_SelectAge != AgeType.Future)
		{
			// With an age saved, its button is highlighted. With no age but an event selection,
			// the player's own age becomes the map age.
			m_HistoryAllUI.UpdateActiveHistoryBtn(m_SelectAge);
		}
		else if (StaticGameVarbs.SelectStageData.fEvent)
		{
			m_SelectAge = StaticGameVarbs.PlayerUserStatus.MyAge;
		}
		m_HistoryAllUI.UpdateBadgeAll(false);

		return true;
	}

	// クエリ・イベントの初期設定
	private bool QuestEventListSettings()
	{
		if (Utility.FindChildNullCheck(m_go.transform, GameConst.FILE_DEF_PATH + "/QuestAll", out m_obj))
		{
			m_QuestAllUI = Utility.SetComponent<QuestAllUI>(m_obj);
			// Close hides the quest panel and the map shield, and reverses the map focus. It then
			// refreshes the stage points for the current age and stage.
			m_QuestAllUI.CloseBtn.ClickCallback = (GarbezaUIButton button) =>
			{
				ScreenManager.SetEventReceiver(false);
			};
			m_QuestAllUI.CloseBtn.FinishCallback = (GarbezaUIButton button) =>
			{
				m_QuestAllUI.Close(true, () => { ScreenManager.SetEventReceiver(true); });
				m_MapAllUI.MapAnim.Shield.SetActive(false);
				m_MapAllUI.MapAnim.FocusReverse();
				m_MapAllUI.CloseMenuUpdateStages(m_SelectAge, m_SelectStageIndex);
			};
			m_QuestAllUI.LvBtnAllUI.SetBadgeActionAll(false);
		}
		if (Utility.FindChildNullCheck(m_go.transform, GameConst.FILE_DEF_PATH + "/EventQuestAll", out m_obj))
		{
			m_EventQuestAllUI = Utility.SetComponent<EventQuestAllUI>(m_obj);
			m_EventQuestAllUI.CloseBtn.ClickCallback = (GarbezaUIButton button) =>
			{
				ScreenManager.SetEventReceiver(false);
			};
			m_EventQuestAllUI.CloseBtn.FinishCallback = (GarbezaUIButton button) =>
			{
				// Closes both event panels, with input back on once both have closed. It then
				// rebuilds the normal quest list and re-highlights the age button.
				EventMenuAllClose(true, () => { ScreenManager.SetEventReceiver(true); });
				ShowUpdateQuestList();
				m_HistoryAllUI.UpdateActiveHistoryBtn(m_SelectAge);
			};
			m_EventQuestAllUI.LvBtnAllUI.SetBadgeActionAll(false);
		}
		if (Utility.FindChildNullCheck(m_go.transform, GameConst.FILE_DEF_PATH + "/EventListAll", out m_obj))
		{
			m_EventListAllUI = Utility.SetComponent<EventListAllUI>(m_obj);
		}
		if (Utility.FindChildNullCheck(m_go.transform, GameConst.FILE_DEF_PATH + "/MapAll", out m_obj))
		{
			m_MapAllUI = Utility.SetComponent<MapAllUI>(m_obj);
			// Starts map setup. MapInitWaiting polls its IsMapInitialize.
			m_MapAllUI.Init();
		}

		return true;
	}

	// マップの初期化待ち
	private bool MapInitWaiting()
	{
		// Returning false keeps this task pending until the map is ready.
		if(!m_MapAllUI.MapAnim.IsMapInitialize) { return false; }
		m_QuestAllUI.CreateQuestScrollViewDummy();

		// Difficulty buttons are wired only after map init, so taps cannot rebuild lists before
		// the map exists.
		m_QuestAllUI.LvBtnAllUI.SetBtnActionAll(QuestDifficultyBtnCallback);
		m_EventQuestAllUI.LvBtnAllUI.SetBtnActionAll(EventQuestDifficultyBtnCallback);

		// Shows the difficulties restored in CreateInitProc.
		m_QuestAllUI.LvBtnAllUI.SetQuestDifficultyBtn(m_NowDifficulty);
		m_EventQuestAllUI.LvBtnAllUI.SetQuestDifficultyBtn(m_EventNowDifficulty);

		return true;
	}

	// バナー画像の読み込みを開始
	private bool LoadBannerImage()
	{
		// Uses m_SelectEventIndex, which is 0 unless an event link set it in CreateInitProc.
		HashSet<string> bannerUrl = EventInfo.GetBannerUrlList(m_SelectEventIndex);
		if (bannerUrl != null && bannerUrl.Count > 0)
		{
			m_ImgLoader = Utility.SetComponent<WWWImageLoader>(gameObject);
			// The loader calls LoadBannerListFinish when its list is done.
			m_ImgLoader.InitializeCacheOnlyList(bannerUrl.ToArray(), LoadBannerListFinish);
		}
		else
		{
			// With no URLs there is nothing to wait for, so WaitingLoadBanner passes on its first
			// call.
			m_IsBannerLoadFinish = true;
		}
		return true;
	}

	// バナー読み込み完了コールバック
	private void LoadBannerListFinish(bool isSuccess)
	{
		// Set even when isSuccess is false, so the setup queue stops waiting after a failed load
		// too.
		m_IsBannerLoadFinish = true;
	}

	// バナー読み込み待ち
	private bool WaitingLoadBanner()
	{
		if (m_IsBannerLoadFinish)
		{
			return true;
		}
		return false;
	}
	// 解放イベントがないか確認
	private void UpdateQuestUnlockCheck()
	{
		// Nothing is shown while the screen is fading.
		if(ScreenMaskFade.IsFading()) { return; }
		if (m_InFirstShow)
		{
			// The first-show branch handles one source in turn: an event link, then battle
			// results, then the first uncleared quest. The event paths return before the stage
			// panel is built.
			m_InFirstShow = false;
			int questId = 0;
			bool focusAnimSkip = false;

			// イベントのリンクから来た場合はそのイベントを開く
			if ( LinkCommander.IsEventLink )
			{
				// The link id is consumed here, so a later visit does not reopen the event.
				m_SelectEventIndex = EventInfo.GetEventIndex(LinkCommander.LinkEventId);
				LinkCommander.LinkEventId = 0;
				// Opens event mode if the linked event exists or if events were the last opened
				// quest type. A -1 index becomes 0, the first event.
				if (m_SelectEventIndex != -1 || PlayerPreference.SelectedQuestType == OpenQuestType.Event)
				{
					if (m_SelectEventIndex < 0)
					{
						m_SelectEventIndex = 0;
					}

					// ChangeEvent(false) skips the quest-panel close and the scene refresh,
					// because ShowUpdateEventAll builds the event panels here directly.
					ChangeEvent(false);
					ShowUpdateEventAll();
					return;
				}
				else
				{
					string messageBoxTitleStr = sysText.GetText("txt_sys_0020");
					string systemText        = sysText.GetText("StageSelect_19"); // ""        開催中のイベントクエストがありません
					// The linked event is gone, so this shows a notice, resets to the first event
					// and continues with the normal stage path.
					Toolbox.Get<MessageBoxManager>().SetActive(messageBoxTitleStr, systemText, 22, null, null, true, null, MessageBoxManager.MsBtnActionType.Always);
					m_SelectEventIndex = 0;
				}
			}

			//結果から戻ってきたらClear情報やLose情報で次のステージかクエストが解放されているかチェック
			if ( StaticGameVarbs.ResultsInfo != null )
			{
				// イベントモード
				if ((EventInfo.GetList() != null && StaticGameVarbs.ResultsInfo.ClearInfo != null && StaticGameVarbs.ResultsInfo.ClearInfo.fEvent ) ||
				    (StaticGameVarbs.ResultsInfo.LoseInfo  != null && StaticGameVarbs.ResultsInfo.LoseInfo.fEvent ))
				{
					StageQuestData sqData = null;
					// Clear results take priority over lose results.
					if ( StaticGameVarbs.ResultsInfo.ClearInfo != null )
					{
						sqData = StaticGameVarbs.ResultsInfo.ClearInfo;
					}
					else if ( StaticGameVarbs.ResultsInfo.LoseInfo != null )
					{
						sqData = StaticGameVarbs.ResultsInfo.LoseInfo;
					}

					int eventId = 0;
					if (sqData != null)
					{
						eventId = sqData.EventId;
						// クリア情報は、アンロック情報を作った後なので、ここで消す.
						StaticGameVarbs.ResultsInfo.ClearInfo = null;
						// Both results are dropped here, so the normal-mode branch below does not
						// process them again.
						StaticGameVarbs.ResultsInfo.LoseInfo = null;
					}
					// eventId stays 0 when neither result exists. GetEventIndex then gives -1 and
					// the normal path follows.
					m_SelectEventIndex = EventInfo.GetEventIndex(eventId);
					if ( m_SelectEventIndex != -1)
					{
						ChangeEvent(false);
						ShowUpdateEventAll();
						return;
					}
					else
					{
						m_SelectEventIndex = 0;
					}
				}

				// 通常ストーリークエストモード
				if ( StaticGameVarbs.ResultsInfo.ClearInfo != null && !StaticGameVarbs.ResultsInfo.ClearInfo.fEvent )
				{
					// Records the clear with its rewards. It returns the next quest it unlocked,
					// or null.
					StageQuestData unlockNextInfo = QuestListMaster.UpdateQuestState( StaticGameVarbs.ResultsInfo.ClearInfo, true, StaticGameVarbs.ResultsInfo.RewardItemList );

					m_IsPvPUnlockShow = StaticGameVarbs.ResultsInfo.ClearInfo.IsPvPUnlock;
					if (unlockNextInfo != null)
					{
						// A newly unlocked quest is flashed when the panel opens, and
						// UnlockPvpCheck runs afterwards. Otherwise the list focuses the quest
						// just cleared.
						SetQuestOpenData(unlockNextInfo, UnlockPvpCheck);
						Console.LogWarning("InScreenSelectStage: UnlockNextInfo NextQuest." );
					}
					else
					{
						questId = StaticGameVarbs.ResultsInfo.ClearInfo.QuestId;
					}

					StaticGameVarbs.ResultsInfo.ClearInfo = null;
				}
				else if ( StaticGameVarbs.ResultsInfo.LoseInfo != null && !StaticGameVarbs.ResultsInfo.LoseInfo.fEvent )
				{
					// A loss is recorded without rewards. The lost quest is focused.
					QuestListMaster.UpdateQuestState( StaticGameVarbs.ResultsInfo.LoseInfo, false, null );

					questId = StaticGameVarbs.ResultsInfo.LoseInfo.QuestId;

					StaticGameVarbs.ResultsInfo.LoseInfo = null;
				}
				// The results are used up, so returning to this screen does not replay them.
				StaticGameVarbs.ResultsInfo = null;
			}
			else if (!StaticGameVarbs.SelectStageData.fEvent)
			{
				// With no results and a normal selection, the first uncleared quest of the stage
				// at the current difficulty is focused. A nonzero id also skips the focus
				// animation.
				questId = QuestListMaster.IsNonClearQuestId(StaticGameVarbs.SelectStageData.StageId, m_NowDifficulty);
				if (questId != 0) { focusAnimSkip = true; }
			}

			int stageId = StaticGameVarbs.SelectStageData.StageId;

			// The index is recomputed because a result or link path may have changed
			// SelectStageData.
			m_SelectStageIndex = StageMaster.GetStageIndex(m_SelectAge, stageId);

			// MapAnimation の 選択ステージのアイコンの下テキストはここいらで。
			m_QuestAllUI.Title.text = StageMaster.GetStageList(m_SelectAge)[m_SelectStageIndex].Name;

			// リンクの場合
			if (LinkCommander.IsQuestLink)
			{
				// A quest link beats any result-based focus, and its id is consumed.
				questId = LinkCommander.QuestLinkId;
				LinkCommander.QuestLinkId = 0;
			}

			// ストーリーの解放クエストがあったらフォーカスアニメスキップ
			ShowUpdateQuestList(questId, focusAnimSkip);
		}
		else if (ReadStoryShowQuest)
		{
			// Set by StoryAlreadyReadAfter when reading a story unlocked a quest.
			ReadStoryShowQuest = false;
			ShowUpdateQuestList();
		}
		else if (ReadStoryShowStage)
		{
			ReadStoryShowStage = false;

			// Plays the stage release animation, then an unlock message. Closing the message saves
			// the selection and opens the quest list.
			m_MapAllUI.StageReleaseAnimPlay(() =>
			{
				Toolbox.Get<MessageBoxManager>().SetActive(
					sysText.GetText("StageSelect_02"),
					sysText.GetText("StageSelect_04"),
					() =>
					{
						SoundMgr.PlaySe("Play_se_0103");
					},
					() =>
					{
						UserSelectStageData.SaveInSelectStage(StaticGameVarbs.SelectStageData);
						ShowUpdateQuestList();
					}
				);
				ScreenManager.SetEventReceiver(true);
			});

			// Focuses the map on the current stage point, but only for the history entry of the
			// selected age.
			for (int i = 0; i < m_MapAllUI.MapHisList.Count; i++)
			{
				if (m_MapAllUI.MapHisList[i].MyAgeType != m_SelectAge) { continue; }
				GarbezaUIButton button = m_MapAllUI.MapHisList[i].StagePointList[m_SelectStageIndex];
				m_MapAllUI.MapAnim.FocusForward(button.transform.parent.localPosition);
			}
		}
		else if (ReadStoryShowUpdateUnlock)
		{
			ReadStoryShowUpdateUnlock = false;

			// Zero means the story unlocked no regular stage. When EnabledLastAge is 1, the
			// message unlocks the first Another stage and switches to that age. Setting the value
			// to 2 keeps this from showing again.
			if (m_NextUnlockStageId == 0)
			{
				if (StageMaster.EnabledLastAge == 1)
				{
					ShowUpdateActiveHistoryBtn();
					Toolbox.Get<MessageBoxManager>().SetActive(
						sysText.GetText("StageSelect_02"),
						sysText.GetText("StageSelect_06"),
						() =>
						{
							SoundMgr.PlaySe("Play_se_0103");
						},
						() =>
						{
							StageMaster.EnabledLastAge = 2;
							StageMaster.UnlockStageWithSave(AgeType.Another, 0);
							m_NextAge = AgeType.Another;
							StaticGameVarbs.SelectStageData.Age = m_NextAge;
							StaticGameVarbs.SelectStageData.StageId = StageMaster.GetStageList(m_NextAge)[0].Id;
							StageMaster.SetSelectedStageId(m_NextAge, StaticGameVarbs.SelectStageData.StageId);
							UserSelectStageData.SaveInSelectStage(StaticGameVarbs.SelectStageData);
							ChangeAge(m_NextAge);
						}
					);
				}
				// The quest list opens focused on the quest whose story was just read.
				ShowUpdateQuestList(StaticGameVarbs.SelectStageData.QuestId);
			}
			else if (m_NextUnlockStageId > 0)
			{

				// First time-travel unlock. Setting 2 makes it one-shot, and the loop unlocks
				// stage 0 of the ages cast from 1 to 4.
				if (StageMaster.EnabledTimeTravel == 1)
				{
					StageMaster.EnabledTimeTravel = 2;
					for (int i = 1; i < 5; i++)
					{
						// Skips only an age that is both the player's own and Another.
						if (StaticGameVarbs.PlayerUserStatus.MyAge == (AgeType)i && (AgeType)i == AgeType.Another)
						{
							continue;
						}
						StageMaster.UnlockStageWithSave((AgeType)i, 0);
					}
					m_HistoryAllUI.UpdateActiveHistoryBtn(m_SelectAge);
					Toolbox.Get<MessageBoxManager>().SetActive(
						sysText.GetText("StageSelect_02"),
						sysText.GetText("StageSelect_05"),
						() =>
						{
							SoundMgr.PlaySe("Play_se_0103");
						},
						() =>
						{
							m_QuestAllUI.Close();
							StartUnlockStage(m_NextUnlockStageId);
						}
					);
				}
				else
				{
					// Without the time-travel message, the panel closes and the stage unlock
					// starts at once.
					m_QuestAllUI.Close();
					StartUnlockStage(m_NextUnlockStageId);
				}
			}
		}
	}

	private void UnlockPvpCheck()
	{
		// Shown once, only when the PvP feature reports DirectUnlock. The flag is cleared before
		// the message opens.
		if (m_IsPvPUnlockShow && StaticGameVarbs.PlayerUserStatus.PvpState == UserStatusData.FuncState.DirectUnlock)
		{
			m_IsPvPUnlockShow = false;
			ScreenManager.SetEventReceiver(false);
			Toolbox.Get<MessageBoxManager>().SetActive(
				sysText.GetText("StageSelect_02"),
				sysText.GetText("StageSelect_26"),
				() =>
				{
					SoundMgr.PlaySe("Play_se_0103");
				},
				null
			);
		}
	}

	// ストーリー既読後に解放確認を行い結果に従って解放イベントを実行する
	public void StoryAlreadyReadAfter()
	{
		if (!StaticGameVarbs.SelectStageData.fEvent)
		{
			// Marks the story quest read. The returned data describes what became unlocked, or
			// null when nothing did.
			StageQuestData sqData = QuestListMaster.UpdateQuestState(StaticGameVarbs.SelectStageData, true);

			if (sqData != null)
			{
				// A positive QuestId means a quest was unlocked. It is flashed on the next frame,
				// followed by a character unlock message if there are unlocked characters.
				if (sqData.QuestId > 0)
				{
					ScreenManager.SetEventReceiver(false);
					ReadStoryShowQuest = true;
					SetQuestOpenData(sqData, delegate()
					{
						if (StaticGameVarbs.QuestUnlockCharaIds != null)
						{
							ShowUnlockCharaMessageUI(UnlockMessageBoxUI.MesType.CharaUnlock, sysText.GetText("StageSelect_03"));
						}
						ScreenManager.SetEventReceiver(true);
                    });
				}
				// Any StageId of 0 or more queues the stage or age unlock path in
				// UpdateQuestUnlockCheck.
				m_NextUnlockStageId = sqData.StageId;
				if (m_NextUnlockStageId > -1)
				{
					ReadStoryShowUpdateUnlock = true;
				}
			}
			else
			{
				ShowUpdateQuestList();
			}
		}
		else
		{
			// Story reads in event mode only refresh the event list through the scene.
			currentScene.UpdateEventList();
		}
	}

	public void SetUnlockStages(int stageId)
	{
		// Prepares the release animation for the unlocked stage.
		m_MapAllUI.SetStageReleaseAnimInit(m_SelectAge, stageId);

		m_SelectStageIndex = StageMaster.GetStageIndex(m_SelectAge, stageId);
		int otherBeginIndex = m_SelectStageIndex - 1;
		// Focuses on the previous stage point. For example, unlocking index 3 focuses point 2,
		// where the path to the new stage starts.
		m_MapAllUI.MapAnim.FocusForward(m_MapAllUI.NowMapHisList.StagePointList[otherBeginIndex].transform.parent.localPosition);

		StaticGameVarbs.SelectStageData.Age = m_SelectAge;
		StaticGameVarbs.SelectStageData.StageId = stageId;

		// The pending unlock is consumed.
		m_NextUnlockStageId = -1;
	}

	public void ShowUpdateStages()
	{
		// If the map reports a shown stage, its id becomes the selection. The scene is then asked
		// to refresh the quest list.
		m_MapAllUI.ShowUpdateStages(m_SelectAge, m_NowDifficulty, (StageShowData showStageData) =>
		{
			if (showStageData != null)
			{
				StaticGameVarbs.SelectStageData.StageId = showStageData.Id;
			}
			currentScene.UpdateQuestList();
		});
	}

	public void ShowUpdateQuestListWithFocus()
	{
		// Same focus rule as first show: the first uncleared quest, with the focus animation
		// skipped when one exists.
		int questId = QuestListMaster.IsNonClearQuestId(StaticGameVarbs.SelectStageData.StageId, m_NowDifficulty);
		bool focusAnimSkip = false;
		if (questId != 0) { focusAnimSkip = true; }

		ShowUpdateQuestList(questId, focusAnimSkip);
	}

	public void ShowUpdateQuestList(int focusQuestId = 0, bool focusAnimSkip = false)
	{
		//イベント画面の場合は読み飛ばし
		if (m_HistoryAllUI.EventSelectFlag)
		{
			return;
		}

		// クエスト画面のアイコンタップで定義の値が上書きされちゃうので、
		// 再度クエスト選択に移ったら解除.
		m_SelectEventId = 0;
		// Remembers Normal as the last opened quest type. The event-link branch reads this.
		PlayerPreference.SelectedQuestType = OpenQuestType.Normal;

		AgeType age = StaticGameVarbs.SelectStageData.Age;
		int stageId = StaticGameVarbs.SelectStageData.StageId;
		// Stage data comes from SelectStageData, not from the m_SelectAge field.
		m_SelectStageIndex = StageMaster.GetStageIndex(age, stageId);

		Console.Log(
			string.Format("ShowUpdateQuestList: Age={0} StageId={1}(index={2}) Difficulty={3} (focusQuestId={4}, Skip ? {5})", 
				age, stageId, m_SelectStageIndex, m_NowDifficulty, focusQuestId, focusAnimSkip)
		);

		StageMaster.SetSelectedStageId(age, stageId);
		// The list must contain m_NowDifficulty, because it is indexed by that key below.
		m_QuestList = QuestListMaster.GetQuestList(stageId);
		m_QuestCampaignData = StageMaster.CpData;

		m_QuestAllUI.SetDifficultyBadges(m_QuestCampaignData.DifficultyList);
		m_HistoryAllUI.UpdateBadgeAll(m_QuestCampaignData.AgeList, EventInfo.IsEventCp);
		// Loads the item bundle names for this stage and difficulty.
		StaticGameVarbs.ItemBundleNameList = QuestListMaster.GetQuestBundleList(stageId, m_NowDifficulty);

		m_QuestAllUI.LvBtnAllUI.SetQuestDifficultyBtn(m_NowDifficulty);
		//現在のステージを入れる
		m_QuestAllUI.CreateQuestScrollView(
			m_QuestList[m_NowDifficulty],
			m_NowDifficulty,
			m_SelectStageIndex,
			m_QuestCampaignData,
			focusQuestId,
			QuestMenuBtnCallback
		);

		List<StageShowData> showStageDatas = StageMaster.GetStageList(m_SelectAge);
		// Guards the title against an index from another age's list. For example, index 5 in a
		// four-stage list only logs an error.
		if (showStageDatas != null && showStageDatas.Count != 0 && showStageDatas.Count > m_SelectStageIndex && m_SelectStageIndex >= 0)
		{
			m_QuestAllUI.Title.text = showStageDatas[m_SelectStageIndex].Name;
		}
		else
		{
			Console.LogError("showStageData Count Error");
		}

		// A closed panel is opened later from OnUpdate, at least one frame after the scroll view
		// is built. An already open panel is reopened now.
		if (m_QuestAllUI.NowPopupState != QuestAllUI.PopupState.Open)
		{
			UpdateQuestState = delegate()
			{
				m_QuestAllUI.Open(true, focusAnimSkip, () =>
				{
					QuestOpenAction(stageId);
				}, UnlockPvpCheck);
			};
		}
		else
		{
			m_QuestAllUI.Open(true, focusAnimSkip, () =>
			{
				QuestOpenAction(stageId);
			}, UnlockPvpCheck);
		}
		// The shield covers the map while the quest panel is up.
		m_MapAllUI.MapAnim.Shield.SetActive(true);
	}

	private void QuestOpenAction(int stageId)
	{
		// Uses the stage id captured when the open was requested, so a selection change during the
		// animation does not move the focus.
		int stageIndex = StageMaster.GetStageIndex(m_SelectAge, stageId);
		for (int i = 0; i < m_MapAllUI.MapHisList.Count; i++)
		{
			if (m_MapAllUI.MapHisList[i].MyAgeType != m_SelectAge) { continue; }
			GarbezaUIButton stageSelectBtn = m_MapAllUI.MapHisList[i].StagePointList[stageIndex];

			m_MapAllUI.MapHisList[i].SetVisibleStagePoint(stageSelectBtn);
			m_MapAllUI.MapAnim.FocusForward(stageSelectBtn.transform.parent.localPosition);

			int unlockStageId = StaticGameVarbs.SelectStageData.StageId;
			// Resyncs the index with SelectStageData after the focus.
			m_SelectStageIndex = StageMaster.GetStageIndex(m_SelectAge, unlockStageId);
		}
		// While a SetQuestOpenData flash is pending, input stays off and the tips are not shown.
		// The flash's own finish callback takes over.
		if (!m_QuestAllUI.FlashFlag)
		{
			ScreenManager.SetEventReceiver(true);
			if (StageMaster.IsShowDifficultyTips)
			{
				string loadPath = BannerInfo.ImgUrlIndex(BannerType.DifficultyTips);
				Toolbox.Get<DescriptionViewManager>().ShowLoad(loadPath, DescriptionViewManager.DescriptionViewType.DifficultyTips, (bool isTipsOpen) =>
				{
					if (isTipsOpen)
					{
						Toolbox.Get<DescriptionViewManager>().ShowOpen(null);
					}
				});
			}
		}
	}

	public void UpdateEventBannerLoad()
	{
		// The indicator runs until ShowUpdateEventAll turns it off.
		Toolbox.Get<LoadIndicatorManager>().SetRun(true, LoadIndicatorManager.Type.Loading);

		HashSet<string> bannerUrl = EventInfo.GetBannerUrlList(m_SelectEventIndex);
		if (bannerUrl != null && bannerUrl.Count > 0)
		{
			m_ImgLoader = Utility.SetComponent<WWWImageLoader>(gameObject);
			// ShowUpdateEventAll is the loader's finish callback. It receives the load result but
			// does not check it.
			m_ImgLoader.InitializeCacheOnlyList(bannerUrl.ToArray(), ShowUpdateEventAll);
		}
		else
		{
			ShowUpdateEventAll(false);
		}
	}

	private void ShowUpdateEventAll(bool isSuccess = true)
	{
		Toolbox.Get<LoadIndicatorManager>().SetRun(false, LoadIndicatorManager.Type.Loading);

		// If the player left event mode during the load, this only turns input back on.
		if (!m_HistoryAllUI.EventSelectFlag)
		{
			ScreenManager.SetEventReceiver(true);
			return;
		}

		List<EventBaseData> eventList = EventInfo.GetList();
		// No running events: a notice opens, and closing it returns to the current age.
		if (eventList == null || eventList.Count < 1)
		{
			// ""        開催中のイベントクエストがありません
			string messageBoxTitleStr = sysText.GetText("txt_sys_0020");
			string systemText = sysText.GetText("StageSelect_20");
			Toolbox.Get<MessageBoxManager>().SetActive(
				messageBoxTitleStr,
				systemText,
				22,
				null,
				null,
				true,
				() =>
				{
					ChangeAge(m_SelectAge);
					ScreenManager.SetEventReceiver(true);
				},
				MessageBoxManager.MsBtnActionType.Always
			);
			return;
		}

		// クエスト選択保存用のフラグ更新
		PlayerPreference.SelectedQuestType = OpenQuestType.Event;

		// Restores the saved event. If it has ended, the first event is used.
		if (StaticGameVarbs.SelectStageData.EventId != 0)
		{
			m_SelectEventIndex = EventInfo.GetEventIndex(StaticGameVarbs.SelectStageData.EventId);
			if (m_SelectEventIndex == -1)
			{
				m_SelectEventIndex = 0;
				m_SelectEventId = eventList[m_SelectEventIndex].Id;
			}
		}

		m_EventListAllUI.CreateEventScrollView(eventList, m_SelectEventIndex, EventMenuBtnCallback);
		ShowUpdateQuestEventList();
		// The event panels open on a later frame through OnUpdate.
		UpdateQuestState = delegate()
		{
			EventMenuAllOpen();
		};
		m_MapAllUI.MapAnim.Shield.SetActive(true);

		// Counts a view of the event list.
		PvCountSetter.SetIncrement( PvCountTypes.EventList );
	}

	public void ShowUpdateQuestEventList()
	{
		List<EventBaseData> eventList = EventInfo.GetList();
		if (eventList == null || eventList.Count < 1)
		{
			// ""        開催中のイベントクエストがありません
			string messageBoxTitleStr = sysText.GetText("txt_sys_0020");
			string systemText = sysText.GetText("StageSelect_20");
			Toolbox.Get<MessageBoxManager>().SetActive(
				messageBoxTitleStr,
				systemText,
				22,
				null,
				null,
				true,
				() =>
				{
					ChangeAge(m_SelectAge);
					ScreenManager.SetEventReceiver(true);
				},
				MessageBoxManager.MsBtnActionType.Always
			);
			return;
		}

		// Requires m_SelectEventIndex to lie within eventList.
		EventBaseData eventData = eventList[m_SelectEventIndex];

		m_EventQuestList = eventData.Quest;
		m_SelectEventId = eventData.Id;

		m_EventQuestAllUI.LvBtnAllUI.CreateOpenDifficultyList(m_EventQuestList);
		// The current difficulty is passed through CheckOpenDifficulty against the list just
		// built. Its result is used for the button, the bundles and the scroll view.
		m_EventNowDifficulty = m_EventQuestAllUI.LvBtnAllUI.CheckOpenDifficulty(m_EventNowDifficulty);

		m_EventQuestAllUI.LvBtnAllUI.SetQuestDifficultyBtn(m_EventNowDifficulty);
		// Age badges use the normal-stage campaign, and difficulty badges use the event's
		// campaign. A null event campaign clears the difficulty badges.
		m_QuestCampaignData = StageMaster.CpData;
		StaticGameVarbs.ItemBundleNameList = EventInfo.GetEventQuestBundleList(m_SelectEventId, m_EventNowDifficulty);
		m_EventQuestCampaignData = eventData.CpData;
		if (m_EventQuestCampaignData != null)
		{
			m_EventQuestAllUI.SetDifficultyBadges(m_EventQuestCampaignData.DifficultyList);
		}
		else
		{
			m_EventQuestAllUI.SetDifficultyBadges(null);
		}
		m_HistoryAllUI.UpdateBadgeAll(m_QuestCampaignData.AgeList, EventInfo.IsEventCp);
		// 現在のステージを入れる
		m_EventQuestAllUI.CreateQuestScrollView(
			m_EventQuestList[m_EventNowDifficulty],
			m_EventNowDifficulty,
			eventData,
			0,
			QuestMenuBtnCallback
		);

		// Panels already open only reset their animation start state after the rebuild.
		if (m_EventQuestAllUI.IsOpen)
		{
			// 再設定後もOpenが維持されている場合、アニメ再生初期設定
			m_EventQuestAllUI.OpenAnimInit();
		}

		// Input comes back on here, not from an animation callback.
		ScreenManager.SetEventReceiver(true);
	}

	public void EventMenuAllOpen(bool IsAnimation = true, Action FinishCallback = null)
	{
		// 2画面ともオープン中か
		if (m_EventQuestAllUI.IsOpen && m_EventListAllUI.IsOpen)
		{
			// Both panels are already open, so FinishCallback runs right away.
			if (FinishCallback != null)
			{
				FinishCallback();
			}
			return;
		}

		// 開いていなかったらオープン
		m_EventQuestAllUI.Open(IsAnimation, () =>
		{
			// Each panel's callback checks both panels, so FinishCallback fires when the last of
			// the two finishes opening.
			if (m_EventQuestAllUI.IsOpen && m_EventListAllUI.IsOpen)
			{
				if (FinishCallback != null)
				{
					FinishCallback();
				}
			}
		});
		m_EventListAllUI.Open(IsAnimation, () =>
		{
			if (m_EventQuestAllUI.IsOpen && m_EventListAllUI.IsOpen)
			{
				if (FinishCallback != null)
				{
					FinishCallback();
				}
			}
		});
	}
	public void EventMenuAllClose(bool IsAnimation = true, Action FinishCallback = null)
	{
		// 2画面ともクローズ中か
		if (m_EventQuestAllUI.IsClose && m_EventListAllUI.IsClose)
		{
			// Both panels are already closed, so the callback runs right away.
			if (FinishCallback != null)
			{
				FinishCallback();
			}
			return;
		}

		// 開いていたらクローズ
		m_EventQuestAllUI.Close(IsAnimation, () =>
		{
			// As in EventMenuAllOpen, the callback fires once the second panel reports closed.
			if (m_EventQuestAllUI.IsClose && m_EventListAllUI.IsClose)
			{
				if (FinishCallback != null)
				{
					FinishCallback();
				}
			}
		});
		m_EventListAllUI.Close(IsAnimation, () =>
		{
			if (m_EventQuestAllUI.IsClose && m_EventListAllUI.IsClose)
			{
				if (FinishCallback != null)
				{
					FinishCallback();
				}
			}
		});
	}

	// 解放されたクエストを指定して再オープン
	public void SetQuestOpenData(StageQuestData unlockNextInfo, Action FinishCallback = null)
	{
		// Stored on the quest panel, which reads them on its next open. Input stays off until that
		// flow turns it back on.
		m_QuestAllUI.QuestOpenFinishCallback = FinishCallback;
		m_QuestAllUI.OpenQuestId = unlockNextInfo.QuestId;
		m_QuestAllUI.FlashFlag = true;
		ScreenManager.SetEventReceiver(false);
	}
	/// <summary>
	/// Event-panel version of SetQuestOpenData, with the same fields and input handling.
	/// </summary>
	public void SetEventQuestOpenData(StageQuestData unlockNextInfo, Action FinishCallback = null)
	{
		m_EventQuestAllUI.QuestOpenFinishCallback = FinishCallback;
		m_EventQuestAllUI.OpenQuestId = unlockNextInfo.QuestId;
		m_EventQuestAllUI.FlashFlag = true;
		ScreenManager.SetEventReceiver(false);
	}

	// 難易度ボタンのコールバック
	public void QuestDifficultyBtnCallback(QuestDifficulty nowQuestDifficulty)
	{
		// Stores the new difficulty and rebuilds the normal quest list with it.
		m_NowDifficulty = nowQuestDifficulty;
		ShowUpdateQuestList();
	}
	public void EventQuestDifficultyBtnCallback(QuestDifficulty nowQuestDifficulty)
	{
		// Stores the new event difficulty and rebuilds the event quest list with it.
		m_EventNowDifficulty = nowQuestDifficulty;
		ShowUpdateQuestEventList();
	}

	// クエストボタンのコールバック
	private void QuestMenuBtnCallback(int questIndex, List<QuestData> questList)
	{
		// Stored so the time-warp Yes button can find the same quest.
		m_QuestIndex = questIndex;
		m_EventFlag = false;

		// イベント中是否
		if (questList[m_QuestIndex].Type == QuestType.EventBattle
		   || questList[m_QuestIndex].Type == QuestType.EventStoryPrologue || questList[m_QuestIndex].Type == QuestType.EventStoryEpilogue)
		{
			m_EventFlag = true;
			GarbezaUIButton indexButton = m_EventListAllUI.GetIndexButton(m_SelectEventIndex);
			string label = indexButton.Text;
			// An event whose list button shows the txt_gacha_0005 text cannot be played. A notice
			// opens and the event list is refreshed.
			if(string.Equals(label, sysText.GetText("txt_gacha_0005"))){
				string messageBoxTitleStr = sysText.GetText("txt_sys_0020");
				string systemText = sysText.GetText("StageSelect_18");
				Toolbox.Get<MessageBoxManager>().SetActive(
					messageBoxTitleStr,
					systemText,
					22,
					null,
					null,
					true,
					() =>
					{
						currentScene.UpdateEventList();
						ScreenManager.SetEventReceiver(false);
					},
					MessageBoxManager.MsBtnActionType.Always
				);
				return;
			}
		}
		
		// Battles need stamina checks and popups. Every other type plays its story directly.
		switch (questList[m_QuestIndex].Type)
		{
		case QuestType.Battle:
		case QuestType.EventBattle:
			//アラート密度が高い場合に処理しない
			if (StaticGameVarbs.CheckCarryItemOver(GarbezaScreenManager.Layer.FrontGUI)){
				ScreenManager.SetEventReceiver(true);
				return;
			}

			int userStamina = StaticGameVarbs.PlayerUserStatus.NowStamina;
			int maxStamina  = StaticGameVarbs.PlayerUserStatus.MaxStamina;
			// A cost above max stamina can never be paid, so a notice is shown instead of the
			// stamina window.
			if(maxStamina < questList[m_QuestIndex].StaminaCost)
			{
				string messageBoxTitleStr = sysText.GetText("txt_sys_0020");
				string systemText = sysText.GetText("StageSelect_24");
				Toolbox.Get<MessageBoxManager>().SetActive(messageBoxTitleStr, systemText, 22, null, null, true, null, MessageBoxManager.MsBtnActionType.Always);
				ScreenManager.SetEventReceiver(true);
				break;
			}
			else if (userStamina >= questList[m_QuestIndex].StaminaCost)
			{
				// 時代変化ポップアップ
				if (questList[m_QuestIndex].Type == QuestType.Battle
				    && !PlayerPreference.EnableNewAgeChangePopUp
				    && questList[m_QuestIndex].Age != AgeType.Another
				    && questList[m_QuestIndex].Age != StaticGameVarbs.PlayerUserStatus.MyAge)
				{
					m_TimeWrapMassegeBoxUI.gameObject.SetActive(true);
					m_TimeWrapMassegeBoxUI.SetParameter(questList[m_QuestIndex]);
					m_TimeWrapMassegeBoxUI.Open(() =>
					{
						ScreenManager.SetEventReceiver(true);
					});
				}
				else
				{
					SetSelectStageData(questList[m_QuestIndex], m_NowDifficulty, m_EventNowDifficulty);
					m_SoroMultiMessegeBoxUI.gameObject.SetActive(true);
					LimitedPlayType limitedPlayType = questList[m_QuestIndex].OnlyPlayType;
					// A locked co-op feature overrides the quest's own play limit with LockCoop.
					if (StaticGameVarbs.PlayerUserStatus.CoopState == UserStatusData.FuncState.Lock)
					{
						limitedPlayType = LimitedPlayType.LockCoop;
					}
					m_SoroMultiMessegeBoxUI.LimitedPlayTypeSetting(limitedPlayType);
					m_SoroMultiMessegeBoxUI.TwOpneClose.Open(() => { ForwardFinished(); });
					SoundMgr.PlaySe("PLAY_SE_0006", m_goFront);
				}
			}
			else
			{
				// ''スタミナ不足（常駐のメッセージボックス表示）
				ScreenManager.SetEventReceiver(true);
				// Not enough stamina: the stamina window opens.
				ShowRubyMessageUI();
			}
			break;
		default:
			// Story quests save the selection and play solo. Without a story id, nothing further
			// happens.
			ScreenManager.SetEventReceiver(true);
			SetSelectStageData(questList[m_QuestIndex], m_NowDifficulty, m_EventNowDifficulty);
			// 通常ストーリープレイ
			StaticGameVarbs.NowPlayType = PlayType.Solo;

			string prepareStoryId = questList[m_QuestIndex].StoryId;
			if (!string.IsNullOrEmpty(prepareStoryId))
			{
				StoryEventManager.EventPlay(prepareStoryId, true, true, (StoryEventManager.StoryEventFinish obj) =>
					{
						// A finished or skipped story records the skip for the view count. It then
						// blocks input and tells the server the story was read.
						if (obj == StoryEventManager.StoryEventFinish.Finish || obj == StoryEventManager.StoryEventFinish.Skip)
						{
							PvCountSetter.fStoryQuestSkip = false;
							if (obj == StoryEventManager.StoryEventFinish.Skip)
							{
								PvCountSetter.fStoryQuestSkip = true;
							}

							ScreenManager.SetEventReceiver(false);
							Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.StoryAlreadyRead, string.Empty);
						}
					}, GarbezaScreenManager.Layer.TopGUI
				);
			}

			break;

		}
	}

	// イベントボタンのコールバック
	private void EventMenuBtnCallback(GarbezaUIButton btn)
	{
		// Switching events rebuilds the event quest panel for the tapped button's index.
		m_SelectEventIndex = m_EventListAllUI.GetSelectedButtonIndex(btn);
		ShowUpdateQuestEventList();
	}

	// ステージ選択データの更新
	private void SetSelectStageData(QuestData qData, QuestDifficulty difficulty, QuestDifficulty eventDifficulty)
	{
		// The stage name comes from m_SelectAge and m_SelectStageIndex, not from qData. The event
		// flag and id come from fields set before this call.
		StaticGameVarbs.SelectStageData.StageName = StageMaster.GetStageList(m_SelectAge)[m_SelectStageIndex].Name;
		StaticGameVarbs.SelectStageData.QuestId = qData.Id;
		StaticGameVarbs.SelectStageData.MapId = qData.MapId;
		StaticGameVarbs.SelectStageData.Title = qData.Title;
		StaticGameVarbs.SelectStageData.Difficulty = difficulty;
		StaticGameVarbs.SelectStageData.fEvent = m_EventFlag;
		StaticGameVarbs.SelectStageData.EventId = m_SelectEventId;
		StaticGameVarbs.SelectStageData.EventDifficulty = eventDifficulty;
		Console.Log(string.Format("Stage={0}, QuestId={1}, MapId={2}, Title={3}, Difficulty={4}, fEvent={5}, eventDifficulty={6}",
			StaticGameVarbs.SelectStageData.StageName,
			StaticGameVarbs.SelectStageData.QuestId,
			StaticGameVarbs.SelectStageData.MapId,
			StaticGameVarbs.SelectStageData.Title,
			StaticGameVarbs.SelectStageData.Difficulty,
			StaticGameVarbs.SelectStageData.fEvent,
			StaticGameVarbs.SelectStageData.EventDifficulty
		));
	}

	public void ShowUpdateActiveHistoryBtn()
	{
		m_HistoryAllUI.UpdateActiveHistoryBtn(m_SelectAge);
	}

	// 時代移動処理
	private void ChangeAge(AgeType NextAge)
	{
		// Choosing the current age skips the dim animation and just reopens the quest list after
		// the close.
		bool MapAnimFlag = false;
		if (m_SelectAge == NextAge)
		{
			MapAnimFlag = true;
		}

		// Refreshes the stages while m_SelectAge still holds the old age.
		m_MapAllUI.ChangeAgeShowUpdateStages(m_SelectAge, m_SelectStageIndex);

		m_SelectAge = NextAge;
		// Another uses a fixed sound state. Every other age passes its enum name.
		if (NextAge == AgeType.Another)
		{
			SoundMgr.SetStateParameter("history", "boss_11");
		}
		else
		{
			SoundMgr.SetStateParameter("history", NextAge.ToString());
		}

		if (!MapAnimFlag)
		{
			// The dim runs ForwardDimFinished, which loads the new age's stages. The focus is
			// reversed only when the shield is up.
			m_MapAllUI.MapAnim.PlayForward(ForwardDimFinished);

			if (m_MapAllUI.MapAnim.Shield.activeSelf)
			{
				m_MapAllUI.MapAnim.Shield.SetActive(false);
				m_MapAllUI.MapAnim.FocusReverse();
			}
		}

		m_HistoryAllUI.UpdateActiveHistoryBtn(m_SelectAge);

		// Event panels that are open or still animating are closed too.
		if (m_EventQuestAllUI.IsOpenOrAnim || m_EventListAllUI.IsOpenOrAnim)
		{
			EventMenuAllClose();
		}

		m_QuestAllUI.Close(true, () =>
		{
			if (MapAnimFlag && !m_EventQuestAllUI.IsOpen)
			{
				ShowUpdateQuestList();
			}
		});
	}

	// イベント移動処理
	private void ChangeEvent(bool connection = true)
	{
		// 時代切り替え、ステージ情報を更新する.
		m_MapAllUI.ChangeAgeShowUpdateStages(m_SelectAge, m_SelectStageIndex);

		m_HistoryAllUI.UpdateActiveEventBtn();

		// First-show callers pass false because they build the event panels themselves.
		if (connection)
		{
			m_QuestAllUI.Close(true, () => { ForwardEventFinished(); });
		}
	}

	private void ReverseFinished()
	{
		ScreenManager.SetEventReceiver(true);
	}

	/// <summary>
	/// 解放時メッセージボックスの呼び出し
	/// </summary>
	public void ShowUnlockCharaMessageUI(UnlockMessageBoxUI.MesType messType, string message)
	{
		m_UnlockMessageBoxUI.gameObject.SetActive(true);
		m_UnlockMessageBoxUI.TwOpenClose.Open(() => { ForwardFinished(); });
		m_UnlockMessageBoxUI.Title.text = sysText.GetText("StageSelect_02"); //"解放"
		// Button callbacks are rebound on each call, so only the latest message's handlers run.
		m_UnlockMessageBoxUI.OkBtn.ClickCallback = (GarbezaUIButton button) =>
		{
			ScreenManager.SetEventReceiver(false);
		};
		m_UnlockMessageBoxUI.OkBtn.FinishCallback = (GarbezaUIButton button) =>
		{
			m_UnlockMessageBoxUI.TwOpenClose.Close(() => { UnlockReverseFinished(); });
			SoundMgr.PlaySe("PLAY_SE_0007", button.gameObject);
		};
		// Plays the popup open sound, then a second sound when it ends.
		SoundMgr.PlaySe("PLAY_SE_0006", m_goFront, () => {
			SoundMgr.PlaySe("Play_se_0103");
		});

		m_UnlockMessageBoxUI.DetailText.text = message;
		if (messType == UnlockMessageBoxUI.MesType.CharaUnlock)
		{
			if (StaticGameVarbs.QuestUnlockCharaIds == null) { return; }
			for (int i = 0; i < StaticGameVarbs.QuestUnlockCharaIds.Count; i++)
			{
				int unlockCharaId = StaticGameVarbs.QuestUnlockCharaIds[i];
				string charaName = StaticGameVarbs.UniqueCharacterList[unlockCharaId.ToString()].Name;
				string modelId = StaticGameVarbs.UniqueCharacterList[unlockCharaId.ToString()].ModelId;
				string iconName = StaticGameVarbs.UniqueCharacterList[unlockCharaId.ToString()].IconName;
				// The name and icon slot is chosen by gender. Two unlocked characters of the same
				// gender leave only the later one shown.
				GenderType gender = ModelStaticData.GetGenderType(modelId);
				m_UnlockMessageBoxUI.Names[(int)gender].text = charaName;
				m_UnlockMessageBoxUI.Icons[(int)gender].spriteName = iconName;
			}
		}
	}

	public void StartUnlockStage(int stageId)
	{
		// Order matters: the stages refresh first, SetUnlockStages prepares the release animation,
		// and the flag plays it on the next frame.
		m_UnlockMessageBoxUI.gameObject.SetActive(false);
		ScreenManager.SetEventReceiver(false);
		ShowUpdateStages();
		SetUnlockStages(stageId);
		ReadStoryShowStage = true;
	}

	private void UnlockReverseFinished()
	{
		m_UnlockMessageBoxUI.gameObject.SetActive(false);
		ScreenManager.SetEventReceiver(true);
		// Cleared so the same characters are not announced again.
		StaticGameVarbs.QuestUnlockCharaIds = null;

		// A co-op DirectUnlock message comes first. Otherwise the difficulty tips show if enabled,
		// and the quest list opens when they do not.
		if (StaticGameVarbs.PlayerUserStatus.CoopState == UserStatusData.FuncState.DirectUnlock)
		{
			Toolbox.Get<MessageBoxManager>().SetActive(
					sysText.GetText("StageSelect_02"),
					sysText.GetText("StageSelect_27"),
					() =>
					{
						SoundMgr.PlaySe("Play_se_0103");
					},
					() =>
					{
						ShowUpdateQuestList();
					}
			);
		}
		else if (StageMaster.IsShowDifficultyTips)
		{
			string loadPath = BannerInfo.ImgUrlIndex(BannerType.DifficultyTips);
			Toolbox.Get<DescriptionViewManager>().ShowLoad(loadPath, DescriptionViewManager.DescriptionViewType.DifficultyTips, (bool isTipsOpen) =>
			{
				if (isTipsOpen)
				{
					Toolbox.Get<DescriptionViewManager>().ShowOpen(null);
				}
				else
				{
					// Tips that did not open still lead on to the quest list.
					ShowUpdateQuestList();
				}
			}, () =>
			{
				// ヘルプが存在しない場合
				ShowUpdateQuestList();
			});
		}
		else
		{
			ShowUpdateQuestList();
		}
	}

	/// <summary>
	/// スタミナメッセージボックスの呼び出し
	/// </summary>
	public void ShowRubyMessageUI()
	{
		Toolbox.Get<WarehouseExtensionManager>().ShowStaminaWindow(true);
	}

	// マルチ・ソリメッセージボックスクローズ
	private void SoroMultiReverseFinished()
	{
		// Hides the solo/multi popup once its close finishes, and turns input back on.
		m_SoroMultiMessegeBoxUI.gameObject.SetActive(false);
		ScreenManager.SetEventReceiver(true);
	}
	// マルチ・ソリメッセージボックスオープン
	private void ForwardFinished()
	{
		ScreenManager.SetEventReceiver(true);
	}

	// マップ暗転終了
	private void ReverseDimFinished()
	{
		ScreenManager.SetEventReceiver(true);
	}

	// マップ暗転開始
	private void ForwardDimFinished()
	{
		// Does nothing until the map's dim alpha has finished.
		if(!m_MapAllUI.DimAlphaStateComlete()){ return; }
		ShowUpdateStages();
		m_MapAllUI.MapAnim.PlayReverse(ReverseDimFinished);

		// 時代に合わせてステージIdも差し替え.
		StaticGameVarbs.SelectStageData.Age = m_SelectAge;
		// The selection moves to the stage last selected in the new age.
		int lastSelectedStageId = StageMaster.GetLastSelectedStageId(m_SelectAge);
		int lastSelectedStageIndex = StageMaster.GetStageIndex(m_SelectAge, lastSelectedStageId);
		StaticGameVarbs.SelectStageData.StageId = StageMaster.GetStageList(m_SelectAge)[lastSelectedStageIndex].Id;

		// 時代に合わせてクエストUIを再更新
		currentScene.UpdateQuestList();
	}

	// イベント移動終了
	private void ForwardEventFinished(Action finishcallback = null)
	{
		// Refreshes the stages, then asks the scene to reload the event list.
		ShowUpdateStages();

		currentScene.UpdateEventList();
	}

	// 難易度タイプを文字列に変換
	private string DifficultyTypeToString(QuestDifficulty type)
	{
		// Values not listed in the switch return an empty string.
		string str = string.Empty;

		switch (type)
		{
		case QuestDifficulty.Normal:
			str = "Normal";
			break;
		case QuestDifficulty.Hard:
			str = "Hard";
			break;
		case QuestDifficulty.Extreme:
			str = "Extreme";
			break;
		}
		return str;
	}
}
