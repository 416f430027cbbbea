/// <summary>
/// How a unit was ordered (the game's own, not the engine's). Sent to the other players as an int:
/// 0 auto, 1 double tap, 2 single tap (the order the controllers' comment gives).
/// </summary>
public enum TouchType
{
	Auto = 0,
	Double,
	Single,
	None,
}
