// Stand-in for the Unity engine: AnimationState (one clip on an Animation; its time runs with game time while enabled).
namespace UnityEngine
{
	public class AnimationState
	{
		float m_time;
		float m_since;
		bool m_enabled;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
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
				m_time += (now - m_since) * speed;
				WrapMode mode = wrapMode;
				if (mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever && (m_time >= length || m_time < 0f))
				{
					m_enabled = false;
					m_time = 0f;
				}
			}
			m_since = now;
		}
	}
}
