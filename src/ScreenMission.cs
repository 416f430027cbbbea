/*
 * Runs the mission board screen. OnCreate checks that the current scene is a SceneMission and
 * finds the two scaler objects under the mission anchors. OnInitialize then works as a step
 * machine over LoadProcess, so the board, detail window, input shield and header are built only
 * after the icon order list is ready, and it returns true once the fade has resumed. Tapping a
 * board item opens the detail window over the input shield. The RECEIVE and CHALLENGE buttons turn
 * off screen-wide tap reception on click, and the two public methods are the entry points for
 * their results. Closing the window turns the ruby button back on and drops the shield.
 */
using System.Linq;

/// <summary>
/// スクリーン ミッション ボード.
/// </summary>
public class ScreenMission : GarbezaScreenBase
{
	/// <summary>
	/// 読み込み処理.
	/// </summary>
	protected enum LoadProcess
	{
		/// <summary>
		/// OnInitialize moves through these steps with ++, so the members must stay in this order.
		/// </summary>
		Init = 0,       //!< 初期化.
		Loading,        //!< 読み込み中.
		/// <summary>
		/// FadeWait lasts for one OnInitialize call, and the next call moves on to Fading.
		/// </summary>
		FadeWait,	    //!< フェード待ち.
		Fading,         //!< フェード中.
		Completed,      //!< 完了.
	}

	/// <summary>
	/// ゲームメインシーン.
	/// </summary>
	private SceneMission m_scene;

	/// <summary>
	/// ユーザーデータ アンカー オブジェクト.
	/// </summary>
	private UnityEngine.GameObject m_goAnchorUserData;

	/// <summary>
	/// GUI スケーラー.
	/// </summary>
	private UnityEngine.GameObject m_goGUIScaler;

	/// <summary>
	/// フロント GUI スケーラー.
	/// </summary>
	private UnityEngine.GameObject m_goFrontGUIScaler;

	/// <summary>
	/// ユーザールビーUI.
	/// </summary>
	private CommonUserRubyUI m_userRubyUI;

	/// <summary>
	/// ユーザーゴールドUI.
	/// </summary>
	private CommonUserGoldUI m_userGoldUI;

	/// <summary>
	/// 戻るボタン.
	/// </summary>
	private GarbezaUIButton m_backButton;

	/// <summary>
	/// HOME （画面右上）ボタン.
	/// </summary>
	private CommonHomeUI m_homeButton;


	/// <summary>
	/// ミッションボード.
	/// </summary>
	private MissionBoard m_missionBoard;

	/// <summary>
	/// ミッション詳細ウィンドウ.
	/// </summary>
	private MissionDetailWindow m_detailWindow;

	/// <summary>
	/// インプットシールド.
	/// </summary>
	private InputShieldUI m_inputShield;


	/// <summary>
	/// 読み込みプロセス.
	/// </summary>
	private LoadProcess m_LoadProcess;

	/// <summary>
	/// ミッションへのチャレンジ中.
	/// </summary>
	private bool m_isChallengeToMission;


	/// <summary>
	/// オブジェクト作成イベント用関数.
	/// </summary>
	protected override void OnCreate()
	{
		// シーン ミッションである事を確認する.
		m_scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMission;
		// If the current scene is not a SceneMission, the method returns before any scaler lookup,
		// so m_goGUIScaler and m_goFrontGUIScaler stay null.
		if (m_scene == null)
		{
			Console.LogError("Not Current Scene SceneMission", true);
			return;
		}

		// スケーラー オブジェクトを取得する.
		var goAnchorUIScaler = Toolbox.Get<GarbezaScreenManager>().GetGameObject("AnchorMission");
		// m_goGUIScaler is the parent searched later by InitializeGUI and InitializeHeader.
		if (!Utility.FindChildNullCheck(goAnchorUIScaler.transform, GameConst.FILE_DEF_PATH, out m_goGUIScaler))
		{
			return;
		}

		var goAnchorUIFrontScaler = Toolbox.Get<GarbezaScreenManager>().GetGameObject("AnchorMissionFront");
		// m_goFrontGUIScaler is the parent searched later by InitializeFrontGUI.
		if (!Utility.FindChildNullCheck(goAnchorUIFrontScaler.transform, GameConst.FILE_DEF_PATH, out m_goFrontGUIScaler))
		{
			return;
		}
	}

