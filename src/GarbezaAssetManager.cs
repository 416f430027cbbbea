/*
 * Loads the bundle file list from the resource server into a GarbezaAssetBundleDictionary and a
 * BundleIndexList, then serves group, group-set and bulk downloads on top of them. DownloadIndex
 * fetches the list to a temporary file with UnityWebRequest and parses it in a background
 * coroutine; the dictionary counts as initialized only after that parse, and Update does nothing
 * until then. Groups are opened and closed through GarbezaAssetBundleGroups, and bulk downloads go
 * through GarbezaAssetDownloader. A DownloadRequest passed to SetLoadCountMonitor, together with
 * the dictionary's WorkCount, drives the loaded and total counts offered for a loading display.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.Networking;

using CielaSpike;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;


/// <summary>
/// Polled result of DownloadIndex: m_isDone becomes true on success and on failure, and m_error is
/// set only on failure.
/// </summary>
public class GarbezaAssetManagerRequest
{
	public bool m_isDone;
	public string m_error;
}

[RequireComponent(typeof(GarbezaAssetBundleLoadSystem))]
public class GarbezaAssetManager : IToolboxSingleton
{
	[SerializeField]
	const string DefaultResourceServerURL = "http://resource.example/crystal/resource/workspace/";

	bool m_isDictionaryInitialized;
	bool m_isReloadPending;	// 失敗したリロードは次の成功時に終了させる
	/// <summary>
	/// Base URL; MakeFileListURL appends the platform folder and the list file name.
	/// </summary>
	string m_resourceServerURL = DefaultResourceServerURL;
	GarbezaAssetBundleDictionary m_dictionary = new GarbezaAssetBundleDictionary();
	BundleIndexList m_indexList = new BundleIndexList();
	HashSet<string> m_downloadList = new HashSet<string>();

	public GarbezaAssetBundleDictionary Dictionary { get { return m_dictionary; } }
	GarbezaAssetBundleGroups m_group = new GarbezaAssetBundleGroups();
	public GarbezaAssetBundleGroups Group { get { return m_group; } }

	void Start()
	{
		// The dictionary is started before the manager is registered in Toolbox.
		m_dictionary.Start(this);
		Toolbox.Set<GarbezaAssetManager>(this);
	}

	void Update()
	{
		if (!IsInit()) return;

		m_dictionary.Update();
		// m_dispLoading marks a loading burst: it starts when WorkCount turns positive, resetting
		// the general maximum so it is rebuilt for this burst, and ends once WorkCount is back to
		// 0.
		if (m_dispLoading)
		{
			UpdateLoadCountMonitor();
			if (Dictionary.WorkCount <= 0)
				m_dispLoading = false;
		}
		else if (Dictionary.WorkCount > 0)
		{
			m_dispLoading = true;
			m_generalLoadCountMax = 0;
		}
	}

	void OnDestroy()
	{
		m_dictionary.Destroy();
	}

	public void SetResourceServerURL(string url)
	{
		m_resourceServerURL = url;
	}
	public string GetResourceServerURL() {
		return m_resourceServerURL;
	}

	public bool IsInit()
	{
		return m_isDictionaryInitialized;
	}

	public bool IsLoading()
	{
		// The monitored request keeps this true until SetLoadCountMonitor(null) is called, since
		// that is the only place m_downloadRequest_ is assigned.
		return m_downloadRequest_ != null || Dictionary.WorkCount > 0;
	}

	public class DownloadRequest
	{
		public bool m_isDone;
		public string m_error;
		public GarbezaAssetBundleGroup[] m_groups;
	}
	public delegate void DownloadCallback(DownloadRequest request);
	DownloadRequest m_downloadRequest_;
	int m_loadCount;
	int m_loadCountMax;
	int m_generalLoadCountMax;

	public void SetLoadCountMonitor(DownloadRequest request)
	{
		m_downloadRequest_ = request;
		m_loadCountMax = 0;
	}
	/// <summary>
	/// With no monitored request the count is pinned to the maximum; otherwise done handles across
	/// the request's groups are counted against their total.
	/// </summary>
	void UpdateLoadCountMonitor()
	{
		if (m_downloadRequest_ == null)
		{
			m_loadCount = m_loadCountMax;
		}
		else
		{
			m_loadCount = 0;
			m_loadCountMax = 0;
			foreach (var group in m_downloadRequest_.m_groups)
			{
				m_loadCountMax += group.Handles.Count;
				foreach (var item in group.Handles)
				{
					if (item.Value.IsDone) m_loadCount++;
				}
			}
			// The extra one counts the item being worked on: 3 of 10 done reads 4/10, and with all
			// 10 done the 11 is capped back to 10.
			m_loadCount++;
			if (m_loadCount > m_loadCountMax) m_loadCount = m_loadCountMax;  // どうしたら超えちゃうのか分からない
		}
	}
	/// <summary>
	/// Keeps a high-water mark of WorkCount, seeded from the monitored request's total when there
	/// is one; a burst that goes 5, 3, 1 keeps the maximum at 5.
	/// </summary>
	void UpdateGeneralLoadCountMax()
	{
		if (m_downloadRequest_ != null)
		{
			m_generalLoadCountMax = m_loadCountMax;
		}

		int count = Dictionary.WorkCount;
		if (count > m_generalLoadCountMax) m_generalLoadCountMax = count;
	}
	public int GetGeneralLoadCountMax() {
		UpdateGeneralLoadCountMax();
		return m_generalLoadCountMax;
	}
	public int GetGeneralLoadCount()
	{
		if (m_downloadRequest_ != null)
		{
			// 個別ロードの場合は Monitor を使用
			return m_loadCount;
		}
		UpdateGeneralLoadCountMax();

		int count = Dictionary.WorkCount;
		// Counts the item in progress as reached: maximum 5 with 3 left gives 3, and with 0 left
		// the 6 is capped to 5.
		int progress = m_generalLoadCountMax - count + 1;
		if (progress > m_generalLoadCountMax) progress = m_generalLoadCountMax;
		return progress;
	}
	
	bool m_dispLoading;

	bool m_isEncodeList;
	bool m_isCrcFile;

	public bool IsEncodeList { get { return m_isEncodeList; } set { m_isEncodeList = value; } }
	public bool IsCrcFile { get { return m_isCrcFile; } set { m_isCrcFile = value; } }

	/// <summary>
	/// Local time from month to second makes each list request URL differ from the previous one
	/// unless both fall in the same second.
	/// </summary>
	public static string UncachedTimeStamp { get { return "?time=" + System.DateTime.Now.ToString("MMddHHmmss"); } }

	// ダウンロード要求
	public GarbezaAssetManagerRequest DownloadIndex(Action callback = null, Action<string> errorCallback = null)
	{
		GarbezaAssetManagerRequest request = new GarbezaAssetManagerRequest();
		// Returns at once; the caller polls the request or relies on the callbacks.
		StartCoroutine(DownloadIndexCoroutine(request, callback, errorCallback));
		return request;
	}

	IEnumerator DownloadIndexCoroutine(GarbezaAssetManagerRequest request, Action callback, Action<string> errorCallback)
	{
		// Read before the flags change: true when an index is already loaded or an earlier reload
		// failed.
		bool isReload = m_isDictionaryInitialized || m_isReloadPending;
		m_isReloadPending = false;
		if (m_isDictionaryInitialized)
		{
			// Clearing the flag makes IsInit false, so Update pauses while the dictionary reloads
			// and the index list is emptied.
			m_isDictionaryInitialized = false;
			Dictionary.ReloadStart();
			IndexList.Reset();
		}

		string url = MakeFileListURL();
		GarbezaAssetBundleConsole.Log ("AssetManager: Download " + url + " ...\n");

		string bufferPath = Application.temporaryCachePath + "/temp.bin";
		using (UnityWebRequest www = UnityWebRequest.Get(url))
		{
			// 256 KiB buffer handed to FileDownloadHandler together with the temporary path the
			// list is written to.
			byte[] data = new byte[0x40000];
			www.downloadHandler = new FileDownloadHandler(bufferPath, data);
			www.Send();  // ダウンロードを開始する
			while (!www.isDone)
			{
                Console.Log("downloadProgress = " + www.downloadProgress, true);
				yield return null;
			}
			if (www.isError)
			{
				string errText = string.Format(Toolbox.Get<GarbezaSystemText>().GetText("txt_error_07"), www.error);
				// Connection-type failures (offline, no internet, unreachable or unknown host)
				// replace the formatted error with the txt_error_04 text.
				if (errText.Contains("offline") || errText.Contains("No Internet") || errText.Contains("destination host") ||
					errText.Contains("UnknownHostException"))
				{
					errText = Toolbox.Get<GarbezaSystemText>().GetText("txt_error_04");
				}
				
				if (errorCallback != null)
				{
					errorCallback(errText);
					errorCallback = null;
				}

				// On failure the temporary file is removed and the dictionary stays uninitialized,
				// so a later DownloadAllCoroutine fetches the index again.
				File.Delete(bufferPath);
				m_isReloadPending = isReload;
				request.m_error = errText;
				request.m_isDone = true;
				yield break;
			}
		}
		// Parsing runs off the main thread; the lambda runs after JumpToUnity, ends a reload only
		// when this download was one, and sets m_isDone after the user callback.
		this.StartCoroutineAsync(
			AsyncRoutine(bufferPath, (string text) =>
				{
					if (isReload) Dictionary.ReloadTerminate();
					if (callback != null) callback();
					request.m_isDone = true;
				}
			)
		);
	}

	private IEnumerator AsyncRoutine(string bufferPath, Action<string> finishCallback)
	{
		string text = System.IO.File.ReadAllText(bufferPath);
		Dictionary.RegisterList(text);
		IndexList.Create(text);
		// Set before returning to the main thread, so IsInit and IsDownloadIndexDone can report
		// true before the finish callback has run.
		m_isDictionaryInitialized = true;
		Dictionary.EnableWarning();

		// ここから先はバックグラウンドスレッド

		yield return Ninja.JumpToUnity;
		// ここから先はUnityメイン処理

		finishCallback(text);
	}

	public bool IsDownloadIndexDone()
	{
		return m_isDictionaryInitialized;
	}

	// グループセット ダウンロード
	public DownloadRequest DownloadGroupSet(DownloadCallback callback, params string[] profiles)
	{
		GarbezaAssetBundleConsole.Log("DownloadGroupSet :: -------------");

		// Every group is opened before returning, so request.m_groups is complete for
		// SetLoadCountMonitor while the coroutine downloads them one by one.
		DownloadRequest request = new DownloadRequest();

		List<GarbezaAssetBundleGroup> groups = new List<GarbezaAssetBundleGroup>();
		foreach (string profile in profiles)
		{
			groups.Add(m_group.Open(profile));
		}
		request.m_groups = groups.ToArray();

		StartCoroutine(DownloadGroupSetCoroutine(request, profiles, callback));
		return request;
	}
	public delegate void DownloadGroupCallback(GarbezaAssetBundleGroup group);
	public GarbezaAssetBundleGroup DownloadGroup(string profile, DownloadGroupCallback callback)
	{
		GarbezaAssetBundleGroup group = m_group.Open(profile);
		// A group already in use is not downloaded again, and its callback runs before
		// DownloadGroup returns.
		if (group.IsUsed)
		{
			GarbezaAssetBundleConsole.Log("Download Skip: " + profile);
			if (callback != null) callback(group);
		}
		else
		{
			GarbezaAssetBundleConsole.Log("Download ...: " + profile);
	        StartCoroutine(DownloadGroupCoroutine(profile, callback));
		}
		return group;
	}
	public void UnloadGroup(string profile)
	{
		m_group.Close(profile);
	}

	public void DownloadAll(GarbezaAssetDownloader.DownloadType type, GarbezaAssetDownloader.DownloadDelegate callback)
	{
		StartCoroutine(DownloadAllCoroutine(type, callback));
	}

	public IEnumerator DownloadAllCoroutine(GarbezaAssetDownloader.DownloadType type, GarbezaAssetDownloader.DownloadDelegate callback)
	{
		// Loads the index first and waits for that coroutine to finish.
		if (!m_isDictionaryInitialized)
		{
			GarbezaAssetManagerRequest request = new GarbezaAssetManagerRequest();
			yield return StartCoroutine(DownloadIndexCoroutine(request, null, null));
		}

        TimeChecker t0 = new TimeChecker("DownloadTime");

        // The frame rate is read before the download and written back after it.
        int defaultFrameRate = Application.targetFrameRate;

		GarbezaAssetDownloader downloader = new GarbezaAssetDownloader(this);
		// The downloader gets no callback; this coroutine polls IsDone itself and passes the
		// downloader on at the end.
		downloader.DownloadAll(type, null);
		while (!downloader.IsDone)
		{
			yield return 0;
		}

        Resources.UnloadUnusedAssets();

        Application.targetFrameRate = defaultFrameRate;

        t0.Stop();

        if (callback != null)
            callback(downloader);
	}

	public void CancelDownload()
	{
		Dictionary.CancelWork();
	}

    public int CalcDownloadCount(string groupName)
    {
        // Groups already fetched by the DownloadGroup coroutine report nothing to download.
        if (m_downloadList.Contains(groupName))
            return 0;

        GarbezaAssetBundleGroup group = Toolbox.Get<GarbezaAssetManager>().Group.Open(groupName);
        // Download mode is switched on only around the count and the group is closed again, so
        // counting leaves no group open.
        group.SetDownloadMode(true);
        int count = group.CalcDownloadCount();
        group.SetDownloadMode(false);
        group.Close();
        return count;
    }

    /// <summary>
    /// Ends early for a group already recorded, one with nothing to download, or the name
    /// "AllMenu"; otherwise waits two frames, downloads in download mode, closes the group and
    /// records the name so later calls return at once.
    /// </summary>
    public IEnumerator DownloadGroup(string groupName)
    {
        if (m_downloadList.Contains(groupName))
            yield break;
        
        int count = CalcDownloadCount(groupName);
        GarbezaAssetBundleConsole.Log("DownloadCount:" + count);
        if (count <= 0)
            yield break;

		if (groupName.Equals("AllMenu"))
			yield break;

        GarbezaAssetBundleConsole.LogWarning("DownloadGroup:" + groupName);
		yield return 0;

        yield return 0;

        GarbezaAssetBundleGroup group = Toolbox.Get<GarbezaAssetManager>().Group.Open(groupName);
        group.SetDownloadMode(true);
        group.Download();
        while (!group.IsDone)
        {
            yield return 0;
        }

        group.Close();
        group.SetDownloadMode(false);

        Resources.UnloadUnusedAssets();

        m_downloadList.Add(groupName);
  		GarbezaAssetBundleConsole.Log("DownloadGroup: done.");
	}

	/// <summary>
	/// Flags; All has its own bit, 0x80, rather than being the union of the others, and GetList
	/// treats it as no filter.
	/// </summary>
	[Flags]
	public enum BundleCategory
	{
	    DesignWork3D = 0x01,
	    DesignWork2D = 0x02,
	    SoundWork = 0x04,
	    CardWork = 0x08,

		All = 0x80,
	}
	public class BundleIndexInfo
	{
		public BundleIndexInfo()
		{
			FileName = string.Empty;
			Size = 0;
			Category = BundleCategory.All;
			TimeStamp = 0;
		}
		public string FileName { get; set; }
		public string FileNameWithoutExtension { get { return Path.GetFileNameWithoutExtension(FileName); } }
		public string FileExtension { get { return Path.GetExtension(FileName); } }
		public ulong Size { get; set; }
		public BundleCategory Category { get; set; }
		public int TimeStamp { get; set; }

		public string DebugString()
		{
			return FileName + " : " + "Category = " + Category + ", Size = " + Size + ", TimeStamp = " + TimeStamp;
		}
	}
	public class BundleIndexList
	{
		private List<BundleIndexInfo> m_list = new List<BundleIndexInfo>();
		/// <summary>
		/// Rows whose first field starts with "!" are decoded into fields first. Each row needs
		/// name, category, size and timestamp, and a short row stops parsing of every row after it.
		/// A category that is neither a member name nor a number is logged and its row skipped.
		/// </summary>
		public void Create(string text)
		{
			string[] words = new string[6];

			foreach (var item in CSVReader.Parser(text, CSVReader.DefaultSeparator, CSVReader.Options.Sort))
			{
				if (item[0].StartsWith("!"))
					words = GarbezaAssetBundleDictionary.DecodeFileListParam(item[0]);
				else
					words = item;
			
				if (words.Length < 4)
				{
					GarbezaAssetBundleConsole.LogWarning("FileList format error: " + words[0]);
					return;
				}

				try
				{
					var info = new BundleIndexInfo();
					info.FileName = GarbezaAssetBundleDictionary.DecodeBundleFileName(words[0]);
					info.Category = (BundleCategory)Enum.Parse(typeof(BundleCategory), words[1]);

					ulong size = 0;
					ulong.TryParse(words[2], out size);  // 処理できない場合は 0 が入る
					info.Size = size;

					int timeStamp = 0;
					int.TryParse(words[3], out timeStamp);  // 処理できない場合は 0 が入る
					info.TimeStamp = timeStamp;

					m_list.Add(info);

					GarbezaAssetBundleConsole.LogWarning(info.DebugString());
				}
				catch (Exception e)
				{
					GarbezaAssetBundleConsole.Log("【Category not found. [ " + words[1] + " ]】\n" + e);
				}
			}
		}

		public void Reset()
		{
			m_list.Clear();
		}

		public List<GarbezaAssetManager.BundleIndexInfo> GetList(GarbezaAssetManager.BundleCategory category = BundleCategory.All)
		{
			// All returns the internal list itself, so changes made to it change the index.
			if (category != BundleCategory.All)
			{
				var findList = new List<BundleIndexInfo>();

				BundleCategory[] categories = Enum.GetValues(typeof(BundleCategory)) as BundleCategory[];
				for (int i = 0; i < categories.Length; ++i)
				{
					// Picks every defined value whose bits all lie in category and adds entries
					// whose category equals it exactly: 0x05 yields all DesignWork3D entries, then
					// all SoundWork entries, in enum value order.
					if ((categories[i] & category) == categories[i])
					{
						findList.AddRange(m_list.FindAll(
							item => { return item.Category == categories[i]; }
						));
					}
				}

				return findList;
			}
			return m_list;
		}

		public List<GarbezaAssetManager.BundleIndexInfo> GetList(GarbezaAssetManager.BundleCategory category, string[] bundleNames)
		{
			// Null or empty names give a new empty list.
			if (bundleNames == null) return new List<BundleIndexInfo>();
			if (bundleNames.Length <= 0) return new List<BundleIndexInfo>();

			var findList = new List<BundleIndexInfo>();
			List<BundleIndexInfo> categoryList = GetList(category);

			for (int i = 0; i < bundleNames.Length; ++i)
			{
				string bundleName = bundleNames[i];
				// Matches by file name without extension, first hit only; names with no match are
				// skipped and the result follows the order of bundleNames.
				BundleIndexInfo findItem = categoryList.Find(
					item => { return item.FileNameWithoutExtension == bundleName; }
				);

				if (findItem != null)
					findList.Add(findItem);
			}

			return findList;
		}
	}

	public BundleIndexList IndexList
	{
		get { return m_indexList; }
	}

    IEnumerator Download(string scene, int sceneId, string beforeScene)
    {
        // Main loads the AllMenu group; QuestField reached from Main, World or Entry loads
        // AllMission plus the two-digit scene id, so id 3 gives AllMission03.
        if (scene == "Main")
		{
			yield return StartCoroutine(DownloadGroup("AllMenu"));
		}
		else if (scene == "QuestField")
		{
			if (beforeScene == "Main" || beforeScene == "World" || beforeScene == "Entry")
				yield return StartCoroutine(DownloadGroup("AllMission" + string.Format("{0:00}", sceneId)));
		}
    }

	IEnumerator GetFileListCoroutine(Action<string> callback)
	{
		string bundleList = string.Empty;
		string url = MakeFileListURL();
		GarbezaAssetBundleConsole.Log ("AssetManager: Download " + url + " ...\n");
		WWW www = new WWW (url);
		yield return www;
		// On error the failure is only logged and the callback is not called.
		if (www.error != null)
		{
			GarbezaAssetBundleConsole.Log("AssetManager: Download RETRY " + www.error);
			yield break;
		}
		else {
			bundleList = www.text;
			if (callback != null) callback(bundleList);
		}
	}

	string MakeFileListURL()
	{
		const string filePath = "BundleFileList.txt";
		string encodedPath;
		// Encoded mode requests an EzCrypt-encoded name with a "!" prefix and ".pbdl" suffix
		// instead of BundleFileList.txt.
		if (m_isEncodeList) {
			EzCrypt cipher = new EzCrypt(13);
			encodedPath = "!" + new string(cipher.Encode(filePath.ToCharArray())) + ".pbdl";
		} else {
			encodedPath = filePath;
		}

		string url = GetResourceServerURL() + GarbezaPlatformSetting.GetPlatform() + "/" + encodedPath;
		// Lists under the streaming assets path are requested without the timestamp query.
		if (!m_resourceServerURL.Contains(Application.streamingAssetsPath)) url += UncachedTimeStamp;
		return url;
	}

	IEnumerator DownloadGroupSetCoroutine(DownloadRequest request, string[] profiles, DownloadCallback callback)
	{
		GarbezaAssetBundleConsole.Log("DownloadGroupSetCoroutine: ----------");

		foreach (string profile in profiles)
		{
			var group = m_group[profile];
			// Groups are fetched one at a time; a group already in use is skipped and never sets
			// the error.
			if (group.IsUsed)
			{
				GarbezaAssetBundleConsole.Log("Download Skip: " + profile);
			}
			else
			{
				yield return StartCoroutine(DownloadGroupCoroutine(profile, null));

				// エラーが起きたらダウンロードを中断
				if (group.Error != null)
				{
					request.m_error = group.Error;
					break;
				}
			}
		}

		if (request.m_error != null)
		{
			// エラーが起きたら、途中までダウンロードしたグループをアンロード
			foreach (string profile in profiles)
			{
				m_group.Close(profile);
			}
		}

		// m_isDone is set a frame before the callback runs, so pollers can see completion first.
		request.m_isDone = true;

		yield return 0;

		if (callback != null)
			callback(request);
	}

	IEnumerator DownloadGroupCoroutine(string profile, DownloadGroupCallback callback)
	{
		GarbezaAssetBundleGroup g = m_group[profile];
		if (g == null)
		{
			GarbezaAssetBundleConsole.LogError("not found goup: " + profile);
		}

		g.Download();
		// Polls once per frame; the callback runs after the group reports done.
		while (!g.IsDone)
		{
			yield return 0;
		}

		GarbezaAssetBundleConsole.Log("Download done:" + profile);
		if (callback != null)
			callback(g);
	}
	
	public void GetAssetBundleFileList(Action<string[]> callback, BundleCategory category = BundleCategory.All)
	{
		var fileList = new List<string>();
		var infoList = new List<BundleIndexInfo>();

        infoList = IndexList.GetList(category);
       	foreach (var item in infoList)
       	{
	 		fileList.Add(item.FileName);
       	}

        if (callback != null)
		{
			// Sorting happens only when a callback is given, and only on the local list of names,
			// not on the index list.
			fileList.Sort();
        	callback(fileList.ToArray());
		}
	}
}
