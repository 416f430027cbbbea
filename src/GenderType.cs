/// <summary>
/// Female is 0 and Male is 1; NoneLength is 2, the count of the two before it.
/// </summary>
public enum GenderType
{
	Female = 0,
	Male = 1,
	NoneLength = 2
}
