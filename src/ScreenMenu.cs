/*
 * Runs a menu screen. On creation it queues four TaskPlayer steps: bind the device-transfer UI,
 * find the front scaler and input shield and build three agreement-style dialogs, wire every menu
 * button, then configure the tutorial menu and resume the fade. Each button's click turns screen
 * input off; its finish turns input back on and sends the button's enum value to PressButton.
 * PressButton opens dialogs, web views, message boxes or tutorial steps, or hands off to the
 * current SceneMenu. Fields set by those steps (scaler, shield, dialogs, tutorial menu, transfer
 * UI) are read later by the handlers.
 */
using System;
using UnityEngine;

/// <summary>
/// スクリーンメニュー.
/// </summary>
public class ScreenMenu : GarbezaScreenBase
{
	/// <summary>
	/// ボタンの種類.
	/// </summary>
	private enum Buttons
	{
		/// <summary>
		/// Each value needs an entry in both GetPath and PressButton. InitializeButtonsAll walks
		/// the values in declaration order, so a value with no path is never wired, and a value
		/// with no handler is wired but does nothing.
		/// </summary>
		Back,         // 戻る（ホームへ戻る）
		LoginBonus,   // ログインボーナス
		Option,       // オプション
		Trans,        // データ引継ぎ（トランスファー）
		Rules,        // 利用規約
		CopyRight,    // 著作権
		Help,         // ヘルプ
		Purchase,     // 変動した所有ルビとフリールビを確認
		Title,        // タイトルへ戻る
		Policy,       // プライバシーポリシー
		Mail,         // メール
		LobiCommunity,// Lobiコミュニティ
		CampaignCode, // 招待コード.
		Tutorial,     // チュートリアル.
		Prologue,     // 序章はじめから.
		Tutorial1,    // チュートリアル1.
		Tutorial2,    // チュートリアル2.
		Tutorial3,    // チュートリアル3.
		Tutorial4,    // チュートリアル4.
		TutorialClose // チュートリアル終了.
	}

	/// <summary>
	/// Used only to build TutorialMenuPath, which is looked up under the AnchorTutorialMenuFront
	/// anchor rather than the main menu anchors.
	/// </summary>
	private const string ScalerPath   = "AnchorCenter/UIScaler";

	private const string AnchorTutorialFrontName = "AnchorTutorialMenuFront";

	private const string TutorialMenuPath = ScalerPath+"/WindowAll";

	/// <summary>
	/// Created in OnCreate. OnInitialize reports readiness from whether this field is null.
	/// </summary>
	private TaskPlayer      m_TaskPlayer;
	private GameObject      m_goFrontGUIScaler;
	private InputShieldUI   m_shield;
	/// <summary>
	/// The lookup that fills this is not checked. While it stays null, TutorialWindow returns at
	/// once and the tutorial list can neither open nor close.
	/// </summary>
	private TweenScale      m_tutorialWindow;
	/// <summary>
	/// Terms of service, privacy policy and ruby detail each get their own instance of the same
	/// dialog type. Their loading indicator doubles as a "content not yet loaded" flag.
	/// </summary>
	private AgreementAllUI  m_AgreementAllUI;
	private AgreementAllUI  m_PrivacyPolicyUI;
	private AgreementAllUI  m_RubyDetailUI;
	private TutorialMenu    m_tutorialMenu;
	private DeviceTransferUI m_DeviceTransferUI;
	private CampaignCodeUI  m_CampaignCodeUI;

	// WebルビUI処理後コールバック
	private static Action<bool> rubyWebClosedCallback;
	// WebカスタマーUI処理後コールバック
	private static Action<bool> customerWebClosedCallback;

