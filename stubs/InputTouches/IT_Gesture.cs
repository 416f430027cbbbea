// Stand-in for the Input.Touches gesture plug-in: the gesture events exist for the game to subscribe to; no touch device is read, so they never fire.
using UnityEngine;

public class Tap
{
}

public class SwipeInfo
{
	public Vector2 startPoint;
}

public class PinchInfo
{
	public float magnitude;
}

public static class IT_Gesture
{
	public delegate void TouchHandler(Touch touch);
	public delegate void SwipeHandler(SwipeInfo swipe);
	public delegate void PinchHandler(PinchInfo pinch);

	public static event TouchHandler onTouchUpE;
	public static event SwipeHandler onSwipeStartE;
	public static event PinchHandler onPinchE;
}
