using System.Collections.Generic;

/// <summary>
/// The outcome of a battle as the server answers it: the cleared or lost quest, the castle's and
/// characters' gains, the rewards and stars.
/// </summary>
public class ResultsData
{
	public StageQuestData ClearInfo { get; set; }
	public StageQuestData LoseInfo { get; set; }
	public ResultCastleData Castle { get; set; }
	public List<ResultCharaData> Characters { get; set; }
	public List<ResultItemData> RewardItemList { get; set; }
	public List<NewItemData> NewGetItemList { get; set; }
	public RewardStarsInfo RewardStars { get; set; }
	public string GachaUnlockName { get; set; }

	/// <summary>
	/// A co-op battle won as a guest (not the host).
	/// </summary>
	public bool IsCoopWinGest
	{
		get { return ClearInfo != null && ClearInfo.PlayType == PlayType.MultiCoop && !ClearInfo.IsAfterCoopHost; }
	}

	/// <summary>
	/// A co-op battle lost as a guest (not the host).
	/// </summary>
	public bool IsCoopLoseGest
	{
		get { return LoseInfo != null && LoseInfo.PlayType == PlayType.MultiCoop && !LoseInfo.IsAfterCoopHost; }
	}
}
