/// <summary>
/// The eight facing directions, clockwise from left (PhysicCalculator returns them as ints).
/// </summary>
public enum eCharDirection
{
	LEFT = 0,
	DOWNLEFT,
	DOWN,
	DOWNRIGHT,
	RIGHT,
	UPRIGHT,
	UP,
	UPLEFT,
}
