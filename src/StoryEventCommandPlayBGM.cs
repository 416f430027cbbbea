/*
 * Switches the background music to the name in Arguments[0]. OnInitialize compares it with the
 * music playing now: if they differ, it sets BgmChange on the story event manager and starts in
 * Stop; otherwise it starts in End and finishes on the first update without touching sound. From
 * Stop it waits in Idle for the stop callback, then plays the new music in Play.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ストーリーイベント　背景音変更コマンド.
/// </summary>
public class StoryEventCommandPlayBGM : IStoryEventCommand
{
	/// <summary>
	/// イベントステート.
	/// </summary>
	private enum EventState
	{
		Stop,
		Idle,
		Play,
		End
	}
	
	/// <summary>
	/// BGM再生中か.
	/// </summary>
	private bool m_isFinish;
	
	/// <summary>
	/// ストーリーイベント画面.
	/// </summary>
	private StoryEventUI m_screen;
	
	/// <summary>
	/// BGM種類.
	/// </summary>
	private string m_bgmEvent = string.Empty;
	
	/// <summary>
	/// 状態.
	/// </summary>
	private EventState m_state = EventState.End;
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public override void OnInitialize()
	{
		m_isFinish = false;
		m_bgmEvent = Arguments[0];
		m_state = EventState.End;
		GameObject storyEvent = GameObject.Find("StoryEvent");
		m_screen = storyEvent.GetComponent<StoryEventUI>();
		if ( m_screen != null )
		{
			string currentBgm = Toolbox.Get<SoundManager>().CurrentBgm;
			if ( m_bgmEvent.CompareTo( currentBgm ) != 0 )
			{
				m_screen.StoryEventManager.BgmChange = true;
				m_state = EventState.Stop;
			}
		}
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	/// <param name="dt">前回更新からの時間.</param>
	public override bool OnUpdate(float dt)
	{
		switch (m_state)
		{
		case EventState.Stop:
			// Idle is set before StopBgmEvent is called, so a callback that runs during the call
			// still leaves the state at Play.
			m_state = EventState.Idle;
			Toolbox.Get<SoundManager> ().StopBgmEvent (
						() => {
							m_state = EventState.Play;
						}
					);
			break;
		case EventState.Idle:
			break;
			
		case EventState.Play:
			if ( m_bgmEvent.Length > 0 )
			{
				Toolbox.Get<SoundManager> ().PlayBgm (m_bgmEvent, null );
			}
			else
			{
				Console.LogError("StoryEventCommandPlayBGM : arguments error");
			}
			m_isFinish = true;
			break;
		case EventState.End:
			m_isFinish = true;
			break;
		default:
			Console.LogError("StoryEventCommandPlayBGM : state error");
			break;
		}
		return m_isFinish;
	}
	
	public override string DebugInfo()
	{
		return "bgm = " + m_bgmEvent;
	}
	
	public override string[] GetBgmBundleList()
	{
		string bgm = Arguments[0];
		List<string> returnList = new List<string>();
		string currentBgm = Toolbox.Get<SoundManager>().CurrentBgm;
		// This is the same comparison as in OnInitialize, so music that is already playing adds no
		// bundle and the result is an empty array.
		if ( bgm.CompareTo( currentBgm ) != 0 )
		{
			returnList.Add( bgm );
		}
		return returnList.ToArray();
	}
}
