// Stand-in for the Unity engine: frame time. One fixed step per frame; game time is scaled by timeScale.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		internal static float gameTime;
		internal static float unscaledTimeTotal;
		internal static int frames;
		static float scale = 1f;

		public static float deltaTime
		{
			get { return Engine.FrameStep * scale; }
		}

		public static float unscaledDeltaTime
		{
			get { return Engine.FrameStep; }
		}

		public static float fixedDeltaTime
		{
			get { return Engine.FrameStep; }
			set { }
		}

		public static float time
		{
			get { return gameTime; }
		}

		// Counted in frames too, so that every run takes the same path.
		public static float realtimeSinceStartup
		{
			get { return unscaledTimeTotal; }
		}

		public static int frameCount
		{
			get { return frames; }
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		public static int captureFramerate { get; set; }

		internal static void Reset()
		{
			gameTime = 0f;
			unscaledTimeTotal = 0f;
			frames = 0;
			scale = 1f;
		}
	}
}
