/// <summary>
/// An item got for the first time in a battle (the newGetList of the battleWinResult reply): a
/// weapon with its unit, or a costume.
/// </summary>
public class NewItemData
{
	public ItemType Type { get; set; }
	public WeaponData Weapon { get; set; }
	public UnitData Unit { get; set; }
	public CostumeData Costume { get; set; }
}
