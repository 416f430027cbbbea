/// <summary>
/// A holder for two strings, DefData and StrData.
/// </summary>
public class LtrcData
{
    #region プロパティ

    public string DefData { get; set; }

    public string StrData { get; set; }

    #endregion プロパティ
}
