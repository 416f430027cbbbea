/// <summary>
/// A player's answer to a PvP rematch; sent between players as an int. None (0) before any.
/// </summary>
public enum PvpRematchType
{
	None = 0,
	NoDecide,
	Rematch,
	NoRematch,
}
