/// <summary>
/// 成功レベル
/// </summary>
public enum EnhancementSuccessLv
{
	Success = 0,	// 成功
	GreatSuccess,	// 大成功
	SuperSuccess,	// 超成功
	/// <summary>
	/// Equals 3, the number of levels; keep it last.
	/// </summary>
	NumOfEnhancementSuccessLv
};
