/// <summary>
/// A costume's ability, from the master data.
/// </summary>
public class AbilityData
{
	public int Id { get; set; }
	public string Name { get; set; }
	public string IconName { get; set; }
	public string Detail { get; set; }
	public int Target { get; set; }
	public int Side { get; set; }
	public int Range { get; set; }
	public int Trigger { get; set; }
	public float Power { get; set; }
	public int EffectParameter { get; set; }
}
