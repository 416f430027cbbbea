/// <summary>
/// The player's status as the userStatus reply gives it (plus the home reply's counters).
/// </summary>
public class UserStatusData
{
	/// <summary>
	/// State of a home menu feature; the reply sends it as a number (coopUnLock, pvpUnLock, gvgUnLock).
	/// </summary>
	public enum FuncState
	{
		Lock = 0,
		Unlocked = 1,
		DirectUnlock = 2,
	}

	public string UserID { get; set; }
	public string Name { get; set; }
	public int LoginDayTotal { get; set; }
	public int Nice { get; set; }
	public int NiceEnable { get; set; }
	public int PhotonId { get; set; }
	public AgeType MyAge { get; set; }
	public int Level { get; set; }
	public int MaxLevel { get; set; }
	public int PrevExp { get; set; }
	public int NowExp { get; set; }
	public int TargetExp { get; set; }
	public int NowStamina { get; set; }
	public int MaxStamina { get; set; }
	public bool IsRecoverCounted { get; set; }
	public int RecoverStaminaSec { get; set; }
	public int RecoverPerSec { get; set; }
	public int RecoverPerStamina { get; set; }
	public int Ruby { get; set; }
	public int FreeRuby { get; set; }
	public int ChargedRuby { get; set; }
	public int Gold { get; set; }
	public int AddRuby { get; set; }
	public int AddGold { get; set; }
	public int CarryItemNow { get; set; }
	public int CarryItemMax { get; set; }

	// castle
	public string ModelId { get; set; }
	public int Variation { get; set; }
	public int Hp { get; set; }
	public int Defence { get; set; }

	public FuncState CoopState { get; set; }
	public FuncState PvpState { get; set; }
	public FuncState GuildState { get; set; }
	public PvP.BattleRankData MyBpRank { get; set; }

	public int PostUnreadCount { get; set; }
	public bool ChanceTimeRight { get; set; }
}
