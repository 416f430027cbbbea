/*
 * Caches mission definitions by id string and tracks per-user unlock flags, both persisted through
 * JsonDbFiler. Definitions come from a stored table that InitializeList merges with server
 * updates, whose list holds only new or changed entries. Unlock flags live in a separate stored
 * dictionary: LoadUnlockData or InitializeUserUnlockData fills them, SetUnlock changes them only
 * in memory, and SaveUnlockData writes them back. InitializeUserUnlockData needs the definitions
 * cache built first, since it takes mission ids from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class MissionMaster
{
    #region プロパティ

    private static long Version { get; set; }

    #endregion

    #region 変数

    // キャッシュデータ
    private static Dictionary<string, MissionData> CacheData = null;

    // 解放フラグ
    private static Dictionary<string, bool> UnlockData = null;

    #endregion

    public static long IsVersion()
    {
        long retVersion = 0;

        if (IsCacheActive())
        {
            retVersion = Version;
        }
        else
        {
            // Without a cache the version is read from storage and no cache is built.
            Dictionary<string, object> list = JsonDbFiler.Load(JsonDBID.MissionMasterData);
            if (list != null)
            {
                retVersion = (long)list["version"];
            }
        }

        return retVersion;
    }

    public static bool IsCacheActive()
    {
        return CacheData != null;
    }

    public static void CacheClear()
    {
        if (CacheData == null)
            return;

        CacheData.Clear();
        CacheData = null;
        Version = 0;
    }

    public static void InitializeList(long masterVersion, Dictionary<string, object> serverDict)
    {
        Dictionary<string, object> clientDict = JsonDbFiler.Load(JsonDBID.MissionMasterData);
        // On first run the server table is saved as is and becomes the cache.
        if (clientDict == null)
        {
            // DBにデータが無ければサーバーのデータを保存する
            JsonDbFiler.Save(serverDict, JsonDBID.MissionMasterData);

            // DBデータから生成し直す
            MissionMaster.CreateAllList(serverDict);
            Console.LogWarning("MissionMaster.InitializeList: NewSave = " + masterVersion);

            return;
        }

        // DBデータから生成し直す
        MissionMaster.CreateAllList(clientDict);

        // サーバーから送られて来たバージョンが大きかった場合だけ更新する
        if (masterVersion > (long)clientDict["version"])
        {
            // The cache is already built from the stored table, so UpdateList overwrites its
            // entries in place; passing clientDict lets the merge reuse the loaded table instead
            // of reading the file again.
            MissionMaster.UpdateList(serverDict, clientDict);
        }
    }

    public static MissionData GetMissionData(int missionId)
    {
        if (CacheData == null)
        {
            CreateAllList();
        }

        // Keys are id strings; an id not in the table throws KeyNotFoundException. The caller
        // receives a new MissionData built from the cached one.
        return new MissionData(CacheData[missionId.ToString()]);
    }

    /// <summary>
    /// Merges serverDict's list into the stored table entry by entry, overwriting entries with the
    /// same id and keeping the rest, then takes the version from serverDict and saves the result.
    /// The cache is updated as well when it is built.
    /// </summary>
    public static void UpdateList(Dictionary<string, object> serverDict, Dictionary<string, object> cacheDict = null)
    {
        // serverDictには新規データだけ入っている。なので、ファイルデータとマージして保存しなおせばいいだけ

        Dictionary<string, object> clientDict = null;
        if (cacheDict == null)
        {
            // ファイルに保存されているマスターデータをロードする
            clientDict = JsonDbFiler.Load(JsonDBID.MissionMasterData);
            Console.LogWarning("MissionMaster.UpdateList: clientDict is FileLoad.");
        }
        else
        {
            // CreateAllList()で生成されたデータを参照する
            clientDict = cacheDict;
            Console.LogWarning("MissionMaster.UpdateList: clientDict is CacheLoad.");
        }


        // サーバーから送られて来たデータ
        IDictionary serverDataList = serverDict["list"] as IDictionary;

        Console.LogWarning(string.Format("MissionMaster Update! ver.{0} =>> {1} : update={2}", (long)clientDict["version"], (long)serverDict["version"], serverDataList.Count));

        // サーバーのデータが空でなければ処理を進める
        if (serverDataList.Count > 0)
        {
            // Only the server list is parsed, so UpdateData and Get below index it directly by
            // mission id.
            JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(serverDataList));

            foreach (string serverList in serverDataList.Keys)
            {
                // キャッシュが有効ならキャッシュを更新する
                if (CacheData != null)
                {
                    CacheData[serverList] = UpdateData(parsedJson, serverList);
                }

                // ファイルのデータを更新する
                (clientDict["list"] as IDictionary)[serverList] = parsedJson[serverList].Get<IDictionary>();
            }
        }

        // The version changes even when the server list is empty, so a version-only update is
        // still recorded and saved.
        Version = (long)serverDict["version"];

        //バージョンも更新して保存
        clientDict["version"] = (long)serverDict["version"];

        //実行環境用に保存する
        JsonDbFiler.Save(clientDict, JsonDBID.MissionMasterData);
    }

    // マスターデータを生成する
    private static Dictionary<string, MissionData> CreateAllList(Dictionary<string, object> loadDict = null)
    {
        // The cache is reset first, so a failed load leaves it empty, and GetMissionData finds no
        // entries rather than reloading.
        CacheData = new Dictionary<string, MissionData>();

        Dictionary<string, object> loadDbDict = loadDict;
        if (loadDbDict == null)
        {
            loadDbDict = JsonDbFiler.Load(JsonDBID.MissionMasterData);
        }

        if (loadDbDict != null)
        {
            JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(loadDbDict));
            if (parsedJson["version"].Get<object>() != null)
            {
                Version = parsedJson["version"].Get<long>();
                Console.Log("MissionMaster ver." + Version);

                IDictionary jsonDataList = parsedJson["list"].Get<IDictionary>();
                foreach (string data in jsonDataList.Keys)
                {
                    CacheData[data.ToString()] = UpdateData(parsedJson["list"], data);
                }

                return CacheData;
            }
        }

        return null;
    }

    // 生成/更新データ
    private static MissionData UpdateData(JsonNode parsedJson, string keyId)
    {
        MissionData tmp = new MissionData();

        tmp.Id = (int)parsedJson[keyId]["Id"].Get<long>();
        tmp.Title = parsedJson[keyId]["title"].Get<string>();
        tmp.Detail = parsedJson[keyId]["detail"].Get<string>();
        tmp.Type = (MissionType)(int)parsedJson[keyId]["type"].Get<long>();
        tmp.ProgressTarget = (int)parsedJson[keyId]["progressTarget"].Get<long>();
        tmp.MeetValue = (int)parsedJson[keyId]["meetValue"].Get<long>();
        tmp.RewardItemList = new List<ItemData>();

        // Each reward needs Id and itemType; CreateItemFormat fills the remaining item fields from
        // the same node.
        int rewardItemMaxcCount = parsedJson[keyId]["rewards"].Count;
        for (int i = 0; i < rewardItemMaxcCount; ++i)
        {
            JsonNode rewardItemData = parsedJson[keyId]["rewards"][i];

            ItemData tmpRewardItemData = new ItemData();
            tmpRewardItemData.Id = (int)rewardItemData["Id"].Get<long>();
            tmpRewardItemData.Type = (ItemType)(int)rewardItemData["itemType"].Get<long>();
            tmpRewardItemData.CreateItemFormat(rewardItemData, null);

            tmp.RewardItemList.Add(tmpRewardItemData);
        }

        return tmp;
    }

    // ユーザー解放状態を初期化する
    public static void InitializeUserUnlockData()
    {
        // Mission ids come from the definitions cache, so without it nothing is initialised or
        // saved.
        if (CacheData == null)
        {
            return;
        }

        if (UnlockData == null)
        {
            UnlockData = new Dictionary<string, bool>();
        }

        foreach (var data in CacheData.Keys)
        {
            // Every known mission is reset to locked, overwriting flags already in memory, and the
            // result is saved at once.
            UnlockData[data] = false;
            Console.Log(string.Format("MissionMaster.InitializeUnlockData [{0}] = {1} ", data, UnlockData[data]));
        }


        JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(UnlockData));
        JsonDbFiler.Save(parsedJson.Get<Dictionary<string, object>>(), JsonDBID.MissionUnlockData);
    }

    // ユーザー解放状態を読み込む
    public static void LoadUnlockData()
    {
        UnlockData = new Dictionary<string, bool>();

        JsonNode parsedJson = null;
        Dictionary<string, object> loadDbDict = JsonDbFiler.Load(JsonDBID.MissionUnlockData);
        // Without saved flags they are initialised from the cache; if the cache is not built yet,
        // UnlockData stays empty.
        if (loadDbDict == null)
        {
            InitializeUserUnlockData();
        }
        else
        {
            parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(loadDbDict));
            IDictionary parsedJsonData = parsedJson.Get<IDictionary>();

            foreach (string data in parsedJsonData.Keys)
            {
                // Stored values must be booleans for this cast.
                UnlockData[data.ToString()] = (bool)parsedJsonData[data];
                Console.Log(string.Format("MissionMaster.LoadUnlockData [{0}] = {1} ", data, UnlockData[data]));
            }
        }
    }

    // ユーザー解放状態を保存する
    public static void SaveUnlockData()
    {
        if (UnlockData == null)
        {
            return;
        }

        JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(UnlockData));
        JsonDbFiler.Save(parsedJson.Get<Dictionary<string, object>>(), JsonDBID.MissionUnlockData);
    }

    // 解放されているかの取得
    public static bool IsUnlock(int missionId)
    {
        // Id 0 always reports locked; any other id missing from the flags throws
        // KeyNotFoundException.
        if (UnlockData == null || missionId == 0)
        {
            return false;
        }

        return UnlockData[missionId.ToString()];
    }

    // 解放フラグの設定
    public static void SetUnlock(int missionId, bool unlock)
    {
        if (UnlockData == null || missionId == 0)
        {
            return;
        }

        // Only memory changes; SaveUnlockData persists it.
        UnlockData[missionId.ToString()] = unlock;
    }
}
