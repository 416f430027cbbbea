// Stand-in for the Unity engine: Collider (nothing collides here; it keeps its settings).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
}
