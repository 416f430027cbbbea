/// <summary>
/// One possible content of a pandora box, as the server sends it.
/// </summary>
public class PandoraBoxData
{
	public int BoxId { get; set; }
	public int GroupId { get; set; }
	public int Category { get; set; }
	public int Target { get; set; }
	public int CharaCount { get; set; }
	public int UnitCount { get; set; }
	public int Result { get; set; }
	public float Power { get; set; }
	public float Duration { get; set; }
	public int GoodBad { get; set; }
	public string EffectName { get; set; }
	public string SoundId { get; set; }
	public string Message { get; set; }
}
