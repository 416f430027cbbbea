// Stand-in for the Unity engine: ParticleSystem (emits nothing; it plays for delay + duration + lifetime in game time,
// or until stopped when it loops; a blank one has all of them 0).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		Particle[] m_particles = new Particle[0];
		bool m_playing;
		bool m_paused;
		float m_elapsed;
		float m_since;

		public float duration { get; set; }
		public bool loop { get; set; }
		public float startDelay { get; set; }
		public float startLifetime { get; set; }
		public float startSpeed { get; set; }
		public float startSize { get; set; } = 1f;
		public float gravityModifier { get; set; }
		public float playbackSpeed { get; set; } = 1f;
		public int maxParticles { get; set; } = 1000;
		public ParticleSystemSimulationSpace simulationSpace { get; set; }
		public int particleCount { get { return m_particles.Length; } }

		void Advance()
		{
			float now = Time.time;
			if (m_playing && !m_paused && now > m_since)
			{
				m_elapsed += (now - m_since) * playbackSpeed;
				if (!loop && m_elapsed >= startDelay + duration + startLifetime)
				{
					m_playing = false;
					m_particles = new Particle[0];
				}
			}
			m_since = now;
		}

		public void Play()
		{
			Advance();
			if (!m_playing)
			{
				m_elapsed = 0f;
			}
			m_playing = true;
			m_paused = false;
		}

		public void Stop()
		{
			Advance();
			m_playing = false;
			m_paused = false;
		}

		public void Pause()
		{
			Advance();
			m_paused = true;
		}

		public void Clear()
		{
			m_particles = new Particle[0];
		}

		public void Simulate(float t)
		{
			Advance();
			// Unity's Simulate restarts the system by default and leaves it paused afterwards;
			// this one adds t to the time already played and does not pause.
			m_playing = true;
			m_elapsed += t;
			Advance();
		}

		public int GetParticles(Particle[] particles)
		{
			int n = System.Math.Min(particles.Length, m_particles.Length);
			System.Array.Copy(m_particles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_particles = new Particle[System.Math.Max(0, System.Math.Min(size, particles.Length))];
			System.Array.Copy(particles, m_particles, m_particles.Length);
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public float startSize { get; set; }
		}
	}

	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1,
	}
}
