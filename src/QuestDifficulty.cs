/// <summary>
/// Quest difficulty. The numbers index the server's per-difficulty lists (normal, hard,
/// extreme) and MAX (3) is their count; Length stands for "none" where a difficulty is looked up.
/// </summary>
public enum QuestDifficulty
{
	Normal = 0,
	Hard,
	Extreme,
	MAX,
	Length = MAX,
}
