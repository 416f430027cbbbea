/// <summary>
/// How a PvP battle was lost (the server's loseType).
/// </summary>
public enum PvpLoseType
{
	Checkmate = 0,
	GiveUp,
	Disconnect,
	CastleDestroy,
}
