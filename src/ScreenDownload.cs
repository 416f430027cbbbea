/*
 * Runs a bulk asset-bundle download screen. On start it splits BundleList into bundles needing a
 * server fetch and bundles already cached, queues the server ones first, and hands that order to
 * the asset bundle manager while a shared progress UI shows counts. Per-bundle callbacks advance
 * counters and progress, and the all-done callback hides the UI and pops the screen. m_isCancel,
 * set by the UI cancel button or by a null BundleList, decides how stopping proceeds and whether
 * CancelCallback or FinishCallback runs at termination.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static GarbezaAssetManager;
using System.Linq;

/// <summary>
/// ダウンロードスクリーン
/// </summary>
public class ScreenDownload : GarbezaScreenBase
{
	#region プロパティ

	public BundleIndexInfo[] BundleList { get; set; }

	/// <summary>
	/// 終了した時に呼ばれる関数
	/// </summary>
	public Action FinishCallback { get; set; }

	public Action CancelCallback { get; set; }

	public bool IsCancelEnable { get; set; }

	#endregion

	#region メンバ変数

	/// <summary>
	/// Totals over every entry of BundleList are set once in OnStart. The current counters below
	/// grow as the manager reports each finished bundle.
	/// </summary>
	private ulong m_allBundleSize;

	private ulong m_totalBundleCount;

	private ulong m_currentTotalBundleSize;

	private ulong m_currentTotalBundleCount;

	/// <summary>
	/// Number of bundles not cached at start. Because server bundles head m_downloadList,
	/// completions below this count are still server fetches.
	/// </summary>
	private ulong m_totalDownloadCountFromServer;
	
	DateTime m_startTime = DateTime.Now;

	/// <summary>
	/// Whole seconds since m_startTime, rounded to nearest by Convert.ToInt32 and used only for the
	/// finish log.
	/// </summary>
	int ElapsedSec { get { return Convert.ToInt32((DateTime.Now - m_startTime).TotalSeconds); } }
	
	/// <summary>
	/// ダウンロード順リスト 
	/// </summary>
	List<BundleIndexInfo> m_downloadList = new List<BundleIndexInfo>();

	#endregion

	#region 参照変数

	private CommonDownloadUI m_downloadUI = null;

	/// <summary>
	/// Looks up the shared UI once on first access and reuses it afterwards; the other reference
	/// properties follow the same pattern.
	/// </summary>
	private CommonDownloadUI DownloadUI
	{
		get
		{
			if (m_downloadUI == null)
			{
				m_downloadUI = Toolbox.Get<LoadIndicatorManager>().DownloadUI;
			}
			return m_downloadUI;
		}
	}

	private AssetBundleManager m_assetBundleMgr = null;

	private AssetBundleManager AssetBundleMgr
	{
		get
		{
			if (m_assetBundleMgr == null)
			{
				m_assetBundleMgr = Toolbox.Get<AssetBundleManager>();
			}
			return m_assetBundleMgr;
		}
	}

	private MessageBoxManager m_messageBox = null;

	private MessageBoxManager MessageBox
	{
		get
		{
			if (m_messageBox == null)
			{
				m_messageBox = Toolbox.Get<MessageBoxManager>();
			}
			return m_messageBox;
		}
	}

	private GarbezaSystemText m_systemText = null;

	private GarbezaSystemText SystemText
	{
		get
		{
			if (m_systemText == null)
			{
				m_systemText = Toolbox.Get<GarbezaSystemText>();
			}
			return m_systemText;
		}
	}

	private bool m_isCancel = false;
	private bool m_isTerminated = false;
	private bool m_isPopScreen = false;

	#endregion

	protected override void OnCreate()
	{
	}

	protected override bool OnInitialize()
	{
		ScreenMaskFade.FadeResume();

		return true;
	}

	protected override bool OnStart()
	{
		if (ScreenMaskFade.IsFading())
		{
			return false;
		}

		// バンドルリスト取得し、サーバーからDLする容量をカウント
		if (BundleList != null)
		{
			// サーバーからダウンロードするファイルをリストアップ
			var downloadFromServer = new List<BundleIndexInfo>();

			// キャッシュから取得するファイルをリストアップ
			var downloadFromCache = new List<BundleIndexInfo>();

			for (int i = 0; i < BundleList.Length; i++)
			{
				m_allBundleSize += BundleList[i].Size;
				m_totalBundleCount++;

				if (AssetBundleMgr.IsCached(BundleList[i]))
				{
					// キャッシュされているのでキャッシュリストに追加
					downloadFromCache.Add(BundleList[i]);
				}
				else
				{
					// サーバーからダウンロードするリストに追加
					downloadFromServer.Add(BundleList[i]);
					m_totalDownloadCountFromServer++;
				}
			}

			// サーバーからダウンロードするリストの後方に キャッシュからロードするリスト付ける
			m_downloadList.AddRange(downloadFromServer);
			m_downloadList.AddRange(downloadFromCache);
			
			Console.LogWarningFormat("AllBundleSize = {0}Byte NumOfBundle = {1}",
				m_allBundleSize,
				m_totalBundleCount
			);
			
			Console.LogWarningFormat("サーバーからダウンロードするファイル数 = {0} キャッシュからダウンロードするファイル数 = {1}",
				downloadFromServer.Count,
				downloadFromCache.Count
			);
		}
		else
		{
			// With no list there is nothing to download, so the screen marks itself cancelled and
			// asks OnUpdate to pop it.
			m_isCancel = true;
			m_isPopScreen = true;
			return true;
		}

		m_startTime = DateTime.Now;

		// Cancelling flags state for OnStop and OnTerminate, and asks the manager to cancel the
		// same list it was given.
		DownloadUI.CancelCallback = () =>
		{
			m_isCancel = true;
			Console.LogWarning("Cancel All Bundle Downdload");
			AssetBundleMgr.CancelBulkAutoRelease(m_downloadList);
		};
		
		DownloadUI.Show(IsCancelEnable, () =>
		{
			AssetBundleMgr.DownloadBulkAutoRelease(
				m_downloadList, 
				(bundleInfo) => // 1個 Finish
				{
					// Counts still advance after a cancel; only the progress display stops
					// updating.
					m_currentTotalBundleSize += bundleInfo.Size;
					m_currentTotalBundleCount++;
					if (!m_isCancel)
					{
						UpdateDownloadText();
					}
				},
				() => // All Finish
				{
					DownloadUI.Hide(() =>
					{
						ScreenManager.PopScreen();
					});
					
					Console.LogWarningFormat("ダウンロードにかかった時間は{0}秒", ElapsedSec);
				}
			);
			
			UpdateDownloadText();
		});

		return true;
	}

	protected override void OnUpdate()
	{
		// The flag is not cleared here, so PopScreen is requested on every update while it is set.
		if (m_isPopScreen)
		{
			ScreenManager.PopScreen();
		}
	}

	protected override bool OnStop()
	{

		// A cancelled run fades out straight away. A finished run first shows a one-button
		// completion message and fades after it is closed. Either path sets m_isTerminated only
		// when the fade completes.
		if (m_isCancel)
		{
			Console.LogWarning("Finish Cancel All Bundle Downdload");
			ScreenMaskFade.DefaultRun(FadeType.Normal, () =>
			{
				m_isTerminated = true;
			});
		}
		else
		{
			var msgData = new MessageBoxManager.MsgData();
			msgData.TitleText = SystemText.GetText("txt_download_0005");
			msgData.Text = SystemText.GetText("txt_download_0006");
			msgData.BtnActs = new MessageBoxManager.BtnActData[1];
			msgData.BtnActs[0] = new MessageBoxManager.BtnActData();
			msgData.BtnActs[0].BtnName = SystemText.GetText("txt_sys_0001");

			MessageBox.SetActive(msgData, true, () =>
			{
				ScreenMaskFade.DefaultRun(FadeType.Normal, () =>
				{
					m_isTerminated = true;
				});
			});
		}

		return true;
	}

	protected override bool OnTerminate()
	{
		// Holds termination until the manager is no longer downloading and the fade started in
		// OnStop has completed, then runs exactly one of the two callbacks.
		if (AssetBundleMgr.IsDownloading)
		{
			return false;
		}
		else if (!m_isTerminated)
		{
			return false;
		}

		if (m_isCancel)
		{
			if (CancelCallback != null)
			{
				CancelCallback();
			}
		}
		else
		{
			if (FinishCallback != null)
			{
				FinishCallback();
			}
		}

		return true;
	}

	/// <summary>
	/// プログレスバーのアップデートと表示設定
	/// </summary>
	private void UpdateDownloadText()
	{
		// サーバーからのダウンロード中、または全ファイルのロードが終わっていれば先頭の進捗表示にする
		bool isHeadProgress = false;
		// Example with 10 bundles, 4 from the server: counts 0 to 3 and 10 use the head progress
		// style, while counts 4 to 9 do not.
		if (m_currentTotalBundleCount < m_totalDownloadCountFromServer ||
			m_currentTotalBundleCount == m_totalBundleCount
		)
		{
			isHeadProgress = true;
		}
		
		DownloadUI.SetProgressPercent(m_currentTotalBundleCount, m_totalBundleCount
			, isHeadProgress
		);
	}
}
