/*
 * Sets up the ruby shop screen. OnCreate finds the GUI scaler and binds the back, banner, ruby
 * purchase, warehouse expansion and stamina buttons to their handlers. It shows each sale icon
 * from the RubyShopData flags; any missing part ends setup there, leaving later parts unbound. It
 * then makes sure AnchorUserData exists in the FrontGUI layer and hides its UserAll child.
 * OnInitialize loads the banner image and resumes the fade, and OnStart waits for the fade to end.
 * The handlers open the purchase, warehouse or stamina windows, go back a scene, or follow the
 * banner's link.
 */
using UnityEngine;

public class ScreenRuby : GarbezaScreenBase
{

	SceneRuby	m_scene;
	UnityEngine.GameObject m_goGUIScaler;
	GarbezaUIButton m_BackButton;	// 戻るボタン
	InputPartsUI m_BannerInputParts;
	GarbezaUIButton m_RubyPurchaseButton;	// ルビー購入ボタン
	GarbezaUIButton m_ExpansionWarehouseButton;	// 倉庫拡張ボタン
	GarbezaUIButton m_RecoveryStaminaButton;	// 体力回復ボタン

	/// <summary>
	/// Set by InitBanner only when a RubyShop banner exists; while it is null, a banner click does
	/// nothing.
	/// </summary>
	private BannerData	m_BannerData = null;

	/// <summary>
	/// Fetched from Toolbox on every access rather than cached.
	/// </summary>
	private GarbezaSystemText		SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

/// <summary>
/// 生成時に呼ばれる
/// </summary>
protected override void OnCreate()
{
	m_scene = Toolbox.Get<SceneManager>().CurrentScene as SceneRuby;

	var goAneerRubyFront = this.ScreenManager.
						   GetPanel(GarbezaScreenManager.Layer.GUI);
	GameObject	UIScaler;
	// スケーラー取得
	string	path = "AnchorRuby/" + GameConst.FILE_DEF_PATH;
	// The scaler sits at "AnchorRuby/" plus FILE_DEF_PATH under the GUI panel; every later lookup
	// starts from it.
	if ( !goAneerRubyFront.transform.FindChildNullCheck( path, out m_goGUIScaler ) )
	{
		return;
	}

	// 背景、戻るボタン、領域拡張ボタン取得
	if ( !m_goGUIScaler.FindChildAndComponentNullCheck("BackAll/UIButton_Back", out m_BackButton) )
	{
		return;
	}
	m_BackButton.FinishCallback = OnFinishBackButtonClick;
	// Set on each shop button so a single press is not handled more than once.
	m_BackButton.DisableMultipleInput();

	if ( !m_goGUIScaler.FindChildAndComponentNullCheck("WindowAll/BannerTexture", out m_BannerInputParts) )
	{
		return;
	}
	m_BannerInputParts.ClickCallback = OnClickBanner;

	UISprite localSprite = null;

	// The button and the SaleIcon under its Root must both be found; localSprite is reused for the
	// warehouse button's icon below.
	if ( !m_goGUIScaler.FindChildAndComponentNullCheck("WindowAll/ButtonAll/RubyPurchaseButton", out m_RubyPurchaseButton)
		 || !m_RubyPurchaseButton.Root.FindChildAndComponentNullCheck("SaleIcon", out localSprite) )
	{
		return;
	}
	m_RubyPurchaseButton.FinishCallback = OnFinishRubyPurchaseButtonClick;
	m_RubyPurchaseButton.DisableMultipleInput();
	// The sale icon is visible only while the shop data's sale flag is set.
	localSprite.gameObject.SetActive(StaticGameVarbs.RubyShopData.RubySaleFlag);

	if ( !m_goGUIScaler.FindChildAndComponentNullCheck("WindowAll/ButtonAll/StockAddButton", out m_ExpansionWarehouseButton)
		 || !m_ExpansionWarehouseButton.Root.FindChildAndComponentNullCheck("SaleIcon", out localSprite))
	{
		return;
	}
	m_ExpansionWarehouseButton.FinishCallback = OnFinishWarehouseButtonClick;
	m_ExpansionWarehouseButton.DisableMultipleInput();
	localSprite.gameObject.SetActive(StaticGameVarbs.RubyShopData.WarehouseSaleFlag);

	if ( !m_goGUIScaler.FindChildAndComponentNullCheck( "WindowAll/ButtonAll/StaminaHealButton", out m_RecoveryStaminaButton ) )
	{
		return;
	}
	m_RecoveryStaminaButton.FinishCallback = OnFinishStaminaButtonClick;
	m_RecoveryStaminaButton.DisableMultipleInput();


	// ユーザーデータを最前面に表示する
 	UnityEngine.GameObject AnchorUserData = this.ScreenManager.GetGameObject(GarbezaScreenManager.Layer.FrontGUI, "AnchorUserData");

	// On the first visit the object is built from the prefab path and registered with the manager;
	// on later visits the existing one is looked up and reactivated.
	if(AnchorUserData == null)
	{
		AnchorUserData = GarbezaUIUtility.CreateGameObject("AnchorUserData", this.ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI),
                        "2D/Parts/Common/AnchorUserData");

		// シーン用のマネージャーに登録
		this.ScreenManager.AddObject(GarbezaScreenManager.Layer.FrontGUI, AnchorUserData, false);
	}
	else
	{
		AnchorUserData = this.ScreenManager.GetGameObject("AnchorUserData");
		AnchorUserData.SetActive(true);
	}

