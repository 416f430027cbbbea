/*
 * Opens and closes a window by playing a TweenScale forward and in reverse. A four-state field
 * tracks whether the window is open, closed, or animating. As in the class rank popup, the tween's
 * finish delegate sets the final state and then runs the caller's callback. The open and close
 * sounds play on every animated call; an Open or Close that returns early plays none.
 */
using System;
using UnityEngine;

/// <summary>
/// ウィンドウ開閉処理クラス
/// </summary>
[RequireComponent(typeof(TweenScale))]
public class CommonOpenClose : MonoBehaviour 
{
	#region メンバ変数
	/// <summary>
	/// ウィンドウのTween
	/// </summary>
	private TweenScale m_tweenScale = null;
	
	/// <summary>
	/// ポップアップの状態
	/// </summary>
	private PopupState m_popupState = PopupState.Close;
	#endregion
	
	#region Enum
	/// <summary>
	/// ポップアップの状態
	/// </summary>
	public enum PopupState
	{
		Close,		///< とじている
		CloseAnimation,	///< とじるアニメ中
		Open,		///< あいている
		OpenAnimation,	///< あけるアニメ中
		NumOfState,	///< State数
	}
	#endregion
	
	#region Properties
	public bool IsOpen
	{
		get
		{
			return ( m_popupState == PopupState.Open || m_popupState == PopupState.OpenAnimation ); 
		}
	}
	
	public bool IsClose
	{
		get
		{
			return ( m_popupState == PopupState.Close || m_popupState == PopupState.CloseAnimation ); 
		}
	}

	public PopupState NowPopupState
	{
		get
		{
			return m_popupState;
		}
	}

	public TweenScale MyTweenScale
	{
		get
		{
			return m_tweenScale;
		}
	}
	
	#endregion
	
	#region Unityオーバーライド
	void Awake()
	{
		// RequireComponent makes sure a TweenScale exists on this object for this lookup.
		m_tweenScale = Utility.SetComponent<TweenScale>(gameObject);
	}
	#endregion
	
	#region 開く/終了する
	/// <summary>
	/// ポップアップを開く
	/// </summary>
	public void Open( Action finishCallback = null )
	{
		if( m_tweenScale == null )
		{
			return;
		}
		
		// IsOpen includes OpenAnimation, so an Open during the opening animation calls its
		// callback right away.
		if( IsOpen )
		{
			// すでに開いているならそのまま終了
			if( finishCallback != null )
			{
				finishCallback();
			}
			return;
		}
		
		// スケールTween開始
		m_tweenScale.enabled = true;
		// The state is set before the tween starts, so IsOpen is already true while it plays.
		m_popupState = PopupState.OpenAnimation;
		
		EventDelegate.Callback tmpCallback = delegate() {
			m_popupState = PopupState.Open;
			
			// 引数で指定されている方を実行
			if( finishCallback != null )
			{
				finishCallback();
			}
		};
		// Set on every call, so the most recent Open or Close decides which finish delegate runs.
		m_tweenScale.SetOnFinished( tmpCallback );
		m_tweenScale.PlayForward();
		
		// Openと同時にSE再生
		PlaySe("Play_se_0006");
	}

	/// <summary>
	/// ポップアップを閉じる
	/// </summary>
	public void Close( Action finishCallback = null )
	{
		if( m_tweenScale == null ) 
		{
			return;
		}
		
		if( IsClose ) 
		{
			// すでに閉じているならそのまま終了
			if( finishCallback != null )
			{
				finishCallback();
			}
			return;
		}
		
		// とじるTween開始
		m_popupState = PopupState.CloseAnimation;
		
		EventDelegate.Callback tmpCallback = delegate() {
			m_popupState = PopupState.Close;
			// Tween無効化
			m_tweenScale.enabled = false;
			// 引数で指定されている方を実行
			if( finishCallback != null )
			{
				finishCallback();
			}
		};
		m_tweenScale.SetOnFinished( tmpCallback );
		m_tweenScale.PlayReverse();
		// Unlike the class rank popup, the close sound has no switch and plays on each animated
		// close.
		PlaySe("Play_se_0007");
	}
	#endregion
	
	#region SE再生
	/// <summary>
	/// SEを再生
	/// </summary>
	/// <param name="seId"></param>
	private void PlaySe( string seId )
	{
		Toolbox.Get<SoundManager>().PlaySe( seId );
	}
	#endregion
}
