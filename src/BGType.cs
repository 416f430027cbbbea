/// <summary>
/// Home background kinds, as the server's bgType number (same numbers as DayAndNightType).
/// </summary>
public static class BGType
{
	public const int DEF_MORNING = 0;
	public const int DEF_DAYTIME = 1;
	public const int DEF_NIGHTTIME = 2;
}
