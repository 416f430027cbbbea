using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps string values in PlayerPrefs as URL-safe base64 of their UTF-8 bytes (no cipher).
/// </summary>
public static class PlayerPrefsWithEncryptor
{
	public static void Save(string key, string value)
	{
		string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? string.Empty));
		PlayerPrefs.SetString(key, Encryptor.SafeUrlBase64Encoding(base64, true));
	}

	/// <summary>
	/// Returns string.Empty when the key is missing.
	/// </summary>
	public static string LoadString(string key)
	{
		string stored = PlayerPrefs.GetString(key, string.Empty);
		if (string.IsNullOrEmpty(stored))
		{
			return string.Empty;
		}
		byte[] bytes = Convert.FromBase64String(Encryptor.SafeUrlBase64Decoding(stored, true));
		return Encoding.UTF8.GetString(bytes);
	}
}
