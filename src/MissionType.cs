/// <summary>
/// The kind of a mission, as the mission master's "type" number gives it. The game reads no
/// particular kind, so no value is named.
/// </summary>
public enum MissionType
{
}
