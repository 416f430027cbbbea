/// <summary>
/// アビリティの効果対象
/// </summary>
public enum AbilityTarget
{
	/// <summary>
	/// Starts at 1, so a zero value is no named member.
	/// </summary>
	SUnit = 1,
	MUnit,
	LUnit,
	Chara
}
