/// <summary>
/// Cleans a typed name: what the font cannot show goes, line breaks go, and the ends are trimmed.
/// An empty result means no name.
/// </summary>
public static class StringConverter
{
	public static string Check(string text)
	{
		string checkedText = FontChecker.Check(text).Replace("\n", string.Empty);
		return checkedText.Trim();
	}
}
