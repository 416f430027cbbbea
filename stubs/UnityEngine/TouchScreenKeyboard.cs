// Stand-in for the Unity engine: TouchScreenKeyboard (no on-screen keyboard shows here; one opened keeps its text).
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public static bool visible { get { return false; } }

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; internal set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return Open(text, keyboardType, true, false, false, false, "");
		}

		/// <summary>
		/// Only the text is kept; the keyboard type, autocorrection, multiline, secure, alert and
		/// placeholder arguments are ignored, unlike Unity, which hands them to the on-screen
		/// keyboard.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			TouchScreenKeyboard k = new TouchScreenKeyboard();
			k.text = text ?? "";
			k.active = true;
			StandIn.Keyboard.Current = k;
			return k;
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7,
	}
}
