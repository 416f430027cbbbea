/*
 * Loads icon textures from asset bundles into the shared AllCacheDict and reports when a batch is
 * done. Each Create method resets the batch state, builds a list of bundle names, stores it in
 * m_BundleNames and calls IconAssetLoad for each name. Every name finishes through OnCounter,
 * whether it was skipped, already cached, downloaded or replaced by a dummy. OnCounter invokes
 * m_FinishCallback once the count reaches the list length. The three static fields hold one batch
 * at a time, so starting a new batch resets the progress of any batch still running.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class IconCacheLoader
{
    /// <summary>
    /// Texture cache keyed by bundle name. It is created on first load and only ever gains entries
    /// here.
    /// </summary>
    public static Dictionary<string, Texture2D> AllCacheDict = null;
    private static string[] m_BundleNames;
    private static int m_AllLoadProgress = 0;
    private static System.Action m_FinishCallback;

    private static AssetBundleManager ABManager
    {
        get{ return Toolbox.Get<AssetBundleManager>(); }
    }

	/// <summary>
	/// Asks StaticGameVarbs to build an icon cache entry for each unique character. The result is
	/// overwritten on each pass, so it reflects only the last character enumerated, and it is false
	/// when the list is empty.
	/// </summary>
	public static bool UpdateCharacter() {
	
		bool isUpdateTexture = false;
		if( StaticGameVarbs.CharaIconTexCache == null ) {
			StaticGameVarbs.CharaIconTexCache = new Dictionary<string, Texture2D>();
		}
		foreach( string key in StaticGameVarbs.UniqueCharacterList.Keys.ToArray() ) {
			string charaIconKey = StaticGameVarbs.UniqueCharacterList[ key ].ModelId + "_icn";
			isUpdateTexture = StaticGameVarbs.MakeCharaIconCache( charaIconKey );
		}
		return isUpdateTexture;
	}

    /// <summary>
    /// Copies each character's "&lt;ModelId&gt;_icn" texture from AllCacheDict. The indexer
    /// requires every key to be present, which the load started by CreateCharaIconLoad provides by
    /// storing either a texture or a dummy.
    /// </summary>
    private static void UpdateCharaIconCache()
    {
        if (StaticGameVarbs.CharaIconTexCache == null)
        {
            StaticGameVarbs.CharaIconTexCache = new Dictionary<string, Texture2D>();
        }
        foreach (string key in StaticGameVarbs.UniqueCharacterList.Keys.ToArray())
        {
            string charaIconKey = StaticGameVarbs.UniqueCharacterList[key].ModelId + "_icn";
            StaticGameVarbs.CharaIconTexCache[charaIconKey] = AllCacheDict[charaIconKey];
        }
    }

    /// <summary>
    /// Returns the number of names finished in the current batch. It is 0 after a reset.
    /// </summary>
    public static int IsProgress()
    {
        return m_AllLoadProgress;
    }

    /// <summary>
    /// Returns the batch size, or 0 when no list is set.
    /// </summary>
    public static int IsLength()
    {
        if (m_BundleNames != null && m_BundleNames.Length > 0)
        {
            return m_BundleNames.Length;
        }
        return 0;
    }

    public static void CreateAllItems(System.Action finishCallback)
    {
        ClearProgress();
        // Progress is always 0 right after ClearProgress, so only CanDownload decides here. When
        // downloads are off, no callback is stored or fired.
        if (ABManager.CanDownload != false
            && m_AllLoadProgress == 0)
        {
            m_FinishCallback = finishCallback;

            // The dictionary acts as a set. If a weapon and a costume share IconId "a", "a" is
            // loaded once.
            Dictionary<string, int> loadBundleNames = new Dictionary<string, int>();
            foreach (KeyValuePair<string, WeaponData> weaponData in WeaponMaster.CreateAllWeaponList())
            {
                loadBundleNames[weaponData.Value.IconId] = 1;
            }
            foreach (KeyValuePair<string, UnitData> unitData in UnitMaster.CreateAllUnitList())
            {
                loadBundleNames[unitData.Value.IconId] = 1;
            }
            foreach (KeyValuePair<string, CostumeData> costumeData in CostumeMaster.CreateAllCostumeList())
            {
                loadBundleNames[costumeData.Value.IconId] = 1;
                if (costumeData.Value.Ability.IconName != string.Empty)
                {
                    loadBundleNames[costumeData.Value.Ability.IconName] = 1;
                }
            }

            // The list is assigned before any load starts because OnCounter reads its length, and
            // cached names call OnCounter right away.
            m_BundleNames = loadBundleNames.Keys.ToArray();
            for (int i = 0; i < m_BundleNames.Length; i++)
            {
                IconAssetLoad(m_BundleNames[i]);
            }
        }
    }
    /// <summary>
    /// Collects non-empty icon names from ruby items, gold items, evolution materials, costume
    /// abilities and PvP rank textures, with duplicates merged by key.
    /// </summary>
    public static Dictionary<string, int> GetStartUpLoadBundleList()
    {
        //必要なバンドルリスト
        Dictionary<string, int> loadBundleNames = new Dictionary<string, int>();
        foreach (KeyValuePair<int, RubyItemData> rData in StaticGameVarbs.RubyItemFormat)
        {
            if (string.IsNullOrEmpty(rData.Value.IconId) == false)
            {
                loadBundleNames[rData.Value.IconId] = 1;
            }
        }
        foreach (KeyValuePair<int, GoldItemData> gData in StaticGameVarbs.GoldItemFormat)
        {
            if (string.IsNullOrEmpty(gData.Value.IconId) == false)
            {
                loadBundleNames[gData.Value.IconId] = 1;
            }
        }
        foreach (KeyValuePair<int, EvoMaterialData> emData in EvoMaterialsMaster.GetAllEvoMaterialsData())
        {
            if (string.IsNullOrEmpty(emData.Value.IconId) == false)
            {
                loadBundleNames[emData.Value.IconId] = 1;
            }
        }
        foreach (KeyValuePair<string, CostumeData> cData in CostumeMaster.CreateAllCostumeList())
        {
            if (cData.Value.Ability.IconName != string.Empty)
            {
                loadBundleNames[cData.Value.Ability.IconName] = 1;
            }
        }
        foreach (KeyValuePair<int, PvP.BattleRankData> rank in PvP.BattleRankMaster.GetAllRankData())
        {
            if ( string.IsNullOrEmpty( rank.Value.TexName ) == false) {
                loadBundleNames[rank.Value.TexName] = 1;
            }
        }
        return loadBundleNames;
    }

    public static void CreateStartUpLoad(System.Action finishCallback)
    {
        ClearProgress();

        // The callback is stored before the checks, but it runs only if loading actually starts.
        m_FinishCallback = finishCallback;
        if (ABManager.CanDownload != false
            && ABManager.IsDownloading == false
            && m_AllLoadProgress == 0)
        {
            Dictionary<string, int> loadBundleNames = GetStartUpLoadBundleList();

            m_BundleNames = loadBundleNames.Keys.ToArray();
            for(int i = 0; i < m_BundleNames.Length; i++)
            {
                IconAssetLoad(m_BundleNames[i]);
            }
        }
    }

    public static void CreateCharaIconLoad(System.Action finishCallback)
    {
        // With no character list, the caller is finished at once and nothing is loaded.
        if (StaticGameVarbs.UniqueCharacterList == null)
        {
            finishCallback();
            return;
        }
        Dictionary<string, int> loadBundleNames = new Dictionary<string, int>();
        foreach (string key in StaticGameVarbs.UniqueCharacterList.Keys.ToArray())
        {
            // For example, ModelId "c01" gives the bundle name "c01_icn".
            string charaIconKey = StaticGameVarbs.UniqueCharacterList[key].ModelId + "_icn";
            loadBundleNames[charaIconKey] = 1;
        }

        ClearProgress();
        // Wraps the caller's callback so the character icon cache is filled from AllCacheDict
        // before the caller continues.
        m_FinishCallback = ()=>
        {
            UpdateCharaIconCache();
            finishCallback();
        };
        if (ABManager.CanDownload != false
            && ABManager.IsDownloading == false
            && m_AllLoadProgress == 0)
        {
            m_BundleNames = loadBundleNames.Keys.ToArray();
            for (int i = 0; i < m_BundleNames.Length; i++)
            {
                IconAssetLoad(m_BundleNames[i]);
            }
        }
    }

    public static void CreateOrderList(string[] loadBundleList, System.Action finishCallback)
    {
        ClearProgress();
        m_FinishCallback = finishCallback;

        // An empty or null list would never reach OnCounter, so the callback runs directly and the
        // batch is then reset.
        if (loadBundleList == null || loadBundleList.Length < 1)
        {
            if(m_FinishCallback != null)
            {
                m_FinishCallback();
                ClearProgress();
            }
            return;
        }

        if (ABManager.CanDownload != false
            && m_AllLoadProgress == 0)
        {
            m_BundleNames = loadBundleList;
            for(int i = 0; i < m_BundleNames.Length; i++)
            {
                IconAssetLoad(m_BundleNames[i]);
            }
            // If the manager reports no download in progress after the loop, the batch list is
            // dropped.
            if(!ABManager.IsDownloading)
            {
                m_BundleNames = null;
            }
        }
    }

    /// <summary>
    /// Removes from the given dictionary, in place, every name already cached and returns the same
    /// instance. For example, {"a","b"} with "a" cached becomes {"b"}. Null or empty input, or no
    /// cache yet, comes back unchanged.
    /// </summary>
    public static Dictionary<string, int> RemoveIconLoadBundleNames(Dictionary<string, int> bundleNames)
    {
        if (bundleNames == null || bundleNames.Count == 0 || AllCacheDict == null) return bundleNames;
        foreach (string key in AllCacheDict.Keys.ToArray())
        {
            if (bundleNames.ContainsKey(key))
            {
                bundleNames.Remove(key);
            }
        }
        return bundleNames;
    }

    private static void IconAssetLoad(string name)
    {
        if (AllCacheDict == null)
        {
            AllCacheDict = new Dictionary<string, Texture2D>();
        }

        // Empty names and names already cached count as finished without a download, so the batch
        // total still adds up.
        if (string.IsNullOrEmpty(name) || AllCacheDict.ContainsKey(name))
        {
            OnCounter();
            return;
        }

        ABManager.Download(name, (bundle) =>
        {
            // The texture is loaded from the bundle under its own name, and the bundle is released
            // once the texture is cached.
            AllCacheDict[name] = bundle.LoadAsset<Texture2D>(name);
            ABManager.Release(name);

            OnCounter();
        }
        , (error) =>
        {
            Console.LogError("Not ItemIcon Texture. error=" + error, true);

            // The count advances after the dummy is stored, so the finish callback sees that entry.
            Texture2D dummyOriginalTex = Resources.Load("PreIn/Dummy/Dummy") as Texture2D;
            if (dummyOriginalTex == null)
            {
                Console.LogError("DummyOriginalTex error", true);
            }
            // A copy of the Resources dummy is cached under the icon name. The original is then
            // unloaded, since only the copy is kept.
            Texture2D dummyTex = GameObject.Instantiate(dummyOriginalTex) as Texture2D;
            if (dummyOriginalTex != null)
            {
                Resources.UnloadAsset(dummyOriginalTex);
                dummyOriginalTex = null;
            }
            // The error value serves as both the dummy's name and the key passed to Release.
            dummyTex.name = error;
            AllCacheDict[name] = dummyTex;

            ABManager.Release(error);

            OnCounter();
        }
        , ".bndl");
    }

    /// <summary>
    /// Uses &gt;= rather than ==, so any count at or past the batch size invokes the callback. With
    /// 3 names, it fires on the third completion.
    /// </summary>
    private static void OnCounter()
    {
        ++m_AllLoadProgress;
        if (m_AllLoadProgress >= m_BundleNames.Length && m_FinishCallback != null)
        {
            m_FinishCallback();
        }
    }

    /// <summary>
    /// Clears the count, the list and the callback together, so a reset batch cannot fire an older
    /// callback.
    /// </summary>
    private static void ClearProgress()
    {
        m_AllLoadProgress = 0;
        m_BundleNames = null;
        m_FinishCallback = null;
    }
}