	/// <summary>
	/// UIボタンとパスの変換.
	/// </summary>
	/// <returns>パス</returns>
	/// <param name="a_buttonType">UIボタンの種類</param>
	private static string GetPath(Buttons a_buttonType)
	{
		// Back sits directly under FILE_DEF_PATH, the tutorial buttons under the popup's
		// ButtonAll, and all others under the scroll grid. LobiCommunity maps to "/Lobi", not to
		// its enum name.
		switch (a_buttonType)
		{
		// 戻るボタン
		case Buttons.Back:
			return GameConst.FILE_DEF_PATH + "/BackButtonAll/UIButton_Back";
		case Buttons.LoginBonus:
			return ScrollGridPath + "/LoginBonus";
		case Buttons.Option:
			return ScrollGridPath + "/Option";
		case Buttons.Trans:
			return ScrollGridPath + "/Trans";
		case Buttons.Rules:
			return ScrollGridPath + "/Rules";
		case Buttons.CopyRight:
			return ScrollGridPath + "/CopyRight";
		case Buttons.Help:
			return ScrollGridPath + "/Help";
		case Buttons.Purchase:
			return ScrollGridPath + "/Purchase";
		case Buttons.Title:
			return ScrollGridPath + "/Title";
		case Buttons.Policy:
			return ScrollGridPath + "/Policy";
		case Buttons.Mail:
			return ScrollGridPath + "/Mail";
		case Buttons.LobiCommunity:
			return ScrollGridPath + "/Lobi";
	    case Buttons.CampaignCode:
            return ScrollGridPath + "/CampaignCode";
        case Buttons.Tutorial:
			return ScrollGridPath + "/Tutorial";
		case Buttons.Prologue:
			return TutorialButtonPath + "/PrologueButton";
		case Buttons.Tutorial1:
			return TutorialButtonPath + "/Tutorial01Button";
		case Buttons.Tutorial2:
			return TutorialButtonPath + "/Tutorial02Button";
		case Buttons.Tutorial3:
			return TutorialButtonPath + "/Tutorial03Button";
		case Buttons.Tutorial4:
			return TutorialButtonPath + "/Tutorial04Button";
		case Buttons.TutorialClose:
			return TutorialButtonPath + "/CloseAll/CloseButton";
		default:
			break;
		}
		// An unmapped value yields an empty path. InitializeButtonsAll then finds nothing under
		// either anchor and skips that value.
		return (string.Empty);
	}

	/// <summary>
	/// Evaluates to null when the current scene is not a SceneMenu, so every handler that goes
	/// through it needs the menu scene to be current.
	/// </summary>
	private SceneMenu sceneMenu
	{
		get
		{
			return (Toolbox.Get<SceneManager>().CurrentScene as SceneMenu);
		}
	}

	private GarbezaSystemText SystemText
	{
		get
		{
			return Toolbox.Get<GarbezaSystemText>();
		}
	}

	private MessageBoxManager MessageBox
	{
		get
		{
			return Toolbox.Get<MessageBoxManager>();
		}
	}

