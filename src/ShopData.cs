using System.Collections.Generic;

/// <summary>
/// The shopUpdate reply: the pick-up sets and the single items on sale.
/// </summary>
public class ShopData
{
	/// <summary>
	/// Currency picked for a purchase (sent as a number).
	/// </summary>
	public enum CurrencyType
	{
		Ruby,
		Gold,
	}

	public List<ShopPickupData> PickupList { get; set; }
	public List<ShopLineupData> LineupList { get; set; }
}

/// <summary>
/// One item on sale, a weapon (with its unit) or a costume.
/// </summary>
public class ShopLineupData
{
	public int Id { get; set; }
	public ItemType Type { get; set; }
	public int PriceRuby { get; set; }
	public int PriceGold { get; set; }
	public int OnSaleDate { get; set; }
	public int LeftTime { get; set; }
	public int OwnPersonCount { get; set; }
	public int WeaponId { get; set; }
	public WeaponData Weapon { get; set; }
	public UnitData Unit { get; set; }
	public int CostumeId { get; set; }
	public CostumeData Costume { get; set; }

	public string Name
	{
		get { return Type == ItemType.Weapon ? Weapon.Name : Costume.Name; }
	}

	public int Rarity
	{
		get { return Type == ItemType.Weapon ? Weapon.Rarity : Costume.Rarity; }
	}

	public int EvoRank
	{
		get { return Type == ItemType.Weapon ? Weapon.EvoRank : Costume.EvoRank; }
	}
}

/// <summary>
/// A pick-up set on sale; its id, prices and time left are those of its items.
/// </summary>
public class ShopPickupData
{
	public string PickUpName { get; set; }
	public string PickUpImgUrl { get; set; }
	public List<ShopLineupData> PickUpSet { get; set; }

	ShopLineupData First
	{
		get { return PickUpSet != null && PickUpSet.Count > 0 ? PickUpSet[0] : new ShopLineupData(); }
	}

	public int Id
	{
		get { return First.Id; }
	}

	public int LeftTime
	{
		get { return First.LeftTime; }
	}

	public int PriceRuby
	{
		get { return First.PriceRuby; }
	}

	public int PriceGold
	{
		get { return First.PriceGold; }
	}
}

/// <summary>
/// What the shopBuySend reply says was bought: a pick-up set or a single item.
/// </summary>
public class ShopBuyInfo
{
	public ShopPickupData PickupProductData { get; set; }
	public ShopLineupData SingleProductData { get; set; }
}
