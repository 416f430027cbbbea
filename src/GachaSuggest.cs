/// <summary>
/// Three values numbered 0 to 2 in declaration order; Normal is the default.
/// </summary>
public enum GachaSuggest
{
	Normal,
	R4Over,
	R5Confirm
}
