// Extension helpers the game calls on string and int: NGUI markup removal and decimal digit count.
using System.Text.RegularExpressions;

public static class StringIntExtensions
{
	private static readonly Regex BBCode = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisuc]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]");

	/// <summary>
	/// Returns text without NGUI markup ([b], [ff0000], [-], [url=...] and their closing tags).
	/// </summary>
	public static string RemoveBBCode(this string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		return BBCode.Replace(text, "");
	}

	/// <summary>
	/// Number of decimal digits of value (0 has 1; the sign is not counted).
	/// </summary>
	public static int GetDigit(this int value)
	{
		long v = value < 0 ? -(long)value : value;
		int digit = 1;
		while (v >= 10)
		{
			v /= 10;
			digit++;
		}
		return digit;
	}
}
