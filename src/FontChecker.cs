using System.Text;

/// <summary>
/// Drops characters the font cannot show: characters outside the basic plane (emoji and the
/// like) and control characters other than line breaks.
/// </summary>
public static class FontChecker
{
	public static string Check(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}

		StringBuilder checkedText = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			if (char.IsSurrogate(c) || (char.IsControl(c) && c != '\n'))
			{
				continue;
			}

			checkedText.Append(c);
		}

		return checkedText.ToString();
	}
}
