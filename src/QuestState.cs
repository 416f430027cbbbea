/// <summary>
/// Whether and how a quest is shown (the server's state number). Hidden is 0, the default.
/// </summary>
public enum QuestState
{
	Hidden = 0,
	Show,
	NewShow,
	ClearShow,
}
