/// <summary>
/// Counts kept during a battle for the missions.
/// </summary>
public class BattleMissionData
{
	public int KillEnemyNum { get; set; }
	public int KillEnemyUnitNum { get; set; }
	public int SummonCount { get; set; }
	public int ReviveCount { get; set; }
	public int GainHeartNum { get; set; }
	public int AchievedMaxHeart { get; set; }
}
