/*
 * Plays ability cut-in banners as one staggered sequence. CreateParts builds a vertical column of
 * AbilityCutInEffect parts and Initialize fills them with ability data. Each Play*Animation call
 * replaces the schedule with one PlayDirector per part, and Update advances a shared clock that
 * triggers every entry whose wait time has passed. The finish callback goes only to the last
 * part's animation, so it completes the whole sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbilityCutInEffectController : MonoBehaviour
{
	/// <summary>
	/// One scheduled step: after waitTime seconds on the shared clock, playAction runs with either
	/// null or the sequence's finish callback.
	/// </summary>
	private class PlayDirector
	{
		public float waitTime;

		public Action<Action> playAction;
	}

	[SerializeField]
	private int m_FramePauseBeforeFlyInAnimation;

	[SerializeField]
	private int m_FramePauseBeforeFlashAnimation;

	[SerializeField]
	private int m_FramePauseBeforeFadeOutAnimation;

	[SerializeField]
	private int m_abilityCutInPositionY = 140;

	[SerializeField]
	private int m_abilityCutInPositionYOffset = 72;

	[SerializeField]
	private Vector3 m_abilityCutInNamePositionOffset = Vector3.zero;

	[SerializeField]
	private int m_FramesBetweenFlyInAnimation = 2;

	[SerializeField]
	private int m_FramesBetweenFlashAnimation = 2;

	[SerializeField]
	private int m_FramesBetweenFadeOutAnimation = 2;

	/// <summary>
	/// Number of parts requested by CreateParts; Initialize needs a data list of exactly this
	/// length.
	/// </summary>
	private int m_count;

	/// <summary>
	/// Seconds since the current sequence started; each Play*Animation call resets it to zero.
	/// </summary>
	private float m_time;

	private bool m_isPlaying;

	/// <summary>
	/// Index of the next unfired entry; entries fire strictly in list order.
	/// </summary>
	private int m_playDirectorIndex;

	private Action m_FinishCallback;

	private List<AbilityCutInEffect> m_AbilityCutInEffectList = new List<AbilityCutInEffect>();

	private List<PlayDirector> m_playDirectorList = new List<PlayDirector>();

	/// <summary>
	/// True only when every part reports stable; with no parts it is true.
	/// </summary>
	public bool IsStable
	{
		get
		{
			int i = 0;
			int count = m_AbilityCutInEffectList.Count;
			while (i < count)
			{
				if (!m_AbilityCutInEffectList[i].IsStable)
				{
					return false;
				}
				i++;
			}
			return true;
		}
	}

	private void Update()
	{
		if (m_isPlaying)
		{
			// Once every entry has fired, the clock stops advancing.
			if (m_playDirectorIndex >= m_playDirectorList.Count)
			{
				return;
			}
			PlayUpdateTime(Time.deltaTime);
		}
	}

	public static AbilityCutInEffectController Create(GameObject parent, string objName = "AbilityCutInController")
	{
		GameObject gameObject = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/Common/AbilityCutInController");
		if (gameObject == null)
		{
			Console.LogError("Miss AbilityCutInController Create", true);
			return null;
		}
		return Utility.SetComponent<AbilityCutInEffectController>(gameObject);
	}

	/// <summary>
	/// Parts are stacked downward: with Y 140 and offset 72, three parts sit at 140, 68 and -4.
	/// </summary>
	public void CreateParts(int count)
	{
		m_count = count;
		Vector3 zero = Vector3.zero;
		zero.y = m_abilityCutInPositionY;
		for (int i = 0; i < count; i++)
		{
			AbilityCutInEffect abilityCutInEffect = AbilityCutInEffect.Create(base.gameObject, m_abilityCutInNamePositionOffset, "AbilityCutIn");
			abilityCutInEffect.transform.localPosition = zero;
			m_AbilityCutInEffectList.Add(abilityCutInEffect);
			zero.y -= m_abilityCutInPositionYOffset;
		}
	}

	public void Initialize(List<AbilityData> abilityDataList)
	{
		// A length mismatch returns without touching any part.
		if (m_count != abilityDataList.Count)
		{
			return;
		}
		for (int i = 0; i < abilityDataList.Count; i++)
		{
			m_AbilityCutInEffectList[i].Initialize(abilityDataList[i]);
		}
	}

	public void PlayFlyInAnimation(Action finishCallback = null)
	{
		m_FinishCallback = finishCallback;
		m_playDirectorList.Clear();
		PlayDirector playDirector = null;
		m_isPlaying = true;
		m_playDirectorIndex = 0;
		m_time = 0f;
		for (int i = 0; i < m_AbilityCutInEffectList.Count; i++)
		{
			playDirector = new PlayDirector();
			playDirector.playAction = m_AbilityCutInEffectList[i].playFlyInAnimation;
			// Part i waits i gap-lengths plus the initial pause; with a gap of 2 frames and no
			// pause, part 2 starts four frames (at 30 fps) after the call.
			playDirector.waitTime = Utility.FrameToTime(m_FramesBetweenFlyInAnimation, 30f) * (float)i + Utility.FrameToTime(m_FramePauseBeforeFlyInAnimation, 30f);
			m_playDirectorList.Add(playDirector);
		}
		// Ticking with zero time fires entries whose wait is already zero in this call instead of
		// on the next Update.
		PlayUpdateTime(0f);
	}

	/// <summary>
	/// Unlike fly-in, there is no immediate tick, so even a zero-wait first entry fires on the next
	/// Update.
	/// </summary>
	public void PlayFlashAnimation(Action finishCallback = null)
	{
		m_FinishCallback = finishCallback;
		m_playDirectorList.Clear();
		PlayDirector playDirector = null;
		m_isPlaying = true;
		m_playDirectorIndex = 0;
		m_time = 0f;
		for (int i = 0; i < m_AbilityCutInEffectList.Count; i++)
		{
			playDirector = new PlayDirector();
			playDirector.playAction = m_AbilityCutInEffectList[i].playFlashAnimation;
			playDirector.waitTime = Utility.FrameToTime(m_FramesBetweenFlashAnimation, 30f) * (float)i + Utility.FrameToTime(m_FramePauseBeforeFlashAnimation, 30f);
			m_playDirectorList.Add(playDirector);
		}
	}

	/// <summary>
	/// Same scheduling as flash; with no parts nothing is scheduled and the finish callback is
	/// never invoked.
	/// </summary>
	public void PlayFadeOutAnimation(Action finishCallback = null)
	{
		m_FinishCallback = finishCallback;
		m_playDirectorList.Clear();
		PlayDirector playDirector = null;
		m_isPlaying = true;
		m_playDirectorIndex = 0;
		m_time = 0f;
		for (int i = 0; i < m_AbilityCutInEffectList.Count; i++)
		{
			playDirector = new PlayDirector();
			playDirector.playAction = m_AbilityCutInEffectList[i].playFadeOutAnimation;
			playDirector.waitTime = Utility.FrameToTime(m_FramesBetweenFadeOutAnimation, 30f) * (float)i + Utility.FrameToTime(m_FramePauseBeforeFadeOutAnimation, 30f);
			m_playDirectorList.Add(playDirector);
		}
	}

	private void PlayUpdateTime(float deltaTime)
	{
		m_time += deltaTime;
		// Several entries can fire in one tick when a long frame passes more than one wait time.
		while (m_playDirectorIndex < m_playDirectorList.Count)
		{
			if (m_playDirectorList[m_playDirectorIndex].waitTime <= m_time)
			{
				// Only the final entry gets the finish callback, so it runs when the last
				// animation ends.
				if (m_playDirectorIndex != m_playDirectorList.Count - 1)
				{
					m_playDirectorList[m_playDirectorIndex].playAction(null);
				}
				else
				{
					m_playDirectorList[m_playDirectorIndex].playAction(m_FinishCallback);
				}
				m_playDirectorIndex++;
			}
			else
			{
				break;
			}
		}
	}
}
