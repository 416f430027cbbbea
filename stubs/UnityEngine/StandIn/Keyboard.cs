// Stand-in for the Unity engine: the on-screen keyboard the game opened last, which typed text goes to.
namespace UnityEngine.StandIn
{
	public static class Keyboard
	{
		internal static TouchScreenKeyboard Current;

		// Types text into the open keyboard and closes it, as pressing done does; false when none is open.
		public static bool Type(string text)
		{
			TouchScreenKeyboard k = Current;
			if (k == null || !k.active)
			{
				return false;
			}
			k.text = text;
			k.active = false;
			k.done = true;
			return true;
		}
	}
}
