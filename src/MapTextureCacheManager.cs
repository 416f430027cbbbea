/*
 * Loads map textures from asset bundles and keeps them in a static dictionary keyed by bundle
 * name, so a texture already loaded is handed back without a new download. LoadMapTexture checks
 * the cache first; otherwise it downloads the bundle, takes the asset of the same name, releases
 * the bundle and passes the texture, or null on failure, to the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary> 
/// マップテクスチャキャッシュにアクセスするためのクラス
/// </summary>
public class MapTextureCacheManager
{
	/// <summary> マップテクスチャキャッシュ情報 </summary>
	private static Dictionary<string, Texture2D> m_sMapTextureCacheDictionary = new Dictionary<string, Texture2D>();

	private static AssetBundleManager AssetBundleMgr
	{
		get { return Toolbox.Get<AssetBundleManager>(); }
	}
	/// <summary>
	/// マップテクスチャを読み込む
	/// </summary>
	public static void LoadMapTexture(string bundleName, Action<Texture2D> finishCallback)
	{
		Texture2D cache = GetMapTextureFromCache(bundleName);
		if( cache != null )
		{
			if( finishCallback != null ) finishCallback(cache);
			return;
		}


		AssetBundleMgr.Download(bundleName, (AssetBundle bundle) =>
		{
			// The asset inside the bundle must carry the bundle's own name, and the texture is
			// stored before the bundle is released.
			m_sMapTextureCacheDictionary[bundleName] = bundle.LoadAsset<Texture2D>(bundleName);
			AssetBundleMgr.Release(bundleName);
            

			if( finishCallback != null )
				finishCallback(m_sMapTextureCacheDictionary[bundleName]);
		}, 
		error =>
		{
			// A failed key stays in the dictionary with null, so IsMapTextureFromCache reports
			// true while GetMapTextureFromCache returns null, and a later LoadMapTexture downloads
			// again.
			m_sMapTextureCacheDictionary[bundleName] = null;
			AssetBundleMgr.Release(bundleName);

			Console.LogError("Download Error " + error);

			if( finishCallback != null)
				finishCallback(null);
		}, 
		bundleExtension : ".bndl");
	}

	/// <summary>
	/// キーがあるか確認する。
	/// </summary>
	public static bool IsMapTextureFromCache(string key)
	{
	    return m_sMapTextureCacheDictionary.ContainsKey(key);
	}

	/// <summary>
	/// キャッシュから情報を取得する。
	/// </summary>
	public static Texture2D GetMapTextureFromCache(string key)
	{
		if(IsMapTextureFromCache(key) == true)
		{
			return m_sMapTextureCacheDictionary[key];
		}
		else
		{
			return null;
		}
	}
	private const string BattleStageTextureBundleNameFormat = "{0}_load";

	/// <summary>
	/// マップIDがどのマップか判別する_を区切り文字としてマップのテクスチャを作る
	/// </summary>
	public static string ConvertMapIdToLoadFormat(string mapId)
	{
		int diff = MultiBattleSharedLogic.GetMapDiff(mapId);
		string[] mapIdSpit = mapId.Split('_');
		if (mapIdSpit.Length <= 0) { return string.Empty; }
		// Example: if GetMapDiff returned 2 for "st01_a", the result is "st01_2", which
		// ConvertMapIdToBundleName turns into "st01_2_load".
		return string.Format("{0}_{1}", mapIdSpit[0], diff);
	}

	public static string ConvertMapIdToBundleName(string mapId)
	{
		return string.Format(BattleStageTextureBundleNameFormat, ConvertMapIdToLoadFormat(mapId));
	}
}
