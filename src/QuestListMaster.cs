/*
 * Caches quest lists per stage id and difficulty; each stage's JSON is stored locally under its
 * own "_<stageId>" prefix. InitializeList chooses the server or the stored document, and
 * CreateAllList turns it into QuestData, adjusting stamina costs for age and campaign.
 * UpdateQuestState moves quests between Hidden, NewShow, Show and ClearShow after a play and
 * returns what was newly opened, or null. The private helpers read and change one quest index
 * across all three difficulties, which expects a stage's difficulty lists to line up by index.
 * Stage unlocking goes through StageMaster, which calls back into GetQuestList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// QuestListMaster
/// </summary>
public static class QuestListMaster
{
	// Hash形式でデータを保管
	private static Dictionary<int, Dictionary<QuestDifficulty, List<QuestData>>> m_CacheData = null;
	/// <summary>
	/// Version per stage id. It is created lazily by IsVersion or CreateAllList and nulled by
	/// CacheClear.
	/// </summary>
	private static Dictionary<int, long> Version { get; set; }

	/// <summary>
	/// Stage Questのバージョン情報を取得
	/// </summary>
	/// <returns>Version</returns>
	public static long IsVersion(int stageId)
	{
		long ver = 0;
		if(Version == null)
		{
			Version = new Dictionary<int, long>();
		}

		// If the cache exists but this stage was never loaded, the result is 0; the stored file is
		// not read in that case.
		if(IsCacheActive())
		{
			// キャッシュ中であれば、メモリ上のデータからバージョン情報を取得
			if(Version.ContainsKey(stageId))
			{
				ver = Version[stageId];
			}
		}
		else
		{
			// データ保存されているかどうかファイルチェックして、ファイルが有ればそちらから取得
			// Json読み込み
			Dictionary<string, object> dict = FileLoad(JsonDBID.QuestData, stageId);
			if(dict != null)
			{
				ver = (long)dict["version"];
			}
		}

		return ver;
	}

	/// <summary>
	/// クエストデータがキャッシュ状態かを返す
	/// キャッシュメモリが存在してこのコードまで処理が流れていたらキャッシュ済みなので
	/// キャッシュデータがあるかないか確認するだけで判定してOK
	/// </summary>
	/// <returns>The cache active.</returns>
	public static bool IsCacheActive()
	{
		return !(m_CacheData == null);
	}

	/// <summary>
	/// キャッシュ情報を都度クリアする
	/// </summary>
	public static void CacheClear()
	{
		if(m_CacheData != null)
		{
			m_CacheData.Clear();
			m_CacheData = null;

			Version.Clear();
			Version = null;
		}
	}

	/// <summary>
	/// 指定ステージのクエスト情報を読み込み
	/// </summary>
	public static Dictionary<string, object> FileLoad(JsonDBID fileId, int stageId)
	{
		// Example: stage 12 uses the prefix "_12", which keeps each stage's document apart under
		// the shared QuestData id.
		string prefix = string.Format("_{0}", stageId);
		Dictionary<string, object> dict = JsonDbFiler.Load(JsonDBID.QuestData, prefix);
		return dict;
	}

	public static void FileSave(Dictionary<string, object> dict, JsonDBID fileId, int stageId)
	{
		string prefix = string.Format("_{0}", stageId);
		JsonDbFiler.Save(dict, JsonDBID.QuestData, prefix);
	}

	/// <summary>
	/// クエスト情報を初期化格納
	/// </summary>
	/// <param name="masterVersion">Master version.</param>
	/// <param name="stageId">StageId.</param>
	/// <param name="serverDict">Server dict.</param>
	public static void InitializeList(long masterVersion, int stageId, Dictionary<string, object> serverDict)
	{
		Dictionary<string, object> dict = FileLoad(JsonDBID.QuestData, stageId);
		if(dict == null)
		{
			// データがなかった場合はサーバから取得した値で保存を行う
			FileSave(serverDict, JsonDBID.QuestData, stageId);
			CreateAllList(stageId, null);
		}
		else
		{
			// A stage with no entry in StaticGameVarbs.QuestListAfterOrder counts as order 0.
			int order = 0;
			if(StaticGameVarbs.QuestListAfterOrder.ContainsKey(stageId))
			{
				order = StaticGameVarbs.QuestListAfterOrder[stageId];
			}
			// The server data is saved and rebuilt when it is newer or when order is 0. Otherwise
			// nothing is rebuilt here: stored 3, server 3 and order 1 leave the cache for this
			// stage as it was.
			if(masterVersion > (long)dict["version"] || order == 0)
			{
				FileSave(serverDict, JsonDBID.QuestData, stageId);
				CreateAllList(stageId, null);
			}
		}
	}

	/// <summary>
	/// QuestListMasterをリストに格納
	/// </summary>
	public static Dictionary<int, Dictionary<QuestDifficulty, List<QuestData>>> CreateAllList(int stageId, Dictionary<string, object> baseDict = null)
	{
		// キャッシュが無ければ新規作成
		if(!IsCacheActive())
		{
			m_CacheData = new Dictionary<int, Dictionary<QuestDifficulty, List<QuestData>>>();
		}

		// Only this stage's entry is replaced; stages already cached stay as they are.
		m_CacheData[stageId] = new Dictionary<QuestDifficulty, List<QuestData>>();
		Dictionary<string, object> dict = baseDict;
		if(dict == null)
		{
			// Json読み込み
			dict = FileLoad(JsonDBID.QuestData, stageId);
		}

		// Json用データ整形
		JsonNode json = JsonNode.Parse(MiniJSON.Json.Serialize(dict));

		if(Version == null)
		{
			Version = new Dictionary<int, long>();
		}
		Version[stageId] = json["version"].Get<long>();
		Console.Log(string.Format("QuestListMaster[{0}] ver.{1}", stageId, Version[stageId]));

		// The age is read once per stage document and copied onto every quest in it.
		AgeType age = (AgeType)json["age"].Get<long>();

		// 3段階に派生させて、それぞれのdifficultyで読み込み
		for (int d = 0; d < 3; d++) {
			m_CacheData[stageId][(QuestDifficulty)d] = new List<QuestData>();
			string name = "list"+d;
			var list = json[name];
			for(int q=0, cntMax=list.Count; q<cntMax; q++)
			{
				QuestData data = new QuestData();
				data.Age = age;
				data.Id = (int)list[q]["id"].Get<long>();
				data.Type = (QuestType)(int)list[q]["type"].Get<long>();
				data.StoryId = list[q]["storyId"].Get<string>();
				data.MapId = list[q]["mapId"].Get<string>();
				data.Title = list[q]["title"].Get<string>();
				data.LockTitle = list[q]["lockTitle"].Get<string>();
				// スタミナ消費量補正 (他時代はコスト倍率を掛ける)
				data.StaminaCost = (int)list[q]["cost"].Get<long>();
				// Example: a cost of 10 in a stage whose age differs from the selected age, with
				// AgeDiffCost 2, becomes 20. Stages of AgeType.Another keep 10.
				if(PlayerPreference.SelectedAge != age && age != AgeType.Another) {
					data.StaminaCost = data.StaminaCost * StageMaster.AgeDiffCost;
				}
				// キャンペーン内容の参照
				if (StageMaster.CpData != null) {
					if (StageMaster.CpData.Type == CampaignType.StaminaHalf) {
						// baseCost is taken after the age multiplier, so the halving applies to
						// the adjusted cost: 20 becomes 10. Integer division rounds down, so 15
						// becomes 7. Several matching campaign entries still give baseCost / 2,
						// never a quarter.
						int baseCost = data.StaminaCost;
						List<AgeType> cpAges = StageMaster.CpData.AgeList;
						List<QuestDifficulty> cpDiff = StageMaster.CpData.DifficultyList;
						for (int c = 0; c < cpAges.Count; c++) {
							for (int i = 0; i < cpDiff.Count; i++) {
								if(age == cpAges[c] && d == (int)cpDiff[i]) {
									data.StaminaCost = baseCost / 2;
								}
							}
						}
					}
				}
				data.State = (QuestState)(int)list[q]["state"].Get<long>();
				// Any nonzero value counts as a guest clear.
				data.IsGestClear = list[q]["IsGestClear"].Get<long>() == 0 ? false : true;

				// ItemDataのリスト格納 初期クエスト報酬
				data.ItemList = new List<ItemData>();
				for(int ccc=0; ccc<list[q]["items"].Count; ccc++) {
					JsonNode item = list[q]["items"][ccc];
					ItemData addData = new ItemData();
					addData.Id = (int)item["Id"].Get<long>();
					addData.Type = (ItemType)(int)item["type"].Get<long>();
					addData.QuestRewardState = (ItemData.QuestItemState)(int)item["state"].Get<long>();
					// 必要なものだけ設定
					addData.CreateItemFormat(item);
					data.ItemList.Add(addData);
				}
				// Read for every quest, but only the epilogue branch of UpdateQuestState uses it.
				data.NextStageId = (int)list[q]["nextStageId"].Get<long>();
				
				m_CacheData[stageId][(QuestDifficulty)d].Add(data);
			}
		}
		return m_CacheData;
	}

	/// <summary>
	/// ステージのクエストリストを返す
	/// </summary>
	/// <returns>クエスト</returns>
	/// <param name="stageId">ステージID</param>
	public static Dictionary<QuestDifficulty, List<QuestData>> GetQuestList(int stageId)
	{
		// A null cache skips this check and is built by the CreateAllList branch below.
		if(m_CacheData != null && !m_CacheData.ContainsKey(stageId))
		{
			// When other stages are cached but this one is not, null is returned and this stage is
			// not loaded.
			return null;
		}

		if (m_CacheData == null) {
			// Only the requested stage is built, from its stored file.
			CreateAllList(stageId);
		}

		// 指定ステージのみ返す
		return m_CacheData[stageId];
	}

	/// <summary>
	/// 全クエストの必要アイテムをキーのみのDictionaryに格納して返す
	/// </summary>
	/// <returns>クエストアイコンバンドル一覧</returns>
	/// <param name="stageId">ステージID</param>
	/// <param name="difficulty">難易度</param>
	public static Dictionary<string, int> GetQuestBundleList(int stageId, QuestDifficulty difficulty)
	{
		if(m_CacheData != null && !m_CacheData.ContainsKey(stageId))
		{
			return null;
		}

		if (m_CacheData == null) {
			CreateAllList(stageId);
		}

		// Used as a set: every value is 1, so repeated icon ids collapse into one key.
		Dictionary<string, int> bundleList = new Dictionary<string, int>();
		List<QuestData> questList = m_CacheData[stageId][difficulty];
		for(int questCnt = 0; questCnt < questList.Count; questCnt++) {
			for(int q=0, cntMax=questList[questCnt].ItemList.Count; q<cntMax; q++) {
				string iconId = questList[questCnt].ItemList[q].IconId;
				bundleList[iconId] = 1;

				// アイテムタイプがユニットだったら、キャラクターアイコンのバンドルデータも取得
				if(questList[questCnt].ItemList[q].Type == ItemType.Weapon) {
					iconId = questList[questCnt].ItemList[q].Unit.IconId;
					bundleList[iconId] = 1;
				}
			}
		}
		return bundleList;
	}

	/// <summary>
	/// クリアしていないクエストIDで最初に見つかったクエストのIDを返す
	/// </summary>
	/// <returns>クリアしていないクエストID(対象が無ければ0)</returns>
	/// <param name="stageId">現在のステージID</param>
	/// <param name="nowDifficulty">現在の難易度</param>
	public static int IsNonClearQuestId(int stageId, QuestDifficulty nowDifficulty)
	{
		int id = 0;
		// The stage must already be cached. The first quest in Show or NewShow wins, and 0 means
		// none was found.
		List<QuestData> list = m_CacheData[stageId][nowDifficulty];

		for(int cnt=0; cnt<list.Count; cnt++) {
			if(list[cnt].State == QuestState.Show || list[cnt].State == QuestState.NewShow) {
				id = list[cnt].Id;
				break;
			}
		}

		return id;
	}

	/// <summary>
	/// クエストクリア時のクエスト解放リスト格納処理
	/// 戻り値が非NULLだったら、DB保存をメソッド外部で行うこと
	/// </summary>
	/// <returns>NullOrユニロック情報</returns>
	/// <param name="nowQuestData">現在のクエスト情報</param>
	/// <param name="unlock">クリアしたかどうか</param>
	/// <param name="getItems">獲得アイテムリスト</param>
	public static StageQuestData UpdateQuestState(StageQuestData nowQuestData, bool unlock, List<ResultItemData> getItems = null) {
		StageQuestData nextData = null;
		AgeType nowAge = nowQuestData.Age;
		int stageId = nowQuestData.StageId;
		int nowQuestId = nowQuestData.QuestId;
		QuestDifficulty nowDifficulty = nowQuestData.Difficulty;
		PlayType playType = nowQuestData.PlayType;
		bool firstClear = nowQuestData.FirstClear;
		// マルチ協力プレイでホストでなければGASTフラグを有効に
		bool isGestFlag = false;
		if (playType == PlayType.MultiCoop) {
			isGestFlag = (nowQuestData.IsAfterCoopHost) ? false : true;
		}

		Console.LogWarning(string.Format("UpdateQuestState: nowAeg:{0}, stageId:{1}, nowQuestId:{2}, difficulty:{3}, playType:{4} first:{5} (GestFlag:{6})", nowAge, stageId, nowQuestId, nowDifficulty, playType, firstClear, isGestFlag));

		if(m_CacheData == null)
		{
			// なかったらstageListを作成
			CreateAllList(stageId);
		}

		// 引数の難易度のクエストリスト情報を元に処理を開始
		List<QuestData> nowDiffList = m_CacheData[stageId][nowDifficulty];
		List<QuestData> diffList = null;
		// The index found in the played difficulty's list is reused for the other two
		// difficulties, so the quest id is expected at the same position in all of them.
		int currentIndex = QuestIdMatchIndex(nowDiffList, nowQuestId);
		switch(nowDiffList[currentIndex].Type)
		{
			case QuestType.StoryPrologue:	// シナリオ - プロローグ

				if (isGestFlag) return null;

				// 既にクリア済みならば何もしない
				if(nowDiffList[currentIndex].State == QuestState.ClearShow) return null;

				// A prologue clear marks the same index ClearShow in every difficulty before
				// looking for the next quest to open.
				for(int i=0; i<3; i++) {
					diffList = m_CacheData[stageId][(QuestDifficulty)i];
					diffList[currentIndex].State = QuestState.ClearShow;
				}

				// ここから次のクエストを参照し必要になるであろうクエストをNewShowに
				for(int i=currentIndex+1, loopMax=nowDiffList.Count; i < loopMax; i++)
				{
					// 未クリアでゲストクリアのクエストならば、終了
					if (nowDiffList[i].State != QuestState.ClearShow && nowDiffList[i].IsGestClear) break;
					// 次のクエストが解放されていれば、終了
					if(nowDiffList[i].State == QuestState.NewShow) break;
					// 次のクエストがHide状態か、クリア済み且その時のGASTであれば、解放
					if(nowDiffList[i].State == QuestState.Hidden
						||
						// クリア状態かつ取得時のゲストなら
						(nowDiffList[i].State == QuestState.ClearShow && nowDiffList[i].IsGestClear)
					)
					{
						// 次のクエストをNewShowで解放
						nowDiffList[i].State = QuestState.NewShow;
						// The forward scan stops at an uncleared guest-cleared quest or at a quest
						// already NewShow. It opens the first Hidden quest, or one cleared only as
						// a guest, in every difficulty where it is still Hidden. The returned
						// quest id carries stage id -1.
						AllDifficultyQuestUnlock(stageId, i);
						nextData = NextUnlockInfo(nowDiffList[i].Id);
						break;
					}
				}
			
				// [Prologue] エピローグ解放判定 
				// GASTフラグでは解放無し
				if (CheckQuestIndexHidden(stageId, GetEpilogueIndex(nowDiffList), firstClear) && !isGestFlag) {
					// This check runs only when the epilogue index is Hidden, or NewShow on a
					// first clear, in some difficulty. A non-null result replaces any quest found
					// by the scan above.
					StageQuestData tmp = CheckEpilogueUnlock(stageId, nowDifficulty, nowDiffList[currentIndex], firstClear);
					if (tmp != null) {
						// 戻り値にエピローグを返す
						nextData = tmp;
					}
				}
				break;


			case QuestType.StoryEpilogue:	// シナリオ - エピローグ
				// 既にクリアしていたら何もしない
				for(int cnt=0; cnt<3; cnt++) {
					// The loop returns null at the first difficulty that is already ClearShow. Any
					// difficulties before it have already been switched to ClearShow by then.
					diffList = m_CacheData[stageId][(QuestDifficulty)cnt];
					if(diffList[currentIndex].State != QuestState.ClearShow) {
						diffList[currentIndex].State = QuestState.ClearShow;
					}else{
						return null;
					}
				}

				// ここからさらに次のステージを解放
				// nextStageIdをとり、鍵でもかかってたら解放しておく
				int nextStageId = nowDiffList[currentIndex].NextStageId;

				// Quest id -1 with a stage id reports a stage unlock to the caller. It is returned
				// even when nextStageId is 0 or below, in which case no stage is unlocked.
				nextData = NextUnlockInfo(-1, nextStageId);
				if(nextStageId > 0) {
					// The next stage is looked up in the age of the current quest.
					int index = StageMaster.GetStageIndex(nowDiffList[currentIndex].Age, nextStageId);
					// 保存をしておく nextStageIdは次に飛ばす先となるIDになっているため
					StageMaster.UnlockStageWithSave(nowDiffList[currentIndex].Age, index);

					// 次ステージ1Pクエストを開いといてあげる
					for(int i=0; i<3; i++) {
						if(m_CacheData.ContainsKey(nextStageId)) {
							// This sets the first quest of the next stage to NewShow in every
							// difficulty whatever its state was, but only if that stage is already
							// cached.
							m_CacheData[nextStageId][(QuestDifficulty)i][0].State = QuestState.NewShow;
						}
					}
				}
				break;
			case QuestType.Battle:
				// クリアした場合
				if (unlock) {
					// クエストリストの報酬フラグを更新
					UpdateGetItems(getItems, nowDiffList[currentIndex].ItemList);
					// GASTならばステージ再チェック無し
					if (isGestFlag) {
						// A guest clear opens this index in every difficulty where it is still
						// Hidden.
						AllDifficultyQuestUnlock(stageId, currentIndex);

						// クリアした物が今回のユーザの時代かどうか
						if(nowAge != StaticGameVarbs.PlayerUserStatus.MyAge) {
							// クリアした時代のステージリストをとってくる
							List<StageShowData> stageList = StageMaster.GetStageList(nowAge);

							// クリアしたステージのインデックス
							int nowIndex = StageMaster.GetStageIndex(nowAge, stageId);
							// A guest clear in a locked stage of another age changes the stage to
							// Unveil and marks the quest ClearShow. It then returns the quest,
							// stage and age right away, leaving IsGestClear as it was.
							if(stageList[nowIndex].State == StageMaster.State.Lock) {
								// 現在時代外でロック中ならばUnveil状態にして返す
								StageMaster.UnveilStageWithSave(nowAge, nowIndex);
								nowDiffList[currentIndex].State = QuestState.ClearShow;
								return NextUnlockInfo(nowDiffList[currentIndex].Id, stageId, nowAge);
							}
						}
					}

					// 事前にクリアしてクエストだったら取らない
					bool isClear = CheckQuestIndexClear(stageId, currentIndex);

					// クリア状態にし、GASTプレイでなければゲストクリアフラグを外す
					nowDiffList[currentIndex].State = QuestState.ClearShow;
					if (!isGestFlag) {
						nowDiffList[currentIndex].IsGestClear = false;
					}

					// 現在のクエストの次のクエストがHideか
					bool isNextHide = nowDiffList[currentIndex+1].State == QuestState.Hidden;
					// 現在クリアしたキャラが自分の時代のものかどうか
					bool isMyAge = nowAge == StaticGameVarbs.PlayerUserStatus.MyAge;

					// プロローグクリア済みで次がエピローグでなければ次のクエストを解放
					if (nowDiffList[0].Type == QuestType.StoryPrologue && nowDiffList[0].State == QuestState.ClearShow && nowDiffList[currentIndex+1].Type != QuestType.StoryEpilogue) {
						if (isNextHide || ( nowDiffList[currentIndex+1].State == QuestState.NewShow && firstClear) ) {
							// 現時代or解放済みならば、そのまま現時代の解放を持って次クエストを解放したものとして処理
							if(isMyAge || (!isMyAge && StageMaster.EnabledTimeTravel != 0)) {
								// Guest plays and repeat clears never open the next quest here.
								if (!isGestFlag && !isClear) {
									// 次のクエストが存在していたら解放し、戻り値に設定
									nowDiffList[currentIndex+1].State = QuestState.NewShow;
									nowDiffList[currentIndex+1].IsGestClear = false;
									nextData = NextUnlockInfo(nowDiffList[currentIndex+1].Id);
									AllDifficultyQuestUnlock(stageId, currentIndex+1);
								}
							}
						}
					}
					
					// [Prologue] エピローグ解放判定
					if (CheckQuestIndexHidden(stageId, GetEpilogueIndex(nowDiffList), firstClear) && !isGestFlag) {
						StageQuestData tmp = CheckEpilogueUnlock(stageId, nowDifficulty, nowDiffList[currentIndex], firstClear);
						if (tmp != null) {
							// 戻り値にエピローグを返す
							nextData = tmp;
						}
					}
				}
				// クリアしていない場合
				else {
					// GASTならば状態をShow止めしない
					if(isGestFlag) {
						if (unlock && nowDiffList[currentIndex].State != QuestState.Hidden) {
							nowDiffList[currentIndex].State = QuestState.Show;
						}
						break;
					}

					// クリアしていないクエストの状態の変更
					// クリアしたクエストならば変える必要は無い
					if(nowDiffList[currentIndex].State != QuestState.ClearShow) {
						// A failed play moves the quest to Show from any state other than
						// ClearShow.
						nowDiffList[currentIndex].State = QuestState.Show;
					}
				}
				break;
		}
		if (nextData != null) {
			Console.LogWarning(string.Format("UpdateQuestState: NextStageId={0}, NextQuestId={1}", nextData.StageId, nextData.QuestId) );
		}
		else {
			Console.LogWarning(string.Format("UpdateQuestState: NonUnlock."));
		}
		// 次の解放要素があった時はその場所を、無ければnullを返す
		return nextData;
	}

	/// <summary>
	/// Stage id -1 is the default for "no stage"; Age is set only when one is passed, otherwise it
	/// keeps StageQuestData's default.
	/// </summary>
	private static StageQuestData NextUnlockInfo(int questId, int stageId = -1, AgeType age = AgeType.None) {
		StageQuestData newData = new StageQuestData();
		newData.StageId = stageId;
		newData.QuestId = questId;
		if (age != AgeType.None) {
			newData.Age = age;
		}
		return newData;
	}

	//! エピローグ解放可否の確認と解放を行う
	private static StageQuestData CheckEpilogueUnlock(int stageId, QuestDifficulty nowDifficulty, QuestData nowQuest, bool firstClear) {
		
		List<QuestData> nowDiffList = m_CacheData[stageId][nowDifficulty];
		int epilogueIndex = GetEpilogueIndex(nowDiffList);
		// クリアしたクエスト数を数える
		int clearCounter = 0;
		// A quest counts as cleared when any difficulty has a non-guest clear at its index.
		for(int cnt=0; cnt<nowDiffList.Count; cnt++) {
			if (CheckQuestIndexClear(stageId, cnt)) {
				clearCounter++;
			}
		}
		// Example: with 5 quests the epilogue opens once 4 are cleared (the epilogue being the one
		// left), or once all 5 are cleared on a first clear.
		if (clearCounter == nowDiffList.Count - 1 || (clearCounter == nowDiffList.Count && firstClear)) {
			if (StoryEpilogueUnlock(stageId, firstClear)) {
				return new StageQuestData() { QuestId = nowDiffList[epilogueIndex].Id, StageId = -1 };
			}
		}
		return null;
	}


	/// <summary>
	/// 対象のクエスト郡の中で一致したindex返す
	/// </summary>
	/// <returns>一致したindex</returns>
	/// <param name="questList">クエスト郡</param>
	/// <param name="questId">対象クエストID</param>
	private static int QuestIdMatchIndex(List<QuestData> questList, int questId)
	{
		// Returns -1 when the list is null or the id is not found.
		int currentIndex = -1;
		if(questList != null)
		{
			for(int i=0, cnt=questList.Count; i<cnt; i++)
			{
				int id = questList[i].Id;
				if(questId == id)
				{
					currentIndex = i;
					break;
				}
			}
		}
		return currentIndex;
	}

	// エピローグの要素番目を返してあげる
	private static int GetEpilogueIndex(List<QuestData> questList) {
		// The last epilogue in the list wins. With no epilogue the result is 0, the first quest's
		// index.
		int index = 0;
		for(int i=0, cnt=questList.Count; i<cnt; i++)
		{
			if(questList[i].Type == QuestType.StoryEpilogue)
			{
				index = i;
			}
		}
		return index;
	}

	/// <summary>
	/// クリア確認
	/// </summary>
	private static bool CheckQuestIndexClear(int stageId, int index)
	{
		// False is returned for a null cache; the stage and index must exist once the cache is
		// set.
		if(m_CacheData == null) {
			return false;
		}
		
		for (int i=0; i<3; i++) {
			// クリアしていてしかもゲストクリアでなければ該当
			if (m_CacheData[stageId][(QuestDifficulty)i][index].State == QuestState.ClearShow &&
				!m_CacheData[stageId][(QuestDifficulty)i][index].IsGestClear) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 解放可否確認
	/// </summary>
	private static bool CheckQuestIndexHidden(int stageId, int index, bool firstClear)
	{
		if(m_CacheData == null) {
			return false;
		}
		
		// True if any difficulty has the quest Hidden, or NewShow on a first clear.
		for (int i=0; i<3; i++) {
			if (m_CacheData[stageId][(QuestDifficulty)i][index].State == QuestState.Hidden ||
			    (m_CacheData[stageId][(QuestDifficulty)i][index].State == QuestState.NewShow && firstClear)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 全難易度の指定クエストが解放されてなかったら解放していく
	/// </summary>
	/// <param name="stageId">ステージID.</param>
	/// <param name="questIndex">解放するクエストのインデックス.</param>
	private static bool AllDifficultyQuestUnlock(int stageId, int questIndex)
	{
		// True if at least one difficulty changed from Hidden to NewShow.
		bool newShow = false;

		for(int cnt=0; cnt<3; cnt++) {
			QuestDifficulty diff = (QuestDifficulty)cnt;
			List<QuestData> nowDiffList = m_CacheData[stageId][diff];

			// 現在の状態がHiddenだったなら解放する
			if(nowDiffList[questIndex].State == QuestState.Hidden) {
				nowDiffList[questIndex].State = QuestState.NewShow;
				newShow = true;
			}
		}

		return newShow;
	}
	private static bool StoryEpilogueUnlock(int stageId, bool firstClear) {
		bool newShow = false;
		
		for(int cnt=0; cnt<3; cnt++) {
			QuestDifficulty diff = (QuestDifficulty)cnt;
			List<QuestData> nowDiffList = m_CacheData[stageId][diff];

			// 現在の状態がHiddenだったなら解放する
			int nextRankIndex = nowDiffList.Count - 1;
			if(nowDiffList[nextRankIndex].State == QuestState.Hidden || (nowDiffList[nextRankIndex].State == QuestState.NewShow && firstClear)) {
				// 最後のインデックスは解放
				nowDiffList[nextRankIndex].State = QuestState.NewShow;
				newShow = true;
			}
		}
		
		return newShow;
	}



	/// <summary>
	/// クエストクリア報酬を処理に合わせて変更
	/// </summary>
	/// <param name="getItems">獲得アイテムリスト.</param>
	/// <param name="questItemList">クエスト報酬リスト.</param>
	static void UpdateGetItems(List<ResultItemData> getItems, List<ItemData> questItemList) {
		if (getItems == null) {
			return;
		}
		for (int i = 0; i < getItems.Count; i++) {
			for (int j = 0; j < questItemList.Count; j++) {
				// Rewards match on both type and id; every matching entry is marked GetAfter,
				// including duplicates.
				if (getItems[i].Type == questItemList[j].Type && getItems[i].Id == questItemList[j].Id) {
					questItemList[j].QuestRewardState = ItemData.QuestItemState.GetAfter;
				}
			}
		}
	}
}
