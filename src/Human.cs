/// <summary>
/// A player character, as the tutorial asks about it: Status holds the state numbers compared
/// with a controller's GetStatus() (BaseStatus's numbers where there is one).
/// </summary>
public static class Human
{
	public static class Status
	{
		public const int ForceMove = BaseStatus.ForceMove;
		public const int Build = BaseStatus.Building;
		public const int CreateFacility = BaseStatus.Building;
		public const int CheerUP = global::Status.DOING_SKILL;
	}
}
