using System.Collections.Generic;

/// <summary>
/// The score of a won battle, sent to the server (battleWin): time, how it was won, own castle's
/// hp left and the items picked up.
/// </summary>
public class BattleScoreData
{
	public float ClearTimeSec { get; set; }
	public JudgeType JudgeType { get; set; }
	public int LastMyCastleHp { get; set; }
	public List<int> DropPickupIds { get; set; }

	public BattleScoreData()
	{
		DropPickupIds = new List<int>();
	}
}
