using System;
using System.Text;

/// <summary>
/// URL-safe base64 helpers. DecryptStringToBase64 only undoes the base64 step; no cipher is applied.
/// </summary>
public static class Encryptor
{
	/// <summary>
	/// Standard base64 to URL-safe base64 ('+' to '-', '/' to '_'); with trimPadding the '=' padding is dropped.
	/// </summary>
	public static string SafeUrlBase64Encoding(string base64, bool trimPadding)
	{
		string text = base64.Replace('+', '-').Replace('/', '_');
		if (trimPadding)
		{
			text = text.TrimEnd('=');
		}
		return text;
	}

	/// <summary>
	/// URL-safe base64 back to standard base64; with addPadding the '=' padding is restored.
	/// </summary>
	public static string SafeUrlBase64Decoding(string safeBase64, bool addPadding = true)
	{
		string text = safeBase64.Replace('-', '+').Replace('_', '/');
		if (addPadding && text.Length % 4 != 0)
		{
			text = text.PadRight(text.Length + 4 - text.Length % 4, '=');
		}
		return text;
	}

	/// <summary>
	/// Decodes (URL-safe) base64 text to UTF-8 text.
	/// </summary>
	public static string DecryptStringToBase64(string text, bool isSafeUrl)
	{
		string base64 = text.Trim();
		if (isSafeUrl)
		{
			base64 = SafeUrlBase64Decoding(base64, true);
		}
		return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
	}
}
