// Stand-in for the Unity engine: whether a loaded scene replaces the others or joins them.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}
}
