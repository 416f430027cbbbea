/*
 * Holds the stage lists for ages 1 to 4, the flags from the stage document (time travel, last-age
 * unveil, age cost multiplier, difficulty tips) and the last selected stage for each age.
 * CreateAllList fills all of these from JSON, and CacheSave writes them back in the same key
 * layout. Unlocking, unveiling and selecting a stage therefore save the file straight away.
 * UnlockStageWithSave also opens the stage's first quest through QuestListMaster. CacheClear also
 * deletes the stored file and resets the selections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// StageMaster
/// </summary>
public static class StageMaster
{
	// 選択したステージ
	private static Dictionary<AgeType, int> LastSelectedStageId;
	// Hash形式でデータを保管
	private static Dictionary<AgeType, List<StageShowData>> CacheData = null;

	// ステージ状態
	public enum State {
		/// <summary>
		/// The numeric values match the "unlocked" integer stored for each stage: Lock 0, Unlock 1,
		/// Unveil 2.
		/// </summary>
		Lock,
		Unlock,
		Unveil,
	}

	static long Version { get; set; }

	public static int EnabledTimeTravel { get; set; }
	public static int EnabledLastAge { get; set; }
	/// <summary>
	/// QuestListMaster multiplies stamina costs by this value for quests outside the selected age.
	/// </summary>
	public static int AgeDiffCost { get; set; }

	public static bool IsShowDifficultyTips { get; set; }
	/// <summary>
	/// クエスト画面開いた時に表示されるキャンペーンのバナー表示
	/// </summary>
	public static QuestCampaignData CpData { get; set; }

	/// <summary>
	/// Stage Masterのバージョン情報を取得
	/// </summary>
	/// <returns>Version</returns>
	public static long IsVersion ()
	{
		long ver = 0;
		if (IsCacheActive ()) {
			// キャッシュ中であれば、メモリ上のデータからバージョン情報を取得
			ver = Version;
		} else {
			// データ保存されているかどうかファイルチェックして、ファイルが有ればそちらから取得
			//.Json読み込み
			Dictionary<string, object> dict = JsonDbFiler.Load (JsonDBID.StageData);
			if (dict != null) {
				ver = (long)dict ["version"];
			}
		}
		return ver;
	}

	/// <summary>
	/// ステージデータがキャッシュ状態かを返す
	/// キャッシュメモリが存在してこのコードまで処理が流れていたらキャッシュ済みなので
	/// キャッシュデータがあるかないか確認するだけで判定してOK
	/// </summary>
	/// <returns>The cache active.</returns>
	public static bool IsCacheActive ()
	{
		return !(CacheData == null);
	}

	/// <summary>
	/// キャッシュ情報を都度クリアする
	/// </summary>
	public static void CacheClear ()
	{
		if (CacheData != null) {
			IsShowDifficultyTips = false;
			// ResetLastSelectedStageId saves through SetSelectedStageId while CacheData is still
			// set, so the file is written and then deleted a few lines below.
			ResetLastSelectedStageId ();
			CacheData.Clear ();
			CacheData = null;
			JsonDbFiler.Delete (JsonDBID.StageData);
			Version = 0;
		}
	}

	/// <summary>
	/// StageMasterの初期確認格納処理
	/// </summary>
	public static void InitializeList(long masterVersion, Dictionary<string, object> serverDict)
	{
		Dictionary<string, object> dict = JsonDbFiler.Load(JsonDBID.StageData);
		if(dict == null) {
			JsonDbFiler.Save(serverDict, JsonDBID.StageData);
			CreateAllList(null);
			Console.LogWarning("StageMaster.InitializeList: NewSave = " + masterVersion);
		}
		else {
			// The stored data is loaded first. If the server version is newer, or StageAfterOrder
			// is 0, the server copy is saved and the cache is rebuilt from the file just written.
			CreateAllList(dict);
			// 先にStageMasterを更新してクエスト状態を同期させ始めた方がいいかもしれない
			if(masterVersion > (long)dict["version"] || StaticGameVarbs.StageAfterOrder == 0) {
				JsonDbFiler.Save(serverDict, JsonDBID.StageData);
				CreateAllList(null);
			}
		}
	}

	// 全ての時代のステージリストを作成
	public static Dictionary<AgeType, List<StageShowData>> CreateAllList (Dictionary<string, object> baseDict = null)
	{
		CacheData = new Dictionary<AgeType, List<StageShowData>> ();

		Dictionary<string, object> dict = baseDict;
		if (dict == null) {
			//.Json読み込み
			dict = JsonDbFiler.Load (JsonDBID.StageData);
		}

		// Json用データ整形
		JsonNode json = JsonNode.Parse (MiniJSON.Json.Serialize (dict));

		Version = json ["version"].Get<long> ();
		Console.Log ("StageMaster ver." + Version);

		// タイムトラベルのフラグ情報
		EnabledTimeTravel = (int)json ["fTimeTravel"].Get<long> ();
		EnabledLastAge = (int)json ["fLastAgeUnveil"].Get<long> ();
		AgeDiffCost = (int)json ["ageDiffCost"].Get<long> ();
		// "isShowDiffTips" is optional; when it is absent, the current value is kept.
		if (json ["isShowDiffTips"].Get<object> () != null) {
			IsShowDifficultyTips = (json ["isShowDiffTips"].Get<long> () == 0 ? false : true);
		}

		// 最後に選択したステージIDを格納するDictionary
		if (LastSelectedStageId == null) {
			LastSelectedStageId = new Dictionary<AgeType, int> ();
		}

		// 時代ごとにループ
		for (int i = 1; i < 5; i++) {
			AgeType age = (AgeType)i;
			CacheData [age] = new List<StageShowData> ();

			// まず選択していたステージの記録があったら記録を取得
			if (json ["lastSelected"].Get<object> () != null) {
				// 現時代
				if (json ["lastSelected"].Count > 0) {
					if (json ["lastSelected"] [i.ToString ()].Get<object> () != null) {
						LastSelectedStageId [age] = (int)json ["lastSelected"] [i.ToString ()].Get<long> ();
					}
				}
			}

			// 中身を取得
			JsonNode data = json [i.ToString ()];

			for (int cnt = 0; cnt < data.Count; cnt++) {

				StageShowData stage = new StageShowData ();
				stage.Age = (AgeType)i;
				stage.Id = (int)data [cnt] ["stageId"].Get<long> ();
				stage.Name = data [cnt] ["name"].Get<string> ();
				stage.Detail = data [cnt] ["detail"].Get<string> ();
				// The "unlocked" integer is cast straight to the State enum.
				stage.State = (StageMaster.State)(int)data [cnt] ["unlocked"].Get<long> ();

				// 指定のage内(時代別)のステージリストに格納する
				CacheData [age].Add (stage);
			}
		}

		return CacheData;
	}

	/// <summary>
	/// Stage全リスト
	/// </summary>
	/// <returns>全リスト</returns>
	public static Dictionary<AgeType, List<StageShowData>> AllStageData ()
	{
		if (CacheData == null) {
			return CreateAllList (null);
		}
		return CacheData;
	}

	/// <summary>
	/// 現在のステージリストを返す
	/// </summary>
	/// <returns>StageList</returns>
	/// <param name="age">時代</param>
	public static List<StageShowData> GetStageList (AgeType age)
	{
		if (CacheData == null) {
			CreateAllList (null);
		}
		return CacheData [age];
	}

	/// <summary>
	/// 指定時代でID指定で見つけたステージのインデックスを返す
	/// </summary>
	/// <returns>StageIndex</returns>
	/// <param name="age">時代</param>
	/// <param name="stageId">見つけたいステージのID</param>
	public static int GetStageIndex (AgeType age, int stageId)
	{
		// Ex.5で追加されたDefaultのまだステージが出来ていない最新時代のStageCode:0の最初のクエスト
		// 呼ばれて来た以上既に何かしらはサーバ側で下ってきていたか1-1クエストが解放された状態のため、そのまま0を返す
		if (stageId == 0) {
			// Stage id 0 maps to index 0 without building or checking the cache.
			return 0;
		}

		if (CacheData == null) {
			CreateAllList (null);
		}

		int curIndex = 0;
		// An id that is not found also returns 0, the same result as a match at the first
		// position.
		for (int i = 0; i < CacheData [age].Count; i++) {
			// 取得したステージと合致していたか
			if (stageId == CacheData [age] [i].Id) {
				curIndex = i;
				break;
			}
		}
		return curIndex;
	}

	/// <summary>
	/// 選択できるかを確認 一つでもロック以外のステージがあれば選択可能
	/// </summary>
	/// <param name="age">確認の時代.</param>
	public static bool IsSelectStagePermitAge (AgeType age)
	{
		if (CacheData == null) {
			CreateAllList (null);
		}

		for (int i = 0; i < CacheData [age].Count; i++) {
			if (CacheData [age] [i].State != State.Lock) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// LastSelectedStageIdの値を変更
	/// </summary>
	/// <param name="age">対象時代</param>
	/// <param name="stageId">ステージID</param>
	public static void SetSelectedStageId (AgeType age, int stageId)
	{
		// An empty dictionary is replaced as well; either way it then holds only this age.
		if (LastSelectedStageId == null || LastSelectedStageId.Count == 0) {
			LastSelectedStageId = new Dictionary<AgeType, int> ();
		}
		LastSelectedStageId [age] = stageId;
		// CacheSave writes nothing while CacheData is null, so the selection then stays in memory
		// only.
		CacheSave ();
	}

	/// <summary>
	/// LastSelectedStageIdからステージIDを取得
	/// </summary>
	/// <returns>ステージID</returns>
	/// <param name="age">対象時代</param>
	public static int GetLastSelectedStageId (AgeType age)
	{
		if (LastSelectedStageId == null || LastSelectedStageId.Count == 0 || !LastSelectedStageId.ContainsKey (age)) {
			return 0;
		}
		return LastSelectedStageId [age];
	}

	/// <summary>
	/// 最後に選択したステージをすべてリセットする
	/// </summary>
	public static void ResetLastSelectedStageId ()
	{
		for (int i = 1; i < 5; i++) {
			SetSelectedStageId ((AgeType)i, 0);
		}
	}

	/// <summary>
	/// 選択ステージをUnlockStateに変更 キャッシュ情報も置き換え
	/// </summary>
	/// <param name="age">時代.</param>
	/// <param name="stageIndex">ステージのインデックス.</param>
	public static void UnlockStageWithSave (AgeType age, int stageIndex)
	{
		if (CacheData == null) {
			CreateAllList (null);
		}

		// The index usually comes from GetStageIndex, which maps unknown ids to 0.
		CacheData [age] [stageIndex].State = State.Unlock;

		// クエスト1Pの解放をさせる
		int stageId = CacheData [age] [stageIndex].Id;
		// GetQuestList builds this stage only when no stage is cached. If other stages are cached
		// but this one is not, it returns null and no quest is opened.
		Dictionary<QuestDifficulty, List<QuestData>> list = QuestListMaster.GetQuestList (stageId);
		if (list != null) {
			for (int i = 0; i < 3; i++) {
				if (list [(QuestDifficulty)i] [0].State == QuestState.Hidden) {
					list [(QuestDifficulty)i] [0].State = QuestState.NewShow;
				}
			}
		}


		CacheSave ();
	}

	/// <summary>
	/// 選択ステージをロックから解放表示(Unveil)状態に変更 キャッシュ情報も置き換え
	/// </summary>
	/// <param name="age">時代.</param>
	/// <param name="stageIndex">ステージのインデックス.</param>
	public static void UnveilStageWithSave (AgeType age, int stageIndex)
	{
		if (CacheData == null) {
			CreateAllList (null);
		}

		// Only Lock becomes Unveil; an unlocked stage is never downgraded, and nothing is saved
		// when the state does not change.
		if (CacheData [age] [stageIndex].State == State.Lock) {
			CacheData [age] [stageIndex].State = State.Unveil;
			CacheSave ();
		}

		return;
	}

	/// <summary>
	/// 現在のキャッシュデータを保存
	/// </summary>
	public static void CacheSave ()
	{
		if (CacheData != null) {
			Dictionary<string, object> dict = new Dictionary<string, object> ();
			// The keys mirror those read by CreateAllList, so the saved file can be parsed back
			// the same way; State is saved as its integer.
			dict ["fTimeTravel"] = EnabledTimeTravel;
			dict ["fLastAgeUnveil"] = EnabledLastAge;
			dict ["ageDiffCost"] = AgeDiffCost;
			dict ["isShowDiffTips"] = (IsShowDifficultyTips == true ? 1 : 0);
			dict["version"] = Version;

			Dictionary<string, object> last = new Dictionary<string, object> ();
			// LastSelectedStageId is set whenever CacheData is, because CreateAllList creates
			// both.
			foreach (AgeType key in LastSelectedStageId.Keys) {
				last [((int)key).ToString ()] = LastSelectedStageId [key];
			}
			dict ["lastSelected"] = last;

			foreach (AgeType key in CacheData.Keys) {
				List<Dictionary<string, object>> list = new List<Dictionary<string, object>> ();
				for (int i = 0; i < CacheData [key].Count; i++) {
					Dictionary<string, object> data = new Dictionary<string, object> ();
					data ["stageId"] = CacheData [key] [i].Id;
					data ["name"] = CacheData [key] [i].Name;
					data ["detail"] = CacheData [key] [i].Detail;
					data ["unlocked"] = (int)CacheData [key] [i].State;
					list.Add (data);
				}
				dict [((int)key).ToString ()] = list;
			}
			JsonDbFiler.Save (dict, JsonDBID.StageData);
		}
	}
}
