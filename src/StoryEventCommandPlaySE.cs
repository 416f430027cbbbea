using UnityEngine;
using System;

/// <summary>
/// ストーリーイベント　SE再生コマンド.
/// </summary>
public class StoryEventCommandPlaySE : IStoryEventCommand
{
	/// <summary>
	/// SE再生中か.
	/// </summary>
	private bool m_isFinish;
	
	/// <summary>
	/// SE種類.
	/// </summary>
	private string m_seEvent = string.Empty;
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public override void OnInitialize()
	{
		m_isFinish = false;
		m_seEvent = Arguments[0];
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	/// <param name="dt">前回更新からの時間.</param>
	public override bool OnUpdate(float dt)
	{
		// Plays once; the command always ends on its first update, even when the argument is
		// empty.
		if (!m_isFinish)
		{
			if ( m_seEvent.Length >0 )
			{
				GameObject storyEvent = GameObject.Find("StoryEvent");
				Toolbox.Get<SoundManager>().PlaySe(m_seEvent, storyEvent, null);
			}
			else
			{
				Console.LogError("StoryEventCommandPlaySE : arguments error");
			}
			m_isFinish = true;
		}
		
		return m_isFinish;
	}
	
	public override string DebugInfo()
	{
		return "se = " + m_seEvent;
	}
}
