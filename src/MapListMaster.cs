/*
 * Caches PvP map master data by map id, built from a table stored through JsonDbFiler.
 * InitializeList compares the server's version with the stored one: missing or older local data is
 * replaced wholesale by the server table and saved, otherwise the stored table is used. Either way
 * the cache is rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PvP;

/*****
 * 
 * 対人戦マップMaster
 * 
 *****/

public static class MapListMaster
{
	// キャッシュデータ
	private static Dictionary<int, MapData> m_CacheData = null;
	public static long Version { get; private set; }

	// バージョン取得
	public static long IsVersion()
	{
		long retVersion = 0;

		if (IsCacheActive())
		{
			retVersion = Version;
		}
		else
		{
			// With no cache, the version comes straight from storage without building one; nothing
			// stored gives 0.
			Dictionary<string, object> list = JsonDbFiler.Load (JsonDBID.MapListMasterData);;
			if (list != null) {
				retVersion = (long)list ["version"];
			}
		}

		return retVersion;
	}

	//キャッシュ取得
	public static bool IsCacheActive()
	{
		return m_CacheData != null;
	}

	//キャッシュ削除
	public static void CacheClear()
	{
		if (m_CacheData == null)
			return;
		
		m_CacheData.Clear();
		m_CacheData = null;
		Version = 0;
	}

	//データ作成
	public static void InitializeList(long masterVersion, Dictionary<string, object> serverDict)
	{
		Dictionary<string, object> clientDict = JsonDbFiler.Load(JsonDBID.MapListMasterData);
		if (clientDict == null)
		{
			JsonDbFiler.Save(serverDict, JsonDBID.MapListMasterData);

			// 新規で作ったのでキャッシュを作り直す
			CreateAllList(serverDict);

			Console.LogWarning("MapListMaster.InitializeList: NewSave = " + masterVersion);
		}
		else 
		{
			// サーバーから送られて来たバージョンが大きかったらアップデート処理
			if (masterVersion > (long)clientDict["version"])
			{
				UpdateList(serverDict);
			}
			else
			{
				CreateAllList(clientDict);
			}
		}
	}

	//データ更新
	public static void UpdateList(Dictionary<string, object> serverDict)
	{
		JsonDbFiler.Save(serverDict, JsonDBID.MapListMasterData);

		// 新規で作ったのでキャッシュを作り直す
		CreateAllList(serverDict);
	}

	public static MapData GetMapData(int mapId)
	{
		if (m_CacheData == null)
		{
			CreateAllList();
		}

		// CreateAllList leaves an empty, non-null dictionary when loading fails, so no reload is
		// retried and an empty cache gives null here.
		if (m_CacheData.Count < 1)
			return null;

		// A missing id is logged and gives null.
		if (!m_CacheData.ContainsKey(mapId))
		{
			Console.LogError("MapListMaster: Map Not Found. ID:" + mapId);
			return null;
		}

		// Callers get a new MapData built from the cached one.
		return new MapData(m_CacheData[mapId]);
	}

	// 全取得
	public static Dictionary<int, MapData> GetMapDataAll()
	{
		if (m_CacheData == null)
		{
			CreateAllList();
		}

		if (m_CacheData.Count < 1)
			return null;

		return m_CacheData;
	}

	// マスターデータを生成する
	private static Dictionary<int, MapData> CreateAllList(Dictionary<string, object> loadDict = null)
	{
		// The cache is reset before loading, so a failed load or a table without "version" leaves
		// it empty rather than null.
		m_CacheData = new Dictionary<int, MapData>();

		Dictionary<string, object> loadDbDict = loadDict;
		if (loadDbDict == null)
		{
			loadDbDict = JsonDbFiler.Load(JsonDBID.MapListMasterData);
		}

		if (loadDbDict != null)
		{
			JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(loadDbDict));
			if (parsedJson["version"].Get<object>() != null)
			{
				Version = parsedJson["version"].Get<long>();
				Console.Log("MapListMaster ver." + Version);

				IDictionary jsonDataList = parsedJson["list"].Get<IDictionary>();
				foreach (string data in jsonDataList.Keys)
				{
					// Map ids come from the list keys, which must parse as int; the entry's own Id
					// field is stored separately.
					int mapId = int.Parse (data);
					m_CacheData[mapId] = MapListMaster.UpdateData(parsedJson["list"], data);
				}

				return m_CacheData;
			}
		}

		return null;
	}

	// 生成/更新データ
	private static MapData UpdateData(JsonNode parsedJson, string keyId)
	{
		return new MapData
		{
			Id					= (int)parsedJson[keyId]["Id"].Get<long>(),
			ModelId				= parsedJson[keyId]["mapModelId"].Get<string>(),
			Name				= parsedJson[keyId]["name"].Get<string>(),
			DiffName			= parsedJson[keyId]["diffName"].Get<string>(),
			SizeText			= parsedJson[keyId]["sizeText"].Get<string>(),
			GroupId				= (int)parsedJson[keyId]["groupId"].Get<long>(),
			GroupName			= parsedJson[keyId]["groupName"].Get<string>(),
			Age					= (AgeType)(int)parsedJson[keyId]["age"].Get<long>(),
		};
	}
}
