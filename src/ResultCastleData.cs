/// <summary>
/// The castle part of the battleWinResult reply: level, experience, stats and stamina before and after.
/// </summary>
public class ResultCastleData
{
	public string ModelId { get; set; }
	public string NewModelId { get; set; }
	public int BaseLevel { get; set; }
	public int CapMaxLv { get; set; }
	public int BaseExp { get; set; }
	public int LastExp { get; set; }
	public int[] TargetExpList { get; set; }
	public int BaseVar { get; set; }
	public int NewVar { get; set; }
	public int NowHp { get; set; }
	public int NewHp { get; set; }
	public int BaseStamina { get; set; }
	public int NewStamina { get; set; }
}

/// <summary>
/// The reward stars of the battleWinResult reply.
/// </summary>
public class RewardStarsInfo
{
	public int WinStar { get; set; }
	public int TimeStar { get; set; }
	public int DamageStar { get; set; }
}

/// <summary>
/// The player a result character belongs to.
/// </summary>
public class ResultUserData
{
	public string UserID { get; set; }
	public string UserName { get; set; }
}
