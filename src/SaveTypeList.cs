/// <summary>
/// The positions in a screen's saved sort/filter array. The order is the array's layout
/// (SortFilterLoadSave.SaveSortFilterDB writes filter, sort, order, menu type, equipped-first), and
/// Count is its length.
/// </summary>
public enum SaveTypeList
{
	Filter = 0,
	Sort = 1,
	Order = 2,
	SortType = 3,
	EquippedItemWithFrontOfList = 4,
	Count = 5,
}
