/// <summary>
/// Three outcomes numbered 0 to 2; IsPossible is 0, so it is the default value.
/// </summary>
public enum HeartBuildResult
{
	IsPossible,
	IsImpossible,
	CostShortage
}