	/// <summary>
	/// Raises the create event.
	/// </summary>
	protected override void OnCreate()
	{
		m_TaskPlayer = Utility.SetComponent<TaskPlayer>(gameObject);

		// Queued first so that m_DeviceTransferUI is looked up before any button can reach the
		// Trans handler.
		m_TaskPlayer.AddTask(() => {
			InitializeDeviceTransferUI();
			return (true);
		}, null);

		// ボタンの初期化
		m_TaskPlayer.AddTask(() => {

			// パネルを取得
			var anchor    = Toolbox.Get<GarbezaScreenManager>().GetGameObject(AnchorFrontName);

			// AnchorCenter/UIScaler
			if (!Utility.FindChildNullCheck(anchor.transform, GameConst.FILE_DEF_PATH, out m_goFrontGUIScaler))		{
				// Returning false here leaves m_shield and all three dialogs unset. The handlers
				// that use them would then meet null fields.
				return (false);
			}

			// AnchorCenter/UIScaler/Shield
			if (!Utility.FindChildAndComponentNullCheck<InputShieldUI>(m_goFrontGUIScaler, "Shield", out m_shield))
			{
				return (false);
			}
			// The shield starts off. TutorialWindow turns it on while the tutorial list is open.
			m_shield.SetEnable(false);

			Utility.FindChildAndComponentNullCheck<TweenScale>(anchor, TutorialWindowPath, out m_tutorialWindow);

			// All three dialogs share the same wiring. A click disables screen input, and the
			// finish closes the dialog and re-enables input only once the close has completed, so
			// the menu cannot be pressed during the close animation.
			m_AgreementAllUI = AgreementAllUI.CreateUI(m_goFrontGUIScaler, null);
			m_AgreementAllUI.ConfirmButton.gameObject.SetActive(true);
			m_AgreementAllUI.ConfirmButton.ClickCallback = (btn) =>
			{
				ScreenManager.SetEventReceiver(false);
			};

			m_AgreementAllUI.ConfirmButton.FinishCallback = (btn) =>
			{
				m_AgreementAllUI.Close(() =>
				{
					ScreenManager.SetEventReceiver(true);
				});
			};

			// Same wiring as the terms dialog. The title and text are filled in only when
			// GoToPrivacyPolicy opens it.
			m_PrivacyPolicyUI = AgreementAllUI.CreateUI(m_goFrontGUIScaler, null);
			m_PrivacyPolicyUI.ConfirmButton.gameObject.SetActive(true);
			m_PrivacyPolicyUI.ConfirmButton.ClickCallback = (btn) =>
			{
				ScreenManager.SetEventReceiver(false);
			};

			m_PrivacyPolicyUI.ConfirmButton.FinishCallback = (btn) =>
			{
				m_PrivacyPolicyUI.Close(() =>
				{
					ScreenManager.SetEventReceiver(true);
				});
			};

			// Same wiring again. This instance's text comes from UpdateCarryRubyDetail after the
			// server update, not from a text bundle.
			m_RubyDetailUI = AgreementAllUI.CreateUI(m_goFrontGUIScaler, null);
			m_RubyDetailUI.ConfirmButton.gameObject.SetActive(true);
			m_RubyDetailUI.ConfirmButton.ClickCallback = (btn) =>
			{
				ScreenManager.SetEventReceiver(false);
			};

			m_RubyDetailUI.ConfirmButton.FinishCallback = (btn) =>
			{
				m_RubyDetailUI.Close(() =>
				{
					ScreenManager.SetEventReceiver(true);
				});
			};

			return (true);
		}, null);

		m_TaskPlayer.AddTask(() => {
			// Besides wiring the buttons, this sets m_tutorialMenu, which the next task
			// dereferences without a null check.
			InitializeButtonsAll();
			return (true);
		}, null);

		m_TaskPlayer.AddTask(() =>{
			m_tutorialMenu.InitializeState(Tutorial.Progress.End);
			// The right button starts the tutorial chosen in the list through the
			// TutorialMenu.Index overload. Left button 2 always restarts the prologue, and the
			// close button only hides the list.
			m_tutorialMenu.SetRightButtonCallback(
				() => { ScreenManager.SetEventReceiver(false); },
				(button) => {
					ToTutorial(m_tutorialMenu.currentIndex);
				});
			m_tutorialMenu.SetLeftButton2Callback(
				() => { ScreenManager.SetEventReceiver(false); },
				(button) => {
					ToTutorial(Tutorial.Progress.Prologue);
				});
			m_tutorialMenu.SetCloseButtonCallback(
				(button) => {
					TutorialWindow(false);
				});

			// Lifts the fade only after every setup step is done, so the menu appears already
			// wired.
			ScreenMaskFade.FadeResume(FadeType.NoneSelected);

			return true;
		}, null);


        m_TaskPlayer.PlayTask(true, null);
	}

	/// <summary>
	/// Raises the initialize event.
	/// </summary>
	protected override bool OnInitialize()
	{
		return (m_TaskPlayer == null);
	}

	/// <summary>
	/// Raises the start event.
	/// </summary>
	protected override bool OnStart()
	{
		// フェード中は動かない
		if (ScreenMaskFade.IsFading())
		{
			return (false);
		}

		return (true);
	}

	/// <summary>
	/// Raises the update event.
	/// </summary>
	protected override void OnUpdate()
	{
	}

	/// <summary>
	/// Raises the stop event.
	/// </summary>
	protected override bool OnStop()
	{
		return (true);
	}

	/// <summary>
	/// Raises the terminate event.
	/// </summary>
	protected override bool OnTerminate()
	{
		return (true);
	}
	
