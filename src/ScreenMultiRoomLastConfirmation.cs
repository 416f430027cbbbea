/// <summary>
/// Screen multi room last confirmation.
/// </summary>
public class ScreenMultiRoomLastConfirmation : GarbezaScreenBase
{
	// 現在表示している（Scene）MultiRoomLastConfirmation
	private SceneMultiRoomLastConfirmation currentScene;

	/// <summary>
	/// The title shows the host quest title followed by its difficulty in upper case.
	/// </summary>
	private UILabel m_TitleLabel;

	/// <summary>
	/// These three are filled by InitConfirmationPlayerList. The arrays hold four slots, indexed 0
	/// to 3.
	/// </summary>
	private UnityEngine.GameObject m_PlayerAllObj = null;
	private UnityEngine.GameObject[] m_PlayerObj = null;
	private LastConfirmationPlayerUI[] m_PlayerDosplays = null;

	// 決定ボタン
	private GarbezaSsSpritePlayer m_decisionButtonPlayer;
	// 決定ボタン.決定ボタン
	public GarbezaUIButton DecisionBtn {get; set;}
	private UICameraShakeController m_UICameraShakeController;

	/// <summary>
	/// This is true from DecisionButtonPlayerIn until DecisionButtonPlayerHide. It stops In from
	/// replaying and gates Out and Hide.
	/// </summary>
	private bool m_isDecisionButton = false;

	/// <summary>
	/// オブジェクト作成イベント用関数.
	/// </summary>
	protected override void OnCreate()
	{
		// スケーラー オブジェクトを取得する.
		var goUIScaler = ScreenManager.GetGameObject("AnchorMultiRoomLastConfirmationFront");

		GarbezaUIButton garbezaUIButton = null;

		// currentScene can be null here, and InitConfirmationPlayerList returns early in that
		// case.
		currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiRoomLastConfirmation;

		UnityEngine.GameObject nextGameObject;

		// タイトル作成.
		bool isSuccessFindChild = Utility.FindChildNullCheck(goUIScaler.transform,
			GameConst.FILE_DEF_PATH + "/TitleAll/ScreenTitleAll/TitleLabel",
			out nextGameObject);

		bool isSuccessFindComponet = Utility.ComponentNullCheck<UILabel>(nextGameObject, out m_TitleLabel);

		if (!isSuccessFindChild || !isSuccessFindComponet)
		{
			return;
		}

		// For example, title "Forest" with a difficulty whose ToString is "Hard" gives
		// "Forest【HARD】".
		string roomTagetLabel = string.Format("{0}",
			StaticGameVarbs.HostQuestData.Title
		);

		roomTagetLabel += string.Format("【{0}】",
			StaticGameVarbs.HostQuestData.Difficulty.ToString().ToUpper()
		);

		m_TitleLabel.text = roomTagetLabel;

		isSuccessFindChild = Utility.FindChildNullCheck(goUIScaler.transform,
			GameConst.FILE_DEF_PATH + "/TitleAll/BackButtonAll/Home",
			out nextGameObject);

		isSuccessFindComponet = Utility.ComponentNullCheck<GarbezaUIButton>(nextGameObject, out garbezaUIButton);

		if (!isSuccessFindChild || !isSuccessFindComponet)
		{
			return;
		}

		// The back button goes straight to the scene's PopDoneButton, with no fade.
		garbezaUIButton.FinishCallback =  delegate(GarbezaUIButton button)
		{
			// ボタンのコールバックから画面遷移を行う.
			currentScene.PopDoneButton();
		};

		//　共通ボタン.ホームボタン
		CommonHomeUI commonHomeUi = null;

		isSuccessFindChild = Utility.FindChildNullCheck(goUIScaler.transform,
			GameConst.FILE_DEF_PATH + "/TitleAll/ScreenTitleAll/GlobalMenuButtonAll",
			out nextGameObject);

		if (!isSuccessFindChild)
		{
			return;
		}

		commonHomeUi = Utility.SetComponent<CommonHomeUI>(nextGameObject);
		// The home button's finish goes straight to the scene's PopHomeButton.
		commonHomeUi.FinishCallback = currentScene.PopHomeButton;

		// 決定ボタン紙吹雪取得.
		isSuccessFindChild = Utility.FindChildNullCheck(goUIScaler.transform,
			GameConst.FILE_DEF_PATH + "/TitleAll/DecisionButtonPlayer",
			out nextGameObject);

		// m_decisionButtonPlayer is used later by the confetti In, Out, Hide and Reset methods.
		isSuccessFindComponet = Utility.ComponentNullCheck<GarbezaSsSpritePlayer>(nextGameObject, out m_decisionButtonPlayer);

		isSuccessFindChild = Utility.FindChildNullCheck(goUIScaler.transform,
			GameConst.FILE_DEF_PATH,
			out nextGameObject);

		if (!isSuccessFindChild)
		{
			return;
		}

		// 決定ボタンカメラシェイクコントローラー.
		nextGameObject = GarbezaUIUtility.CreateGameObject("ShakePrm", nextGameObject,
			GameConst.LASTCONFIRMATION_RESOURCE_PATH + "ShakePrm");
		// The shake controller is created from a prefab under the front UIScaler.
		// DecisionButtonPlayerIn calls its WaitShakeUICamera.
		isSuccessFindComponet = Utility.ComponentNullCheck<UICameraShakeController>(nextGameObject, out m_UICameraShakeController);

		if (!isSuccessFindComponet)
		{
			return;
		}

		// プレイヤー一覧.
		goUIScaler = ScreenManager.GetGameObject("AnchorMultiRoomLastConfirmation");

		// The decision button and the player list live under the non-front anchor.
		isSuccessFindChild = Utility.FindChildNullCheck(goUIScaler.transform,
			GameConst.FILE_DEF_PATH + "/PlayerAll/Decision",
			out nextGameObject);

		isSuccessFindComponet = Utility.ComponentNullCheck<GarbezaUIButton>(nextGameObject, out garbezaUIButton);

		if (!isSuccessFindChild || !isSuccessFindComponet)
		{
			return;
		}

		// 決定ボタン.決定ボタン.
		DecisionBtn = garbezaUIButton;

		// 決定ボタン紙吹雪非表示.
		m_decisionButtonPlayer.gameObject.SetActive(false);

		// Non-hosts never see the decision button, and the confetti methods also return early for
		// them.
		if(!StaticGameVarbs.IsMultiPlayerHost)
		{
			// 決定ボタン  hide用.
			DecisionBtn.gameObject.SetActive(false);
		}
		// 決定ボタン.決定ボタン.
		DecisionBtn.ClickCallback = delegate(GarbezaUIButton button)
		{
			// The click turns taps off and sends the confetti out. The finish then reports the
			// decision to the scene.
			Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);

			// 決定ボタン紙吹雪退場.
			DecisionButtonPlayerOut();
		};

