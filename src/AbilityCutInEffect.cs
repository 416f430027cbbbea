using System;
using UnityEngine;

/// <summary>
/// One row of the ability cut-in: shows an ability's name and plays the fly-in, flash and
/// fade-out steps in turn (AbilityCutInEffectController schedules them row by row). Each step
/// calls its finish callback when done; IsStable is false while a step plays.
/// </summary>
public class AbilityCutInEffect : MonoBehaviour
{
	private const string PrefabPath = "2D/Parts/Common/AbilityCutIn";
	private const string NameLabelPath = "Name";

	private Vector3 m_namePositionOffset = Vector3.zero;
	private UILabel m_nameLabel;
	private Action m_finishCallback;
	private bool m_isPlaying;

	public bool IsStable
	{
		get { return !m_isPlaying; }
	}

	public static AbilityCutInEffect Create(GameObject parent, Vector3 namePositionOffset, string objName)
	{
		GameObject gameObject = GarbezaUIUtility.CreateGameObject(objName, parent, PrefabPath);
		if (gameObject == null)
		{
			Console.LogError("Miss AbilityCutIn Create", true);
			return null;
		}
		AbilityCutInEffect effect = Utility.SetComponent<AbilityCutInEffect>(gameObject);
		effect.m_namePositionOffset = namePositionOffset;
		return effect;
	}

	/// <summary>
	/// Shows the ability's name, moved by the offset given at Create.
	/// </summary>
	public void Initialize(AbilityData abilityData)
	{
		if (m_nameLabel == null)
		{
			Transform child = transform.Find(NameLabelPath);
			if (child == null)
			{
				return;
			}
			m_nameLabel = child.GetComponent<UILabel>();
			child.localPosition += m_namePositionOffset;
		}
		if (m_nameLabel != null && abilityData != null)
		{
			m_nameLabel.text = abilityData.Name;
		}
	}

	public void playFlyInAnimation(Action finishCallback)
	{
		Play(finishCallback);
	}

	public void playFlashAnimation(Action finishCallback)
	{
		Play(finishCallback);
	}

	public void playFadeOutAnimation(Action finishCallback)
	{
		Play(finishCallback);
	}

	// The steps have no frames of their own here: each ends on the frame after it starts.
	private void Play(Action finishCallback)
	{
		m_finishCallback = finishCallback;
		m_isPlaying = true;
	}

	void Update()
	{
		if (!m_isPlaying)
		{
			return;
		}
		m_isPlaying = false;
		Action callback = m_finishCallback;
		m_finishCallback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