	/// <summary>
	/// 初期化イベント用関数.
	/// </summary>
	/// <returns>true - 初期化を完了した, false - 初期化を失敗した</returns>
	protected override bool OnInitialize()
	{
		// The caller repeats OnInitialize until it returns true, and each call acts only on the
		// current step. Trace: call 1 goes from Init to Loading and starts the list; later calls
		// return false while the step is Loading; the load callback sets FadeWait; the next call
		// sets Fading; the fade callback sets Completed.
		switch (m_LoadProcess)
		{
			case LoadProcess.Init:
				// The step advances before the asynchronous load starts, so later calls land in
				// Loading and do not start a second load.
				m_LoadProcess++;
				//! アイコンを作るのに必要なリスト用意しておく
				IconCacheLoader.CreateOrderList(
					StaticGameVarbs.ItemBundleNameList.Keys.ToArray(),
                    () =>
                    {
                        // Nothing here reads the fields set by the later initializers. The board
                        // click callback uses m_detailWindow, m_inputShield and m_userRubyUI only
                        // when it fires, after all three initializers have run.
                        InitializeGUI();
                        InitializeFrontGUI();
                        InitializeHeader();
                        // The step moves from Loading to FadeWait only after the GUI has been
                        // built.
                        m_LoadProcess++;
                    }
				);
				break;
			// Only the CreateOrderList callback moves the step out of Loading.
			case LoadProcess.Loading:
				break;
			case LoadProcess.FadeWait:
				m_LoadProcess++;
				break;
			case LoadProcess.Fading:
				// The step reaches Completed only from the FadeResume callback.
				ScreenMaskFade.FadeResume(FadeType.NoneSelected, () => { m_LoadProcess++; });
				break;
			case LoadProcess.Completed:
				break;
		}

		// This returns true only in the Completed step.
		return m_LoadProcess == LoadProcess.Completed;
	}

	/// <summary>
	/// 開始イベント用関数.
	/// </summary>
	/// <returns>true - 開始を完了した, false - 開始を失敗した</returns>
	protected override bool OnStart()
	{
		return true;
	}

	/// <summary>
	/// 更新イベント用関数.
	/// </summary>
	protected override void OnUpdate()
	{
	}

	/// <summary>
	/// 停止イベント用関数.
	/// </summary>
	/// <returns>true - 停止を完了した, false - 停止を失敗した</returns>
	protected override bool OnStop()
	{
		return true;
	}

	/// <summary>
	/// 破棄イベント用関数.
	/// </summary>
	/// <returns>true - 破棄を完了した, false - 破棄を失敗した</returns>
	protected override bool OnTerminate()
	{
        // The user-data anchor is removed only after a successful challenge response. Otherwise it
        // stays in the FrontGUI layer, and the next InitializeHeader finds it and reactivates it
        // instead of creating a new one.
        if(m_isChallengeToMission && m_goAnchorUserData != null)
		{
			ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.FrontGUI, m_goAnchorUserData);
			m_goAnchorUserData = null;
		}

