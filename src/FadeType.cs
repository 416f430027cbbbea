/// <summary>
/// Four fade kinds numbered 0 to 3; Length is 4, and NoneSelected follows it as 5.
/// </summary>
public enum FadeType
{
	Normal,
	LeftWave,
	ResultWin,
	ResultLose,
	Length,
	NoneSelected
}
