/// <summary>
/// Time of day on the home screen; compared with an int hour band.
/// </summary>
public enum DayAndNightType
{
	Dawn = 0,
	Noon,
	Night,
}