	private const string AnchorName = "AnchorMenu";
	private const string AnchorFrontName = "AnchorMenuFront";

	/// <summary>
	/// These paths are static readonly rather than const because they concatenate
	/// GameConst.FILE_DEF_PATH. GetPath and InitializeButtonsAll read them through these fields.
	/// </summary>
	private static readonly string ScrollViewPath = GameConst.FILE_DEF_PATH + "/ButtonAll/ScrollAll/ScrollView";
	private static readonly string ScrollGridPath = ScrollViewPath + "/Grid";

	private static readonly string PopUpWindowPath = GameConst.FILE_DEF_PATH + "/PopUpAll";
	private static readonly string TutorialWindowPath = PopUpWindowPath + "/TutorialAll";

	private static readonly string TutorialButtonPath = TutorialWindowPath + "/ButtonAll";

	/// <summary>
	/// すべてのボタンの初期化.
	/// </summary>
	/// <param name="isRefresh">表示の更新のみかどうか</param>
	public void InitializeButtonsAll(bool isRefresh = false)
	{
		// パネルを取得
		var anchor    = Toolbox.Get<GarbezaScreenManager>().GetGameObject(AnchorName);
		var anchorFront    = Toolbox.Get<GarbezaScreenManager>().GetGameObject(AnchorFrontName);

		// すべてのボタン.
		foreach (Buttons type in Enum.GetValues(typeof(Buttons)))
		{
			// The FinishCallback lambda captures this copy, so each button dispatches its own
			// type.
			var buttonType = type;
			GameObject goMainMenu;
			GameObject goAddFront;
			GarbezaUIButton button = null;
			// A button is looked up first under AnchorMenu and then under AnchorMenuFront; a type
			// found in neither, or lacking GarbezaUIButton, is skipped with no error, so GetPath
			// returning string.Empty for an unmapped value also just skips it.
			if (Utility.FindChildNullCheckThrough(anchor.transform, GetPath(type), out goMainMenu))
			{
				if (!Utility.ComponentNullCheck<GarbezaUIButton>(goMainMenu, out button))
				{
					continue;
				}
			}
			else
			{
				if (!Utility.FindChildNullCheck(anchorFront.transform, GetPath(type), out goAddFront))
				{
					continue;
				}
				if (!Utility.ComponentNullCheck<GarbezaUIButton>(goAddFront, out button))
				{
					continue;
				}
			}

			// Input is re-enabled before PressButton runs. Handlers that need input blocked, such
			// as CheckMailerStartup, therefore disable it again themselves.
			button.ClickCallback = (btn) =>
			{
				ScreenManager.SetEventReceiver(false);
			};

			button.FinishCallback = (btn) =>
			{
				ScreenManager.SetEventReceiver(true);
				PressButton(buttonType);
			};

			// The campaign code button is shown or hidden from the service status. The grid is
			// then repositioned so a hidden button leaves no gap, and the scroll view is reset to
			// its start. A failed component lookup skips only the rest of this value's step, not
			// the remaining buttons.
			if(type == Buttons.CampaignCode)
			{
				bool active = StaticGameVarbs.ServiceStatus.CampaignCodeEnabled;
				button.gameObject.SetActive(active);
				UIGrid grid = null;
				UIScrollView scroll = null;
				if(Utility.FindChildNullCheckThrough(anchor.transform, ScrollGridPath, out goMainMenu))
				{
					if(!Utility.ComponentNullCheck<UIGrid>(goMainMenu, out grid))
					{
						continue;
					}
					grid.Reposition();
				}
				if(Utility.FindChildNullCheckThrough(anchor.transform, ScrollViewPath, out goMainMenu))
				{
					if(!Utility.ComponentNullCheck<UIScrollView>(goMainMenu, out scroll))
					{
						continue;
					}
					scroll.ResetPosition();
				}
			}
		}
		// SetComponent attaches or fetches the TutorialMenu on the window. If the path is missing,
		// m_tutorialMenu keeps its previous value, which is null on the first call.
		var anchorWindowFront = Toolbox.Get<GarbezaScreenManager>().GetGameObject(AnchorTutorialFrontName);
		GameObject goWindowFront;
		if(Utility.FindChildNullCheck(anchorWindowFront.transform, TutorialMenuPath, out goWindowFront)){
			m_tutorialMenu = Utility.SetComponent<TutorialMenu>(goWindowFront);
		}
	}

