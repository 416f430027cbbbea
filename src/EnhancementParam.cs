/// <summary>
/// The enhancementStatus reply: the bonus rates used to simulate an enhancement.
/// </summary>
public class EnhancementParam
{
	public float IdentityBonus { get; set; }
	public float MoreTypeBonus { get; set; }
	public float LvBonus { get; set; }
	public int LvBonusPlus { get; set; }
	public int GradeBonus { get; set; }
	public int GradeWBonus { get; set; }
}

/// <summary>
/// The reinforce screen's running simulation of the picked base item.
/// </summary>
public class EnhancementSimulationParam
{
	public int BaseExp { get; set; }
	public int AddExp { get; set; }
	public int Gold { get; set; }
	public int Level { get; set; }
	public int Grade { get; set; }
}
