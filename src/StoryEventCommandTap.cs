using UnityEngine;

/// <summary>
/// ストーリーイベント　タップ待ちコマンド.
/// </summary>
public class StoryEventCommandTap : IStoryEventCommand
{
	/// <summary>
	/// タップされたか.
	/// </summary>
	private bool m_isTapped;
	
	/// <summary>
	/// 画面.
	/// </summary>
	private StoryEventUI m_screen;
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public override void OnInitialize()
	{
		m_isTapped = false;
		GameObject talk = GameObject.Find("StoryEvent");
		m_screen = talk.GetComponent<StoryEventUI>();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	/// <param name="dt">前回更新からの時間.</param>
	public override bool OnUpdate(float dt)
	{
		// Fast mode passes straight through and plays no tap sound.
		if ( m_screen.IsFast )
		{
			// クリア or スキップ
			m_isTapped = true;
		}
		else if( m_screen.IsTalkTapSkip )
		{
			m_isTapped = true;
			
			PlayTapSound();
		}
		
		// タップされた場合メッセージ送りカーソルを表示解除
		if( m_isTapped )
		{
			m_screen.DispCursor(false);
		}
		
		return m_isTapped;
	}
	
	/// <summary>
	/// 終了.
	/// </summary>
	public override void OnTerminate()
	{
	}
	
	/// <summary>
	/// タップした場合.
	/// </summary>
	public override void OnPress(bool isPressed)
	{
		// Acts on release, not on press.
		if (!isPressed) // 押す演出
		{
			m_isTapped = true;
			
			// タップされた場合メッセージ送りカーソルを表示解除
			m_screen.DispCursor(false);
			
			// タップ音再生
			PlayTapSound();
		}
	}

	public override string DebugInfo()
	{
		return "m_isTapped = " + m_isTapped;
	}
	
	/// <summary>
	/// タップ音を再生する.
	/// </summary>
	private void PlayTapSound()
	{
		GameObject storyEvent = GameObject.Find("StoryEvent");
		Toolbox.Get<SoundManager>().PlaySe("Play_se_0003", storyEvent, null);
	}
}
