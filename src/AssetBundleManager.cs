/*
 * Wraps the asset manager and a bundle loader that Start adds, offering download, release, cancel
 * and lookup calls for named asset bundles plus progress counters. Downloads are refused until
 * InitializeIndex has fetched the index. Calls that need the loader do nothing, or return null,
 * until Start has created it. Each download raises both a pending count and a planned total, and
 * completions and cancels lower the pending count. When the pending count reaches zero both
 * counters reset, so DownloadCount and DownloadCountMax describe only the current batch. Bulk
 * downloads go through the Toolbox load system rather than the loader, and each is released from
 * memory right after being requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リソースバンドル管理クラス、Paonバンドルマネージャーのラッパー
/// </summary>
public class AssetBundleManager : IToolboxSingleton
{
	#region 定数定義
	/// <summary>
	/// 一回の最大分割DLバンドル数
	/// </summary>
	public const int SplitMax = 100;
	#endregion // 定数定義

	/// <summary>
	/// アセットバンドルの保存先URL
	/// </summary>
	public string URL { get { return GarbezaAssetManager.GetResourceServerURL() + GarbezaPlatformSetting.GetPlatform() + "/"; } }
	/// <summary>
	/// ダウンロードが可能か
	/// </summary>
	public bool CanDownload { get { return m_canDownload; } }
	/// <summary>
	/// ダウンロード中か
	/// </summary>
	public bool IsDownloading { get { return m_loadCount > 0; } }
	/// <summary>
	/// ダウンロード予定数をリセットせずに、ダウンロード数を算出（プログレスバー表示用）
	/// </summary>
	public int DownloadCount { get { return m_loadCountMax - m_loadCount; } }
	/// <summary>
	/// ダウンロード予定数（プログレスバー表示用）
	/// </summary>
	public int DownloadCountMax { get { return m_loadCountMax; } }

	/// <summary>
	/// Paonバンドルマネージャーのラッパー
	/// </summary>
	private GarbezaAssetManager GarbezaAssetManager { get { return Toolbox.Get<GarbezaAssetManager>();  } }

	/// <summary>
	/// ナイトリーリソース先URL
	/// </summary>
	private string NightlyURL { get { return "https://dev.gameresource.example/resource/nightly/"; } }
	/// <summary>
	/// ローカルリソース先URL
	/// </summary>
	private string WorkspaceURL { get { return "https://dev.gameresource.example/resource/workspace/"; } }
	/// <summary>
	/// クライアントリソース先URL
	/// </summary>
	private string CrcURL { get { return "https://dev.gameresource.example/resource/workspace_crc/"; } }
	/// <summary>
	/// Unity 5.4.2リソース先URL
	/// </summary>
	private string Workspace542URL { get { return "https://dev.gameresource.example/resource/workspace_542/"; } }
	/// <summary>
	/// 画像切り替えテストリソース先URL
	/// </summary>
	private string SummonTestURL { get { return "https://dev.gameresource.example/resource/SummonTest/"; } }
	/// <summary>
	/// ストリーミングアセットURL（ローカル）
	/// </summary>
	private string LocalURL { get { return Application.streamingAssetsPath + "/Bundles/"; } }
	/// <summary>
	/// ステージングリソース先URL
	/// </summary>
	private string StagingURL { get { return "https://staging.gameresource.example/"; } }
	/// <summary>
	/// リリースリソース先URL（CDN経由）
	/// </summary>
	private string ReleaseURL {  get { return "https://cdn.gameresource.example/"; } }
	/// <summary>
	/// リリースリソース先URL（CDNを介していないもの）
	/// </summary>
	private string ReleaseNotCdnURL {  get { return "https://origin.gameresource.example/"; } }
	/// <summary>
	/// オープンβ用リソース先URL（CDN経由）
	/// </summary>
	private string OpenBetaURL {  get { return "https://obt.gameresource.example/"; } }	

	/// <summary>
	/// バンドルローダーのインスタンス
	/// </summary>
	private GarbezaAssetBundleLoader m_loader;
	/// <summary>
	/// リソース先URL種別
	/// </summary>
	public enum ResourceTarget
	{
		/// <summary>
		/// NumOfResourceTarget follows the eight targets, so its value is their count, 8.
		/// </summary>
		Nightly,
		Workspace,
		Crc,
		Local,
		Staging,
		ReleaseURL,
		OpenBeta,
		Unity542,

		NumOfResourceTarget,
	}

	/// <summary>
	/// ダウンロードが可能か
	/// </summary>
	private bool m_canDownload;
	/// <summary>
	/// ダウンロード中の数
	/// </summary>
	private int m_loadCount;
	/// <summary>
	/// ダウンロード予定数
	/// </summary>
	private int m_loadCountMax;

	/// <summary>
	/// コルーチン開始処理
	/// </summary>
	IEnumerator Start()
	{
		//Screenが破棄される場合、Instance破棄されるため、待つ
		while(!Toolbox.IsExist<GarbezaAssetManager>())
		{
			// Waits a frame at a time, because this object may start before GarbezaAssetManager
			// registers in the Toolbox, and that manager is needed to set the server URL.
			yield return null;
		}

		//リソースバンドルのパスを更新
		UpdateResourceServerUrl();

		//バンドルローダーを追加
		m_loader = gameObject.AddComponent<GarbezaAssetBundleLoader>();

		// Registration comes last, after the server URL is set and the loader exists, so anything
		// that gets this manager from the Toolbox finds both ready.
		Toolbox.Set(this);
	}

	/// <summary>
	/// 全ダウンロードリスト
	/// </summary>
	private List<GarbezaAssetManager.BundleIndexInfo> m_allDownloadList = new List<GarbezaAssetManager.BundleIndexInfo>();


	#region 公開I/F

	/// <summary>
	/// バンドルの初期化および、インデックスファイルの解析を行う
	/// </summary>
	/// <param name="finishCallback">アクション</param>
	/// <param name="errorCallback">アクション</param>
	public void InitializeIndex(Action finishCallback = null, Action<string> errorCallback = null)
	{
		// CanDownload becomes true only in the success callback. If errorCallback is reached
		// instead, it stays false and every Download call returns silently until a later
		// InitializeIndex succeeds.
		m_canDownload = false;
		GarbezaAssetManager.IsEncodeList = true;
		GarbezaAssetManager.IsCrcFile = true;
		GarbezaAssetManager.DownloadIndex(() =>
		                               {
			m_canDownload = true;
			if (finishCallback != null) { finishCallback(); }
		},errorCallback);
	}

	/// <summary>
	/// アセットバンドルをダウンロードする
	/// </summary>
	/// <param name="bundleName">ダウンロードするアセットバンドルの名前</param>
	/// <param name="finishCallback">アクション</param>
	/// <param name="errorCallback">アクション</param>
	public void Download(string bundleName, Action<AssetBundle> finishCallback = null, Action<string> errorCallback = null, string bundleExtension = ".bndl")
	{
		//ダウンロード可能でなければ終了
		if(CanDownload == false)
		{ return; }

		//リソースローダーが無ければ終了
		if (m_loader == null) { return; }

		//インスタンス名が空なら終了
		if(string.IsNullOrEmpty(bundleName)) { return; }

		//ダウンロード数を加算
		m_loadCount++;
		//ダウンロード予定数を加算
		m_loadCountMax++;

		//バンドルをロード
		m_loader.DownloadBundle(
			bundleName,
			(handle) =>
			{
				//ダウンロード数を減算
				m_loadCount--;
				// When the last pending download finishes, both counters go back to zero, which
				// restarts the progress numbers. Example: two downloads give pending 2 and planned
				// 2 (DownloadCount 0). One finish leaves pending 1, so DownloadCount is 1. The
				// second finish resets both to 0.
				if (m_loadCount <= 0)
				{
					//追加失敗後のダウンロードする前にカウンターの値を戻す
					m_loadCount = 0;
					m_loadCountMax = 0;
				}

				// A null handle counts as failure, and errorCallback receives the requested name
				// rather than a handle.
				if (handle != null)
				{
					if (finishCallback != null)
					{
						finishCallback(handle.AssetBundle);
					}
				}
				else
				{
					if (errorCallback != null)
					{
						errorCallback(bundleName);
					}
				}
			},
			bundleExtension
		);
	}


	/// <summary>
	/// アセットバンドルを複数個ダウンロードする
	/// </summary>
	/// <param name="bundleName">ダウンロードするアセットバンドルの名前</param>
	/// <param name="finishCallback">アクション</param>
	/// <param name="errorCallback">アクション</param>
	public void Download(string[] bundleNames, Action<AssetBundle[]> finishCallback = null, Action errorCallback = null, string bundleExtension = ".bndl")
	{
		//ダウンロード可能でなければ終了
		if(CanDownload == false)
		{ return; }

		//リソースローダーが無ければ終了
		if (m_loader == null)
			return;

		//インスタンス名が空なら終了
		if (bundleNames == null)
			return;

		//ダウンロード数を加算
		m_loadCount += bundleNames.Length;
		//ダウンロード予定数を加算
		m_loadCountMax += bundleNames.Length;

		//バンドルをロード
		m_loader.DownloadBundleFromList(
			bundleNames,
			(handles) => 
			{
				//ダウンロード数を減算
				m_loadCount -= bundleNames.Length;
				// The loader calls back once for the whole list, so the pending count drops by the
				// full list length at once. Example: lists of 3 and 2 give pending 5 and planned
				// 5. When the first list completes, pending is 2 and DownloadCount is 3.
				if (m_loadCount <= 0)
				{
					//追加失敗後のダウンロードする前にカウンターの値を戻す
					m_loadCount = 0;
					m_loadCountMax = 0;
				}

				// Each bundle is fetched again by name from the loader in the order of
				// bundleNames, so the delivered array lines up with the request.
				List<AssetBundle> retList = new List<AssetBundle>();
				foreach (string bundleName in bundleNames)
				{
					var handle = m_loader.GetBundleHandle(bundleName);
					if (handle != null)
					{
						retList.Add(handle.AssetBundle);
					}
					else
					{
						if (errorCallback != null)
						{
							errorCallback();
						}
						// The first name without a handle calls errorCallback once and returns, so
						// finishCallback is not called and no partial array is delivered.
						return;
					}
				}
			
				if (finishCallback != null)
				{
					finishCallback(retList.ToArray());
				}
			},
			bundleExtension
		);
	}
		
	/// <summary>
	/// アセットバンドルを解放する
	/// </summary>
	/// <param name="bundleName">アセットバンドルの名前</param>
	public void Release(string bundleName)
	{
		//リソースローダーが無ければ終了
		if (m_loader == null)
		{ return; }

		//インスタンス名が空なら終了
		if(string.IsNullOrEmpty(bundleName)) { return; }

		//一旦メモリから削除
		m_loader.RemoveBundle(bundleName);
	}

	/// <summary>
	/// アセットバンドルを複数個解放する
	/// </summary>
	/// <param name="bundleNames">アセットバンドルの名前</param>
	public void Release(string[] bundleNames)
	{
		//リソースローダーが無ければ終了
		if (m_loader == null)
			return;

		//インスタンス名が空なら終了
		if (bundleNames == null)
			return;

		//一旦メモリから削除
		m_loader.RemoveBundleFromList(bundleNames);
	}

	/// <summary>
	/// バンドルのダウンロードを中止する
	/// </summary>
	/// <param name="bundleName">アセットバンドルの名前</param>
	public void Cancel(string bundleName)
	{
		//リソースローダーが無ければ終了
		if (m_loader == null)
			return;

		//インスタンス名が空なら終了
		if(string.IsNullOrEmpty(bundleName)) { return; }

		//中断
		m_loader.CancelBundle(bundleName);

		//ダウンロード数を減算
		m_loadCount--;
		// A cancel counts as one finished download for the pending counter, with the same reset of
		// both counters at zero.
		if (m_loadCount <= 0)
		{
			//追加失敗後のダウンロードする前にカウンターの値を戻す
			m_loadCount = 0;
			m_loadCountMax = 0;
		}
	}

	/// <summary>
	/// 全てのAssetBundleを消す
	/// </summary>
	public void Clear()
	{
		//リソースローダーが無ければ終了
		if (m_loader == null)
			return;

		//クリアー
		m_loader.ClearBundlData();

		//ダウンロード数を減算
		m_loadCount = 0;
		// m_loadCount was just set to 0, so this branch always runs and Clear resets both
		// counters.
		if (m_loadCount <= 0)
		{
			//追加失敗後のダウンロードする前にカウンターの値を戻す
			m_loadCount = 0;
			m_loadCountMax = 0;
		}
	}

	/// <summary>
	/// 特定のアセットバンドルを取得する
	/// </summary>
	/// <returns>アセットバンドル</returns>
	/// <param name="bundleName">アセットバンドルの名前</param>
	public AssetBundle GetBundle(string bundleName)
	{
		//リソースローダーが無ければ終了
		if (m_loader == null)
			return null;

		//インスタンス名が空なら終了
		if(string.IsNullOrEmpty(bundleName)) { return null; }

		// Returns null when the loader holds no handle for the name, just as for a missing loader
		// or an empty name.
		var handle = m_loader.GetBundleHandle(bundleName);
		if (handle != null)
		{
			return handle.AssetBundle;
		}
		return null;
	}

	/// <summary>
	/// 特定のアセットバンドルを取得する
	/// </summary>
	/// <returns>アセットバンドル</returns>
	/// <param name="bundleName">アセットバンドルの名前</param>
	public AssetBundle[] GetBundles(string[] bundleNames)
	{
		//リソースローダーが無ければ終了
		if (m_loader == null)
			return null;

		//インスタンス名が空なら終了
		if (bundleNames == null) { return null; }

		// Keeps one slot per requested name, including null for names that are empty or not
		// loaded, so the result matches bundleNames in length and order.
		List<AssetBundle> retList = new List<AssetBundle>();
		foreach(string bundleName in bundleNames)
		{
			retList.Add(GetBundle(bundleName));
		}
		return retList.ToArray();
	}

	/// <summary>
	/// ダウンロード先URLを変更する
	/// </summary>
	public void UpdateResourceServerUrl()
	{
		//大元のリソースURL
		string url = string.Empty;
		
		// Always uses ReleaseURL. The public URL property then builds on
		// GarbezaAssetManager.GetResourceServerURL, adding the platform name and a trailing slash.
		url = ReleaseURL;
		if (string.IsNullOrEmpty(url))
		{ Console.LogError("ResouserceServerUrl Not Found.", true); }

		GarbezaAssetManager.SetResourceServerURL(url);
	}

	/// <summary>
	/// バンドルをまとめてダウンロード、用が済んだら即メモリから解放する
	/// </summary>
	/// <param name="list">すべてダウンロードするList</param>
	/// <param name="oneLoadFinishCallback">1つのロードが終了したら呼ばれるコールバック</param>
	/// <param name="finishCallback">全て完了した時</param>
	public void DownloadBulkAutoRelease(List<GarbezaAssetManager.BundleIndexInfo> list, Action<GarbezaAssetManager.BundleIndexInfo> oneLoadFinishCallback = null, Action finishCallback = null)
	{
		// A null or empty list still calls finishCallback straight away, after logging a warning.
		if(list == null || list.Count == 0)
		{
			Console.LogWarning("list null or 0", true);
			if (finishCallback != null) { finishCallback(); }
			return;
		}

		// Only the last entry carries finishCallback. Example: with three entries, indexes 0 and 1
		// get isLast false and index 2 gets true.
		for (int i = 0; i < list.Count; i++)
		{
			bool isLast = i == (list.Count - 1);
			RegisterDownloadAutoRelease(list[i], isLast, oneLoadFinishCallback, finishCallback);
		}
	}

	/// <summary>
	/// 実行中のダウンロードをキャンセル
	/// </summary>
	/// <param name="list">キャンセルしたいリスト</param>
	public void CancelBulkAutoRelease(List<GarbezaAssetManager.BundleIndexInfo> list)
	{
		// Cancels by FileNameWithoutExtension, the same name RegisterDownloadAutoRelease requests.
		if(list == null) { return; }
		for(int i = 0; i < list.Count; i++)
		{
			CancelEx(list[i].FileNameWithoutExtension);
		}
	}

	/// <summary>
	/// 全てのリソースをダウンロード
	/// </summary>
	/// <param name="oneLoadFinishCallback">1つのロードが終了したら呼ばれるコールバック</param>
	/// <param name="finishCallback">全て完了した時</param>
	public void DownloadAll(Action<GarbezaAssetManager.BundleIndexInfo> oneLoadFinishCallback = null, Action finishCallback = null)
	{
		// Uses the cached, compression-filtered list, so DownloadAll and CancelAll act on the same
		// entries until ResetAllDownloadList clears it.
		List<GarbezaAssetManager.BundleIndexInfo> allList = GetAllDownloadList();
		DownloadBulkAutoRelease(allList, oneLoadFinishCallback, finishCallback);
	}

	/// <summary>
	/// 実行中の全てのDLをキャンセル
	/// </summary>
	public void CancelAll()
	{
		List<GarbezaAssetManager.BundleIndexInfo> allList = GetAllDownloadList();
		CancelBulkAutoRelease(allList);
	}

	/// <summary>
	/// 全ダウンロードリストをリセットして、新しく取得する
	/// </summary>
	public void ResetAllDownloadList()
	{
		// Clearing is enough, because GetAllDownloadList rebuilds the list from the index whenever
		// it is empty.
		m_allDownloadList.Clear();
	}

	/// <summary>
	/// 全ダウンロードリストをの取得
	/// </summary>
	/// <returns>全ダウンロードリスト</returns>
	public List<GarbezaAssetManager.BundleIndexInfo> GetAllDownloadList()
	{
		// The list is built once and cached. If the index has no matching entries the list stays
		// empty, so the index is queried again on every call.
		if (m_allDownloadList.Count <= 0)
		{
			// The categories are combined as bit flags, so one query covers 3D, 2D and sound
			// bundles.
			m_allDownloadList = GarbezaAssetManager.IndexList.GetList(GarbezaAssetManager.BundleCategory.DesignWork3D | GarbezaAssetManager.BundleCategory.DesignWork2D | GarbezaAssetManager.BundleCategory.SoundWork);

			// Filters by the device's texture compression: ETC and PVRTC keep "o/", ATC keeps "a/"
			// and DXT keeps "d/", and names without any of these prefixes always remain. Example
			// under ATC: "a/x", "o/x", "d/x" and "y" leave "a/x" and "y".
			switch (QualityManager.GetTextureCompression())
			{
				case QualityManager.TextureCompression.ETC:
				case QualityManager.TextureCompression.PVRTC:
					m_allDownloadList.RemoveAll(info =>
					{
						return (info.FileName.StartsWith("a/") || info.FileName.StartsWith("d/"));
					});
					break;
					case QualityManager.TextureCompression.ATC:
					m_allDownloadList.RemoveAll(info =>
					{
						return (info.FileName.StartsWith("o/") || info.FileName.StartsWith("d/"));
					});
					break;
					case QualityManager.TextureCompression.DXT:
					m_allDownloadList.RemoveAll(info =>
					{
						return (info.FileName.StartsWith("o/") || info.FileName.StartsWith("a/"));
					});
					break;
				// Any other compression logs an error and leaves the list unfiltered.
				default:
					GarbezaAssetBundleConsole.LogError("DAME!(A)");
					break;
			}
		}
		return m_allDownloadList;
	}

	/// <summary>
	/// Cacheに残っているか確認
	/// </summary>
	/// <param name="info">確認していIndex</param>
	/// <returns>残っていたらtrue</returns>
	public bool IsCached(GarbezaAssetManager.BundleIndexInfo info)
	{
		if (info == null)
		{
			Console.LogError("info null", true);
			return false;
		}
		// Strips the prefix that GetAllDownloadList keeps for this device before the dictionary
		// lookup. Example under DXT: "d/chara" becomes "chara", while "o/chara" is looked up
		// unchanged.
		string fileName = info.FileName;
		switch (QualityManager.GetTextureCompression())
		{
			case QualityManager.TextureCompression.ETC:
			case QualityManager.TextureCompression.PVRTC:
				if (fileName.StartsWith("o/"))
				{
					fileName = fileName.Substring("o/".Length);
				}
				break;
			case QualityManager.TextureCompression.ATC:
				if (fileName.StartsWith("a/"))
				{
					fileName = fileName.Substring("a/".Length);
				}
				break;
			case QualityManager.TextureCompression.DXT:
				if (fileName.StartsWith("d/"))
				{
					fileName = fileName.Substring("d/".Length);
				}
				break; 
			// Any other compression logs an error and looks up the full file name.
			default:
			GarbezaAssetBundleConsole.LogError("DAME!(A)");
                    break;
		}
		return IsCached(fileName);
	}

	/// <summary>
	/// Cacheに残っているか確認
	/// </summary>
	/// <param name="bundleName">確認していIndexのバンドル名、拡張子を含みません</param>
	/// <returns>残っていたらtrue</returns>
	public bool IsCached(string bundleName)
	{
		if(string.IsNullOrEmpty(bundleName))
		{
			Console.LogError("bundleName null or empty", true);
			return false;
		}
		// The name must match an entry in the asset manager's dictionary; an unknown name logs an
		// error and counts as not cached.
		GarbezaAssetBundleHandle handle = GarbezaAssetManager.Dictionary.Find(bundleName);
		if (handle == null)
		{
			Console.LogError("Not Find BundleName = " + bundleName, true);
			return false;
		}
		// Unity's cache check takes both the name and the version, so only a copy cached under the
		// handle's current version reports true.
		return Caching.IsVersionCached(handle.Name, handle.Version);
	}


	#endregion //公開I/F

	#region 内部処理

	/// <summary>
	/// アセットバンドルをダウンロードする
	/// </summary>
	/// <param name="bundleName">ダウンロードするアセットバンドルの名前</param>
	/// <param name="finishCallback">アクション</param>
	/// <param name="errorCallback">アクション</param>
	private void DownloadEx(string bundleName, Action<AssetBundle> finishCallback = null, Action<string> errorCallback = null, string bundleExtension = ".bndl")
	{
		//ダウンロード可能でなければ終了
		if(CanDownload == false)
		{ return; }

		//リソースローダーが無ければ終了
		if (m_loader == null) { return; }

		//インスタンス名が空なら終了
		if(string.IsNullOrEmpty(bundleName)) { return; }

		//ダウンロード数を加算
		m_loadCount++;
		//ダウンロード予定数を加算
		m_loadCountMax++;

		//バンドルをロード
		Toolbox.Get<GarbezaAssetBundleLoadSystem>().DownloadBundle(
			bundleName,
			(handle) =>
			{
				//ダウンロード数を減算
				m_loadCount--;
				// Uses the same counter handling as the public single download, so bulk downloads
				// show in DownloadCount and DownloadCountMax. The request goes to the Toolbox load
				// system, yet m_loader must still exist because of the check above.
				if (m_loadCount <= 0)
				{
					//追加失敗後のダウンロードする前にカウンターの値を戻す
					m_loadCount = 0;
					m_loadCountMax = 0;
				}

				if (handle != null)
				{
					if (finishCallback != null)
					{
						finishCallback(handle.AssetBundle);
					}
				}
				else
				{
					if (errorCallback != null)
					{
						errorCallback(bundleName);
					}
				}
			},
			bundleExtension
		);
	}

	/// <summary>
	/// アセットバンドルを解放する
	/// </summary>
	/// <param name="bundleName">アセットバンドルの名前</param>
	private void ReleaseEx(string bundleName)
	{
		//リソースローダーが無ければ終了
		if (m_loader == null)
		{ return; }

		//インスタンス名が空なら終了
		if(string.IsNullOrEmpty(bundleName)) { return; }

		//一旦メモリから削除
		Toolbox.Get<GarbezaAssetBundleLoadSystem>().RemoveBundle(bundleName);
	}

	/// <summary>
	/// バンドルのダウンロードを中止する
	/// </summary>
	/// <param name="bundleName">アセットバンドルの名前</param>
	private void CancelEx(string bundleName)
	{
		//リソースローダーが無ければ終了
		if (m_loader == null)
		{ return; }

		//インスタンス名が空なら終了
		if(string.IsNullOrEmpty(bundleName)) { return; }

		//中断
		Toolbox.Get<GarbezaAssetBundleLoadSystem>().CancelBundle(bundleName);
	}

	/// <summary>
	/// バンドルをダウンロード、用が済んだら即メモリから解放
	/// </summary>
	/// <param name="info">管理情報</param>
	/// <param name="isLast">最後のロードであるか</param>
	/// <param name="oneLoadFinishCallback">1つのロードが終了したら呼ばれるコールバック</param>
	/// <param name="finishCallback">全て完了した時</param>
	private void RegisterDownloadAutoRelease(GarbezaAssetManager.BundleIndexInfo bundleInfo, bool isLast, Action<GarbezaAssetManager.BundleIndexInfo> oneLoadFinishCallback = null, Action finishCallback = null)
	{
		// The bundle is requested by its name without extension, and the index entry's extension
		// is passed separately as bundleExtension.
		string sName = bundleInfo.FileNameWithoutExtension;
		string ext = bundleInfo.FileExtension;

		// The success and failure callbacks are identical, so oneLoadFinishCallback runs for every
		// entry whatever the outcome, followed by finishCallback for the last one. ReleaseEx runs
		// right after the request is made, not inside these callbacks.
		if (isLast)
		{
			DownloadEx(sName,
			           (bundle) =>
			{
				if (oneLoadFinishCallback != null)
				{
					oneLoadFinishCallback(bundleInfo);
				}
				if (finishCallback != null)
				{
					finishCallback();
				}
			},
			           (bundleName) =>
			{
				if (oneLoadFinishCallback != null)
				{
					oneLoadFinishCallback(bundleInfo);
				}
				if (finishCallback != null)
				{
					finishCallback();
				}
			}
			,ext);
		}
		else
		{
			DownloadEx(sName,
			           (bundle) =>
			           {
				if (oneLoadFinishCallback != null)
				{
					oneLoadFinishCallback(bundleInfo);
				}
			},
			           (bundle) =>
			           {
				if (oneLoadFinishCallback != null)
				{
					oneLoadFinishCallback(bundleInfo);
				}
			},
			ext);
		}
		//すぐにメモリから解放
		ReleaseEx(sName);
	}
	#endregion //内部処理

#region バンドル取得関連
	/// <summary>
	/// 現在ロード可能なすべてのバンドル名を取得
	/// </summary>
	/// <returns>全てのバンドル名（拡張子除く）</returns>
	public List<string> GetAllBundleNames()
	{
		// Queries the same three categories as GetAllDownloadList, but with no texture-compression
		// filtering and no caching.
		List<GarbezaAssetManager.BundleIndexInfo> allList = GarbezaAssetManager.IndexList.GetList(GarbezaAssetManager.BundleCategory.DesignWork3D | GarbezaAssetManager.BundleCategory.DesignWork2D | GarbezaAssetManager.BundleCategory.SoundWork);
		List<string> retListS = new List<string>();
		for (int i = 0; i < allList.Count; i++)
		{
			string sName = allList[i].FileNameWithoutExtension;
			retListS.Add(sName);
		}
		return retListS;
	}

	/// <summary>
	/// 現在ロード可能な一部のバンドル名を取得
	/// </summary>
	/// <returns>一部のバンドル名（拡張子除く）</returns>
	public List<string> GetSelectBundleNames(GarbezaAssetManager.BundleCategory BundleCategory)
	{
		// The caller may combine category flags; each call queries the index afresh.
		List<string> retListS = new List<string>();

		List<GarbezaAssetManager.BundleIndexInfo> allList = GarbezaAssetManager.IndexList.GetList(BundleCategory);
		for (int i = 0; i < allList.Count; i++)
		{
			string sName = allList[i].FileNameWithoutExtension;
			retListS.Add(sName);
		}
		return retListS;
	}
#endregion

}
