using System.Collections.Generic;

/// <summary>
/// Kind of a gacha pick-up: a weapon and costume set, one of them, or both.
/// </summary>
public enum PickUpType
{
	EquipSet,
	WeaponOnly,
	CostumeOnly,
	Both,
}

/// <summary>
/// One gacha of the gachaUpdate reply (or of a chance time).
/// </summary>
public class GachaData
{
	public int Id { get; set; }
	public string Name { get; set; }
	public GachaMaker Marker { get; set; }
	public string MarkerText { get; set; }
	public int LeftTime { get; set; }
	public List<GachaPickUpData> PickUpList { get; set; }
	public List<GachaButtonData> Buttons { get; set; }
}

/// <summary>
/// A pick-up shown on a gacha's wall.
/// </summary>
public class GachaPickUpData
{
	public string WallImgUrl { get; set; }
	public PickUpType Type { get; set; }
	public string CharaModelId { get; set; }
	public int CostumeId { get; set; }
	public CostumeData Costume { get; set; }
	public int WeaponId { get; set; }
	public WeaponData Weapon { get; set; }
	public IdleAnimType IdleAnimType { get; set; }
}

/// <summary>
/// A draw button of a gacha: its cost type, draw count and price.
/// </summary>
public class GachaButtonData
{
	public int Id { get; set; }
	public GachaCostType Type { get; set; }
	public int Count { get; set; }
	public int Price { get; set; }
	public string Text { get; set; }
	public int Enabled { get; set; }
}

/// <summary>
/// The gachaDetail reply: rates per rarity and the item lists per rarity.
/// </summary>
public class GachaProvideData
{
	public Dictionary<string, string> RarityPerSet { get; set; }
	public Dictionary<string, List<string>> WeaponList { get; set; }
	public Dictionary<string, List<string>> CostumeList { get; set; }
}
