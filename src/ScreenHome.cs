/*
 * Drives the home screen: OnCreate finds or creates the screen anchors and binds the status,
 * currency, main-menu and sub-menu buttons. It then picks the effect position from the service
 * status background type, builds the user detail panel and builds the banner carousel. OnUpdate
 * advances the banner timer each frame while no fade runs. Most handlers share one pattern: a
 * ClickCallback or press turns the screen's event receiver off, and a later finish, close,
 * message-box or response callback turns it back on, so only one interaction runs at a time. The
 * user detail panel is toggled directly only after one UserLog request has succeeded; until then a
 * tap sends that request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ホームスクリーン.
/// </summary>
public class ScreenHome : GarbezaScreenBase
{
	// ------------------------------------------------------------
	// 表示番号指定
	// ------------------------------------------------------------
	private const string DispTargetExpId = "UserDetail_017";
	private const string DispWinBattleId = "UserDetail_018";
	private const string DispBattleCntId = "UserDetail_019";
	private const string DispProgressId = "UserDetail_020";

	/// <summary>
	/// ゲームオブジェクトのパス.
	/// </summary>
	private const string ScalerPath = "AnchorCenter/UIScaler";
	/// <summary>
	/// Banner paths are resolved under the home anchor in InitializeBanner.
	/// </summary>
	private const string BannerAllPath = ScalerPath + "/BannerAll";
	private const string BannerLeftButtonPath = BannerAllPath + "/LeftButton";
	private const string BannerRightButtonPath = BannerAllPath + "/RightButton";
	private const string BannerContentPath = BannerAllPath + "/ScrollView/Content";
	/// <summary>
	/// The daytime position serves Dawn, Noon and any unknown background type; only Night uses the
	/// night position.
	/// </summary>
	private const string EffectPositionDayTimePath = ScalerPath + "/EffectDaytimePosition";
	private const string EffectPositionNightPath = ScalerPath + "/EffectNightPosition";

	/// <summary>
	/// アンカーの名前.
	/// </summary>
	private const string AnchorName = "AnchorHome";

	/// <summary>
	/// Resolved under the AnchorName object by GetCharactersRoot.
	/// </summary>
	private const string CharactersRootPath = ScalerPath + "/PlayerAll";

	/// <summary>
	/// With position 3, the D2 formats give "PS_All_03" and "/3DPlayer_03", so GetCharacter looks
	/// up "PS_All_03/3DPlayer_03" under the parent it is given.
	/// </summary>
	private const string CharacterPositionFormat = "PS_All_{0:D2}";
	private const string CharacterFormat = "/3DPlayer_{0:D2}";
	private const string CharacterShadowFormat = "/3DShadow_{0:D2}";
	/// <summary>
	/// Appended directly to the position name, so position 3 gives "PS_All_03/HitRect".
	/// </summary>
	private const string CharacterHitRectPath = "/HitRect";

	/// <summary>
	/// Filled lazily by the TimeMgr accessor on first use.
	/// </summary>
	protected TimeManager m_timeMgr = null;

	/// <summary>
	/// バナー表示を切り替えるまでの時間.
	/// </summary>
	private const float BannerSpan = 7f;

	/// <summary>
	/// The member names must match the names of the main menu child objects, because
	/// UpdateMainMenuButtons turns each button name into a key with Enum.Parse, which throws for a
	/// name that is not listed here.
	/// </summary>
	public enum MainMenuType
	{
		SelectStage,
		MultiSelectCharacter,
		PvPSelectCharacter,
		Equipment,
		GachaShop,
		Ruby,
		Guild,
	}

	/// <summary>
	/// The values index m_SubMenuUpdateBadge, so the zero start and the order matter, and that
	/// array is sized by the number of sub-menu buttons found.
	/// </summary>
	public enum SubMenuType
	{
		Post = 0,
		Mission,
		Option,
		News,
	}

	private enum ProgressType
	{
		AgePast = 0,
		AgePresent,
		AgeFuture,
		AgeAllTotal,
		Weapon,
		Costume,

		Length
	}

	/// <summary>
	/// シーン.
	/// </summary>
	private SceneHome m_sceneHome = null;

	/// <summary>
	/// Home anchor set in OnCreate; most child lookups in this class start from it.
	/// </summary>
	private GameObject m_go = null;

	/// <summary>
	/// AnchorUserDetail object that holds the user detail panel, found or created by
	/// MakeUserDetailParts.
	/// </summary>
	private GameObject m_goFront = null;

	/// <summary>
	/// Shared out-target that many lookups overwrite, so it holds only whatever the latest lookup
	/// found.
	/// </summary>
	private GameObject m_obj = null;

	/// <summary>
	/// AnchorUserData object on the FrontGUI layer, reused from an earlier screen when it already
	/// exists.
	/// </summary>
	private GameObject m_goUser = null;

	/// <summary>
	/// 背景ルートオブジェクト.
	/// </summary>
	private GameObject m_bgRootObj = null;

	/// <summary>
	/// 城が押されているか判定用.
	/// </summary>
	private GarbezaUIButton m_CastleBtn;

	/// <summary>
	/// ユーザー情報のウィンドウ.
	/// </summary>
	private UISprite m_MessageBg = null;

	/// <summary>
	/// メインメニューボタンリスト.
	/// </summary>
	private Dictionary<MainMenuType, GarbezaUIButton> m_MenuButtonDic = new Dictionary<MainMenuType, GarbezaUIButton>();

	/// <summary>
	/// サブメニューボタン.
	/// </summary>
	private GarbezaUIButton[] m_SubMenuButtons;

	/// <summary>
	/// サブメニューボタン下の更新が必要かの通知用.
	/// </summary>
	private GameObject[] m_SubMenuUpdateBadge;

	/// <summary>
	/// ユーザー詳細.
	/// </summary>
	private CommonUserDetailAllUI m_UserDetailAllUI;

	/// <summary>
	/// ステータスUI.
	/// </summary>
	private CommonUserStaminaUI m_StaminaUI;

	/// <summary>
	/// ステータスUI.
	/// </summary>
	private CommonUserStatusUI m_StatusUI;

	/// <summary>
	/// 課金UI.
	/// </summary>
	private CommonUserRubyUI m_UserRubyUI;

	/// <summary>
	/// チュートリアルガイド.
	/// </summary>
	private TutorialGuide m_tapGuide;

	/// <summary>
	/// Login Bonus UI.
	/// </summary>
	private LoginBonusUI m_loginBonus;

	/// <summary>
	/// 広告バナーのボタン.
	/// </summary>
	private GarbezaUIButton m_bannerRightButton;
	/// <summary>
	/// The left button calls OnBannerButton(true) and the right button calls OnBannerButton(false).
	/// </summary>
	private GarbezaUIButton m_bannerLeftButton;

	/// <summary>
	/// 広告バナー.
	/// </summary>
	private List<HomeBannerUI> m_BannerUIList = new List<HomeBannerUI>();

	/// <summary>
	/// 無限スクロール処理.
	/// </summary>
	private UIWrapContent m_bannerContent;
	/// <summary>
	/// バナーをタッチ操作で移動させる処理.
	/// </summary>
	private UICenterOnChild m_bannerCenterOnChild;

	/// <summary>
	/// Set to true only by the first successful response in ConnResponsedUserDetailLog and never
	/// reset here. While it is false, the level button and the castle send a UserLog request
	/// instead of toggling the panel.
	/// </summary>
	private bool m_OnceUserLogRequested = false;

	/// <summary>
	/// エフェクト生成位置.
	/// </summary>
	private GameObject m_effectLocator;

	/// <summary>
	/// バナーが表示されてからの時間.
	/// </summary>
	private float m_bannerCount = 0f;

	#region ACCESSOR

	/// <summary>
	/// Fetched from Toolbox on every access, not cached.
	/// </summary>
	protected GarbezaSystemText sysText
	{
		get
		{
			return Toolbox.Get<GarbezaSystemText>();
		}
	}

	protected TimeManager TimeMgr
	{
		get
		{
			// Cached after the first successful lookup; while Toolbox returns null, later calls
			// try the lookup again.
			if( m_timeMgr == null )
			{
				m_timeMgr = Toolbox.Get<TimeManager>();
			}
			return m_timeMgr;
		}
	}

	public Transform effectLocator
	{
		get
		{
			// Null when OnCreate found no effect position object.
			return ( m_effectLocator == null ) ? null : m_effectLocator.transform;
		}
	}

	public bool IsUserDetailAcitve
	{
		get
		{
			// Requires m_UserDetailAllUI, which MakeUserDetailParts assigns.
			return m_UserDetailAllUI.IsOpen;
		}
	}

	#endregion

	#region PROTECTED_METHOD

	/// <summary>
	/// 初期化処理.
	/// </summary>
	protected override void OnCreate()
	{
		// The cast yields null when the current scene is not a SceneHome, and the menu, character
		// and banner handlers all call through m_sceneHome.
		m_sceneHome = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;

		// アンカーを取得.
		m_go = ScreenManager.GetGameObject( AnchorName );

		string path = GameConst.FILE_DEF_PATH + "/MassageBoxAll";
		// The message box background starts hidden and ReverseFinished hides it again. A missing
		// UISprite returns from OnCreate and skips all later setup.
		if( Utility.FindChildNullCheck( m_go.transform, path + "/Bg", out m_obj ) )
		{
			if( !Utility.ComponentNullCheck( m_obj, out m_MessageBg ) ) { return; }
			m_MessageBg.gameObject.SetActive( false );
		}

		InitializeBg();

		// ユーザーアンカーの取得.
		m_goUser = ScreenManager.GetGameObject( GarbezaScreenManager.Layer.FrontGUI, "AnchorUserData" );

		// AnchorUserData is registered with the screen manager only when it is created here. An
		// existing one is looked up again by name and reactivated so the status and currency UI
		// under it can show.
		if( m_goUser == null )
		{
			// ユーザーアンカーが存在しない場合は生成.
			m_goUser = GarbezaUIUtility.CreateGameObject(
							"AnchorUserData",
							ScreenManager.GetPanel( GarbezaScreenManager.Layer.FrontGUI ),
							"2D/Parts/Common/AnchorUserData"
					   );

			ScreenManager.AddObject( GarbezaScreenManager.Layer.FrontGUI, m_goUser, false );
		}
		else
		{
			m_goUser = ScreenManager.GetGameObject( "AnchorUserData" );
			m_goUser.SetActive( true );
		}


		path = GameConst.FILE_DEF_PATH + "/UserAll";
		if( Utility.FindChildNullCheck( m_goUser.transform, path, out m_obj ) )
		{
			if( !Utility.ComponentNullCheck( m_obj, out m_StatusUI ) ) { return; }
			m_StatusUI.gameObject.SetActive( true );

			// ユーザーレベルボタンの処理.
			m_StatusUI.LevelBtn.ClickCallback = ( GarbezaUIButton button ) =>
			{
				// Input stays off from the click until either the user detail panel's open or
				// close callback runs, or ConnResponsedUserDetailLog handles a failed request.
				ScreenManager.SetEventReceiver( false );
			};

			m_StatusUI.LevelBtn.FinishCallback = ( button ) =>
			{
				if( !m_OnceUserLogRequested )
				{
					// While no UserLog response has succeeded, tapping the level sends the
					// request, and the response handler opens the panel.
					Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.UserLog, string.Empty );
				}
				else
				{
					ScreenManager.SetEventReceiver( true );
					ShowAndHiddenUserDetail();
				}
			};
		}

		path = GameConst.FILE_DEF_PATH + "/UserRubyAll";
		if( Utility.FindChildNullCheck( m_goUser.transform, path, out m_obj ) )
		{
			if( !Utility.ComponentNullCheck( m_obj, out m_UserRubyUI ) ) { return; }
			m_UserRubyUI.gameObject.SetActive( true );
		}

		path = GameConst.FILE_DEF_PATH + "/UserAll/StaminaAll";
		if( Utility.FindChildNullCheck( m_goUser.transform, path, out m_obj ) )
		{
			// Only looked up, not activated; ShowUpdateUserData does nothing unless both this and
			// m_StatusUI were found.
			if( !Utility.ComponentNullCheck( m_obj, out m_StaminaUI ) ) { return; }
		}

		// Must run once per screen instance, because UpdateMainMenuButtons adds to m_MenuButtonDic
		// with Add, which throws on a key that is already present.
		UpdateMainMenuButtons();

		// Submenu.
		path = GameConst.FILE_DEF_PATH + "/SubMenuAll";
		if( Utility.FindChildNullCheck( m_go.transform, path, out m_obj ) )
		{
			// GetComponentsInChildren without arguments skips inactive children, so only active
			// sub-menu buttons get handlers and badge slots.
			m_SubMenuButtons = m_obj.transform.GetComponentsInChildren<GarbezaUIButton>();
			int size = m_SubMenuButtons.Length;
			for( int i = 0; i < size; ++i )
			{
				m_SubMenuButtons[i].Action = GarbezaUIButton.ActionType.Always;
				// ボタンを押しているときは他を操作できない.
				m_SubMenuButtons[i].ClickCallback = ( GarbezaUIButton button ) =>
				{
					ScreenManager.SetEventReceiver( false );
				};

				m_SubMenuButtons[i].FinishCallback = ( GarbezaUIButton button ) =>
				{
					// A button named "Mission" sends "SceneMission" to the scene.
					string targetScene = "Scene" + button.gameObject.name;
					m_sceneHome.SendHomeMenuButton( targetScene );
				};
			}
		}

		// サブメニューの通知アイコン.
		m_SubMenuUpdateBadge = new GameObject[m_SubMenuButtons.Length];

		for( int i = 0; i < m_SubMenuButtons.Length; ++i )
		{
			GameObject tmp = m_SubMenuButtons[i].gameObject;

			// A name outside the four cases keeps the News key, so it fills the News badge slot.
			SubMenuType key = SubMenuType.News;

			switch( tmp.name )
			{
				case "Post":
					key = SubMenuType.Post;
					break;
				case "Mission":
					key = SubMenuType.Mission;
					break;
				case "Option":
					key = SubMenuType.Option;
					break;
				case "News":
					key = SubMenuType.News;
					break;
			}

			// A sub-menu button without a "NewAll" child logs a warning and returns from OnCreate.
			// The tutorial guide, effect position, user detail panel and banners are then never
			// set up.
			if( !Utility.FindChildNullCheck( tmp.transform, "NewAll", out m_SubMenuUpdateBadge[(int)key] ) )
			{
				Console.LogWarning( "SubMenuButton: Not NewBadgeIcon.", true );
				return;
			}

			m_SubMenuUpdateBadge[(int)key].SetActive( true );
			// Badges stay active but are scaled to zero; ShowUpdateBadge scales the listed ones up
			// to show them.
			TweenScale.Begin( m_SubMenuUpdateBadge[(int)key], 0.0f, Vector3.zero );
		}

		// チュートリアル表示.
		path = GameConst.FILE_DEF_PATH + "/TutorialAll/TapPointAll/LDPointPosition";
		if( Utility.FindChildNullCheck( m_go.transform, path, out m_obj ) )
		{
			// The guide targets the local position of the LDPointPosition marker and stays hidden
			// until ShowTapGuide.
			Vector3 pos = m_obj.transform.localPosition;
			m_tapGuide = m_obj.AddComponent<TutorialGuide>();
			m_tapGuide.SetTarget( pos );
		}

		if( StaticGameVarbs.ServiceStatus == null ) { Console.LogError( "ScreenHome StaticGameVarbs.ServiceStatus Null !!", true ); }

		// Selects the effect position from the background type; Dawn and Noon share the daytime
		// position.
		int id = StaticGameVarbs.ServiceStatus.HomeBgType;
		switch( id )
		{
			case (int)DayAndNightType.Dawn:
			case (int)DayAndNightType.Noon:
			{
				Utility.FindChildNullCheck( m_go.transform, EffectPositionDayTimePath, out m_effectLocator );
			}
			break;
			case (int)DayAndNightType.Night:
			{
				Utility.FindChildNullCheck( m_go.transform, EffectPositionNightPath, out m_effectLocator );
			}
			break;
			default:
			{
				// Logs the unknown type and falls back to the daytime position.
				Console.LogError( "StaticGameVarbs.ServiceStatus.HomeBgType == Not Id!", true );
				Utility.FindChildNullCheck( m_go.transform, EffectPositionDayTimePath, out m_effectLocator );
			}
			break;
		}

		// The banners are built last, so OnInitialize's SetBannerPosition(0) finds the filled
		// list.
		MakeUserDetailParts();

		InitializeBanner( m_go.transform );
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <returns>処理の完了状態.</returns>
	protected override bool OnInitialize()
	{
		// Centers the first banner; this does nothing when there are no banners.
		SetBannerPosition( 0 );
		return true;
	}

	/// <summary>
	/// スタート処理.
	/// </summary>
	/// <returns>処理の完了状態.</returns>
	protected override bool OnStart()
	{
		return true;
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	protected override void OnUpdate()
	{
		// The banner timer does not advance during a screen fade.
		if( !ScreenMaskFade.IsFading() )
		{
			UpdateBanner();
		}
	}

	/// <summary>
	/// 終了準備処理.
	/// </summary>
	/// <returns>処理の完了状態.</returns>
	protected override bool OnStop()
	{
		return true;
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	/// <returns>処理の完了状態.</returns>
	protected override bool OnTerminate()
	{
		return true;
	}
	#endregion

	/// <summary>
	/// Binds every child of MainMenuAll that has a GarbezaUIButton. A click turns input off, and
	/// the finish callback sends "Scene" plus the button name to the scene. The coop and PvP
	/// buttons also get a lock state through SetUnlockUiState. Each button is stored in
	/// m_MenuButtonDic under the enum value parsed from its name.
	/// </summary>
	public void UpdateMainMenuButtons()
	{
		GameObject go = null;
		string path = GameConst.FILE_DEF_PATH + "/MainMenuAll";
		if( !Utility.FindChildNullCheck( m_go.transform, path, out go ) ) { return; }

		Transform t = null;
		GarbezaUIButton menuButton = null;
		// Only direct children are visited, and a child is skipped when ComponentNullCheckThrough
		// reports no button on it.
		int size = go.transform.childCount;
		for( int i = 0; i < size; ++i )
		{
			t = go.transform.GetChild( i );
			Console.Log( string.Format( "index[{0}] is {1}", i, t.name ), true );

			// ボタンのコンポーネントを保持する.
			if( Utility.ComponentNullCheckThrough( t.gameObject, out menuButton ) )
			{
				menuButton.Action = GarbezaUIButton.ActionType.Always;
				// ボタンを押しているときは他を操作できない.
				menuButton.ClickCallback = ( GarbezaUIButton button ) =>
				{
					ScreenManager.SetEventReceiver( false );
				};

				menuButton.FinishCallback = ( GarbezaUIButton button ) =>
				{
					// A button named "GachaShop" sends "SceneGachaShop".
					string targetScene = "Scene" + button.name;
					m_sceneHome.SendHomeMenuButton( targetScene );
				};

				// MENUアンロック.
				switch( menuButton.name )
				{
					case "MultiSelectCharacter":
						{
							// The returned state is written back into the user status, so a
							// DirectUnlock state is shown once and stored as Unlocked.
							StaticGameVarbs.PlayerUserStatus.CoopState = SetUnlockUiState(
								menuButton,
								StaticGameVarbs.PlayerUserStatus.CoopState,
								btn =>
								{
									// The lock pop-in loads the "DLCommonJson" text bundle before
									// reading the lock message. Closing the message box turns
									// input back on after the pop-in's click turned it off.
									SystemTextUtility.LoadBundle( "DLCommonJson", () =>
									{
										var massageBoxMessage = sysText.GetText( "Home_Lock01" );

										Toolbox.Get<MessageBoxManager>().SetActive(
											sysText.GetText( "mainmenu_unlock_001" ),
											massageBoxMessage,
											null,
											null,
											() =>
											{
												ScreenManager.SetEventReceiver( true );
											},
											null
									   );
									} );
								}
							);
						}
						break;
					case "PvPSelectCharacter":
						{
							 // Same flow as the coop button, with the PvP state and the
							 // "Home_Lock02" message.
							 StaticGameVarbs.PlayerUserStatus.PvpState = SetUnlockUiState(
								 menuButton,
								 StaticGameVarbs.PlayerUserStatus.PvpState,
								 btn =>
								 {
									 SystemTextUtility.LoadBundle( "DLCommonJson", () =>
									 {
										var massageBoxMessage = sysText.GetText( "Home_Lock02" );

										 Toolbox.Get<MessageBoxManager>().SetActive(
											 sysText.GetText( "mainmenu_unlock_001" ),
											 massageBoxMessage,
											 null,
											 null,
											 () =>
											 {
												 ScreenManager.SetEventReceiver( true );
											 },
											 null
										);
									 } );
								 }
							 );
						 }
						break;
					default: break;
				}

				// Every bound main menu button, locked or not, must have a name in MainMenuType,
				// or Enum.Parse throws.
				MainMenuType key = (MainMenuType)Enum.Parse( typeof( MainMenuType ), menuButton.name );
				m_MenuButtonDic.Add( key, menuButton );
			}
		}
	}

	/// <summary>
	/// メニューのボタンを開放かロックか直接開放かを判定し、ボタンの状態を変更する.
	/// </summary>
	/// <param name="mainBtn">メニューのボタン.</param>
	/// <param name="state">状態.</param>
	/// <param name="lockPopInButtonAction">ポップインボタンが押されたときのアクション.</param>
	private UserStatusData.FuncState SetUnlockUiState( GarbezaUIButton mainBtn, UserStatusData.FuncState state, Action<GarbezaUIButton> lockPopInButtonAction )
	{
		// A Lock state disables the main button and shows the lock pop-in. DirectUnlock enables
		// the button, shows the unlock UI and returns Unlocked. Any other state enables the button
		// and hides both. For example, a DirectUnlock input enables the button, hides
		// LockButtonAll, shows LockAll and returns Unlocked.
		GameObject lockAll = null;
		GarbezaUIButton lockPopInButton = null;
		HomeMenuLockUI lockUI = null;

		// アンロック条件の表示UIを取得.
		const string uiPass = "Root/LockAll";

		const string buttonPath = "Root/LockButtonAll/LockButton";

		// A missing or inactive main button returns Lock whatever state came in and changes
		// nothing.
		if( mainBtn == null || !mainBtn.gameObject.activeSelf ) { return UserStatusData.FuncState.Lock; }

		// アンロック条件の表示UI
		if( state == UserStatusData.FuncState.Lock )
		{
			// ロック状態.
			mainBtn.SetEnable( false, true );
		}
		else
		{
			mainBtn.SetEnable( true, true );
		}

		if( Utility.FindChildNullCheck( mainBtn.transform, buttonPath, out lockAll ) )
		{
			// A pop-in without a button returns the incoming state unchanged and skips the LockAll
			// step, so DirectUnlock is not turned into Unlocked.
			if( !Utility.ComponentNullCheck( lockAll, out lockPopInButton ) ) { return state; }

			lockPopInButton.ClickCallback = ( GarbezaUIButton button ) => { ScreenManager.SetEventReceiver( false ); };
			lockPopInButton.FinishCallback = lockPopInButtonAction;

			// The parent LockButtonAll object is toggled, not only the button.
			lockPopInButton.transform.parent.gameObject.SetActive( state == UserStatusData.FuncState.Lock );
		}

		if( Utility.FindChildNullCheck( mainBtn.transform, uiPass, out lockAll ) )
		{
			if( !Utility.ComponentNullCheck( lockAll, out lockUI ) ) { return state; }
			lockUI.SetState( state );
			lockUI.gameObject.SetActive( state == UserStatusData.FuncState.DirectUnlock );

			// The conversion happens only when LockAll was found with a HomeMenuLockUI.
			if( state == UserStatusData.FuncState.DirectUnlock ) { state = UserStatusData.FuncState.Unlocked; }
		}
		return state;
	}

	/// <summary>
	/// 背景初期化.
	/// 後続のバトル内でも背景生成を実装するため、システムデータからBgタイプ取得.
	/// </summary>
	public void InitializeBg()
	{
		// HomeBgType indexes HOME_DAYANDNIGHT_NAME; the name then selects both the background and
		// the light.
		int dayAndNightTypeId = StaticGameVarbs.ServiceStatus.HomeBgType;
		if( GameConst.HOME_DAYANDNIGHT_NAME.Length <= dayAndNightTypeId ) { Console.LogError( "Not DayAndNightId Error", true ); }
		string dayAndNightName = GameConst.HOME_DAYANDNIGHT_NAME[dayAndNightTypeId];

		// A "Noon" name gives BG_ANCHOR_HOME + "_Noon".
		string homeBgName = GameConst.BG_ANCHOR_HOME + "_" + dayAndNightName;

		// すでに背景ルートがあるか.
		m_bgRootObj = Toolbox.Get<GarbezaScreenManager>().GetGameObject( GarbezaScreenManager.Layer.GUI, GameConst.BG_ANCHOR_HOME_ROOT );
		if( m_bgRootObj != null )
		{
			// If the root already holds this background, nothing changes.
			if( m_bgRootObj.transform.FindChild( homeBgName ) != null ) { return; }

			Color bgColor = Color.black;
			if( dayAndNightName == "Noon" )
			{
				bgColor = Color.white;
			}

			// The old root is destroyed and the new one built inside the fade callback, which
			// fades through black, or white for Noon.
			ScreenMaskFade.Run( FadeType.Normal, bgColor, 0.0f, 0.2f, 0.2f, 0.2f, false, () =>
			{
				// 古い背景を破棄
				UnityEngine.Object.Destroy( m_bgRootObj );
				m_bgRootObj = null;
				CreateBgObj( dayAndNightName, homeBgName ); // 新しい背景を生成した.
			}, true );
		}
		else
		{
			CreateBgObj( dayAndNightName, homeBgName ); // 新しい背景を生成した.
		}
	}

	private void CreateBgObj( string dayAndNightName, string homeBgName )
	{
		// Builds an empty root registered on the GUI layer and instantiates the background prefab
		// from "2D/Parts/Bg/" plus its name. It reuses the FrontGUI light when present, else
		// creates one, and parents both under the root, so destroying the root in InitializeBg
		// removes both.
		var dayAndNightLightName = GameConst.LIGHT_ANCHOR_HOME + "_" + dayAndNightName;
		string lightPath = GameConst.LIGHT_DEF_PATH + dayAndNightLightName;

		// IDを元に、背景と、それを包括するルートを生成.
		m_bgRootObj = GarbezaUIUtility.CreateGameObject( GameConst.BG_ANCHOR_HOME_ROOT, Toolbox.Get<GarbezaScreenManager>().GetPanel( GarbezaScreenManager.Layer.GUI ), (GameObject)null );
		Toolbox.Get<GarbezaScreenManager>().AddObject( GarbezaScreenManager.Layer.GUI, m_bgRootObj, true );

		GameObject bgObj = GarbezaUIUtility.CreateGameObject( homeBgName, Toolbox.Get<GarbezaScreenManager>().GetPanel( GarbezaScreenManager.Layer.GUI ), "2D/Parts/Bg/" + homeBgName );

		// ライトを取得.
		GameObject lightObj = ScreenManager.GetGameObject( GarbezaScreenManager.Layer.FrontGUI, dayAndNightLightName );
		if( lightObj == null )
		{
			lightObj = GarbezaUIUtility.CreateGameObject( dayAndNightLightName, ScreenManager.GetPanel( GarbezaScreenManager.Layer.GUI ), lightPath );
		}

		// 合成.
		bgObj.transform.SetParent( m_bgRootObj.transform );
		lightObj.transform.SetParent( m_bgRootObj.transform );

		TweenPosition tp = null;
		TweenAlpha ta = null;

		// Tween
		const string uiPass = "/PanelBg/Homebg_02";
		// Plays the position and alpha tweens on Homebg_02 forward; a missing object or tween
		// leaves the background static.
		if( !Utility.FindChildNullCheck( bgObj.transform, GameConst.FILE_DEF_PATH + uiPass, out m_obj ) ) { return; }
		if( !Utility.ComponentNullCheck( m_obj, out tp ) ) { return; }
		if( !Utility.ComponentNullCheck( m_obj, out ta ) ) { return; }
		tp.PlayForward();
		ta.PlayForward();
	}

	/// <summary>
	/// ユーザー詳細の終了処理.
	/// </summary>
	private void ReverseFinished()
	{
		// 操作受付を再開.
		ScreenManager.SetEventReceiver( true );

		// Also hides the message box background that OnCreate hid at start.
		m_MessageBg.gameObject.SetActive( false );
	}

	/// <summary>
	/// ユーザー詳細のポップイン処理.
	/// </summary>
	private void ForwardFinished()
	{
		// 操作受付を再開.
		ScreenManager.SetEventReceiver( true );
	}

	/// <summary>
	/// 表示キャラクター情報の更新を行います.
	/// </summary>
	/// <param name="a_positionList">位置情報リスト.</param>
	public void ShowUpdateCharaCollision( Dictionary<int, int> a_positionList )
	{
		// For each child i of the characters root, position key i+1 has its hit rect turned off,
		// then turned back on only when the key is in a_positionList and the hit rect has a
		// button. The dictionary maps a position to an index in CharacterList. With {2: 5}, only
		// "PS_All_02/HitRect" stays active, and a long tap on it selects CharacterList[5].
		GameObject charactersRoot = GetCharactersRoot();
		if( charactersRoot == null ) { return; }

		charactersRoot.SetActive( true );

		// Positions are taken as 1 to childCount, one per child of the root.
		for( int i = 0; i < charactersRoot.transform.childCount; ++i )
		{
			int key = 1 + i;

			// 当たり判定コンポーネントを取得.
			GameObject hitRect = GetCharacterHitRect( charactersRoot.transform, key );
			if( hitRect == null ) { continue; }

			hitRect.SetActive( false );

			// キャラクターが設定されていなかったらスルー
			if( !a_positionList.ContainsKey( key ) ) { continue; }

			// ボタンのコンポーネントを取得.
			GarbezaUIButton m_Btn;
			if( !Utility.ComponentNullCheck( hitRect, out m_Btn ) ) { continue; }

			hitRect.SetActive( true );

			// ボタンを押しているときは他を操作できない.
			bool isLongTapFinish = false;
			m_Btn.PressCallback = ( GarbezaUIButton a_button, bool isPressed ) =>
			{
				if( isPressed )// 押したら.
				{
					ScreenManager.SetEventReceiver( false );
					isLongTapFinish = false;
				}
				else
				{
					if( isLongTapFinish )
					{
						return;
					}
					ScreenManager.SetEventReceiver( true );
				}
			};

			// ボタンを長押して完了したら.
			m_Btn.LongTapCallback = ( GarbezaUIButton a_button ) =>
			{
				// The dictionary is read at long-tap time, so it reflects its contents then, not
				// when the handler was bound.
				int index = a_positionList[key];
				ScreenManager.SetEventReceiver( false );
				StaticGameVarbs.SelectCharaId = StaticGameVarbs.CharacterList[index].Chara.Id;
				m_sceneHome.SendCharaStatusButton();
				isLongTapFinish = true;
			};
		}
	}

	/// <summary>
	/// 城の当たり判定の更新を行います.
	/// </summary>
	public void ShowUpdateCastleCollision()
	{
		// アンカーを取得.
		GameObject go = ScreenManager.GetGameObject( AnchorName );

		// 当たり判定コンポーネントを取得.
		const string uiPass = "/CastleAll/HitRect";
		GameObject leaderHit = null;
		bool found = Utility.FindChildNullCheck( go.transform, GameConst.FILE_DEF_PATH + uiPass, out leaderHit );
		bool hasButton = Utility.ComponentNullCheck( leaderHit, out m_CastleBtn );
		// The castle handlers are bound only when both the hit rect and its button were found.
		if( !found || !hasButton ) { return; }

		// ボタンを押しているときは他を操作できない.
		m_CastleBtn.PressCallback = ( btn, isPressed ) =>
		{
			if( isPressed )// 押したら.
			{
				ScreenManager.SetEventReceiver( false );
			}
			else
			{
				ScreenManager.SetEventReceiver( true );
			}
		};

		// ボタンを押し終えたら.
		m_CastleBtn.LongTapCallback = ( button ) =>
		{
			// The first long taps send UserLog until one succeeds; after that, a long tap toggles
			// the panel directly.
			if( !m_OnceUserLogRequested )
			{
				Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.UserLog, string.Empty );
			}
			else
			{
				ShowAndHiddenUserDetail();
			}
		};
	}

	/// <summary>
	/// ユーザー情報を更新します.
	/// </summary>
	public void ShowUpdateUserData()
	{
		// Refreshes only the status display; m_StaminaUI must also exist but is not refreshed
		// here.
		if( StaticGameVarbs.PlayerUserStatus == null ) { return; }

		// 通信から処理まで時間がかかるのでNullチェック挟む
		if( m_StatusUI == null || m_StaminaUI == null ) { return; }

		m_StatusUI.ShowUpdateUserData();
	}

	public void ResponsedEditUserName()
	{
		// Shows the name again after an edit; this does nothing if the status UI was not found.
		if( m_StatusUI == null ) { return; }

		m_StatusUI.ShowUpdateUserName();
	}

	/// <summary>
	/// 更新のバッジを表示するかどうか.
	/// </summary>
	/// <param name="updateDict">通知を表示するボタンID.</param>
	public void ShowUpdateBadge( Dictionary<SubMenuType, int> updateDict )
	{
		// Each pass over the badge array shrinks badge i, then grows every badge listed in
		// updateDict, so listed badges end at full scale and others at zero. With four badges and
		// {Post: 3}, Post shows "3" and the other three are hidden. A null or empty dictionary
		// hides all badges.
		if( m_SubMenuUpdateBadge == null ) { return; }
		for( int i = 0; i < m_SubMenuUpdateBadge.Length; ++i )
		{
			// バッジを非表示に.
			TweenScale.Begin( m_SubMenuUpdateBadge[i], 0.2f, Vector3.zero );
			// 親クラスから渡された辞書をもとにメニューの表示を判定かつ
			if( updateDict != null && updateDict.Count > 0 )
			{
				// 表示する.
				foreach( var item in updateDict )
				{
					// Every key must index an existing badge slot.
					GameObject badgeObject = m_SubMenuUpdateBadge[( int )item.Key];

					// Post以外はただ通知があることを表示するだけ.
					if( item.Key == SubMenuType.Post && item.Value > 0 )
					{
						UILabel lbl = null;
						if( Utility.FindChildNullCheck( badgeObject.transform, "Text", out m_obj ) &&
							Utility.ComponentNullCheck( m_obj, out lbl ) )
						{
							// Only Post with a positive count sets the number text; other keys, or
							// Post with zero, show the badge with its label unchanged.
							lbl.text = string.Format( "{0}", item.Value );
						}
					}

					var scale = TweenScale.Begin( badgeObject, 0.3f, Vector3.one ) as TweenScale;
					scale.method = UITweener.Method.EaseInOut;
				}
			}
		}
	}

	/// <summary>
	/// Creates the login bonus UI under LoginBonusPoint, uses that point's local z cast to int as
	/// the z index, and on close destroys it and reports to the scene; nothing happens when the
	/// point is missing.
	/// </summary>
	public void OpenLoginBonus()
	{
		GameObject pointAll;
		// ユーザーログ情報アンカーを取得.
		if( !Utility.FindChildNullCheck( m_goUser.transform, GameConst.FILE_DEF_PATH + "/LoginBonusPoint", out pointAll ) ) { return; }

		// 表示オブジェクトの生成.
		m_loginBonus = LoginBonusUI.Create( pointAll, "LoginBonus" );
		m_loginBonus.CloseFinishCallback = () =>
		{
			// 表示オブジェクトの破棄.
			UnityEngine.Object.Destroy( m_loginBonus.gameObject );
			m_sceneHome.FinishLoginBonus();
		};

		// 表示を開始.
		int zIndex = ( int )pointAll.transform.localPosition.z;
		m_loginBonus.OpenAfterInitialized( zIndex, null );
	}

	/// <summary>
	/// バトルに遷移するまでログインボーナスを強制的に閉じ、背後に回らないようにします.
	/// </summary>
	public void ForceCloseLoginBonus()
	{
		if( m_loginBonus != null )
		{
			// The field is cleared before ForceClose, so a second call does nothing; the object is
			// destroyed when the forced close finishes.
			var loginBonus = m_loginBonus;
			m_loginBonus = null;
			loginBonus.ForceClose(
				() =>
				{
					UnityEngine.Object.Destroy( loginBonus.gameObject );
				} );
		}
	}

	/// <summary>
	/// クラスランクUIの作成.
	/// </summary>
	public void MakeClassRankUI()
	{
		if( m_UserDetailAllUI == null ) { Console.LogError( "MakeClassRankUI m_UserDetailAllUI null", true ); }

		// ユーザー詳細画面作成.
		m_UserDetailAllUI.InitClassRankAll();
	}

	/// <summary>
	/// ユーザー詳細のパーツ作成.
	/// </summary>
	public void MakeUserDetailParts()
	{
		// ユーザーアンカーの取得.
		m_goFront = ScreenManager.GetGameObject( GarbezaScreenManager.Layer.FrontGUI, "AnchorUserDetail" );

		// Found or created, AnchorUserDetail is registered with the screen manager in both cases.
		if( m_goFront == null )
		{
			// ユーザーアンカーが存在しない場合は生成.
			m_goFront = GarbezaUIUtility.CreateGameObject(
							"AnchorUserDetail",
							ScreenManager.GetPanel( GarbezaScreenManager.Layer.FrontGUI ),
							"2D/Parts/Common/AnchorUserDetail"
					   );
		}
		else
		{
			m_goFront = ScreenManager.GetGameObject( "AnchorUserDetail" );
		}

		ScreenManager.AddObject( GarbezaScreenManager.Layer.FrontGUI, m_goFront, false );

		// ユーザー詳細画面作成.
		const string uiPass = "/DetailAll";
		bool Success = Utility.FindChildNullCheck( m_goFront.transform, GameConst.FILE_DEF_PATH + uiPass, out m_obj );
		if( !Success ) { return; }

		m_UserDetailAllUI = Utility.SetComponent<CommonUserDetailAllUI>( m_obj );
		m_UserDetailAllUI.InitUserDetailAll();

		// Tapping the shield around the open panel turns input off and toggles the panel closed;
		// the close callback turns input back on.
		m_UserDetailAllUI.Shield.InputParts.ClickCallback = ( inp ) =>
		{
			ScreenManager.SetEventReceiver( false );
			ShowAndHiddenUserDetail();
		};
	}

	public void ConnResponsedUserDetailLog( bool fSuccess )
	{
		// A failed response turns input back on and leaves the flag false, so the next tap sends
		// the request again.
		if( !fSuccess )
		{
			ScreenManager.SetEventReceiver( true );
			return;
		}
		m_OnceUserLogRequested = fSuccess;
		ShowAndHiddenUserDetail();
	}

	public void ShowAndHiddenUserDetail()
	{
		// Callers turn input off before this call, and both the open and close callbacks turn it
		// back on. Opening fills the panel from PlayerUserStatus and disables the currency button.
		// Closing re-enables that button, refreshes the name and sends UserNameSign when
		// PlayerUserStatus.Name differs from EditedUserName.
		if( m_UserDetailAllUI.IsClose )
		{
			m_UserDetailAllUI.SetParamUserDetail( StaticGameVarbs.PlayerUserStatus );
			// ルビーボタンを非アクティブ.
			m_UserRubyUI.SetButtonEnable( false );
			// パネルを開く.
			m_UserDetailAllUI.Open( () =>
				{
					// PVカウンター.
					PvCountSetter.SetIncrement( PvCountTypes.HomeUserDetail );
					ScreenManager.SetEventReceiver( true );
				} );
		}
		else
		{
			// パネルを閉じる.
			m_UserDetailAllUI.Close( () =>
				{
					// ルビーボタンを可能に再び.
					m_UserRubyUI.SetButtonEnable( true );
					// ユーザー詳細.
					m_UserDetailAllUI.SetUserName();

					// UserDetail情報の署名をリクエスト.
					if( StaticGameVarbs.PlayerUserStatus.Name != StaticGameVarbs.EditedUserName )
					{
						Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.UserNameSign, string.Empty );
					}
					ScreenManager.SetEventReceiver( true );
				} );
		}
	}

	/// <summary>
	/// チュートリアルの操作制限用シールドを有効にします.
	/// </summary>
	public void EnableTutorialShield()
	{
		// アンカーを取得.
		GameObject go = ScreenManager.GetGameObject( AnchorName );

		// シールドオブジェクトを取得.
		GameObject shield;
		const string path = ScalerPath + "/TutorialShield";
		// Nothing happens when the shield is not found.
		if( Utility.FindChildNullCheck( go.transform, path, out shield ) )
		{
			shield.SetActive( true );
		}
	}

	/// <summary>
	/// ガチャボタンを有効にします.
	/// </summary>
	public void EnableGachaButton()
	{
		// アンカーを取得.
		GameObject go = ScreenManager.GetGameObject( AnchorName );

		// シールドオブジェクトの位置を取得.
		GameObject shield;
		const string path = ScalerPath + "/TutorialShield";

		GarbezaUIButton button;
		const string path2 = ScalerPath + "/MainMenuAll/GachaShop";
		if( Utility.FindChildNullCheck( go.transform, path, out shield ) &&
			Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( go, path2, out button ) )
		{
			// Only z changes: with the shield at z 0, the gacha button moves to z -1, one unit
			// below the shield's z in world space.
			Vector3 pos = button.transform.position;
			pos.z = shield.transform.position.z - 1.0f;
			button.transform.position = pos;
		}
	}

	/// <summary>
	/// チュートリアルガイドを表示します.
	/// </summary>
	public void ShowTapGuide()
	{
		// This does nothing when OnCreate found no tutorial marker.
		if( m_tapGuide == null ) { return; }
		m_tapGuide.SetActive( true );
	}

	/// <summary>
	/// キャラクターのルートオブジェクトを取得します.
	/// </summary>
	/// <returns>キャラクターのルートオブジェクト.</returns>
	public GameObject GetCharactersRoot()
	{
		// ゲームオブジェクトを取得.
		GameObject go = ScreenManager.GetGameObject( AnchorName );

		GameObject charactersRoot;
		// Null when PlayerAll is missing under the home anchor.
		if( Utility.FindChildNullCheck( go.transform, CharactersRootPath, out charactersRoot ) )
		{
			return charactersRoot;
		}
		return null;
	}

	/// <summary>
	/// キャラクターを取得します.
	/// </summary>
	/// <param name="a_position">キャラクターポジション.</param>
	/// <returns>キャラクターゲームオブジェクト.</returns>
	public GameObject GetCharacter( Transform a_parent, int a_position )
	{
		GameObject character;
		// Position 3 gives "PS_All_03/3DPlayer_03" under a_parent.
		string path = string.Format( CharacterPositionFormat, a_position )
				    + string.Format( CharacterFormat, a_position );
		if( Utility.FindChildNullCheck( a_parent, path, out character ) )
		{
			return character;
		}
		return null;
	}

	/// <summary>
	/// キャラクターの影を取得します.
	/// </summary>
	/// <param name="a_position">影の取得ポジション.</param>
	/// <returns>影ゲームオブジェクト.</returns>
	public GameObject GetCharacterShadow( Transform a_parent, int a_position )
	{
		GameObject shadow;
		// Position 3 gives "PS_All_03/3DShadow_03" under a_parent.
		string path = string.Format( CharacterPositionFormat, a_position )
				    + string.Format( CharacterShadowFormat, a_position );
		if( Utility.FindChildNullCheck( a_parent, path, out shadow ) )
		{
			return shadow;
		}
		return null;
	}

	/// <summary>
	/// キャラクターの当たり判定を取得します.
	/// </summary>
	/// <param name="a_position">当たり判定の取得ポジション.</param>
	/// <returns>当たり判定ゲームオブジェクト.</returns>
	public GameObject GetCharacterHitRect( Transform a_parent, int a_position )
	{
		GameObject hitRect;
		// Position 3 gives "PS_All_03/HitRect" under a_parent.
		string path = string.Format( CharacterPositionFormat, a_position )
				    + CharacterHitRectPath;
		if( Utility.FindChildNullCheck( a_parent, path, out hitRect ) )
		{
			return hitRect;
		}
		return null;
	}

	/// <summary>
	/// バナーの更新処理.
	/// </summary>
	private void UpdateBanner()
	{
		// The timer starts only once the scene reports its home display is complete. After
		// BannerSpan (7) seconds it moves as the left button does, and OnBannerCenter resets it
		// when the move settles.
		if( !m_sceneHome.IsCompleteHomeShowProcess() ) { return; }

		m_bannerCount += TimeMgr.Dt();

		if( m_bannerCount >= BannerSpan )
		{
			OnBannerButton( true );
		}
	}

	/// <summary>
	/// バナーの初期化.
	/// </summary>
	private void InitializeBanner( Transform a_anchor )
	{
		GameObject content = null;
		if( Utility.FindChildNullCheck( a_anchor, BannerContentPath, out content ) )
		{
			if( !Utility.ComponentNullCheck( content, out m_bannerContent ) ) { return; }
			// One HomeBannerUI named "Banner_" plus its index is made for each home banner entry.
			// A click turns input off, and the finish callback follows the entry's link.
			m_BannerUIList = new List<HomeBannerUI>();
			var dataList = BannerInfo.BannerDataList( BannerType.Home );
			if( dataList == null ) { return; }

			for( int i = 0; i < dataList.Count; ++i )
			{
				m_BannerUIList.Add( HomeBannerUI.InitializeUI( m_bannerContent.gameObject, "Banner_" + i.ToString() ) );
				m_BannerUIList[i].SetParameter( i, dataList[i] );

				m_BannerUIList[i].BannerBtn.ClickCallback = ( btn )   => { ScreenManager.SetEventReceiver( false ); };
				m_BannerUIList[i].BannerBtn.FinishCallback = ( btn ) => { ButtonFinishCallback( btn ); };
			}

			if( !Utility.ComponentNullCheck( content, out m_bannerCenterOnChild ) ) { return; }
			m_bannerCenterOnChild.onCenter = OnBannerCenter;

			// Orders the children by name and lays them out for endless wrapping.
			m_bannerContent.SortAlphabetically();
			m_bannerContent.WrapContent();
		}

		// 前ボタン.
		if( Utility.FindChildNullCheck( a_anchor, BannerLeftButtonPath, out content ) &&
			Utility.ComponentNullCheck( content, out m_bannerLeftButton ) )
		{
			m_bannerLeftButton.FinishCallback = ( a_button ) => { OnBannerButton( true ); };
			// The arrows show only when there are at least two banners.
			m_bannerLeftButton.gameObject.SetActive( m_BannerUIList.Count > 1 );
		}

		// 次ボタン.
		if( Utility.FindChildNullCheck( a_anchor, BannerRightButtonPath, out content ) &&
			Utility.ComponentNullCheck( content, out m_bannerRightButton ) )
		{
			m_bannerRightButton.FinishCallback = ( a_button ) => { OnBannerButton( false ); };
			m_bannerRightButton.gameObject.SetActive( m_BannerUIList.Count > 1 );
		}
	}

	/// <summary>
	/// バナー位置を指定番号に移動させます.
	/// </summary>
	/// <param name="index">インデックス.</param>
	private void SetBannerPosition( int index )
	{
		// Returns early with no banners; any other index must be within the list.
		if( m_BannerUIList.Count < 1 ) { return; }
		m_bannerCenterOnChild.CenterOn( m_BannerUIList[index].transform );
	}

	/// <summary>
	/// バナーのインデックスを取得します.
	/// </summary>
	/// <param name="btn">ポジションボタン.</param>
	/// <returns>インデックス.</returns>
	private int GetBannerButtonIndex( GarbezaUIButton btn )
	{
		string[] separator = new string[] { "_" };
		// "Banner_3" splits into "Banner" and "3" and gives 3. A name that fails to split or parse
		// logs an error and gives 0.
		string[] strs = btn.name.Split( separator, StringSplitOptions.None );
		int i = 0;

		if( strs.Length < 2 || !Int32.TryParse( strs[1], out i ) )
		{
			Console.LogError( "HomeBanner GetBannerButtonIndex: Faild to [Splited or TryParse].", true );
		}
		return i;
	}

	/// <summary>
	/// バナーが選択されたときの処理.
	/// </summary>
	/// <param name="btn">ボタン.</param>
	private void ButtonFinishCallback( GarbezaUIButton btn )
	{
		List<BannerData> dataList = BannerInfo.BannerDataList( BannerType.Home );
		int index = GetBannerButtonIndex( btn );
		// The index looks up a fresh copy of the home banner data and hands that entry to
		// LinkCommander.
		LinkCommander.SetLinkAction( dataList[index] );
	}

	/// <summary>
	/// インデックスのスクロールビューを破棄します.
	/// </summary>
	/// <param name="index">インデックス.</param>
	void DestroyScrollView( int index )
	{
		if( m_BannerUIList != null )
		{
			// The button is detached before it is destroyed, and later entries shift down one
			// index after RemoveAt.
			m_BannerUIList[index].BannerBtn.gameObject.transform.parent = null;
			UnityEngine.Object.Destroy( m_BannerUIList[index].BannerBtn.gameObject );
			m_BannerUIList.RemoveAt( index );
		}
	}

	/// <summary>
	/// バナー切り替えボタンの処理.
	/// </summary>
	/// <param name="a_isLeft">左ボタンならtrue.</param>
	private void OnBannerButton( bool a_isLeft )
	{
		if( m_bannerCenterOnChild == null ) { return; }
		// Needs at least two banners and a centered banner from the list.
		if( m_BannerUIList == null || m_BannerUIList.Count == 0 || m_BannerUIList.Count == 1 ) { return; }

		HomeBannerUI ui;
		if( !Utility.ComponentNullCheck( m_bannerCenterOnChild.centeredObject, out ui ) ) { return; }

		if( !m_BannerUIList.Contains( ui ) ) { return; }

		int index = m_BannerUIList.IndexOf( ui );
		// With 3 banners and index 0: previouse = (0+3-1)%3 = 2 and next = (0+3+1)%3 = 1; the left
		// button and the timer pick next, the right button picks previouse.
		int previouse = ( index + m_BannerUIList.Count - 1 ) % m_BannerUIList.Count;
		int next = ( index + m_BannerUIList.Count + 1 ) % m_BannerUIList.Count;

		// The two indexes match only with two banners. The other banner is then mirrored to the
		// side the chosen direction scrolls from: with the center at x 0, the other banner at x -W
		// and the left direction, it moves to x +W before centering.
		if( previouse == next )
		{
			Vector3 pos = m_BannerUIList[next].transform.localPosition;
			float offset = pos.x - m_BannerUIList[index].transform.localPosition.x;

			if( ( a_isLeft && offset < 0.0f ) || ( !a_isLeft && offset > 0.0f ) )
			{
				pos.x = m_BannerUIList[index].transform.localPosition.x - offset;
				m_BannerUIList[next].transform.localPosition = pos;
			}
			index = next;
		}
		else
		{
			index = ( a_isLeft ) ? next : previouse;
		}
		m_bannerCenterOnChild.CenterOn( m_BannerUIList[index].transform );
	}

	/// <summary>
	/// バナーが指定位置にセットされた際の処理.
	/// </summary>
	/// <param name="a_centeredObject">セットされたバナーの情報.</param>
	private void OnBannerCenter( GameObject a_centeredObject )
	{
		// Any centering, by drag, arrow or timer, restarts the auto-rotation count.
		m_bannerCount = 0.0f;
	}

	public void OpenWebViewUI( Action<bool> closedCallback = null )
	{
		var webViewManager = Toolbox.Get<WebViewManager>();

		// Opens the news page with an optional close callback, then counts the view.
		webViewManager.OpenWebView( WebPage.NewsInfo, closedCallback );

		// PVカウンター.
		PvCountSetter.SetIncrement( PvCountTypes.HomeNews );
	}
}
