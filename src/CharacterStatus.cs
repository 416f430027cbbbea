/// <summary>
/// Character state numbers compared with a controller's GetStatus() (BaseStatus's numbers).
/// </summary>
public static class CharacterStatus
{
	public const int DEAD = BaseStatus.Dead;
}
