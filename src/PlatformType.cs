/// <summary>
/// Build platform, in the order PlatformTypeExtension.ToStringShort expects.
/// </summary>
public enum PlatformType
{
	appstore,
	android,
	amazon,
}
