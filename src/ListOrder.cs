/// <summary>
/// Ascending or descending list order. The number is saved with the sort/filter settings, so Ascend
/// stays 0 (also the value of a setting never read) and Descend 1.
/// </summary>
public enum ListOrder
{
	Ascend = 0,		// 昇順
	Descend = 1,	// 降順
	/// <summary>
	/// No order chosen yet.
	/// </summary>
	None = 2,
}