		DecisionBtn.FinishCallback =  delegate(GarbezaUIButton button)
		{
			currentScene.SendLastConfirmationDoneButton();
		};

		// The button starts disabled and its label turned off. Only the In animation's completion
		// enables it.
		DecisionBtn.IsEnableLabel = false;
		DecisionBtn.SetEnable(false, true);

		// 参加者情報
		InitConfirmationPlayerList();
	}

	/// <summary>
	/// 初期化イベント用関数.
	/// </summary>
	/// <returns>true - 初期化を完了した, false - 初期化を失敗した</returns>
	protected override bool OnInitialize()
	{
		return true;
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
		return true;
	}

	/// <summary>
	/// Updates the status footer.
	/// </summary>
	public void UpdateStatusFooter()
	{
	}


	// プレイヤー一覧.

	/// <summary>
	/// Inits the confirmation player list.
	/// </summary>
	public void InitConfirmationPlayerList()
	{
		// No player list is built without the scene, because the update methods read its
		// MultiPlayersDict.
		if (currentScene == null)
		{
			return;
		}
		var goUIScaler = Toolbox.Get<GarbezaScreenManager>().GetGameObject("AnchorMultiRoomLastConfirmation");

		// The PlayerAll parent is looked up once and kept for later calls.
		if (m_PlayerAllObj == null)
		{
			bool isSuccessFindChild = Utility.FindChildNullCheck(goUIScaler.transform,
				"AnchorCenter/UIScaler/PlayerAll",
				out m_PlayerAllObj);
			if (!isSuccessFindChild)
			{
				return;
			}
		}

		// There are always four slots, and the arrays are created once and reused when this runs
		// again.
		if (m_PlayerObj == null)
		{
			m_PlayerObj = new UnityEngine.GameObject[4];
		}

		if (m_PlayerDosplays == null)
		{
			m_PlayerDosplays = new LastConfirmationPlayerUI[4];
		}

		for (int i = 0; i < 4; i++)
		{
			// The slots are named Player_01 to Player_04.
			string title = "Player_0" + (i + 1);

			bool isSuccessFindChild = Utility.FindChildNullCheck(m_PlayerAllObj.transform,
				title,
				out m_PlayerObj[i]);

			// A missing slot object stops the loop, so the slots after it stay null.
			if(!isSuccessFindChild)
			{
				return;
			}

			// Each slot starts in other mode, with its parameters cleared and its indicator
			// hidden.
			m_PlayerDosplays[i] = LastConfirmationPlayerUI.CreateUI(m_PlayerObj[i], title);
			m_PlayerDosplays[i].InitClassRank();
			m_PlayerDosplays[i].SetOtherMode(true);
			m_PlayerDosplays[i].ResetPrmDisplay();
			m_PlayerDosplays[i].SetIndicatorActive(false);
		}
	}

	/// <summary>
	/// Updates the confirmation player list.
	/// </summary>
	/// <param name="userId">User identifier.</param>
	/// <param name="no">No.</param>
	public void UpdateConfirmationPlayerList(string userId, int no)
	{
		// 参加プレイしているキャラクターは1体のみ
		var charaData = currentScene.MultiPlayersDict[userId].Characters[0];
		// no is a slot index from 0 to 3. Only the first character of the player found under
		// userId is shown.
		m_PlayerDosplays[no].SetOtherMode(true);
		m_PlayerDosplays[no].UpdatePrmDisplay(currentScene.MultiPlayersDict[userId], charaData);
	}

	/// <summary>
	/// Removes the confirmation player list.
	/// </summary>
	/// <param name="no">No.</param>
	public void RemoveConfirmationPlayerList(int no = 0)
	{
		// This clears slot no, which is 0 by default.
		m_PlayerDosplays[no].ResetPrmDisplay();
	}
	/// <summary>
	/// Hides the confirmation player indicator.
	/// </summary>
	/// <param name="no">No.</param>
	public void UpdateConfirmationPlayerIndicator(int no)
	{
		// This hides slot no's indicator, and RemoveConfirmationIndicator below shows it.
		m_PlayerDosplays[no].SetIndicatorActive(false);
	}
	/// <summary>
	/// Shows the confirmation player indicator.
	/// </summary>
	/// <param name="no">No.</param>
	public void RemoveConfirmationIndicator(int no = 0)
	{
		// This shows the indicator of slot no, which is 0 by default.
		m_PlayerDosplays[no].SetIndicatorActive(true);
	}

	/// <summary>
	/// Resets the decision button player in.
	/// </summary>
	public void ResetDecisionButtonPlayerIn()
	{
		m_decisionButtonPlayer.Loop();
	}

	/// <summary>
	/// 決定ボタン紙吹雪登場.
	/// </summary>
	public void DecisionButtonPlayerIn()
	{
		// ホスト以外は何もしない.
		if(!StaticGameVarbs.IsMultiPlayerHost)
		{
			return;
		}

		// 決定ボタン紙吹雪再生中の場合は何もしない.
		if(m_isDecisionButton)
		{
			return;
		}

		// 決定ボタン紙吹雪表示.
		m_decisionButtonPlayer.gameObject.SetActive(true);

		// The sound plays as the confetti enters. The button becomes pressable only when the In
		// animation calls back.
		PlaySe("PLAY_SE_0011");
		m_decisionButtonPlayer.In(delegate ()
		{
			// 決定ボタン押せるように.
			DecisionBtn.SetEnable(true, false);
		});

		// 決定ボタン紙吹雪カメラシェイクできるまでに待ち時間をセット.
		m_UICameraShakeController.WaitShakeUICamera();

		// The flag is set at once, so calls made before the animation ends are ignored.
		m_isDecisionButton = true;
	}

	/// <summary>
	/// 決定ボタン紙吹雪退場.
	/// </summary>
	public void DecisionButtonPlayerOut()
	{
		// ホスト以外は何もしない.
		if(!StaticGameVarbs.IsMultiPlayerHost)
		{
			return;
		}

		// 決定ボタン紙吹雪登場していない場合は何もしない.
		if(!m_isDecisionButton)
		{
			return;
		}

		// 決定ボタン紙吹雪表示.
		m_decisionButtonPlayer.gameObject.SetActive(true);

		// Out leaves the flag set, so In stays blocked until DecisionButtonPlayerHide clears it.
		m_decisionButtonPlayer.Out(null);

		// 決定ボタン押せないように.
		DecisionBtn.SetEnable(false, false);
	}

	
	/// <summary>
	/// 決定ボタン紙吹雪非表示
	/// </summary>
	public void DecisionButtonPlayerHide()
	{
		// ホスト以外は何もしない.
		if(!StaticGameVarbs.IsMultiPlayerHost)
		{
			return;
		}

		// 決定ボタン紙吹雪登場していない場合は何もしない.
		if(!m_isDecisionButton)
		{
			return;
		}

		// 決定ボタン紙吹雪非表示.
		m_decisionButtonPlayer.gameObject.SetActive(false);

		// Hide disables the button and clears the flag, so the next DecisionButtonPlayerIn can
		// play again.
		DecisionBtn.SetEnable(false, false);

		m_isDecisionButton = false;
	}

	/// <summary>
	/// SE再生.
	/// </summary>
	/// <param name="seId">Se identifier.</param>
	protected void PlaySe(string seId)
	{
		// The sound is played with null as the second argument.
		Toolbox.Get<SoundManager>().PlaySe(seId, null);
	}
}
