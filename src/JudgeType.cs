/// <summary>
/// How a battle was decided; sent to the server as judgeType. None (0) while undecided.
/// </summary>
public enum JudgeType
{
	None = 0,
	BattleStart,
	Checkmate,
	CastleDestroy,
}
