/// <summary>
/// What a skill does (the master data's skill type number).
/// </summary>
public enum SkillType
{
	Attack = 0,
	Heal,
	Buff,
	Debuff,
	Other,
}
