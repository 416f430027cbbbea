/*
 * Plays up to four ability icon animations one after another. Awake caches a sprite player and a
 * texture for each slot, found by child name, and Initailize swaps a slot's animation texture and
 * records the slot for playback. PlayAnimation schedules the recorded slots in that order,
 * staggered in time, and Update fires them as the clock passes each wait time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbilityIconEffect : MonoBehaviour
{
	private class PlayDirector
	{
		public float waitTime;

		public Action playAction;
	}

	private const int CHARACTER_MAX = 4;

	[SerializeField]
	private int m_FramesBetweenAnimation = 2;

	[SerializeField]
	private int m_FramesPauseBeforeAnimation;

	/// <summary>
	/// Stays false if any slot's child is missing, which makes the public methods do nothing.
	/// </summary>
	private bool m_Isinitialized;

	private bool m_isPlaying;

	private int m_playDirectorIndex;

	private float m_time;

	private List<PlayDirector> m_playDirectorList = new List<PlayDirector>();

	/// <summary>
	/// Slot numbers in the order they were initialized; adding a slot twice plays it twice.
	/// </summary>
	private List<int> m_charaContainsAbility = new List<int>();

	private GarbezaSsSpritePlayer[] m_AbilityPlayer = new GarbezaSsSpritePlayer[4];

	private UITexture[] m_AbilityTexture = new UITexture[4];

	private void Awake()
	{
		for (int i = 0; i < 4; i++)
		{
			// Slot i maps to children Abi01Anim/Abi01 through Abi04Anim/Abi04.
			string name = string.Format("Abi{0:D2}Anim", i + 1);
			GarbezaSsSpritePlayer spritePlayer;
			if (!Utility.FindChildAndComponentNullCheck(base.gameObject, name, out spritePlayer))
			{
				return;
			}
			m_AbilityPlayer[i] = spritePlayer;
			name = string.Format("Abi{0:D2}", i + 1);
			UITexture texture;
			if (!Utility.FindChildAndComponentNullCheck(base.gameObject, name, out texture))
			{
				return;
			}
			m_AbilityTexture[i] = texture;
		}
		m_Isinitialized = true;
	}

	private void Update()
	{
		if (m_isPlaying)
		{
			if (m_playDirectorIndex >= m_playDirectorList.Count)
			{
				return;
			}
			PlayUpdateTime(Time.deltaTime);
		}
	}

	public void Initailize(int charaNo, Texture2D texture)
	{
		if (m_Isinitialized)
		{
			// charaNo must lie between 0 and 3.
			m_AbilityPlayer[charaNo].ReplaceDuplicatesSSAnimMatListTexture2D(texture, "ability_000_icon_dummy");
			m_charaContainsAbility.Add(charaNo);
		}
	}

	public void SetTexture(int charaNo, Texture2D texture)
	{
		if (m_Isinitialized)
		{
			m_AbilityTexture[charaNo].mainTexture = texture;
		}
	}

	public void PlayAnimation()
	{
		m_playDirectorList.Clear();
		PlayDirector playDirector = null;
		m_isPlaying = true;
		m_playDirectorIndex = 0;
		m_time = 0f;
		for (int i = 0; i < m_charaContainsAbility.Count; i++)
		{
			playDirector = new PlayDirector();
			playDirector.playAction = delegate
			{
				if (m_Isinitialized)
				{
					// The slot comes from the running index rather than a captured loop variable;
					// this works because PlayUpdateTime advances the index only after the action
					// runs.
					GarbezaSsSpritePlayer garbezaSsSpritePlayer = m_AbilityPlayer[m_charaContainsAbility[m_playDirectorIndex]];
					garbezaSsSpritePlayer.Play(0, garbezaSsSpritePlayer.GetMaxFrame(), false, null);
				}
			};
			// The first entry fires no earlier than the next Update, since no zero-time tick runs
			// here.
			playDirector.waitTime = Utility.FrameToTime(m_FramesBetweenAnimation, 30f) * (float)i + Utility.FrameToTime(m_FramesPauseBeforeAnimation, 30f);
			m_playDirectorList.Add(playDirector);
		}
	}

	private void PlayUpdateTime(float deltaTime)
	{
		m_time += deltaTime;
		while (m_playDirectorIndex < m_playDirectorList.Count)
		{
			if (m_playDirectorList[m_playDirectorIndex].waitTime <= m_time)
			{
				m_playDirectorList[m_playDirectorIndex].playAction();
				m_playDirectorIndex++;
			}
			else
			{
				break;
			}
		}
	}
}
