/*
 * Builds and caches every evolution material from its master table, keyed by each entry's id, and
 * answers lookups from that cache, building it on first use. Category and size are not read from
 * the table but derived from underscore-separated segments of the model id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class EvoMaterialsMaster
{
	// 進化素材の上限レアリティ
	public static int EvoLimitRarity;
	public static long Version { get; private set; }

	// キャッシュデータ
	private static Dictionary<int, EvoMaterialData> CacheData = null;

	// キャッシュ取得
	public static bool IsCacheActive()
	{
		return CacheData != null;
	}

	// キャッシュ削除
	public static void CacheClear()
	{
		if (CacheData == null)
			return;

		CacheData.Clear();
		CacheData = null;
		Version = 0;
	}

	// 進化素材のデータを全て作成する
	public static Dictionary<int, EvoMaterialData> CreateAllEvoMaterials()
	{
		// A new dictionary replaces any existing cache, so calling this again rebuilds everything
		// from the stored table.
		CacheData = new Dictionary<int, EvoMaterialData>();

		Dictionary<string, object> loadDict = JsonDbFiler.Load(JsonDBID.EvoMaterialsMasterData);
		JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(loadDict));
		Version = parsedJson["version"].Get<long>();
		Console.Log("EvoMaterialsMaster ver." + Version);
		IDictionary jsonDataList = parsedJson["list"].Get<IDictionary>();
		foreach (string data in jsonDataList.Keys)
		{
			JsonNode sourceData = parsedJson["list"][data];
			EvoMaterialData evoMatData = new EvoMaterialData();
			evoMatData.Type = ItemType.EvoMaterial;
			// Entries are keyed by their "id" field, not by the key under "list"; two entries with
			// the same id leave only the later one.
			evoMatData.Id = (int)sourceData["id"].Get<long>();
			evoMatData.IconId = sourceData["modelId"].Get<string>();
			evoMatData.Name = sourceData["name"].Get<string>();
			evoMatData.Detail = sourceData["detail"].Get<string>();
			evoMatData.Category = EvoMaterialsMaster.GetEvoMatCategory(evoMatData.IconId);
			evoMatData.Size = EvoMaterialsMaster.GetEvoMatSize(evoMatData.IconId);
			evoMatData.UpConvNum = (int)sourceData["upConvRate"].Get<long>();
			evoMatData.CarryNum = 0;
			evoMatData.OrderCount = 0;

			CacheData[evoMatData.Id] = evoMatData;
		}

		return CacheData;
	}

	// 所持素材データを取得する
	public static Dictionary<int, EvoMaterialData> GetAllEvoMaterialsData()
	{
		// キャッシュが有効な場合はキャッシュデータを返す
		if (CacheData != null)
		{
			// The live cache is returned, so changes by the caller are seen by every later lookup.
			return CacheData;
		}

		// キャッシュが無効な場合はその場で生成する
		return CreateAllEvoMaterials();
	}

	// 指定進化素材のデータを取得
	public static EvoMaterialData GetEvoMaterialData(string evoMatId)
	{

		if (CacheData == null)
		{
			EvoMaterialsMaster.CreateAllEvoMaterials();
		}

		// evoMatId must parse as an int or int.Parse throws FormatException, and an id not in the
		// cache throws KeyNotFoundException.
		return new EvoMaterialData(CacheData[int.Parse(evoMatId)]);
	}

	//進化素材カテゴリを取得
	public static EvoMatCategory GetEvoMatCategory(string evoMatModelId)
	{
		// The second segment picks the category, so a model id such as a_3_m gives CostumeMale;
		// too few segments or an unknown code give EvoMatCategory.Length.
		string[] split = evoMatModelId.Split(new[] { "_" }, StringSplitOptions.None);
		if(split.Length < 2)
		{
			return EvoMatCategory.Length;
		}

		switch(split[1])
		{
		case "0" :return EvoMatCategory.Common;
		case "1" :return EvoMatCategory.WeaponLowRange;
		case "2" :return EvoMatCategory.WeaponLongRange;
		case "3" :return EvoMatCategory.CostumeMale;
		case "4" :return EvoMatCategory.CostumeFemale;
		case "5": return EvoMatCategory.SuperEvolution;
		}

		return EvoMatCategory.Length;
	}

	//進化素材サイズを取得
	public static EvoMatSize GetEvoMatSize(string evoMatModelId)
	{
		// The third segment picks the size, so a_3_m gives Medium; missing or unknown codes give
		// EvoMatSize.Length.
		string[] split = evoMatModelId.Split(new[] { "_" }, StringSplitOptions.None);
		if (split.Length < 3)
		{
			return EvoMatSize.Length;
		}

		switch (split[2])
		{
		case "s" : return EvoMatSize.Small;
		case "m" : return EvoMatSize.Medium;
		case "l" : return EvoMatSize.Large;
		case "se": return EvoMatSize.Super;
		}

		return EvoMatSize.Length;
	}
}
