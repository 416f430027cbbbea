// Stand-in for the Unity engine: Collider (nothing collides here; it keeps its settings). As in the engine, only a kind of
// collider (BoxCollider, MeshCollider) is ever added, so an object's collider is the one its maker gave it.
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
}
