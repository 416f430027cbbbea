/*
 * Stores the player's last chosen quest (age, stage, difficulty, event and event difficulty) in
 * JsonDBID.SelectedStageInfo, with m_CacheData holding the last dictionary written or loaded.
 * DefaultCreate and SaveInSelectStage replace the cache and save it. LoadInSelectStage rebuilds a
 * StageQuestData from the cache and reads storage only when nothing is cached.
 */
using System.Collections.Generic;

/// <summary>
/// ユーザーが選択したクエスト情報
/// </summary>
public static class UserSelectStageData
{
    private static Dictionary<string, object> m_CacheData = null;

    /// <summary>
    /// デフォルトデータ生成
    /// </summary>
    public static void DefaultCreate()
    {
        // 新規データ作成
        var newData = new Dictionary<string, object>()
            {
                { "Age", 1 },
                { "StageId", 0 },
                { "Difficulty", 0 },
                { "EventId", 0 },
                { "EventDifficulty", 0 },
            };
        m_CacheData = newData;
        JsonDbFiler.Save(newData, JsonDBID.SelectedStageInfo);

    }

    /// <summary>
    /// 選択クエスト情報を保存する
    /// </summary>
    /// <param name="selectStageData"></param>
    public static void SaveInSelectStage(StageQuestData selectStageData)
    {
        // Enum fields are stored as int so they serialize as numbers and can be cast back to their
        // enums on load.
        var newData = new Dictionary<string, object>()
            {
                { "Age", (int)selectStageData.Age },
                { "StageId", selectStageData.StageId },
                { "Difficulty", (int)selectStageData.Difficulty },
                { "EventId", selectStageData.EventId },
                { "EventDifficulty", (int)selectStageData.EventDifficulty },
            };
        m_CacheData = newData;
        JsonDbFiler.Save(newData, JsonDBID.SelectedStageInfo);

    }

    /// <summary>
    /// クエスト情報を取得
    /// </summary>
    /// <returns>クエスト情報</returns>
    public static StageQuestData LoadInSelectStage()
    {
        StageQuestData data = null;

        if(m_CacheData == null)
        {
            m_CacheData = JsonDbFiler.Load(JsonDBID.SelectedStageInfo);
        }

        // When nothing is stored, null is returned rather than a default StageQuestData.
        if (m_CacheData != null)
        {
            JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(m_CacheData));

            data = new StageQuestData();
            data.Age = (AgeType)parsedJson["Age"].Get<long>();
            // StageId, EventId and EventDifficulty are assigned only when their stored value is
            // non-null, otherwise keeping the new object's own values; Age and Difficulty are read
            // without that check.
            if (parsedJson["StageId"].Get<object>() != null)
            {
                data.StageId = (int)parsedJson["StageId"].Get<long>();
            }
            data.Difficulty = (QuestDifficulty)parsedJson["Difficulty"].Get<long>();
            if (parsedJson["EventId"].Get<object>() != null)
            {
                data.EventId = (int)parsedJson["EventId"].Get<long>();
            }
            if (parsedJson["EventDifficulty"].Get<object>() != null)
            {
                data.EventDifficulty = (QuestDifficulty)parsedJson["EventDifficulty"].Get<long>();
            }
        }

        return data;
    }
}
