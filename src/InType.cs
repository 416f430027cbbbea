/// <summary>
/// Which half of the login bonus is being shown.
/// </summary>
public enum InType
{
	DayTime = 0,
	Night,
}
