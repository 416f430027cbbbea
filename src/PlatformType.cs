// The game's own build platform list; PlatformTypeExtension (PlatformSetting.cs) maps it to short names.
/// <summary>
/// Build platform, in the order PlatformTypeExtension.ToStringShort expects.
/// </summary>
public enum PlatformType
{
	appstore,
	android,
	amazon,
}
