/// <summary>
/// Two states: None is 0 and the default, and New is 1.
/// </summary>
public enum ItemState
{
	None,
	New
}
