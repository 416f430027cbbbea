/// <summary>
/// Which modes a quest may be played in (the server's onlyPlayType). 0, which quests
/// without the field keep, allows both; LockCoop is set by the client while co-op is locked.
/// </summary>
public enum LimitedPlayType
{
	SoloAndCoop = 0,
	SoloOnly,
	CoopOnly,
	LockCoop,
}
