// Stand-in for the Unity engine: ParticleEmitter (legacy particles; emits nothing).
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
	}
}
