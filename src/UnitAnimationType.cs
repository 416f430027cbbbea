/// <summary>
/// A unit's animation clips; ModelCreator loads the first four by number.
/// </summary>
public enum UnitAnimationType
{
	Idle = 0,
	Run,
	Attack,
	Die,
}
