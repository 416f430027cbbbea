/*
 * Yes/no confirmation popup that forwards each button press to a settable callback. Awake looks up
 * the open/close animator, input shield and both buttons. If any lookup fails, m_isInitialize
 * stays false, and Open and Close return without doing anything, not even calling finishCallback.
 * The shield is raised before opening and lowered only after closing finishes, so input behind the
 * popup stays blocked for the whole animation.
 */
using System;
using UnityEngine;

public class ReinforceRarityConfirmationUI : MonoBehaviour
{
	// OpenClose
	CommonOpenClose m_openClose = null;

	// 入力シールド
	InputShieldUI m_inputShield = null;

	// OKボタン
	GarbezaUIButton m_yesButton = null;

	// NGボタン
	GarbezaUIButton m_noButton = null;

	// Awake したか
	bool m_isInitialize = false;


	#region -------- プロパティ
	/// <summary>
	/// OKボタン押されたコールバック
	/// </summary>
	public Action YesButtonClickCallback { private get; set; }

	/// <summary>
	/// NGボタン押されたコールバック
	/// </summary>
	public Action NoButtonClickCallback { private get; set; }
	#endregion


	#region -------- Unity からのコールバック
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// 各UI部品を参照する
		if( !Utility.FindChildAndComponentNullCheck<CommonOpenClose>( this.gameObject, "RarityConfirmationAll", out m_openClose ) ) return;
		if( !Utility.FindChildAndComponentNullCheck<InputShieldUI>  ( this.gameObject, "Shield"              , out m_inputShield ) ) return;
		if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( m_openClose.gameObject, "YesButton", out m_yesButton ) ) return;
		if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( m_openClose.gameObject, "NoButton" , out m_noButton  ) ) return;

		// OKボタンコールバック設定
		m_yesButton.FinishCallback = button =>
		{
			// The callback property is read when the button finishes, so it can be set or replaced
			// after Awake.
			if( YesButtonClickCallback != null ) YesButtonClickCallback();
		};

		// ボタン無効になるまでの時間をたす
		Utility.DisableMultipleInput( m_yesButton );

		// NGボタンコールバック設定
		m_noButton.FinishCallback = button =>
		{
			if( NoButtonClickCallback != null ) NoButtonClickCallback();
		};
		
		// ボタン無効になるまでの時間をたす
		Utility.DisableMultipleInput( m_noButton );

		// Set last, so it is true only when all four parts were found.
		m_isInitialize = true;


	}
	#endregion


	#region -------- パブリックメソッド
	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="finishCallback">終了コールバック</param>
	public void Open( Action finishCallback = null )
	{
		// 初期化できていないなら開かない
		if( !m_isInitialize ) return;

		m_inputShield.SetEnable( true );
		m_openClose.Open( finishCallback );
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	/// <param name="finishCallback">終了コールバック</param>
	public void Close( Action finishCallback = null )
	{
		// 初期化できていないなら閉じない
		if( !m_isInitialize ) return;

		m_openClose.Close( () =>
		{
			m_inputShield.SetEnable( false );
			
			if( finishCallback != null ) finishCallback();
		});
	}
	#endregion
}
