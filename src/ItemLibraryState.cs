/// <summary>
/// Four states numbered 0 to 3; NotFound is 0, the default value of a new variable.
/// </summary>
public enum ItemLibraryState
{
	NotFound,
	Discovered,
	Carried,
	Other
}
