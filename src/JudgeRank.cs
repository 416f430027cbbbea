/// <summary>
/// How clearly a battle was won or lost.
/// </summary>
public enum JudgeRank
{
	Low,
	Middle,
	High,
}
