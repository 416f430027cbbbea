// Stand-in for the Unity engine: AnimationState (one clip on an Animation; its time runs with game time while enabled).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		internal readonly List<string[]> passed = new List<string[]>();
		float m_time;
		float m_since;
		bool m_enabled;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		// The same clip's state on a copy of its Animation (not playing).
		internal AnimationState Copy()
		{
			return new AnimationState(clip, name) { wrapMode = wrapMode, speed = speed, layer = layer };
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }

		public float time
		{
			get { Advance(); return m_time; }
			set { Advance(); m_time = value; }
		}

		// Playing. A clip that does not loop stops (and rewinds) once its time leaves 0..length.
		public bool enabled
		{
			get { Advance(); return m_enabled; }
			set { Advance(); m_enabled = value; }
		}

		void Advance()
		{
			float now = Time.time;
			if (m_enabled && now > m_since)
			{
				float from = m_time;
				m_time += (now - m_since) * speed;
				WrapMode mode = wrapMode;
				bool loop = mode == WrapMode.Loop || mode == WrapMode.PingPong;
				Pass(from, loop ? m_time : Mathf.Min(m_time, length), loop && length > 0f);
				if (!loop && mode != WrapMode.ClampForever && (m_time >= length || m_time < 0f))
				{
					m_enabled = false;
					m_time = 0f;
				}
			}
			m_since = now;
		}

		// The clip's events whose time lies in (from, to], each cycle of a looping clip.
		void Pass(float from, float to, bool loop)
		{
			if (clip == null) return;
			foreach (KeyValuePair<float, string[]> e in clip.events)
			{
				float t = loop ? e.Key + length * Mathf.Floor((from - e.Key) / length + 1f) : e.Key;
				for (; t <= to; t = loop ? t + length : float.MaxValue)
				{
					if (t > from) passed.Add(e.Value);
				}
			}
		}
	}
}
