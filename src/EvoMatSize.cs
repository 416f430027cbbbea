/// <summary>
/// Four material sizes numbered 0 to 3; Length is 4, their count.
/// </summary>
public enum EvoMatSize
{
	Small = 0,
	Medium = 1,
	Large = 2,
	Super = 3,
	Length = 4
}
