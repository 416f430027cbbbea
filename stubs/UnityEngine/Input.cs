// Stand-in for the Unity engine: Input (no device here: no key is pressed; a touch exists only while the start presses
// at a screen position, Press/Release below, and the mouse follows it; otherwise the pointer rests at the origin).
namespace UnityEngine
{
	public static class Input
	{
		static Touch[] s_touches = new Touch[0];
		static Vector3 s_mouse = Vector3.zero;

		public static bool multiTouchEnabled { get; set; }
		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return s_touches; } }
		public static Vector3 mousePosition { get { return s_mouse; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static bool anyKey { get { return false; } }
		public static bool anyKeyDown { get { return false; } }

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}

		public static bool GetMouseButton(int button) { return button == 0 && s_touches.Length > 0; }
		public static bool GetMouseButtonDown(int button) { return GetMouseButton(button) && s_touches[0].phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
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
