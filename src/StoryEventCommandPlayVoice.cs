/*
 * Plays the voice named in Arguments[0] once, on the first update, and finishes at once; an empty
 * name only logs an error.
 */
using UnityEngine;
using System;

/// <summary>
/// ストーリーイベント　ボイス再生コマンド.
/// </summary>
public class StoryEventCommandPlayVoice : IStoryEventCommand
{
	/// <summary>
	/// ボイス再生済みか.
	/// </summary>
	private bool m_isFinish;

	/// <summary>
	/// ボイス種類.
	/// </summary>
	private string m_voiceEvent = string.Empty;

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void OnInitialize()
	{
		m_isFinish = false;
		m_voiceEvent = Arguments[0];
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	/// <param name="dt">前回更新からの時間.</param>
	public override bool OnUpdate(float dt)
	{
		if (!m_isFinish)
		{
			if ( m_voiceEvent.Length >0 )
			{
				GameObject storyEvent = GameObject.Find("StoryEvent");
				Toolbox.Get<SoundManager>().PlayVoice(m_voiceEvent, storyEvent, null);
			}
			else
			{
				Console.LogError("StoryEventCommandPlayVoice : arguments error");
			}
			m_isFinish = true;
		}
		return m_isFinish;
	}

	public override string[] GetSoundBundleList ()
	{
		string voice = Arguments [0];
		string[] bundles = new string[ 1 ];
		// The voice name needs at least four parts split on '_'; for example "v_cha_01_02" gives
		// the bundle "story_01_02", and any second part other than "cha" gives "story_ene_01_02".
		string[] voiceCutOut = voice.Split( '_' );
		
		if (voiceCutOut[1] == "cha")
		{
			bundles[0] = string.Format ("story_{0}_{1}", voiceCutOut[2], voiceCutOut[3]);
		}
		else
		{
			bundles[0] = string.Format ("story_ene_{0}_{1}", voiceCutOut[2], voiceCutOut[3]);
		}

		return bundles;
	}
	
	public override string DebugInfo()
	{
		return "voice = " + m_voiceEvent;
	}
}
