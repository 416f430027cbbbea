// Stand-in for the Unity engine: Animator (keeps its parameters and the state asked to play; a blank state has length 0).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
		int m_stateHash;
		float m_normalizedTime;

		public float speed { get; set; } = 1f;

		public static int StringToHash(string name)
		{
			// FNV-1a, stable across runs.
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name ?? "")
				{
					h = (h ^ c) * 16777619;
				}
				return h;
			}
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(string stateName)
		{
			Play(StringToHash(stateName), -1, 0f);
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_stateHash = stateNameHash;
			m_normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(m_stateHash, 0f, m_normalizedTime);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			return new AnimatorClipInfo[0];
		}

		public void SetTrigger(string name) { m_parameters[name] = true; }
		public void ResetTrigger(string name) { m_parameters.Remove(name); }
		public void SetBool(string name, bool value) { m_parameters[name] = value; }
		public bool GetBool(string name) { object v; return m_parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetFloat(string name, float value) { m_parameters[name] = value; }
		public float GetFloat(string name) { object v; return m_parameters.TryGetValue(name, out v) ? (float)v : 0f; }
		public void SetInteger(string name, int value) { m_parameters[name] = value; }
		public int GetInteger(string name) { object v; return m_parameters.TryGetValue(name, out v) ? (int)v : 0; }
	}

	public struct AnimatorStateInfo
	{
		int m_hash;
		float m_length;
		float m_normalizedTime;

		internal AnimatorStateInfo(int hash, float length, float normalizedTime)
		{
			m_hash = hash;
			m_length = length;
			m_normalizedTime = normalizedTime;
		}

		public int fullPathHash { get { return m_hash; } }
		public int shortNameHash { get { return m_hash; } }
		public float length { get { return m_length; } }
		public float normalizedTime { get { return m_normalizedTime; } }

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == m_hash;
		}
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}
}
