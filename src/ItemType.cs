public enum ItemType
{
	Weapon,
	Costume,
	Ruby,
	Gold,
	EvoMaterial,
	Character,
	/// <summary>
	/// Length is 6, the count of item kinds, so it must stay last.
	/// </summary>
	Length
}
