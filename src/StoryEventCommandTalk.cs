/*
 * Shows one line of dialogue, with Arguments giving the character id, the speaker name and the
 * message. Once no download is in progress, it creates the character face at x 0 without flip,
 * sets the text and shows the cursor. On a later update with no action playing, it fades the text
 * in at MessageFadeSpeed, and the callback ends the command.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ストーリーイベント　会話コマンド.
/// </summary>
public class StoryEventCommandTalk : IStoryEventCommand
{
	/// <summary>
	/// イベントの状態.
	/// </summary>
	private enum EventState
	{
		Init,
		Start,
		Idle,
		End
	}
	
	/// <summary>
	/// ステート.
	/// </summary>
	private EventState m_eventState;
	
	/// <summary>
	/// 画面.
	/// </summary>
	private StoryEventUI m_screen;
	
	/// <summary>
	/// 終了フラグ.
	/// </summary>
	private bool m_finish;
	
	/// <summary>
	/// キャラ.
	/// </summary>
	private string m_charaId = string.Empty;
	
	/// <summary>
	/// メッセージ.
	/// </summary>
	private string m_message = string.Empty;

	/// <summary>
	/// 名前.
	/// </summary>
	private string m_name = string.Empty;
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public override void OnInitialize()
	{
		m_finish = false;
		
		GameObject _ss = GameObject.Find("StoryEvent");
		m_screen = _ss.GetComponent<StoryEventUI>();
		
		m_charaId = base.Arguments[0];
		
		m_name = base.Arguments[1];
		
		m_message = base.Arguments[2];
		
		// IsTalkTapSkip is cleared for each new line; StoryEventCommandTap finishes and plays the
		// tap sound when it finds the flag set.
		m_screen.IsTalkTapSkip = false;
	}
	
	/// <summary>
	/// 更新する.
	/// </summary>
	public override bool OnUpdate(float dt)
	{
		switch (m_eventState)
		{
		case EventState.Init:
			if ( m_screen.IsDownload() ) // 素材DL時は更新しない
			{
				break;
			}
			
			m_screen.CreateCharaFace(m_charaId, false, 0, true);
			
			m_screen.SetMessageText(m_message, m_name);
			
			m_screen.DispCursor(true);
			
			m_eventState = EventState.Start;
			
			break;
		case EventState.Start:
			if ( m_screen.IsAction ) // 演出中は更新しない
			{
				break;
			}
			
			// テキストフェードイン
			m_screen.PlayMessageText( m_charaId, 1f, m_screen.StoryEventManager.MessageFadeSpeed, () =>
			{
				m_screen.DispCursor(true);
				
				m_eventState = EventState.End;
				
				m_finish = true;
			} );
			
			// Being in Idle is what lets OnPress skip the fade while it is still playing.
			m_eventState = EventState.Idle;
			
			break;
		case EventState.Idle:
		case EventState.End:
		default:
			break;
		}
		return m_finish;
	}
	
	/// <summary>
	/// 押された場合.
	/// </summary>
	public override void OnPress( bool isPressed )
	{
		if (!isPressed)
		{
			// 演出中はスルー
			if (m_screen.IsAction)
			{
				return;
			}
			if (m_eventState != EventState.Idle)
			{
				return;
			}
			m_eventState = EventState.End;
			
			// A release during the fade marks the line as skipped and replays the text to 1 with a
			// duration of 0.0; that callback sets m_finish.
			m_screen.IsTalkTapSkip = true;
			
			m_screen.PlayMessageText( m_charaId, 1f, 0.0f, () =>
			{
				m_screen.DispCursor(true);
				
				m_finish = true;
			} );
		}
	}
	
	/// <summary>
	/// 終了.
	/// </summary>
	public override void OnTerminate()
	{
	}
	
	public override string[] GetResourceList()
	{
		List<string> returnList = new List<string>();
		
		string cha = base.Arguments[0];

		returnList.Add(cha);

		return returnList.ToArray();
	}
}
