/// <summary>
/// Three growth formulas numbered 0 to 2; Length is 3, their count.
/// </summary>
public enum GrowthFormulaType
{
	Early = 0,
	Balance = 1,
	Slowly = 2,
	Length = 3
}
