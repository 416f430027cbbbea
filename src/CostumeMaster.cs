/*
 * Keeps an in-memory map of costume master records keyed by ID string, built from the JSON stored
 * under JsonDBID.CostumeMasterData. CreateAllCostumeList loads and parses that JSON into CacheData
 * and Version. GetCostumeData loads it lazily on first use and hands out a new CostumeData per
 * call. UpdateList merges server additions and updates into the cache when it is loaded and into
 * the stored JSON, then saves it. UpdateData maps one JSON entry to a CostumeData, and a null
 * CacheData means nothing is loaded.
 */
using System.Collections.Generic;

/// <summary>
/// 着せ替えマスタ
/// </summary>
public static class CostumeMaster
{
    /// <summary>
    /// キャッシュデータ
    /// </summary>
    private static Dictionary<string, CostumeData> CacheData = null;

    /// <summary>
    /// 現在のバージョン
    /// </summary>
    /// <returns>現在のバージョン</returns>
    public static long Version
    {
        // Set from the stored or server "version" field and reset to 0 by CacheClear; the private
        // setter keeps changes inside this class.
        get;
        private set;
    }

    /// <summary>
    /// キャッシュのアクティブ状態を返す
    /// </summary>
    /// <returns>キャッシュが生きているか</returns>
    public static bool IsCacheActive()
    {
        return CacheData != null;
    }


    public static void CacheClear()
    {
        // Only a loaded cache is cleared, so Version keeps its value when CacheClear runs before
        // anything was loaded.
        if (CacheData != null)
        {
            CacheData.Clear();
            // Dropping the reference, not just emptying the dictionary, makes IsCacheActive false
            // and makes the next GetCostumeData reload from storage.
            CacheData = null;

            Version = 0;
        }
    }

    #region アイテムデータ
    /// <summary>
    /// 全着せ替えリスト
    /// </summary>
    /// <returns>着せ替え一覧データ</returns>
    public static Dictionary<string, CostumeData> CreateAllCostumeList()
    {
        Dictionary<string, object> loadedJsonDict = JsonDbFiler.Load(JsonDBID.CostumeMasterData);

        // Nothing is stored yet: CacheData is left as it was and the caller gets null.
        if (loadedJsonDict == null)
        {
            return null;
        }

        // A fresh dictionary replaces any previous cache, so IDs no longer in storage do not
        // linger.
        CacheData = new Dictionary<string, CostumeData>();

        // The loaded dictionary is serialized back to JSON text and reparsed so fields can be read
        // through JsonNode; numbers come back as long, which is why UpdateData reads them with
        // Get<long>() and casts to int.
        JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(loadedJsonDict));
        Version = parsedJson["version"].Get<long>();
        Console.Log("CostumeMaster ver." + Version);

        // "list" maps each costume ID to its record, and each record becomes one cache entry under
        // the same key.
        var list = parsedJson["list"].Get<System.Collections.IDictionary>();

        foreach (string keyId in list.Keys)
        {
            CacheData[keyId.ToString()] = UpdateData(parsedJson["list"], keyId);
        }

