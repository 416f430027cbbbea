/// <summary>
/// Which quest list was last opened; kept in PlayerPrefs as an int (0 when unset: Normal).
/// </summary>
public enum OpenQuestType
{
	Normal = 0,
	Event,
}
