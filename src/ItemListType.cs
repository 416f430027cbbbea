/// <summary>
/// Seven list kinds from None as 0 to PictureBook as 6; None is the default.
/// </summary>
public enum ItemListType
{
	None,
	Change,
	SelectMaterial,
	SelectBase,
	SelectEvolution,
	Warehouse,
	PictureBook
}
