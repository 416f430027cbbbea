/*
 * Runs a popup panel that loads an image from a URL, opens with an animation and, on close,
 * reports whether its check box is ticked. The expected order is Initialize, then Load, then
 * ShowOpen once the load callback reports success; the OK button then closes the panel and invokes
 * CloseCallback. Two input shields cover the screen: the back one stays up while the panel is in
 * use, and the front one covers loading and the open and close animations. Each public method does
 * nothing unless Awake found every child component.
 */
using UnityEngine;
using System;

/// <summary>
/// 説明表示パネル
/// </summary>
public class DescriptionViewUI : MonoBehaviour
{
	#region Field
	private CommonOpenClose m_openClose;			// アニメーション
	private GarbezaUIButton m_okButton;				// OKボタン
	private WWWImageLoader m_imageLoader;			// 画像読み込み
	private UITexture m_textureUI;					// 画像テクスチャ
	private DescriptionViewCheckBoxUI m_checkBox;	// チェックボックス
	private GarbezaUIText m_titleText;					// TopインフォのみTipsのタイトル
	private GarbezaUIText m_readOtherPageText;			// 「他の説明も見る」テキスト
	private InputShieldUI m_shield;					// インプットシールド
	private InputShieldUI m_frontShield;			// 最前面インプットシールド
	private bool m_isInitialize = false;			// 初期化されているか
	#endregion

	#region アクセサ
	/// <summary>
	/// 閉じた後のコールバック
	/// </summary>
	public Action<bool> CloseCallback{ private get; set; }
	#endregion

	#region MonoBehaviourで継承したPublic関数
	void Awake()
	{	
		if( !Utility.FindChildAndComponentNullCheck<CommonOpenClose>( gameObject, "TipsAll", out m_openClose ) )
			return;
		
		if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( m_openClose.gameObject, "OkButton", out m_okButton ) 
		 || !Utility.FindChildAndComponentNullCheck<WWWImageLoader>( m_openClose.gameObject, "TipsPicture", out m_imageLoader ) 
		 || !Utility.ComponentNullCheck<UITexture>( m_imageLoader.gameObject, out m_textureUI )
		 || !Utility.FindChildAndComponentNullCheck<DescriptionViewCheckBoxUI>( m_openClose.gameObject, "CheckBox", out m_checkBox )
		 || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( m_openClose.gameObject, "SubTitleAll/SubTitle", out m_titleText )
		 || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( m_openClose.gameObject, "ReadOtherPage", out m_readOtherPageText )
		)
			return;
		
		if( !Utility.FindChildAndComponentNullCheck<InputShieldUI>( gameObject, "Shield", out m_shield ) )
			return;
		
		if( !Utility.FindChildAndComponentNullCheck<InputShieldUI>( gameObject, "FrontShield", out m_frontShield ) )
			return;
		
		m_okButton.FinishCallback = ( GarbezaUIButton button )=>{
			
			Close();
		};
		
		Utility.DisableMultipleInput( m_okButton );
		
		m_isInitialize = true;
	}
	#endregion

	#region Public Functions
	/// <summary>
	/// 初期化(親から呼ばれる)
	/// </summary>
	public void Initialize()
	{
		if( !m_isInitialize )
			return;
		
		m_shield.SetEnable( false );
		m_frontShield.SetEnable( false );	
	}
	
	/// <summary>
	/// ( WWWImageLoader )
	/// 画像読み込み開始
	/// </summary>
	/// <param name="url">URL</param>
	/// <param name="finishCallback">画像読み込み終了後のコールバック</param>
	public void Load( string url, Action<bool> finishCallback )
	{
		if( !m_isInitialize )
			return;
		
		// Each load starts with the box unticked. Hiding the box afterwards through
		// SetCheckMarkVisible(false) forces it back to ticked.
		m_checkBox.IsCheckMarkOn = false;
		m_frontShield.SetEnable( true, false );
		m_shield.SetEnable( true );
		// On success only finishCallback(true) runs, and the shields stay up for ShowOpen. On
		// failure the shields are lowered first and then finishCallback(false) runs.
		m_imageLoader.Initialize
		(
			url, 
			()=>{ finishCallback( true ) ;}, 
			()=>{ ShieldOFF(); finishCallback( false ); }
		);
	}
	
	/// <summary>
	/// チェックマークを編集
	/// </summary>
	/// <param name="isVisible">描画するかどうか</param>
	public void SetCheckMarkVisible( bool isVisible )
	{
		if( !m_isInitialize )
			return;
		
		if( !isVisible )
		{
			//チェックボックスが描画されない場合は描画されると「は、はじめて」以外となるので、trueに強制設定
			m_checkBox.IsCheckMarkOn = true;
		}
		
		m_checkBox.gameObject.SetActive( isVisible );
	}
	
	/// <summary>
	/// 画像が読み取られたのでポップアップを表示する
	/// </summary>
	public void ShowOpen( Action finishCallback = null )
	{	
		if( !m_isInitialize )
			return;
		
		// The front shield drops only after the open animation finishes, so taps during the
		// animation are blocked. The back shield remains.
		m_openClose.Open( ()=>{

			m_frontShield.SetEnable( false );
			
			if( finishCallback != null )
			{
				finishCallback();
			}
		});
	}

	/// <summary>
	/// シールド解除
	/// </summary>
	public void ShieldOFF()
	{
		if( !m_isInitialize )
			return;

		m_shield.SetEnable( false );
		m_frontShield.SetEnable( false );
	}
			
	/// <summary>
	/// テキスト類を設定
	/// </summary>
	/// <param name="isNotice">TopNoticeか</param>
	public void SetText( bool isNotice )
	{
		if( !m_isInitialize )
			return;
		
		// 分岐
		if( isNotice )
		{
			// お知らせはタイトルは「ゲームニュース」
			m_titleText.SystemID = "Txt_Tips_004";
			// テキストも変更
			m_readOtherPageText.SystemID = "Txt_Tips_005";
		}
		else
		{
			// Tipsはタイトルは「マメ知識」
			m_titleText.SystemID = "Txt_Tips_001";
			// テキストも変更
			m_readOtherPageText.SystemID = "Txt_Tips_003";
		}
	}
	#endregion

	/// <summary>
	/// パネルを閉じる
	/// </summary>
	private void Close()
	{
		// フロントシールドON
		m_frontShield.SetEnable( true, false );
		
		// The texture is cleared only after the close animation, so the image stays visible while
		// the panel animates out.
		m_openClose.Close( ()=>{
			
			// シールド解除
			ShieldOFF();
			
			// 画像破棄
			m_textureUI.mainTexture = null;
			
			// 結果通知
			if( CloseCallback != null )
			{
				CloseCallback( m_checkBox.IsCheckMarkOn );
			}
		});
	}
	
	#region Debug
	/// <summary>
	/// Builds a debug string: the class name wrapped in color markup, followed by the front shield
	/// state.
	/// </summary>
	private string DebugPageInfo()
	{
		string info = "[ffff00]DescriptionViewUI[-]\n\n";
		
		info += "FrontShieldEnable:" + m_frontShield.ShieldEnable;
		
		return info;
	}
	#endregion
}
