/// <summary>
/// Two cost types, Ruby as 0 and Gold as 1, in declaration order.
/// </summary>
public enum GachaCostType
{
	Ruby,
	Gold
}
