/*
 * Keeps the gacha description text and its version from a stored master table, saving server data
 * when given and reloading from storage whenever the cache is empty.
 */
using System;
using System.Collections.Generic;

public static class GachaDescriptionMaster
{
	public static long Version { get; private set; }

	// キャッシュデータ
	private static string CacheData = null;

	public static bool IsCacheActive()
	{
		return CacheData != null;
	}
	public static long IsVersion()
	{
		long retVersion = 0;

		if (IsCacheActive())
		{
			retVersion = Version;
		}
		else
		{
			CreateAllCache();
			retVersion = Version;
		}

		return retVersion;
	}

	public static void CacheClear()
	{
		if (CacheData == null)
			return;

		CacheData = null;
		Version = 0;
	}

	public static void Create(long masterVersion, Dictionary<string, object> serverDict)
	{
		JsonDbFiler.Save(serverDict, JsonDBID.GachaDescriptionMasterData);

		// 新規で作ったのでキャッシュを作り直す
		CreateAllCache(serverDict);
	}

	/// <summary>
	/// Returns null and leaves the cache as it was when nothing loads or the table has no version.
	/// </summary>
	private static string CreateAllCache(Dictionary<string, object> loadDict = null)
	{
		Dictionary<string, object> loadDbDict = loadDict;
		if (loadDbDict == null)
		{
			loadDbDict = JsonDbFiler.Load(JsonDBID.GachaDescriptionMasterData);
		}

		if (loadDbDict != null)
		{
			JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(loadDbDict));
			if (parsedJson["version"].Get<object>() != null)
			{
				Version = parsedJson["version"].Get<long>();
				Console.Log ("GachaDescriptionMaster ver." + Version);

				CacheData = parsedJson["text"].Get<string>();
				return CacheData;
			}
		}

		return null;
	}

	public static string GetText()
	{
		// An empty cached text counts as missing, so each call retries the load; a failed load
		// gives an empty string, never null.
		if (string.IsNullOrEmpty (CacheData)) {
			string ret = CreateAllCache ();
			if (string.IsNullOrEmpty (ret)) {
				return string.Empty;
			}
		}

		return CacheData;
	}
}
