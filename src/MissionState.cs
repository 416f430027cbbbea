/// <summary>
/// How far a player is with a mission. The server sends the number as "state", in the order a
/// mission goes through: new, not yet achieved, cleared (reward waiting), reward received.
/// </summary>
public enum MissionState
{
	New = 0,				// 新規
	NotAchieved = 1,		// 未達成
	Clear = 2,				// 達成 (報酬受取可能)
	RewardReceived = 3,		// 報酬受取済み
}
