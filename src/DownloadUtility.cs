/*
 * Estimates how long a set of asset bundles will take to download and load, and formats times and
 * byte sizes as localized text. Both estimators skip bundles whose file name starts with one of
 * two prefixes picked from the device's texture compression. Each remaining bundle goes into one
 * private accumulator that adds per-bundle seconds for three line types. The coroutine form
 * spreads that loop over frames and passes the result to a callback, while the synchronous form
 * returns it directly.
 */
using UnityEngine;
using System;
using System.Collections;
using static GarbezaAssetManager;

/// <summary>
/// DL関連のUtilityクラス
/// </summary>
public static class DownloadUtility
{
	/// <summary>回線速度</summary>
	public class DownloadTimes
	{
		/// <summary>WiFi</summary>
		public double m_WiFi;

		/// <summary>LTE</summary>
		public double m_LTE;

		/// <summary>3G</summary>
		public double m_3G;
	}

	/// <summary>キロバイト</summary>
	public const ulong KB = 1024uL;

	/// <summary>メガバイト</summary>
	public const ulong MB = KB * 1024uL;

	/// <summary>ギガバイト</summary>
	public const ulong GB = MB * 1024uL;

	/// <summary>WiFiでの回線速度(平均的な速度、単位[8.0Mbps])</summary>
	public const double LineSpeedWifi = 83886080.0;

	/// <summary>LTEでの回線速度(平均的な速度、単位[2.0Mbps])</summary>
	public const double LineSpeedLTE = 20971520.0;

	/// <summary>3GでのMbps(平均的な速度、単位[0.9 ~ 28Mbps] => [3.5Mbps])</summary>
	public const double LineSpeed3G = 3584000.0;

	/// <summary>再生時間(1分)</summary>
	private const double Minute = 60d;

	/// <summary>再生時間(1時間)</summary>
	private const double Hour = 3600d;

	/// <summary>読込み処理が掛かるキャッシュ時間(ms)</summary>
	private const float CacheTime = 1.2f;

	/// <summary>イベント受付までに必要な時間(ms)</summary>
	private const float LoadFrame = 1.2f;

	/// <summary>
	/// Synchronous estimate over the whole list in one call, where a bundle matching an ignored
	/// prefix adds nothing. With isCachedCheck false, every bundle is charged as a fresh download.
	/// </summary>
	public static DownloadTimes CalcDownloadSecond(BundleIndexInfo[] list, bool isCachedCheck = true)
	{
		DownloadTimes downloadSeconds = new DownloadTimes();

		// ダウンロードしない雛形を取得
		var ignoreBranchs = IgnoreBranchs();

		AssetBundleManager ab = Toolbox.Get<AssetBundleManager>();
		for (int i = 0; i < list.Length; ++i)
		{
			// ダウンロードしない雛形か調べる
			var isIgnore = false;
			for (var branchIndex = 0; branchIndex < ignoreBranchs.Length; ++branchIndex)
			{
				if (list[i].FileName.StartsWith(ignoreBranchs[branchIndex]))
				{
					isIgnore = true;
					break;
				}
			}

			// ダウンロードしない雛形の場合
			if (isIgnore)
			{
				continue;
			}

			ClacDownloadSecond(list[i], ref downloadSeconds, ab, isCachedCheck);
		}

		return downloadSeconds;
	}

	/// <summary>
	/// Coroutine form of the same estimate. It yields null whenever more real time than one frame's
	/// worth has passed since the last yield, and calls finishCallback once at the end. A null
	/// callback ends the coroutine before any work is done.
	/// </summary>
	public static IEnumerator ClacDownloadSecond(BundleIndexInfo[] list, Action<DownloadTimes> finishCallback, bool isCachedCheck = true)
	{
		if (finishCallback == null)
		{
			yield break;
		}
		DownloadTimes downloadSeconds = new DownloadTimes();

		AssetBundleManager ab = Toolbox.Get<AssetBundleManager>();

		// 現在のフレームレートにおける動作時間を計算
		float oneFrameSecond = Utility.FrameToTime(1f, 30f);

		float startTime = Time.realtimeSinceStartup;

		// ダウンロードしない雛形を取得
		var ignoreBranchs = IgnoreBranchs();

		for (int i = 0; i < list.Length; ++i)
		{
			// ダウンロードしない雛形か調べる
			var isIgnore = false;
			for (var branchIndex = 0; branchIndex < ignoreBranchs.Length; ++branchIndex)
			{
				if (list[i].FileName.StartsWith(ignoreBranchs[branchIndex]))
				{
					isIgnore = true;
					break;
				}
			}

			// ダウンロードしない雛形の場合
			if (isIgnore)
			{
				continue;
			}

			ClacDownloadSecond(list[i], ref downloadSeconds, ab, isCachedCheck);

			if ((Time.realtimeSinceStartup - startTime) > oneFrameSecond)
			{
				startTime = Time.realtimeSinceStartup;
				// 他の処理にCPUの制御を移しフレームの処理を折り返す
				yield return null;
			}
		}

		finishCallback(downloadSeconds);
	}

