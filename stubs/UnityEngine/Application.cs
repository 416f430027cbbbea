// Stand-in for the Unity engine: Application. Paths lie under UnityEngine.StandIn.Engine.DataDir.
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Application
	{
		static string Dir(string name)
		{
			string path = Path.Combine(Engine.DataDir, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath
		{
			get { return Dir("persistent"); }
		}

		public static string temporaryCachePath
		{
			get { return Dir("cache"); }
		}

		public static string dataPath
		{
			get { return Dir("data"); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(Engine.DataDir, "StreamingAssets"); }
		}

		public static RuntimePlatform platform
		{
			// This stub always gives WindowsPlayer, whatever the machine; Unity reports the
			// platform actually running.
			get { return RuntimePlatform.WindowsPlayer; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url)
		{
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
		}

		public static void CaptureScreenshot(string filename, int superSize)
		{
		}
	}
}