        // The cache dictionary itself is returned, so changes made by the caller show up in later
        // lookups.
        return CacheData;
    }


    /// <summary>
    /// 指定IDの着せ替えデータ
    /// </summary>
    /// <param name="costumeId"></param>
    /// <returns>着せ替えデータ</returns>
    public static CostumeData GetCostumeData(string costumeId)
    {
        Dictionary<string, CostumeData> costumes = null;
        // The first lookup loads the whole list; if storage is empty there is nothing to search
        // and null is returned.
        if (CacheData == null)
        {
            costumes = CreateAllCostumeList();
            if (costumes == null)
            {
                return null;
            }
        }
        else
        {
            costumes = CacheData;
        }

        if (!costumes.ContainsKey(costumeId))
        {
            Console.LogError("CostumeMaster: CostumeData Not Found. ID:" + costumeId);
            return null;
        }

        // A new CostumeData is constructed from the cached entry on each call, so callers receive
        // their own instance rather than the cached object.
        return new CostumeData( costumes[costumeId]);
    }
    #endregion


    #region リスト更新処理
    /// <summary>
    /// リスト更新処理
    /// </summary>
    /// <param name="clientDict"></param>
    /// <param name="serverDict"></param>
    public static void UpdateList(
        Dictionary<string, object> clientDict,
        Dictionary<string, object> serverDict)
    {
        // serverDict carries "addList" and "list", both mapping costume ID to record, plus the new
        // "version"; clientDict is the stored master with its own "version" and "list".
        System.Collections.IDictionary addList = serverDict["addList"] as System.Collections.IDictionary;
        System.Collections.IDictionary updateList = serverDict["list"] as System.Collections.IDictionary;

        Console.LogWarning(string.Format("CostumeMaster Update! ver.{0} =>> {1} : add={2}, update={3}",
            (long)clientDict["version"],
            (long)serverDict["version"],
            addList.Count,
            updateList.Count
        ));

        if (addList.Count > 0)
        {
            JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(addList));

            //添字はItemIDの確認に使用
            foreach (string keyId in addList.Keys)
            {
                // The cache is patched only when loaded; otherwise the saved clientDict supplies
                // these entries on the next load.
                if (CacheData != null)
                {
                    CacheData[keyId] = UpdateData(parsedJson, keyId);
                }

                var clientDictList = (System.Collections.IDictionary)clientDict["list"];
                // An added entry with no fields is logged and is not written into the stored list.
                if (parsedJson[keyId].Count > 0)
                {
                    clientDictList[keyId] = parsedJson[keyId].Get<System.Collections.IDictionary>();
                }
                else
                {
                    Console.LogWarning("CostumeMaster Format Error ID = " + keyId);
                }
                clientDict["list"] = clientDictList;
            }
        }

        // Updated entries overwrite the stored record for the same ID with no emptiness check,
        // unlike added entries.
        if (updateList.Count > 0)
        {
            JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(updateList));

            //添字はItemIDの確認に使用
            foreach (string keyId in updateList.Keys)
            {
                if (CacheData != null)
                {
                    CacheData[keyId] = UpdateData(parsedJson, keyId);
                }

                var clientDictList = (System.Collections.IDictionary)clientDict["list"];
                clientDictList[keyId] = parsedJson[keyId].Get<System.Collections.IDictionary>();
                clientDict["list"] = clientDictList;
            }
        }

        // Version and the stored version both take the server value, and saving clientDict
        // afterwards persists the merged list together with it.
        Version = (long)serverDict["version"];
        clientDict["version"] = (long)serverDict["version"];

        JsonDbFiler.Save(clientDict, JsonDBID.CostumeMasterData);
    }
    #endregion


    /// <summary>
    /// 着せ替えの進化量を返す
    /// </summary>
    /// <param name="costumeId"></param>
    /// <returns></returns>
    public static int GetCostumeEvoRank(string costumeId)
    {
        // 着せ替えインスタンス取得
        var costumeData = CostumeMaster.GetCostumeData(costumeId);
        // An unknown costume gives rank 0, as does a missing origin below.
        if (costumeData == null)
        {
            return 0;
        }

        // 着せ替えのもとのインスタンス取得
        var originCostumeData = CostumeMaster.GetCostumeData(costumeData.OriginId.ToString());
        // The rank is the rarity gained over the origin. A rarity 5 costume whose origin has
        // rarity 3 gives 2, and an origin costume compared with itself gives 0.
        if (originCostumeData == null)
        {
            return 0;
        }

        // オリジンからどのくらい進化しているか
        return costumeData.Rarity - originCostumeData.Rarity;
    }

    #region パーツ生成
    /// <summary>
    /// データ更新
    /// </summary>
    /// <param name="parsedJson"></param>
    /// <param name="keyId"></param>
    /// <returns></returns>
    private static CostumeData UpdateData(JsonNode parsedJson, string keyId)
    {
        // Builds one CostumeData from parsedJson[keyId]; every field is read with no presence
        // check.
        CostumeData newCostumeData = new CostumeData();

        newCostumeData.Id = (int)parsedJson[keyId]["Id"].Get<long>();
        newCostumeData.OriginId = (int)parsedJson[keyId]["originId"].Get<long>();
        newCostumeData.Name = parsedJson[keyId]["name"].Get<string>();
        newCostumeData.Rarity = (int)parsedJson[keyId]["rarity"].Get<long>();
        newCostumeData.ModelId = parsedJson[keyId]["modelId"].Get<string>();
        // IconId is derived, not read: a modelId of "m01" gives "m01_icn".
        newCostumeData.IconId = newCostumeData.ModelId + "_icn";
        newCostumeData.GrowType = (GrowthFormulaType)parsedJson[keyId]["growType"].Get<long>();

        // 装備データ
        newCostumeData.AddExp = (int)parsedJson[keyId]["addExp"].Get<long>();
        newCostumeData.MaxLuck = (int)parsedJson[keyId]["maxLuck"].Get<long>();
        newCostumeData.SalePrice = (int)parsedJson[keyId]["salePrice"].Get<long>();
        newCostumeData.LibraryId = (int)parsedJson[keyId]["libraryId"].Get<long>();
        newCostumeData.LibraryState = (ItemLibraryState)parsedJson[keyId]["libraryState"].Get<long>();

        newCostumeData.Level = (int)parsedJson[keyId]["lv"].Get<long>();
        newCostumeData.MaxLevel = (int)parsedJson[keyId]["maxLv"].Get<long>();
        newCostumeData.Luck = (int)parsedJson[keyId]["luck"].Get<long>();
        newCostumeData.BaseDefense = (int)parsedJson[keyId]["baseDef"].Get<long>();
        newCostumeData.NowDefense = (int)parsedJson[keyId]["def"].Get<long>();
        newCostumeData.MaxDefense = (int)parsedJson[keyId]["maxDef"].Get<long>();
        newCostumeData.BaseHp = (int)parsedJson[keyId]["baseHp"].Get<long>();
        newCostumeData.NowHp = (int)parsedJson[keyId]["hp"].Get<long>();
        newCostumeData.MaxHp = (int)parsedJson[keyId]["maxHp"].Get<long>();

        newCostumeData.NowExp = (int)parsedJson[keyId]["nowExp"].Get<long>();
        newCostumeData.TargetExp = (int)parsedJson[keyId]["targetExp"].Get<long>();

        newCostumeData.DefEnhanceBonus = parsedJson[keyId]["defEnhanceBonus"].Get<string>();
        newCostumeData.HpEnhanceBonus = parsedJson[keyId]["hpEnhanceBonus"].Get<string>();

        // アビリティデータ
        newCostumeData.Ability = new AbilityData();
        newCostumeData.Ability.Id = (int)parsedJson[keyId]["ability"]["Id"].Get<long>();
        newCostumeData.Ability.Name = parsedJson[keyId]["ability"]["name"].Get<string>();
        newCostumeData.Ability.IconName = parsedJson[keyId]["ability"]["iconName"].Get<string>();
        newCostumeData.Ability.Side = (int)parsedJson[keyId]["ability"]["side"].Get<long>();
        newCostumeData.Ability.Range = (int)parsedJson[keyId]["ability"]["range"].Get<long>();
        newCostumeData.Ability.Trigger = (int)parsedJson[keyId]["ability"]["trigger"].Get<long>();
        float power;
        // power arrives as text and is parsed with float.TryParse under the current culture; if
        // parsing fails, Ability.Power is left unassigned.
        if (float.TryParse(parsedJson[keyId]["ability"]["power"].Get<string>(), out power))
        {
            newCostumeData.Ability.Power = power;
        }
        newCostumeData.Ability.Detail = parsedJson[keyId]["ability"]["detail"].Get<string>();
        newCostumeData.Ability.EffectParameter = (int)parsedJson[keyId]["ability"]["effectParameter"].Get<long>();

        // Stored as a number; any nonzero value means true.
        newCostumeData.IsBaseEnhance = parsedJson[keyId]["isBaseEnhance"].Get<long>() != 0;

        // 進化
        newCostumeData.EvolutionId = (int)parsedJson[keyId]["evolutionId"].Get<long>();

        newCostumeData.EvoCondition = new Dictionary<string, int>();

        // Each key under "evoMatrials" becomes an EvoCondition entry with its integer value; an
        // empty object gives an empty condition map.
        var evoMaterialsJson = parsedJson[keyId]["evoMatrials"].Get<System.Collections.IDictionary>();

        foreach (string key in evoMaterialsJson.Keys)
        {
            newCostumeData.EvoCondition[key] = (int)parsedJson[keyId]["evoMatrials"][key].Get<long>();
        }

        return newCostumeData;
    }
    #endregion
}
