using System.Collections.Generic;

/// <summary>
/// The loginBonus reply: the day and night reward lists, the next rewards and their dates.
/// </summary>
public class LoginBonusData
{
	/// <summary>
	/// Request and reply mode (sent as a number).
	/// </summary>
	public enum Mode
	{
		None = 0,
		GetOrder = 1,
	}

	public Mode OpenMode { get; set; }
	public InType InType { get; set; }
	public List<ItemData> DaytimeList { get; set; }
	public List<ItemData> NightList { get; set; }
	public List<ItemData> NextList { get; set; }
	public string DaytimeExpirationDate { get; set; }
	public string NightExpirationDate { get; set; }
	public bool IsLastGet { get; set; }

	public LoginBonusData()
	{
	}

	/// <summary>
	/// Copies the values and the lists (the items themselves are shared).
	/// </summary>
	public LoginBonusData(LoginBonusData source)
	{
		OpenMode = source.OpenMode;
		InType = source.InType;
		DaytimeList = source.DaytimeList == null ? null : new List<ItemData>(source.DaytimeList);
		NightList = source.NightList == null ? null : new List<ItemData>(source.NightList);
		NextList = source.NextList == null ? null : new List<ItemData>(source.NextList);
		DaytimeExpirationDate = source.DaytimeExpirationDate;
		NightExpirationDate = source.NightExpirationDate;
		IsLastGet = source.IsLastGet;
	}
}
