/// <summary>
/// Sound bus. The numbers index SoundManager's volume array, filled in the order BGM, SE, Voice.
/// </summary>
public enum SoundCategory
{
	BGM = 0,
	SE,
	Voice,
}
