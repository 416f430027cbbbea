/*
 * Stores the player's selected character IDs as a list under "CharaSelectIds" in
 * JsonDBID.SelectedChara. m_CacheData keeps the last dictionary written or loaded, so storage is
 * read only when nothing is cached. DefaultCreate and SaveSelectChara replace the cache and save
 * it, and LoadSelectChara turns the cache back into a list of ints.
 */
using System.Collections.Generic;

/// <summary>
/// ユーザーが選んだキャラのデータ
/// </summary>
public static class UserSelectCharaData
{
    private static Dictionary<string, object> m_CacheData = null;

    /// <summary>
    /// デフォルトデータ生成
    /// </summary>
    public static void DefaultCreate()
    {
        // 新規データ作成
        List<int> initCharaIds = new List<int>(new int[3]);
        // Three zero slots form the empty selection that LoadSelectChara reports as null.
        var newData = new Dictionary<string, object>()
            {
                { "CharaSelectIds", initCharaIds },
            };
        m_CacheData = newData;
        JsonDbFiler.Save(newData, JsonDBID.SelectedChara);
    }

    /// <summary>
    /// キャラクター一覧を保存する
    /// </summary>
    /// <param name="charaIds"></param>
    public static void SaveSelectChara(List<int> charaIds)
    {
        var newData = new Dictionary<string, object>()
            {
                { "CharaSelectIds", charaIds },
            };
        m_CacheData = newData;
        JsonDbFiler.Save(newData, JsonDBID.SelectedChara);
    }

    /// <summary>
    /// キャラクター一覧を取得
    /// </summary>
    /// <returns>キャラクター一覧</returns>
    public static List<int> LoadSelectChara()
    {
        List<int> ids = null;

        if(m_CacheData == null)
        {
            m_CacheData = JsonDbFiler.Load(JsonDBID.SelectedChara);
        }

        if (m_CacheData != null)
        {
            JsonNode parsedJson = JsonNode.Parse(MiniJSON.Json.Serialize(m_CacheData));
            ids = new List<int>();

            int zeroCnt = 0;
            // After the MiniJSON round trip the values come back as long and are cast to int.
            for (int i = 0; i < parsedJson["CharaSelectIds"].Count; i++)
            {
                int id = (int)parsedJson["CharaSelectIds"][i].Get<long>();
                ids.Add(id);

                if (id == 0)
                {
                    zeroCnt++;
                }
            }

            // Exactly three zeros means nothing is selected: [0,0,0] gives null, while [7,0,0] is
            // returned as is.
            if (zeroCnt == 3)
            {
                ids = null;
            }
        }

        return ids;
    }
}
