// Stand-in for the Unity engine: Animation (legacy clips by name; a clip plays for its length in game time, moving nothing;
// once a frame, after the Updates, each event whose time a playing clip passed calls its function on the object's scripts).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> all = new List<Animation>();
		List<AnimationState> m_states = new List<AnimationState>();

		public Animation()
		{
			all.Add(this);
		}

		// The engine's animation step: the events the clips passed since the last step, as SendMessage sends them.
		internal static void Tick()
		{
			all.RemoveAll(a => a.destroyed);
			foreach (Animation a in all.ToArray())
			{
				foreach (AnimationState s in a.m_states.ToArray())
				{
					if (!s.enabled && s.passed.Count == 0) continue;
					string[][] passed = s.passed.ToArray();
					s.passed.Clear();
					if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
					foreach (string[] e in passed) a.gameObject.SendMessage(e[0], e[1], SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		// Instantiate's copy: the same clips under the same names, each in a state of its own, none playing.
		internal void OwnStates()
		{
			m_states = m_states.ConvertAll(s => new AnimationState(s.clip, s.name) { wrapMode = s.wrapMode, layer = s.layer });
		}

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }

		public AnimationState this[string name]
		{
			get { return m_states.Find(s => s.name == name); }
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(m_states).GetEnumerator();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			m_states.RemoveAll(s => s.name == newName);
			AnimationState state = new AnimationState(clip, newName);
			if (state.wrapMode == WrapMode.Default)
			{
				state.wrapMode = wrapMode;
			}
			m_states.Add(state);
		}

		public void RemoveClip(AnimationClip clip)
		{
			m_states.RemoveAll(s => s.clip == clip);
		}

		public void RemoveClip(string clipName)
		{
			m_states.RemoveAll(s => s.name == clipName);
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				return false;
			}
			foreach (AnimationState s in m_states)
			{
				if (s != state && s.layer == state.layer)
				{
					s.enabled = false;
				}
			}
			state.enabled = true;
			return true;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f)
		{
			Play(animation);
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_states)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}
	}
}
