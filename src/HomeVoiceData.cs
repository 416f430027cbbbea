/// <summary>
/// One home voice bank of the updateSceneHome reply, with its pick weight and time zone.
/// </summary>
public class HomeVoiceData
{
	public string BankFormatName { get; set; }
	public int Weight { get; set; }
	public int TimeZone { get; set; }
}