	// UserAllを非表示にしておく
	path = GameConst.FILE_DEF_PATH + "/UserAll";
	// If UserAll is not found, nothing is hidden and no error is raised.
	if (AnchorUserData.transform.FindChildNullCheck( path, out UIScaler ) )
	{
		UIScaler.SetActive(false);
	}

    
}

// 初期化内容が無い場合は、OnCreate内にコードを記述してください
protected override bool OnInitialize()
{
	InitBanner();
	// Banner loading starts before the fade resumes, so it runs while the fade plays.
	ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);

	return true;
}

// 起動内容が無い場合は、常にtrueを返却
protected override bool OnStart()
{
	// フェード中は入力を受け付けない
	if ( ScreenMaskFade.IsFading() ) return false;

	// Reached only after the fade started in OnInitialize has finished; until then the check above
	// returns false.
	return true;
}

// 更新内容が無い場合は、OnUpdate内にコードを記述してください
protected override void OnUpdate()
{

}

// 停止内容が無い場合は、常にtrueを返却
protected override bool OnStop()
{
	return true;
}

// 終了処理内容が無い場合は、常にtrueを返却
protected override bool OnTerminate()
{
	return true;
}

/// <summary>
/// パネルの初期化
/// </summary>
private void InitBanner()
{
	// バナーの情報はDLにしか存在しない
	var dlInfos = BannerInfo.BannerDataList(BannerType.RubyShop);
	// Only the first banner is used; a null or empty list leaves m_BannerData null.
	if ( dlInfos != null && dlInfos.Count > 0 )
	{
		// バナーは1種類
		m_BannerData = dlInfos[0];
		string url = m_BannerData.ImageUrl;

		GameObject WindowAll = null;
		// Both WindowAll and BannerTexture must exist before the image loader is started.
		if ( !m_goGUIScaler.transform.
			FindChildNullCheck("WindowAll", out WindowAll) )
		{
			return;
		}

		GameObject Texture = null;
		if ( !m_goGUIScaler.transform.
			FindChildNullCheck("WindowAll/BannerTexture", out Texture) )
		{
			return;
		}

		WWWImageLoader WIL = null;
		if ( !Texture.ComponentNullCheck(out WIL) )
		{
			return;
		}
		// Starts loading the banner image from its URL into the texture's loader.
		WIL.Initialize(url, null, null);
	}
}

// ルビー購入ボタンイベント
private void OnFinishRubyPurchaseButtonClick( GarbezaUIButton btn )
{
	// Each shop handler fetches its manager from Toolbox at click time.
	Toolbox.Get<RubyPurchaseManager>().Show(false);
}

// 倉庫拡張ボタンイベント
private void OnFinishWarehouseButtonClick( GarbezaUIButton btn )
{
	Toolbox.Get<WarehouseExtensionManager>().ShowWarehouseWindow();
}

// 体力回復ボタンイベント
private void OnFinishStaminaButtonClick( GarbezaUIButton btn )
{
	Toolbox.Get<WarehouseExtensionManager>().ShowStaminaWindow(false);
}

/// <summary>
/// 戻るボタン時の処理
/// </summary>
/// <param name="btn"></param>
private void OnFinishBackButtonClick(GarbezaUIButton btn)
{
	// The scene decides where "back" leads.
	m_scene.BackScene();
}

/// <summary>
/// バナーボタン
/// </summary>
private void OnClickBanner(InputPartsUI ui)
{
	if (m_BannerData != null)
	{
		// リンク前にイベント停止
		var srcMgr = this.ScreenManager;
		// Events are switched off before the link action runs; nothing in this class turns them
		// back on.
		srcMgr.SetEventReceiver( false );

		LinkCommander.SetLinkAction( m_BannerData );
	}
}
}
