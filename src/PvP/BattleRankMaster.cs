/*
 * Holds the battle rank master as a static dictionary keyed by rank id, built from a JSON document
 * that JsonDbFiler stores locally. InitializeList and UpdateList choose whether the server or the
 * stored document is persisted, then rebuild the cache through CreateAllList. The getters, except
 * GetBpTargetRank, build the cache from the stored file when it is null. CacheClear drops the
 * cache and sets Version to 0, so IsVersion then reads the version from the stored file again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PvP {
	/// <summary>
	/// BattleRankMaster
	/// </summary>
	public class BattleRankMaster {
		// Hash形式でデータを保管
		static Dictionary<int, BattleRankData> CacheData = null;
		/// <summary>
		/// Set only by CreateAllList from the document's "version" field, and reset to 0 by
		/// CacheClear.
		/// </summary>
		static long Version { get; set; }

		/// <summary>
		/// BattleRank Masterのバージョン情報を取得
		/// </summary>
		/// <returns>Version</returns>
		public static long IsVersion() {
			long ver = 0;
			if (IsCacheActive()) {
				// キャッシュ中であれば、メモリ上のデータからバージョン情報を取得
				ver = Version;
			}
			else {
				// データ保存されているかどうかファイルチェックして、ファイルが有ればそちらから取得
				//.Json読み込み
				Dictionary<string, object> dict = JsonDbFiler.Load(JsonDBID.BattleRankMasterData);
				if (dict != null) {
					// The stored value is unboxed straight to long, so the loaded dictionary must
					// hold the version boxed as a long or this cast throws.
					ver = (long)dict["version"];
				}
			}
			return ver;
		}
		/// <summary>
		/// ランクデータがキャッシュ状態かを返す
		/// キャッシュメモリが存在してこのコードまで処理が流れていたらキャッシュ済みなので
		/// キャッシュデータがあるかないか確認するだけで判定してOK
		/// </summary>
		/// <returns>The cache active.</returns>
		public static bool IsCacheActive() {
			return !(CacheData == null);
		}
		/// <summary>
		/// キャッシュ情報を都度クリアする
		/// </summary>
		public static void CacheClear() {
			if (CacheData != null) {
				CacheData.Clear();
				CacheData = null;
				Version = 0;
			}
		}

		/// <summary>
		/// ランクマスター情報の初期確認格納処理
		/// </summary>
		public static void InitializeList(long masterVersion, Dictionary<string, object> serverDict) {
			Dictionary<string, object> dict = JsonDbFiler.Load(JsonDBID.BattleRankMasterData);
			if (dict == null) {

				JsonDbFiler.Save(serverDict, JsonDBID.BattleRankMasterData);
				// 取得したデータでファイル作成
				CreateAllList(serverDict);
				Console.LogWarning("BattleRankMasterData.InitializeList: NewSave = " + masterVersion);
			}
			else {
				// The server copy replaces the stored file only when it is strictly newer.
				// Example: stored 5 and server 5 keep the local file; server 6 overwrites it.
				if (masterVersion > (long)dict["version"]) {
					// ローカルデータを取得したデータで上書く
					JsonDbFiler.Save(serverDict, JsonDBID.BattleRankMasterData);
					CreateAllList(serverDict);
				}
				else {
					CreateAllList(dict);
				}
			}
		}
		public static void UpdateList(Dictionary<string, object> serverDict) {
			// ローカルデータを取得したデータで上書く
			JsonDbFiler.Save(serverDict, JsonDBID.BattleRankMasterData);

			// 取得したデータメモリリストを更新
			CreateAllList(serverDict);
		}

		/// <summary>
		/// ランクデータを全て読み込み
		/// </summary>
		static Dictionary<int, BattleRankData> CreateAllList(Dictionary<string, object> loadDict = null) {
			// The cache is replaced before anything is read, so a missing document or a missing
			// version still leaves an empty dictionary, and IsCacheActive then reports true.
			CacheData = new Dictionary<int, BattleRankData>();
			Dictionary<string, object> dict = loadDict;
			if (dict == null) {
				// .Json読み込み
				dict = JsonDbFiler.Load(JsonDBID.BattleRankMasterData);
			}
			if (dict != null) {
				// Json用データ整形
				JsonNode json = JsonNode.Parse(MiniJSON.Json.Serialize(dict));
				// Without a "version" field the list is skipped and null is returned, although the
				// cache is already set to the empty dictionary.
				if (json["version"].Get<object>() != null) {
					Version = json["version"].Get<long>();
					Console.Log("BattleRankMaster ver." + Version);

					for (int cnt = 0; cnt < json["list"].Count; cnt++) {
						BattleRankData data = new BattleRankData();
						data.SetMasterDataFormat(json["list"][cnt]);
						// A repeated RankId overwrites the earlier entry, so the last one in the
						// list wins.
						CacheData[data.RankId] = data;
					}

					return CacheData;
				}
			}

			return null;
		}

		#region Get

		/// <summary>
		/// ランク全リスト
		/// </summary>
		/// <returns>全リスト</returns>
		public static Dictionary<int, BattleRankData> GetAllRankData() {
			if (CacheData != null) {
				// キャッシュ情報がクリアされていなければ既にデータが格納されているので
				// それをそのまま返してあげてOK
				return CacheData;
			}
			return CreateAllList();
		}

		/// <summary>
		/// ランクデータ情報を返す
		/// </summary>
		/// <param name="rankId">ランク番号</param>
		public static BattleRankData GetRankData(int rankId) {
			if (CacheData == null) {
				CreateAllList();
			}
			// An empty cache gives null before the dictionary indexer is reached.
			if (CacheData.Count < 1) {
				return null;
			}

			// The cached entry is passed to a new BattleRankData; an id that is not cached makes
			// the Dictionary indexer throw KeyNotFoundException.
			return new BattleRankData(CacheData[rankId]);
		}

		/// <summary>
		/// 指定ランクでの目標BP数を取得
		/// </summary>
		/// <returns>目標BP</returns>
		/// <param name="rankId">ランク番号</param>
		public static int GetRankTargetBp(int rankId) {
			// Ids of 0 or below return 0 without touching or building the cache.
			if (rankId <= 0) {
				return 0;
			}
			if (CacheData == null) {
				CreateAllList();
			}
			// Accepts only rank ids of 1 or more that exist in the cache; any other id
			// returns 0.
			if (!CacheData.ContainsKey(rankId) || rankId < 1) {
				return 0;
			}

			return CacheData[rankId].TargetBp;
		}

		/// <summary>
		/// 指定BP値での該当ランク情報
		/// </summary>
		/// <returns>該当rank</returns>
		/// <param name="bp">指定BP</param>
		public static BattleRankData GetBpTargetRank(int bp) {
			// Consecutive entries are treated as bands from one TargetBp up to the next, in the
			// dictionary's enumeration order. Example: targets 0, 100 and 300 with bp 150 return
			// the 100 rank when the third entry is checked.
			BattleRankData tmpMinData = null;
			foreach (BattleRankData item in CacheData.Values) {
				if (tmpMinData == null) {
					tmpMinData = item;
					continue;
				}
				
				if (bp >= tmpMinData.TargetBp
					&& bp < item.TargetBp) {
					return tmpMinData;
				}

				tmpMinData = item;
			}

			// A bp at or above the last entry's target returns that last rank; in the example, bp
			// 500 gives the 300 rank. A bp below the first target, or an empty cache, falls
			// through to the error log and null.
			if (tmpMinData != null && bp >= tmpMinData.TargetBp) {
				return tmpMinData;
			}
	
			Console.LogError("BattleRankMaster GetBpTargetRank BP Num Error = " + bp);
			return null;
		}
		#endregion
	}
}