	/// <summary>
	/// Adds one bundle's cost to all three totals. A bundle that must be fetched (not cached, or
	/// any bundle when isCachedCheck is false) gets its size in bits divided by a per-line divisor
	/// and doubled, plus 1.2 per MiB and a load term. A cached one gets only the frame-based terms.
	/// Example: Size 1048576 gives 8388608 bits, which adds 0.4 for WiFi, 1.6 for LTE and about
	/// 9.36 for 3G, then 1.2 plus the frame terms on each.
	/// </summary>
	private static void ClacDownloadSecond(BundleIndexInfo bundleInfo, ref DownloadTimes downloadTimes, AssetBundleManager ab, bool isCachedCheck)
	{
		double time = Utility.FrameToTime(1f, 30f);
		bool isCachedFile = isCachedCheck ? !ab.IsCached(bundleInfo) : true;
		if (isCachedFile)
		{
			double currentFileSize = (bundleInfo.Size * 8d);            // 格納されているサイズ

			downloadTimes.m_WiFi += (currentFileSize / 41943040) * 2;   // 8Mbps
			downloadTimes.m_LTE += (currentFileSize / 10485760) * 2;    // 2Mbps
			downloadTimes.m_3G += (currentFileSize / 1792000) * 2;      // 3.5Mbps(0.09 ~ 28)
			time += (bundleInfo.Size / (double)(1024 * 1024)) * CacheTime;
			time += Utility.FrameToTime(LoadFrame, 30f);
		}
		else // Cachedの場合のロード時間
		{
			time += Utility.FrameToTime(LoadFrame, 30f);
		}

		// WiFiでのダウンロード時間
		downloadTimes.m_WiFi += time;

		// LTEでのダウンロード時間
		downloadTimes.m_LTE += time;

		// 3Gでのダウンロード時間
		downloadTimes.m_3G += time;
	}

	/// <summary>
	/// Builds the two file-name prefixes to skip for the current texture compression, with ETC and
	/// PVRTC sharing the same pair. For an unlisted format it logs an error and leaves both entries
	/// null.
	/// </summary>
	private static string[] IgnoreBranchs()
	{
		var ignoreBracnhs = new string[2];
		switch (QualityManager.GetTextureCompression())
		{
			case QualityManager.TextureCompression.ETC:
				ignoreBracnhs[0] = "d";
				ignoreBracnhs[1] = "a";
			break;
			case QualityManager.TextureCompression.ATC:
				ignoreBracnhs[0] = "d";
				ignoreBracnhs[1] = "o";
			break;
			case QualityManager.TextureCompression.DXT:
				ignoreBracnhs[0] = "o";
				ignoreBracnhs[1] = "a";
			break;
			case QualityManager.TextureCompression.PVRTC:
				ignoreBracnhs[0] = "d";
				ignoreBracnhs[1] = "a";
			break;
			default:
				GarbezaAssetBundleConsole.LogError("DAME!(A)");
			break;
		}
		return ignoreBracnhs;
	}

	/// <summary>
	/// 秒を時間に変換
	/// </summary>
	public static string ConvertDownloadTimeText(double time)
	{
		// Negative input is clamped so the seconds wording shows zero.
		if (time < 0)
		{
			time = 0;
		}

		// Thresholds truncate toward zero: 3600 to 7199 seconds read as one hour and 61 to 119 as
		// one minute. Exactly 60 still takes the seconds wording because the minute test is
		// strict.
		if (time >= Hour)
		{
			// 数時間
			return string.Format(Toolbox.Get<GarbezaSystemText>().GetText("txt_download_0001"), (ulong)(time / Hour));
		}
		else if (time > Minute)
		{
			// 数分
			return string.Format(Toolbox.Get<GarbezaSystemText>().GetText("txt_download_0002"), (ulong)(time / Minute));
		}
		// 数秒
		return string.Format(Toolbox.Get<GarbezaSystemText>().GetText("txt_download_0003"), (ulong)time);
	}

	/// <summary>
	/// サイズをGBに変換
	/// </summary>
	public static string ConvertMemorySizeToGBText(ulong size)
	{
		return string.Format(Toolbox.Get<GarbezaSystemText>().GetText("txt_download_0004"), size / (1024f * 1024f * 1024.0));
	}

	/// <summary>
	/// サイズをMBに変換
	/// </summary>
	public static string ConvertMemorySizeToMBText(ulong size)
	{
		return string.Format(Toolbox.Get<GarbezaSystemText>().GetText("txt_download_0014"), size / (1024d * 1024d));
	}

	/// <summary>
	/// サイズがGB未満ならMB、以上ならGBで表示
	/// </summary>
	public static string ConvertMemorySizeToText(ulong size)
	{
		// Sizes below 1073741824 bytes use the MB text; that value itself and anything above use
		// GB.
		return (size < GB) ? ConvertMemorySizeToMBText(size) : ConvertMemorySizeToGBText(size);
	}
}
