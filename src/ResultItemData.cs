/// <summary>
/// One reward of the battleWinResult reply (its rewardList): what it is, which box it came in and
/// whether it is new.
/// </summary>
public class ResultItemData
{
	public ItemType Type { get; set; }
	/// <summary>
	/// 0 for an item dropped in battle; other values are clear and grade rewards.
	/// </summary>
	public int RewardType { get; set; }
	public int BoxType { get; set; }
	public int Id { get; set; }
	public int Rarity { get; set; }
	public string ModelId { get; set; }
	public string SubModelId { get; set; }
	public UnitData.SIZE UnitSize { get; set; }
	public int GoldNum { get; set; }
	public int RubyNum { get; set; }
	public int EvoMaterialNum { get; set; }
	/// <summary>
	/// Index into ResultsData.NewGetItemList of the newly got item, or -1 when the item is not new.
	/// </summary>
	public int State { get; set; }
}
