// Stand-in for the Unity engine: the space a Transform moves or turns in.
namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}
}