		return true;
	}

	/// <summary>
	/// ミッションボード更新完了後.
	/// </summary>
	public void ConnectFinishUpdateMissionBoard()
	{
		// Only the first reward item decides whether a ruby or gold count-up animation plays.
		if (m_detailWindow.Mission.RewardItemList.Count > 0)
		{
			// ピックアップ表示.
			if (m_detailWindow.Mission.RewardItemList[0].Type == ItemType.Ruby)
			{
				// 報酬がルビーの場合.

				ScreenManager.SetEventReceiver(false);

				// The animation starts from the balance before the reward. For example, Ruby 150
				// with AddRuby 50 starts the count at 100 and adds 50.
				var ruby = StaticGameVarbs.PlayerUserStatus.Ruby - StaticGameVarbs.PlayerUserStatus.AddRuby;

				// Taps stay off until this animation finishes. Its callback turns them back on,
				// then refreshes the board and closes the window.
				m_userRubyUI.PlayAnimation(ruby, StaticGameVarbs.PlayerUserStatus.AddRuby, m_detailWindow.Icon.transform, delegate()
				{
					// ミッション報酬獲得後は、画面のタップ受付を開始する.
					ScreenManager.SetEventReceiver(true);

					FinishUpdateMissionBoard();
				} );
			}
			else if(m_detailWindow.Mission.RewardItemList[0].Type == ItemType.Gold)
			{
				// 報酬がゴールドの場合.

				ScreenManager.SetEventReceiver(false);

				// This works like the ruby case. For example, Gold 1000 with AddGold 200 counts
				// from 800.
				var gold = StaticGameVarbs.PlayerUserStatus.Gold - StaticGameVarbs.PlayerUserStatus.AddGold;

				m_userGoldUI.PlayAnimation(gold, StaticGameVarbs.PlayerUserStatus.AddGold, m_detailWindow.Icon.transform, delegate()
				{
					// ミッション報酬獲得後は、画面のタップ受付を開始する.
					ScreenManager.SetEventReceiver(true);

					FinishUpdateMissionBoard();
				} );
			}
			else
			{
				// Any other first reward type skips the animation and goes straight to the board
				// refresh.
				FinishUpdateMissionBoard();
			}
		}
		else
		{
			// With no rewards at all, the board is refreshed and the window closed at once.
			FinishUpdateMissionBoard();
		}
	}

	/// <summary>
	/// チャレンジ処理が完了したとき処理.
	/// </summary>
	/// <param name="isSuccess">true - 成功, false - 失敗.</param>
	public void ResponsedChallengeToMission(bool isSuccess)
	{
		// On success the flag is set, so OnTerminate later removes the user-data anchor. On
		// failure taps are turned back on, because the CHALLENGE click turned them off.
		if (isSuccess)
		{
			m_isChallengeToMission = true;
		}
		else
		{
			ScreenManager.SetEventReceiver(true);
		}
	}

	/// <summary>
	/// GUI　コンテンツ情報設定切替
	/// </summary>
	private void InitializeGUI()
	{
		// ミッションボード取得
		if (!Utility.FindChildAndComponentNullCheck<MissionBoard>(m_goGUIScaler, "BoardAll", out m_missionBoard))
		{
			// If the board is missing, no click callback is set, so no item can open the detail
			// window.
			return;
		}

		// 初期化.
		m_missionBoard.Initialize();

		// アイコンをタップした時のコールバック.
		m_missionBoard.ClickCallback = delegate(MissionScrollItemUI missionUI)
		{
			// The window shows the tapped item's mission, and that mission is later read by the
			// RECEIVE and CHALLENGE callbacks.
			m_detailWindow.SetMission(missionUI.Mission);

			// The open completion callback does nothing.
			m_detailWindow.Open(delegate()
			    {
				});


			// ユーザーデータの更新処理を行えないよういUIを無効にする.
			m_userRubyUI.SetButtonEnable(false);


			// インプットシールドを有効にする.
			m_inputShield.SetEnable(true);
		};
	}

	/// <summary>
	/// フロント GUI コンテンツ情報設定切替.
	/// </summary>
	private void InitializeFrontGUI()
	{
		// インプットシールドの取得.
		if (!Utility.FindChildAndComponentNullCheck<InputShieldUI>(m_goFrontGUIScaler, "Shield", out m_inputShield))
		{
			// Without the shield, the detail window and its button callbacks are never set up.
			return;
		}

		// インプットシールドの初期化.
		m_inputShield.SetEnable(false);

		// ミッション詳細ウィンドウ取得
		if (!Utility.FindChildAndComponentNullCheck<MissionDetailWindow>(m_goFrontGUIScaler, "WindowAll", out m_detailWindow))
		{
			return;
		}

		// RECEIVEボタン.
		m_detailWindow.ReceiveButton.ClickCallback = delegate(GarbezaUIButton button)
		{
			// The click turns taps off. The finish callback turns them on again as its first step.
			ScreenManager.SetEventReceiver(false);
		};

		m_detailWindow.ReceiveButton.FinishCallback = delegate(GarbezaUIButton button)
		{
			ScreenManager.SetEventReceiver(true);

			// Only a mission in the Clear state grants rewards; in any other state RECEIVE just
			// closes the window.
			if(m_detailWindow.Mission.State == MissionState.Clear)
			{
				// ミッションの状態が Clear の場合は、報酬がもらえます.

				// 受け取れる報酬を走査する.
				int count = m_detailWindow.Mission.RewardItemList.Count;

				// Every reward is checked. If any weapon or costume reward finds the carry limit
				// exceeded, the whole claim stops and the window stays open. Otherwise
				// ConnectMissionGetReward is called once for the mission.
				for(int i = 0; i < count; i++)
				{
					var itemType = m_detailWindow.Mission.RewardItemList[i].Type;

					// ロールかコスプレ
					if(itemType == ItemType.Weapon || itemType == ItemType.Costume)
					{
						if(StaticGameVarbs.CheckCarryItemOver(GarbezaScreenManager.Layer.FrontGUI, null))
						{
							// 所持数の上限を超過していたら、受け取らずに中止.

							return;
						}
					}
				}

				// ミッション達成報酬獲得.
				m_scene.ConnectMissionGetReward(m_detailWindow.Mission);
			}
			else
			{
				// ミッション詳細アニメーションを閉じる.
				CloseDetailWindow();
			}
		};

		// CLOSEボタン.
		m_detailWindow.CloseButton.FinishCallback = delegate(GarbezaUIButton button)
		{
			// ミッション詳細アニメーションを閉じる.
			CloseDetailWindow();
		};

		Utility.DisableMultipleInput(m_detailWindow.CloseButton);

		// CHALLENGEボタン.
		m_detailWindow.ChallengeButton.ClickCallback = delegate(GarbezaUIButton button)
		{
			ScreenManager.SetEventReceiver(false);
		};

		// Taps come back on here when the mission has no challenge data, or when SetLinkAction
		// left no server request connecting. While a request is connecting they stay off, and
		// ResponsedChallengeToMission(false) turns them back on.
		m_detailWindow.ChallengeButton.FinishCallback = delegate(GarbezaUIButton button)
		{
			//リンク先が設定されているかを確認.
			if (m_detailWindow.Mission != null && m_detailWindow.Mission.ChallengeData != null)
			{
				LinkCommander.SetLinkAction(m_detailWindow.Mission.ChallengeData);
				
				// If no request started, the failed action is logged with its action code.
				if (Toolbox.Get<ServerConnectManager>().IsRequestConnecting() == false)
				{
					ScreenManager.SetEventReceiver(true);
					
					Console.LogErrorFormat("Action Failed : JumpSceneName = {0}", m_detailWindow.Mission.ChallengeData.ActionCode);
				}
			}
			else
			{
				ScreenManager.SetEventReceiver(true);
			}
		};
	}

	/// <summary>
	/// ヘッダー更新設定切替
	/// </summary>
	private void InitializeHeader()
	{
		// 戻るボタン取得
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "BackAll/UIButton_Back", out m_backButton))
		{
			return;
		}

		// HOME ボタン取得
		if (!Utility.FindChildAndComponentNullCheck<CommonHomeUI>(m_goGUIScaler, "TitleAll/GlobalMenuButtonAll", out m_homeButton))
		{
			return;
		}

		// The back button pops the scene only after the LeftWave fade has run.
		m_backButton.FinishCallback = delegate(GarbezaUIButton button)
		{
            ScreenMaskFade.DefaultRun(FadeType.LeftWave, ()=> {
                Toolbox.Get<SceneManager>().PopScene();
			}, isVisit: true);
		};

		Utility.DisableMultipleInput(m_backButton);



		// ユーザーデータアンカー.
		m_goAnchorUserData = ScreenManager.GetGameObject(GarbezaScreenManager.Layer.FrontGUI, "AnchorUserData");

		// An AnchorUserData object that already exists in the FrontGUI layer is reused and
		// reactivated. Otherwise one is created from the prefab path and registered in that layer.
		if(m_goAnchorUserData == null)
		{
			m_goAnchorUserData = GarbezaUIUtility.CreateGameObject("AnchorUserData", ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI), "2D/Parts/Common/AnchorUserData");

			ScreenManager.AddObject(GarbezaScreenManager.Layer.FrontGUI, m_goAnchorUserData, false);
		}
		else
		{
			m_goAnchorUserData.SetActive(true);
		}

		// ユーザーデータ.
		UnityEngine.GameObject goUserDataUIScaler = null;
		UnityEngine.GameObject goUserAll = null;

		// The && chain stops at the first failed lookup, so m_userRubyUI or m_userGoldUI can stay
		// null. UserAll is hidden only when all four lookups succeed.
		if (Utility.FindChildNullCheck(m_goAnchorUserData.transform, GameConst.FILE_DEF_PATH, out goUserDataUIScaler)
		    && Utility.FindChildNullCheck(goUserDataUIScaler.transform, "UserAll", out goUserAll)
			&& Utility.FindChildAndComponentNullCheck<CommonUserRubyUI>(goUserDataUIScaler, "UserRubyAll", out m_userRubyUI)
		    && Utility.FindChildAndComponentNullCheck<CommonUserGoldUI>(goUserDataUIScaler, "UserCoinAll", out m_userGoldUI))
		{
			goUserAll.SetActive(false);
		}
	}

	/// <summary>
	/// 詳細ウィンドウを閉じる.
	/// </summary>
	/// <param name="finishCallback">完了コールバック処理.</param>
	private void CloseDetailWindow(System.Action finishCallback = null)
	{
		// ミッション詳細アニメーションを閉じる.
		m_detailWindow.Close(delegate()
		{
			// ユーザーデータの更新処理が行えるようUIを有効にする.
			m_userRubyUI.SetButtonEnable(true);

			// インプットシールドを無効にする.
			m_inputShield.SetEnable(false);

			// The callback is optional, and none of the calls in this class pass one.
			if (finishCallback != null)
			{
				finishCallback();
			}
		});
	}

	/// <summary>
	/// ミッションボードを更新後の処理.
	/// </summary>
	private void FinishUpdateMissionBoard()
	{
		// ミッションボードの再配置アニメーション.
		m_missionBoard.ReInitializeScroll();

		// ミッション詳細アニメーションを閉じる.
		CloseDetailWindow();
	}
}
