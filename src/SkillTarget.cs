/// <summary>
/// The side a skill acts on (the master data's skill target number).
/// </summary>
public enum SkillTarget
{
	Enemy = 1,
}
