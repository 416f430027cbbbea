// Stand-in for the Unity engine: Physics (nothing collides here: a ray hits nothing) and RaycastHit.
namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public struct RaycastHit
	{
	}
}
