using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Home characters by position. Every 10 to 29 seconds of game time, each pair that is not already
/// playing it plays its second idle.
/// </summary>
public class HomeCharacterManager : MonoBehaviour
{
	private class Pair
	{
		public List<HomeCharacterController> Characters = new List<HomeCharacterController>();
		public float Timer;
		public float Span = NextSpan();
	}

	private Dictionary<IdleAnimType, Pair> m_pairs = new Dictionary<IdleAnimType, Pair>();

	/// <summary>
	/// Slot number on the home screen: 1 to 3 for the first of each position, 4 to 6 for its partner.
	/// </summary>
	public static int GetPositionIndex(IdleAnimType position, GenderType gender)
	{
		return (int)position + 3 * (int)gender;
	}

	private void Awake()
	{
		SceneManager sceneManager = Toolbox.Get<SceneManager>();
		if (sceneManager != null && sceneManager.CurrentScene != null)
		{
			sceneManager.CurrentScene.Set(this);
		}
	}

	public void Regist(IdleAnimType position, GenderType gender, HomeCharacterController character)
	{
		if (character == null)
		{
			return;
		}

		character.Set(position, gender);

		Pair pair;
		if (!m_pairs.TryGetValue(position, out pair))
		{
			pair = new Pair();
			m_pairs.Add(position, pair);
		}

		pair.Characters.Add(character);
	}

	/// <summary>
	/// The home is left: each registered controller comes off its model, which stays in the character cache.
	/// </summary>
	public void Remove()
	{
		foreach (Pair pair in m_pairs.Values)
		{
			foreach (HomeCharacterController character in pair.Characters)
			{
				Destroy(character);
			}
		}
		m_pairs.Clear();
	}

	private void Update()
	{
		TimeManager timeManager = Toolbox.Get<TimeManager>();
		float deltaTime = timeManager != null ? timeManager.Dt() : Time.deltaTime;

		foreach (Pair pair in m_pairs.Values)
		{
			pair.Timer += deltaTime;
			if (pair.Timer < pair.Span)
			{
				continue;
			}

			pair.Timer = 0f;
			pair.Span = NextSpan();

			pair.Characters.RemoveAll(character => character == null);
			if (pair.Characters.Exists(character => character.IsPlayingIdle2()))
			{
				continue;
			}

			foreach (HomeCharacterController character in pair.Characters)
			{
				character.PlayIdle2Anim();
			}
		}
	}

	private static float NextSpan()
	{
		return Random.Range(10, 30);
	}
}