	/// <summary>
	/// Finds Root under FILE_DEF_PATH inside AnchorTransfer on the front GUI layer and takes its
	/// DeviceTransferUI. It then routes messages caught by the scene's plugin-message handler to
	/// that UI. OpenCpCodeUI registers its own handler through the same call.
	/// </summary>
	private void InitializeDeviceTransferUI()
	{
		GameObject goAnchorTransfer = null;
		var anchor = ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI);
		if (Utility.FindChildNullCheck(anchor.transform, "AnchorTransfer", out goAnchorTransfer))
		{
			GameObject goRootDeviceTransfer = null;
			string path = string.Format("{0}/Root", GameConst.FILE_DEF_PATH);
			if (Utility.FindChildNullCheck(goAnchorTransfer.transform, path, out goRootDeviceTransfer))
			{
				if (!Utility.ComponentNullCheck<DeviceTransferUI>(goRootDeviceTransfer, out m_DeviceTransferUI))
				{
					return;
				}
			}

			sceneMenu.m_PluginMessage.SetCatchMessageCallback((message) =>
			{
				Console.LogWarning("ScreenMenu: DeviceTransferUI: SetCatchMessage = " + message, true);
				m_DeviceTransferUI.SetCatchMessage(message);
			});
		}
	}

	/// <summary>
	/// メニューの文字列を元に処理を振り分け
	/// </summary>
	/// <param name="a_buttonType">ボタンの種類</param>
	private void PressButton(Buttons a_buttonType)
	{
		switch (a_buttonType)
		{
		case Buttons.Title:
			ReturnToTitle();
			break;
		case Buttons.Back:
			ReturnToHome();
			break;
		case Buttons.Rules:
			GoToTermsOfServive();
			break;
		case Buttons.LoginBonus:
			CheckLoginBonus();
			break;
		case Buttons.Option:
			ScreenMaskFade.DefaultRun(FadeType.LeftWave, () => {
				ScreenManager.PushScreen( "ScreenOption" );
			}, true);
			break;
		case Buttons.Trans:
			// Depends on InitializeDeviceTransferUI having found the component in the first task.
			m_DeviceTransferUI.UIInitializer();
			break;
		case Buttons.CopyRight:
			OpenWebViewCopyright((isLinkClose) => {});
			break;
		case Buttons.Help:
			OpenWebViewHelp((isLinkClose) => {});
			break;
		case Buttons.Purchase:
			GoToCarryRubyDetail();
			break;
		case Buttons.Policy:
			GoToPrivacyPolicy();
			break;
		case Buttons.Mail:
			CheckMailerStartup();
			break;
		case Buttons.LobiCommunity:
			NativeUnityPlugin.LobiCommunityOpen();
			break;
		case Buttons.CampaignCode:
			OpenCpCodeUI();
			break;
		case Buttons.Tutorial:
			TutorialWindow(true);
			break;
		case Buttons.Prologue:
			ToTutorial(Tutorial.Progress.Prologue);
			break;
		case Buttons.Tutorial1:
			ToTutorial(Tutorial.Progress.BattleBasicBefore);
			break;
		case Buttons.Tutorial2:
			ToTutorial(Tutorial.Progress.BattleHeartMachineBefore);
			break;
		case Buttons.Tutorial3:
			ToTutorial(Tutorial.Progress.BattleMultipleOperationBefore);
			break;
		case Buttons.Tutorial4:
			ToTutorial(Tutorial.Progress.BattleUnitAndSkillsBefore);
			break;
		case Buttons.TutorialClose:
			TutorialWindow(false);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// タイトルへ戻る.
	/// </summary>
	private void ReturnToTitle()
	{
		// The title page view is counted before the scene starts its return.
		PvCountSetter.SetIncrement(PvCountTypes.MenuTitle);
		sceneMenu.ReturnToTitle();
	}

	/// <summary>
	/// ホームへ戻る.
	/// </summary>
	private void ReturnToHome()
	{
		sceneMenu.PopScene();
	}

	/// <summary>
	/// プライバシーポリシーへ.
	/// </summary>
	private void GoToPrivacyPolicy()
	{
		// An active indicator means the text has not been loaded yet. On the first open, the
		// bundle loads, the policy text is set, the indicator is hidden and the scroll is reset.
		// On later opens the indicator is already hidden, so only the scroll resets and the bundle
		// is not reloaded.
		m_PrivacyPolicyUI.AdjustTitleText(Toolbox.Get<GarbezaSystemText>().GetText("Menu011"));

		m_PrivacyPolicyUI.Open(() => {
			PvCountSetter.SetIncrement(PvCountTypes.MenuPrivacyPolicy);
			if(!m_PrivacyPolicyUI.IndicatorObj.activeInHierarchy)
			{
				m_PrivacyPolicyUI.ScrollView.ResetPosition();
				return;
			}
			SystemTextUtility.LoadBundle("Agreement_TextJson",()=>{
				m_PrivacyPolicyUI.UiText.text = SystemText.GetText("Policy_Text_001");
				m_PrivacyPolicyUI.IndicatorObj.SetActive(false);
				m_PrivacyPolicyUI.ScrollView.ResetPosition();
			});
		});
	}

	/// <summary>
	/// 利用約款へ.
	/// </summary>
	private void GoToTermsOfServive()
	{
		// Same load-once pattern as GoToPrivacyPolicy, using the same bundle but the
		// Agree_Text_001 text. The view count is taken on every open, before the indicator check.
		m_AgreementAllUI.AdjustTitleText(Toolbox.Get<GarbezaSystemText>().GetText("Menu010"));

		m_AgreementAllUI.Open(() => {

			PvCountSetter.SetIncrement(PvCountTypes.MenuAgreement);
			if(!m_AgreementAllUI.IndicatorObj.activeInHierarchy)
			{
				m_AgreementAllUI.ScrollView.ResetPosition();
				return;
			}
			SystemTextUtility.LoadBundle("Agreement_TextJson",()=>{
				m_AgreementAllUI.UiText.text = SystemText.GetText("Agree_Text_001");
				m_AgreementAllUI.IndicatorObj.SetActive(false);
				m_AgreementAllUI.ScrollView.ResetPosition();
			});
		});
	}

	/// <summary>
	/// ルビ情報へ.
	/// </summary>
	private void GoToCarryRubyDetail()
	{
		// The update request is posted only while the indicator is still active. The page view is
		// counted only in that case too, unlike the two agreement dialogs, which count every open.
		m_RubyDetailUI.AdjustTitleText(Toolbox.Get<GarbezaSystemText>().GetText("Menu009"));
		m_RubyDetailUI.ConfirmButton.Text = SystemText.GetText("txt_sys_0001");
		m_RubyDetailUI.Open(() => {
			if(!m_RubyDetailUI.IndicatorObj.activeInHierarchy)
			{
				m_RubyDetailUI.ScrollView.ResetPosition();
				return;
			}
			Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.MyRubyUpdate, string.Empty);
			PvCountSetter.SetIncrement(PvCountTypes.MenuCarryRuby);
		});
	}

	/// <summary>
	/// ルビ情報更新
	/// </summary>
	/// <param name="connSuccess"></param>
	public void UpdateCarryRubyDetail(bool connSuccess)
	{
		// On success, Menu019 is formatted with total ruby as {0}, charged as {1}, free as {2} and
		// a priority label as {3}. The label is Menu021 when RubyPriority is set and Menu020
		// otherwise. Hiding the indicator stops later opens from posting the request again. On
		// failure the dialog closes and input is restored once the close completes.
		if(connSuccess)
		{
			m_RubyDetailUI.IndicatorObj.SetActive(false);
			m_RubyDetailUI.ScrollView.ResetPosition();

			string pName = SystemText.GetText("Menu020");
			if(StaticGameVarbs.ServiceStatus.RubyPriority)
			{
				pName = SystemText.GetText("Menu021");
			}
			string text = string.Format(SystemText.GetText("Menu019"), StaticGameVarbs.PlayerUserStatus.Ruby,
			                                         StaticGameVarbs.PlayerUserStatus.ChargedRuby, StaticGameVarbs.PlayerUserStatus.FreeRuby, pName);
			m_RubyDetailUI.UiText.text = text;
		}
		else
		{
			m_RubyDetailUI.Close(()=>{
				ScreenManager.SetEventReceiver(true);
			});
		}
	}

	/// <summary>
	/// The Tutorial.Progress overload hands the step straight to the current SceneMenu.
	/// </summary>
	private void ToTutorial(Tutorial.Progress a_progress)
	{
		sceneMenu.ToTutorial(a_progress);
	}

	/// <summary>
	/// チュートリアルを開く.
	/// </summary>
	/// <param name="a_index">開きたいチュートリアルのインデックス</param>
	private void ToTutorial(TutorialMenu.Index a_index) 
	{
		// The list's right button maps to the plain battle steps, while the Tutorial1-4 buttons in
		// PressButton map to the matching "Before" steps. For example, Index.Second gives
		// BattleHeartMachine, but Tutorial2 gives BattleHeartMachineBefore.
		switch (a_index)
		{
		case TutorialMenu.Index.First:
			ToTutorial(Tutorial.Progress.BattleBasic);
			break;
		case TutorialMenu.Index.Second:
			ToTutorial(Tutorial.Progress.BattleHeartMachine);
			break;
		case TutorialMenu.Index.Third:
			ToTutorial(Tutorial.Progress.BattleMultipleOperation);
			break;
		case TutorialMenu.Index.Forth:
			ToTutorial(Tutorial.Progress.BattleUnitAndSkills);
			break;
		default:
			//どれでもない場合はなにもしない.
			break;
		}
	}

	/// <summary>
	/// チュートリアル一覧ウィンドウを開く.
	/// </summary>
	private void TutorialWindow(bool a_isOpen)
	{
		if (m_tutorialWindow == null) {
			return;
		}
		
		//入力管理
		m_shield.SetEnable(a_isOpen);
				
		// Open and Close use m_tutorialMenu, not m_tutorialWindow, which serves only as the guard
		// above.
		if (a_isOpen)
		{
			m_tutorialMenu.Open();
		}
		else
		{
			m_tutorialMenu.Close();
		}
	}

	/// <summary>
	/// ログインボーナス確認
	/// </summary>
	private void CheckLoginBonus()
	{
		// Only the request is sent here. OpenLoginBonus draws the result and is public for that
		// reason.
		sceneMenu.RequestLoginBonus();
	}

	/// <summary> ログインボーナス開く. draw showLoginBonusData </summary>
	public void OpenLoginBonus()
	{
		// Each call creates a new LoginBonusUI under PopUpAll/LoginBonusPoint. Its close callback
		// destroys it and clears the stored login bonus data, so no instance outlives its close.
		GameObject goLoginBonusPoint = null;
		//AnchorCenter/UIScaler/PopUpAll/
		if (!Utility.FindChildNullCheck (m_goFrontGUIScaler.transform, "PopUpAll/LoginBonusPoint", out goLoginBonusPoint))
		{
			return;
		}

		var ui = LoginBonusUI.Create (goLoginBonusPoint, "LoginBonus");
		System.Action loginBonusCloseFinishCallback = () => {
			UnityEngine.Object.Destroy (ui.gameObject);
			if (StaticGameVarbs.GetShowLoginBnsData != null) {
				StaticGameVarbs.GetShowLoginBnsData = null;
			}
		};
		ui.CloseFinishCallback = loginBonusCloseFinishCallback;

		// The UI's local z position, truncated to an int, is passed to OpenAfterInitialized.
		ui.OpenAfterInitialized ((int)ui.transform.localPosition.z);
	}

	/// <summary>
	/// お問い合わせ確認.
	/// </summary>
	private void CheckMailerStartup()
	{
		// Input stays blocked while the inquiry text bundle loads and is restored inside the load
		// callback, before the message box appears.
		ScreenManager.SetEventReceiver(false);
		SystemTextUtility.LoadBundle("InquiryTextJson",() => 
		{
			ScreenManager.SetEventReceiver(true);
			MessageBoxManager.MsgData data = new MessageBoxManager.MsgData();
			data.TitleText = SystemText.GetText ("txt_inquiry_0001");
			data.Text = SystemText.GetText ("txt_inquiry_0004");
			data.Alignment = NGUIText.Alignment.Left;
			// Button 0 has no action and only dismisses the box. Button 1 sets
			// CloseCompetedCallback, so the mail-account check runs after the box has fully closed
			// rather than while it is still on screen.
			data.BtnActs = new MessageBoxManager.BtnActData[2];
			data.BtnActs [0] = new MessageBoxManager.BtnActData();
			data.BtnActs [0].BtnName = SystemText.GetText ("txt_inquiry_0003");
			data.BtnActs [1] = new MessageBoxManager.BtnActData ();
			data.BtnActs [1].BtnName = SystemText.GetText ("txt_inquiry_0002");
			data.BtnActs [1].Act = () => 
			{
				MessageBox.CloseCompetedCallback = ()=>
				{
					// 二回目以降メールアドレスが登録されているかどうかのチェック
					if(NativeUnityPlugin.IsMailAccountAlreadyRegistered())
					{
						// With a registered mail account the support web view opens; otherwise a
						// warning explains that an address is needed.
						OpenWebViewContact();
					}
					else
					{
						OpenMailerWarningWindow();
					}
				};
			};
			MessageBox.SetActive(data);
		});
	}

	/// <summary>
	/// メールアドレス登録されていない時用
	/// </summary>
	private void OpenMailerWarningWindow()
	{
		// A title and text only, with no BtnActs, so the message box's default buttons apply.
		MessageBoxManager.MsgData data = new MessageBoxManager.MsgData();
		data.TitleText = SystemText.GetText ("txt_inquiry_0001");
		data.Text = SystemText.GetText ("txt_inquiry_0008");
		MessageBox.SetActive(data);
	}
	
	/// <summary>
	/// Open the Campaign code UI.
	/// </summary>
	public void OpenCpCodeUI()
	{
		GameObject goCpCode = null;
		// A new CampaignCodeUI is created on every call and destroyed by the callback passed to
		// UIInitializer. m_CampaignCodeUI always refers to the latest instance.
		if (!Utility.FindChildNullCheck(m_goFrontGUIScaler.transform, "PopUpAll/CampaignCodePoint", out goCpCode))
		{
			return;
		}

		m_CampaignCodeUI = CampaignCodeUI.Create(goCpCode, "CampaignCode");
        m_CampaignCodeUI.UIInitializer(() => 
        {
			UnityEngine.Object.Destroy(m_CampaignCodeUI.gameObject);
		});

        // Plugin messages are routed to the campaign code UI through the same registration call
        // that InitializeDeviceTransferUI uses for the transfer UI.
        sceneMenu.m_PluginMessage.SetCatchMessageCallback((message) =>
        {
            Console.LogWarning("ScreenMenu: CampaignCodeUI: SetCatchMessage = " + message, true);
            m_CampaignCodeUI.SetCatchMessage(message);
        });
    }

    /// <summary>
    /// WebViewでヘルプの表示
    /// </summary>
    private void OpenWebViewHelp(Action<bool> closedCallback = null)
	{
		Toolbox.Get<WebViewManager>().OpenWebView(WebPage.Help, closedCallback);
	}

    /// <summary>
    /// WebViewで著作権の表示
    /// </summary>
    private void OpenWebViewCopyright(Action<bool> closedCallback = null)
	{
		Toolbox.Get<WebViewManager>().OpenWebView(WebPage.License, closedCallback);
	}

	/// <summary>
	/// WebViewで問い合わせの表示
	/// </summary>
	private void OpenWebViewContact(Action<bool> closedCallback = null)
	{
		Toolbox.Get<WebViewManager>().OpenWebView(WebPage.Support, closedCallback);
	}
}
