/// <summary>
/// Sound event names (the enum's names are the event names).
/// </summary>
public enum SE
{
	Play_se_0709,
}
