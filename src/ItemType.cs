public enum ItemType
{
	Weapon,
	Costume,
	Ruby,
	Gold,
	EvoMaterial,
	/// <summary>
	/// Length is 5, the count of item kinds, so it must stay last.
	/// </summary>
	Length
}
