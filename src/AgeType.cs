public enum AgeType
{
	None = 0,		// 無 
	Past,			// 過去 
	Present,		// 現在 
	Future,			// 未来		
	Another,		// もう１つの未来
	/// <summary>
	/// Length is 5 and includes None in the count.
	/// </summary>
	Length,
};
