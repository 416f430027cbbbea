/*
 * Fetches a set of asset bundles through the GarbezaAssetManager dictionary and reports when every
 * started download has come back. Download skips handles that are already cached or whose Download
 * call returns false, keeps the rest in m_handles and raises DownloadCounter once per handle.
 * DownloadCallback, handed to each handle, unloads the bundle and lowers the counter. A coroutine
 * on the hosting MonoBehaviour polls IsDone once per frame and then invokes the caller's delegate.
 * The DownloadAll variants take every name in the dictionary and filter it by file extension
 * before calling Download.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GarbezaAssetDownloader
{
	public delegate void DownloadDelegate(GarbezaAssetDownloader downloader);

	public enum DownloadType
	{
		All,
		Data,
		Audio,
	}
	
    /// <summary>
    /// Hosts DownloadCoroutine; when the constructor receives null it falls back to the manager
    /// registered in Toolbox.
    /// </summary>
    MonoBehaviour m_mono;
	/// <summary>
	/// Number of started downloads whose callback has not yet run; Download adds to it without
	/// resetting, so an unfinished earlier call still counts.
	/// </summary>
	public int DownloadCounter { get; private set; }
	public bool IsDone { get { return DownloadCounter <= 0; } }
	
	List<GarbezaAssetBundleHandle> m_handles = new List<GarbezaAssetBundleHandle>();

    public GarbezaAssetDownloader(MonoBehaviour mono)
    {
        m_mono = mono ?? Toolbox.Get<GarbezaAssetManager>();
    }

	/// <summary>
	/// With every name cached the counter stays 0, and because StartCoroutine runs the coroutine up
	/// to its first yield, the callback fires before Download returns.
	/// </summary>
	public void Download(HashSet<string> list, DownloadDelegate callback)
	{
		// A fresh list means Progress averages only the handles started by this call.
		m_handles = new List<GarbezaAssetBundleHandle>();
		foreach (var l in list)
		{
			var handle = Toolbox.Get<GarbezaAssetManager>().Dictionary[l];
			if (handle.IsCached()) continue;
			if (!handle.Download(true, DownloadCallback, false)) continue;
			m_handles.Add(handle);
			++DownloadCounter;
		}

        m_mono.StartCoroutine(DownloadCoroutine(callback));
	}

	public float Progress()
	{
		if (m_handles == null || m_handles.Count == 0) return 1.0f;  // DownloadCallback を通している内に Progress が呼ばれてしまい、 Exception になる為の対応
		float sum = 0.0f;
		foreach (var handle in m_handles)
		{
			sum += handle.Progress;
		}
		// Plain average of per-handle progress: two handles at 0.5 and 1.0 give 0.75.
		return sum / m_handles.Count;
	}

	public void DownloadAll(DownloadType type, DownloadDelegate callback)
	{
		// All and any value outside the listed cases fall through to DownloadAll(callback).
		switch (type)
		{
			case DownloadType.All:
			default:
				DownloadAll(callback);
				break;
			case DownloadType.Data:
				DownloadAllData(callback);
				break;
			case DownloadType.Audio:
				DownloadAllAudio(callback);
				break;
		}
	}

	public void DownloadAll(DownloadDelegate callback)
	{
		Download(Toolbox.Get<GarbezaAssetManager>().Dictionary.HashSet(), callback);
	}

	public void DownloadAllData(DownloadDelegate callback)
	{
		var hashSet = Toolbox.Get<GarbezaAssetManager>().Dictionary.HashSet();
		// Drops .se/.bgm audio, .mp4/.ogg movies and .card files; removed is the total dropped
		// across the three passes, used only for the log line.
		int removed = hashSet.RemoveWhere(IsAudio);
		removed += hashSet.RemoveWhere(IsMovie);
		removed += hashSet.RemoveWhere(IsCard);
		GarbezaAssetBundleConsole.Log("Ignoore Download Count: " + removed);
		Download(hashSet, callback);
	}

	public void DownloadAllAudio(DownloadDelegate callback)
	{
		var hashSet = Toolbox.Get<GarbezaAssetManager>().Dictionary.HashSet();
		// Keeps only names ending in .se or .bgm.
		int removed = hashSet.RemoveWhere(IsNotAudio);
		GarbezaAssetBundleConsole.Log("Ignoore Download Count: " + removed);
		Download(hashSet, callback);
	}

	void DownloadCallback(GarbezaAssetBundleHandle handle)
	{
		// Each bundle is unloaded as soon as its download reports back, so a bulk download does
		// not keep finished bundles loaded.
		handle.Unload();
		Toolbox.Get<GarbezaAssetManager>().Dictionary.RequestUnloadUnusedAssets();

        --DownloadCounter;

        // Also calls Resources.UnloadUnusedAssets whenever the remaining count is a multiple of
        // 20, e.g. at 40, 20 and finally 0.
        if (DownloadCounter % 20 == 0) Resources.UnloadUnusedAssets();

        if (DownloadCounter <= 0)
        {
            // Clearing the list makes Progress report 1 from here on.
            m_handles = null;
        }
	}

	/// <summary>
	/// Builds a name set from expanded profile text: lines split on CR/LF with empty ones dropped,
	/// the first space-separated word of each kept, and words starting with '#' (comments and
	/// GetProfile markers) or '@' skipped.
	/// </summary>
	HashSet<string> CreateList(string profile)
	{
		var profileList = GarbezaAssetProfiles.GetProfile(profile);
		
		var list = new HashSet<string>();
		char[] listSeparator = new char[] { '\r', '\n', };
		char[] lineSeparator = new char[] { ' ', };

		string[] lines = profileList.Split(listSeparator, System.StringSplitOptions.RemoveEmptyEntries);
		foreach (string line in lines) {
			string[] assets = line.Trim().Split(lineSeparator);
			if (assets.Length < 1) {
				GarbezaAssetBundleConsole.LogError("AssetBundleList format error: " + line);
				return null;
			}

			string f = assets[0];
			if (f[0] == '#' || f[0] == '@') continue;
			list.Add(f);
		}

		return list;
	}

	static bool IsAudio(string s)
	{
		return s.EndsWith(".se") || s.EndsWith(".bgm");
	}

	static bool IsMovie(string s)
	{
		return s.EndsWith(".mp4") || s.EndsWith(".ogg");
	}

	static bool IsCard(string s)
	{
		return s.EndsWith(".card");
	}

	static bool IsNotAudio(string s)
	{
		return !IsAudio(s);
	}

	/// <summary>
	/// Waits one frame at a time until the counter reaches zero, then hands this downloader to the
	/// callback; a null callback just ends the wait.
	/// </summary>
	IEnumerator DownloadCoroutine(DownloadDelegate callback)
	{
		int total = DownloadCounter;
		while (!IsDone)
		{
			int count = total - DownloadCounter + 1;
			if (count > total) count = total;
			yield return 0;
		}
		if (callback != null) callback(this);
	}
}
