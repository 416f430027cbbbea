/*
    初ノーコンティニューボーナスの比較用データ
*/

/// <summary>
/// マルチバトル初ノーコンティニューボーナスの比較用データ
/// </summary>
public class MultiFirstMemberData
{
	#region プロパティ
    /// <summary>
    /// These setters are private, so the values come only from a constructor: a copy or a parsed
    /// JSON node.
    /// </summary>
    public string Name { get; private set; }
    public int Count { get; private set; }
    public int BonusRuby { get; private set; }
	#endregion プロパティ
	//===============================================================
	#region コンストラクタ
    public MultiFirstMemberData()
    {
    }

    //===============================================================
    public MultiFirstMemberData(MultiFirstMemberData target)
    {
        this.Name = target.Name;
        this.Count = target.Count;
        this.BonusRuby = target.BonusRuby;
    }

    //===============================================================    
    public MultiFirstMemberData(JsonNode json)
    {
        // Reads "name", "count" and "bonusRuby". Both numbers arrive as long and are cast to int.
        Name = json["name"].Get<string>();
        Count = (int)json["count"].Get<long>();
        BonusRuby = (int)json["bonusRuby"].Get<long>();
    }
    #endregion コンストラクタ
}
