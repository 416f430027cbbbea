/// <summary>
/// An effect to play: its model, whether it loops, and how it is carried.
/// </summary>
public class EffectFormat
{
	public string ModelId { get; set; }
	public bool IsLoop { get; set; }
	public int Carry { get; set; }
}
