/// <summary>
/// アビリティがかかるパラメータタイプ
/// </summary>
public enum AbilityEffectParam
{
	/// <summary>
	/// Starts at 1, so a zero value is no named member.
	/// </summary>
	Attack = 1,
	Defense,
	Hp,
	RunSpeed,
	SummonSpeed
}
