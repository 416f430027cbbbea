// Stand-in for the Unity engine: Input (no device here: no key is pressed; a touch exists only while the start presses
// at a screen position, Press/Release below, and the mouse follows it; otherwise the pointer rests at the origin).
namespace UnityEngine
{
	public static class Input
	{
		static Touch[] s_touches = new Touch[0];
		static Vector3 s_mouse = Vector3.zero;

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return s_touches; } }
		public static Vector3 mousePosition { get { return s_mouse; } }

		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static float GetAxis(string axisName) { return 0f; }

		// For the start: one finger down at a screen position (pixels from the bottom left), the mouse there too.
		public static void Press(Vector2 position)
		{
			s_touches = new Touch[] { new Touch { fingerId = 0, position = position, tapCount = 1, phase = TouchPhase.Began } };
			s_mouse = new Vector3(position.x, position.y, 0f);
		}

		// For the start: the finger lifted; the mouse stays where it was.
		public static void Release()
		{
			s_touches = new Touch[0];
		}
	}
}
