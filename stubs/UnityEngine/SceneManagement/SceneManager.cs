// Stand-in for the Unity engine: scene loading. A scene is a placeholder root taking effect at the next frame.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Engine.QueueScene(sceneName, mode);
		}

		public static void LoadScene(string sceneName)
		{
			Engine.QueueScene(sceneName, LoadSceneMode.Single);
		}
	}
}
