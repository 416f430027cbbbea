using System.Collections.Generic;

/// <summary>
/// What carries over when a lost battle is continued: the time and drops so far and the enemy
/// castle's hp.
/// </summary>
public class BattleContinueData
{
	public bool IsContinued { get; set; }
	public float ClearTimeSec { get; set; }
	/// <summary>
	/// Items dropped so far, by the number of the enemy that dropped them.
	/// </summary>
	public Dictionary<int, int> DropPickupIds { get; set; }
	public int EnemyCastleHp { get; set; }

	public BattleContinueData()
	{
		DropPickupIds = new Dictionary<int, int>();
	}
}
