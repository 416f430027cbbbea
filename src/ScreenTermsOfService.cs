/*
 * Shows a terms-of-service agreement panel built by AgreementAllUI.CreateUI and routes its two
 * buttons to the current SceneTermsOfService. Agree changes the scene and back pops one scene.
 * Each button's click handler turns off touch input, and its finish handler then performs the
 * scene action. SetAgreementText loads a localized body by key and resets the scroll view.
 */
using UnityEngine;

public class ScreenTermsOfService : GarbezaScreenBase
{
	private const string AnchorName	= "AnchorAgreementFront";

	private AgreementAllUI m_AgreementAllUI;

	private SceneTermsOfService sceneTermsOfService
	{
		get
		{
			// Read from SceneManager on each access; null when the current scene is another type.
			return Toolbox.Get<SceneManager>().CurrentScene as SceneTermsOfService;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void OnCreate( )
	{

		GameObject goAnchor = Toolbox.Get<GarbezaScreenManager>().GetGameObject(AnchorName);
		if( !Utility.FindChildNullCheck( goAnchor.transform, GameConst.FILE_DEF_PATH, out goAnchor ) )
		{
			return;
		}
		// Creation needs the anchor's FILE_DEF_PATH child; without it, OnCreate returns before
		// wiring anything.
		this.m_AgreementAllUI = AgreementAllUI.CreateUI(goAnchor, null);

		this.m_AgreementAllUI.AgreeButton.ClickCallback = (btn)=>
		{
			this.ScreenManager.SetEventReceiver(false);
		};
		this.m_AgreementAllUI.AgreeButton.FinishCallback = this.FinishAgreeButtonPress;

		this.m_AgreementAllUI.BackButton.ClickCallback = (btn)=>
		{
			this.ScreenManager.SetEventReceiver(false);
		};
		this.m_AgreementAllUI.BackButton.FinishCallback = this.FinishBackButtonPress;


		// Both buttons are forced visible and the indicator hidden, whatever their state in the
		// prefab.
		this.m_AgreementAllUI.AgreeButton.gameObject.SetActive(true);
		this.m_AgreementAllUI.BackButton.gameObject.SetActive(true);
		this.m_AgreementAllUI.IndicatorObj.SetActive(false);

		this.m_AgreementAllUI.AdjustTitleText( Toolbox.Get<GarbezaSystemText>().GetText("Menu010") );

		// テキストサイズの調節
		this.m_AgreementAllUI.TwOpneClose.gameObject.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns>廃棄完了ならtrue</returns>
	protected override bool OnInitialize( )
	{
		return true;
	}

	/// <summary>
	/// 開始
	/// </summary>
	/// <returns>完了ならtrue</returns>
	protected override bool OnStart( )
	{
		return true;
	}

	/// <summary>
	/// フレームワーク処理用：毎フレーム処理
	/// </summary>
	protected override void OnUpdate( )
	{
	}

	/// <summary>
	/// 終了
	/// </summary>
	/// <returns>完了ならtrue</returns>
	protected override bool OnStop( )
	{
		return true;
	}

	/// <summary>
	/// 廃棄処理
	/// </summary>
	/// <returns>廃棄完了ならtrue</returns>
	protected override bool OnTerminate( )
	{
		return true;
	}

	/// <summary>
	/// 同意ボタン押下時の処理
	/// </summary>
	/// <param name="a_button"></param>
	private void FinishAgreeButtonPress( GarbezaUIButton a_button )
	{
		//同意したのでシーンチェンジ
		this.sceneTermsOfService.SceneChange();
	}

	/// <summary>
	/// 戻るボタン押下時の処理
	/// </summary>
	/// <param name="a_button"></param>
	private void FinishBackButtonPress( GarbezaUIButton a_button )
	{
		//戻るときは1つしか戻らないように
		this.sceneTermsOfService.PopScene();
	}

	public void SetAgreementText( string TextId )
	{
		this.m_AgreementAllUI.UiText.text = Toolbox.Get<GarbezaSystemText>().GetText( TextId );
		// Resets the scroll position so the new text starts from its initial position.
		this.m_AgreementAllUI.ScrollView.ResetPosition();
	}
}
