/*
 * Keeps the download-limits Profile read from a JSON resource and serves asset-group profile
 * texts. Names starting with '@' are read from m_profiles, which LoadProfile fills over HTTP;
 * other names are loaded from Resources under AssetGroup/. GetProfile expands "@include name"
 * lines recursively into one text, dropping comment lines and bracketing each level with "# depth
 * < name" and "# depth > name" marker lines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using JsonFx.Json;

using CielaSpike;

public class GarbezaAssetProfiles
{
	[System.Serializable]
	public class Profile
	{
		public int m_maxElemental;
		public int m_maxPublicRaid;
		public int[] m_maxMissionQuest;

		public void AssetGroupAll()
		{ }

		public void Dump()
		{
			GarbezaAssetBundleConsole.Log("DL:maxElemental: " + m_maxElemental);
			GarbezaAssetBundleConsole.Log("DL:maxPublicRaid: " + m_maxPublicRaid);
			string maxMissionQuest = "";
			foreach (var item in m_maxMissionQuest)
			{
				maxMissionQuest += item + ",";
			}
			GarbezaAssetBundleConsole.Log("DL:maxMissionQuest:" + maxMissionQuest);
		}
	}

	/// <summary>
	/// Null until LoadProfiles runs; MaxElemental and MaxPublicRaid read it without a check, so
	/// LoadProfiles must come first.
	/// </summary>
	public static Profile m_profile = null;
	public static int MaxElemental { get { return m_profile.m_maxElemental; } }
	public static int MaxPublicRaid { get { return m_profile.m_maxPublicRaid; } }

	static Dictionary<string, string> m_profiles = new Dictionary<string, string>();
    public static Dictionary<string, string> profileDictionary;
	
	public static void LoadProfiles()
	{
		// Loads once; later calls keep the first result.
		if (m_profile != null) return;

		string path = "AssetGroup/_DownloadInfo.json";
        TextAsset text =  Resources.Load(path) as TextAsset;

        if (text == null)
            GarbezaAssetBundleConsole.LogError("Cannot find: " + path);

        m_profile = JsonFx.Json.JsonReader.Deserialize<Profile>(text.text.TrimStart());
        // The TextAsset is unloaded right after deserializing, since only the Profile object is
        // kept.
        Resources.UnloadAsset(text);
	}

	public static IEnumerator LoadProfile(string profile)
	{
		// A name without '@' is logged but still requested.
		if (profile[0] != '@') {
			GarbezaAssetBundleConsole.LogError("wrong profile name: " + profile);
		}
		string url = "http://192.168.233.209/cocoon/resource/beta/" + profile;
		WWW www = new WWW(url);
		yield return www;
		if (www.error != null) {
			GarbezaAssetBundleConsole.LogError(www.error);
			yield break;
		}
		// Stored under its name; Dictionary.Add throws if the same profile is loaded twice.
		m_profiles.Add(profile, www.text);
		GarbezaAssetBundleConsole.LogWarning("PROFILE: " + profile + "\n" + www.text);
	}

	public static IEnumerator DownloadProfiles()
	{
		yield break;
	}

	public static string GetProfile(string profile)
	{
		string text = GetProfile(profile, 0);
		return text;
	}
	public static string GetProfile(string profile, int depth)
	{
		// The limit stops include chains deeper than 10, which also ends include cycles with an
		// error and an empty part.
		if (depth > 10)
		{
			GarbezaAssetBundleConsole.LogError("Deep!:" + depth);
			return string.Empty;
		}

		string text = GetProfileOne(profile);
		// For A containing "@include B", the result is "# 0 < A", A's lines before the include,
		// B's expansion between "# 1 < B" and "# 1 > B", A's remaining lines, then "# 0 > A".
		string s = "# " + depth + " < " + profile + "\n";

		var split = new char[] { ' ' };
		foreach (string[] word in CSVReader.Parser(text, split, CSVReader.Options.None)) {
			if (word[0].StartsWith("#")) continue;  // # コメント
			if (word[0] == "@include")
            {
				s += GetProfile(word[1], depth + 1);
            }
			else {
				// Fields are rejoined with single spaces and ended with a newline.
				s += string.Join(" ", word) + "\n";
			}
		}

		s += "# " + depth + " > " + profile + "\n";
		return s;
	}
	public static string GetProfileOne(string profile)
	{
		if (profile[0] == '@') {
			// '@' names must already be loaded by LoadProfile; a missing key makes the indexer
			// throw.
			return m_profiles[profile];
		}
		else {
			string path = "AssetGroup/" + profile;
			TextAsset text =  Resources.Load(path) as TextAsset;

			if (text == null)
			{
				GarbezaAssetBundleConsole.LogWarning("Cannot find: " + path);
				// A missing resource yields an empty profile rather than an error.
				return string.Empty;
			}

			string profileText = (string)text.text.Clone();
			Resources.UnloadAsset(text);
			return profileText;
		}

	}
}
