/*
 * Toggles a check mark whose on/off state is shown by the scale of a TweenScale under the button.
 * Setting IsCheckMarkOn snaps the scale to the tween's to or from value with no animation.
 * Pressing the button plays the tween forward or in reverse and flips the stored state.
 */
using UnityEngine;

/// <summary>
/// 説明表示パネル: チェックボタン制御
/// </summary>
public class DescriptionViewCheckBoxUI : MonoBehaviour
{
	#region Field
	private GarbezaUIButton m_button;					// 押下ボタン
	private TweenScale m_checkMarkTweenScale;		// チェックマークの反転用トゥイーンスケール
	private bool m_isCheckMarkOn;					// チェックマークがオンかどうか
	#endregion

	#region アクセサ
	/// <summary>
	/// チェックマークがオンかどうか取得・設定処理
	/// </summary>
	public bool IsCheckMarkOn{
		get{ return m_isCheckMarkOn; }
		set{
			m_isCheckMarkOn = value;
			
			if( m_checkMarkTweenScale != null ){
				// チェックマーク反映
				m_checkMarkTweenScale.transform.localScale = m_isCheckMarkOn ? m_checkMarkTweenScale.to : m_checkMarkTweenScale.from;
			}
			
		}
	}
	#endregion

	#region MonoBehaviourで継承したPublic関数
	void Awake()
	{
		if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( gameObject, "UIButton", out m_button ) )
			return;
		
		if( !Utility.FindChildAndComponentNullCheck<TweenScale>( m_button.gameObject, "Root/Label", out m_checkMarkTweenScale ) )
			return;
		
		m_button.FinishCallback = ( GarbezaUIButton button )=>{
			
			// チェックマークの反転
			PlayChangeCheckMark();
		};
		
		Utility.DisableMultipleInput( m_button );
		
		// オンで初期化
		IsCheckMarkOn = true;
	}
	#endregion

	#region Public Functions

	/// <summary>
	/// チェックマークの変更
	/// </summary>
	private void PlayChangeCheckMark()
	{
		if( m_isCheckMarkOn )
		{
			// チェックマークをオフに
			m_checkMarkTweenScale.PlayReverse();
		}
		else
		{
			// チェックマークをオンに
			m_checkMarkTweenScale.PlayForward();
		}
		
		// The flag flips as soon as the tween starts, so IsCheckMarkOn reports the new state
		// before the animation ends.
		m_isCheckMarkOn = !m_isCheckMarkOn;
	}
	#endregion
}
