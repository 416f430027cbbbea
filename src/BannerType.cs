/// <summary>
/// バナーの出現場所
/// </summary>
public enum BannerType
{
	Home = 0,
	LoadingScreen = 1,
	RubyShop = 2,
	/// <summary>
	/// Jumps to 10 after RubyShop's 2; the members below continue 11 through 18.
	/// </summary>
	HomeTips = 10,
	CharaDetailTips,
	EvoMaterialTips,
	DifficultyTips,
	BattleCameraTips,
	MultiCoopTips,
	MultiCoopBattleTips,
	MultiPvpTips,
	ResultSkillTips,
}
