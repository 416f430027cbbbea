/// <summary>
/// How often a voice plays; passed to RunSummon as an int.
/// </summary>
public enum VoiceFrequencyType
{
	SUMMON = 0,
}
