/// <summary>
/// How a battle was decided; sent to the server as judgeType (0 while undecided).
/// </summary>
public enum JudgeType
{
	Checkmate = 2,
	CastleDestroy,
}
