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

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_stateHash = stateNameHash;
			m_normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// The layer argument is ignored and length is always 0 in this stub; Unity keeps a
			// state per layer and reports its real length.
			return new AnimatorStateInfo(m_stateHash, 0f, m_normalizedTime);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			return new AnimatorClipInfo[0];
		}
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
		public float length { get { return m_length; } }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
	}
}
