/// <summary>
/// None is 0 and the default; Length is 6, counting the six members before it.
/// </summary>
public enum IdleAnimType
{
	None,
	Pos1,
	Pos2,
	Pos3,
	Ex,
	Evolution,
	Length
}
