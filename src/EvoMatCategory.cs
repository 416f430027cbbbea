/// <summary>
/// Six evolution-material categories; Length is 6, their count, so it must stay last.
/// </summary>
public enum EvoMatCategory
{
	Common,
	WeaponLowRange,
	WeaponLongRange,
	CostumeMale,
	CostumeFemale,
	SuperEvolution,
	Length
}
