/// <summary>
/// Which animations of a character to load.
/// </summary>
public enum LoadAnimType
{
	IdleOnly = 0,
	IdleAndAttack,
	HomeIdleOnly,
	HomeAllIdle,
	Evolution,
	All,
}
