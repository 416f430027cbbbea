// Stand-in for the Unity engine: Font (blank) and FontStyle.
namespace UnityEngine
{
	public class Font : Object
	{
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3,
	}
}
