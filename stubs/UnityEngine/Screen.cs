// Stand-in for the Unity engine: Screen (a fixed 1136x640 landscape screen).
namespace UnityEngine
{
	public static class Screen
	{
		static int s_width = 1136;
		static int s_height = 640;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The new size takes effect at once; Unity waits until the current frame ends.
			s_width = width;
			s_height = height;
			fullScreen = fullscreen;
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
	}
}
