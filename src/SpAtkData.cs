using System.Collections.Generic;

/// <summary>
/// A weapon's special attack: against which unit sizes it is stronger, and by how much.
/// </summary>
public class SpAtkData
{
	/// <summary>
	/// The master data's special attack type number.
	/// </summary>
	public enum SpAtkType
	{
		TYPE0 = 0,
	}

	public int Id { get; set; }
	public SpAtkType Type { get; set; }
	public List<UnitData.SIZE> TargetSizeList { get; set; }
	public List<float> PowerList { get; set; }
}
