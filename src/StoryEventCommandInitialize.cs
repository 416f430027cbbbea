/*
 * Sets the story background named by Arguments[0] once the screen has no download in progress,
 * loading it as a Texture2D from the story event bundle. An empty name clears the background with
 * null instead. Either way m_finish is set in that same update, so the command ends on that call.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ストーリーイベント　初期化コマンド
/// </summary>
public class StoryEventCommandInitialize : IStoryEventCommand
{
	/// <summary>
	/// イベントステート
	/// </summary>
	private enum EventState
	{
		Init,
		Idle,
		End,
	}
	
	/// <summary>
	/// ステート
	/// </summary>
	private EventState m_eventState;
	
	/// <summary>
	/// 画面
	/// </summary>
	private StoryEventUI m_screen;
	
	/// <summary>
	/// 終了フラグ
	/// </summary>
	private bool m_finish;
	
	/// <summary>
	/// 表示背景
	/// </summary>
	private string m_storyBg = string.Empty;
	
	/// <summary>
	/// 初期化
	/// </summary>
	public override void OnInitialize()
	{
		m_finish = false;
		
		GameObject _ss = GameObject.Find("StoryEvent");
		m_screen = _ss.GetComponent<StoryEventUI>();
		
		m_storyBg = Arguments[0];
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	public override bool OnUpdate(float dt)
	{
		switch (m_eventState)
		{
		case EventState.Init:
			if (m_screen.IsDownload()) // 素材DL時は更新しない
			{
				break;
			}
			if (m_storyBg.Length > 0)
			{
				// The texture is loaded from the bundle under the same name that was used to fetch
				// the bundle.
				AssetBundle bundle = m_screen.GetStoryEventBundle( m_storyBg );
				UnityEngine.Texture2D bg_texture = bundle.LoadAsset(m_storyBg) as UnityEngine.Texture2D;
				
				m_screen.SetBg(bg_texture);
				
				m_eventState = EventState.End;
				m_finish = true;
				m_eventState = EventState.Idle;
			}
			else
			{
				m_screen.SetBg(null);
				m_eventState = EventState.End;
				m_finish = true;
			}
			break;
		case EventState.Idle:
		case EventState.End:
		default:
			break;
		}
		return m_finish;
	}
	
	/// <summary>
	/// 押されたとき
	/// </summary>
	public override void OnPress(bool isPressed)
	{
		if (!isPressed)
		{
			// 演出中はスルー
			if (m_screen.IsAction)
			{
				return;
			}
			// A release counts only when no action is playing and the state is Idle; it then shows
			// the cursor and sets m_finish.
			if (m_eventState != EventState.Idle)
			{
				return;
			}
			m_eventState = EventState.End;
			
			m_screen.DispCursor(true);
			
			m_finish = true;
		}
	}
	
	/// <summary>
	/// 終了
	/// </summary>
	public override void OnTerminate()
	{
		// 画面フェードアウトしている場合ここで終わり
		ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
	}
	
	/// <summary>
	/// Lists the background name as the command's one resource, even when that name is empty.
	/// </summary>
	public override string[] GetResourceList()
	{
		List<string> returnList = new List<string>();
		
		string event_bg = base.Arguments[0];
		
		returnList.Add(event_bg);
		
		return returnList.ToArray();
	}
}
