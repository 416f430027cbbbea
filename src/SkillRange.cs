/// <summary>
/// Whom a skill reaches (the master data's skill range number).
/// </summary>
public enum SkillRange
{
	Me = 0,
	TargetedEnemy,
	Around1GridEnemy,
	Around2GridEnemy,
	Around3GridEnemy,
	AllEnemy,
	Around3GridPlayer,
	AllPlayer,
}
