/// <summary>
/// アビリティの発動条件
/// </summary>
public enum AbilityTrigger
{
	/// <summary>
	/// Numbering starts at 1, so the default value 0 names no trigger.
	/// </summary>
	Always = 1,
	AlivePlayerNumOver,
	AlivePlayerNumUnder,
	AliveEnemyNumOver,
	AliveEnemyNumUnder,
	MyHpPerOver,
	MyHpPerUnder,
	CastleHpPerOver,
	CastleHpPerUnder,
	MyHeartNumOver,
	MyHeartNumUnder
}
