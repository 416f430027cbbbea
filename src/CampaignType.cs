/// <summary>
/// キャンペーンのタイプ
/// </summary>
public enum CampaignType
{
	/// <summary>
	/// None is 0, so a default value means no campaign.
	/// </summary>
	None = 0,		// 指定なし
	StaminaHalf,	// スタミナ半減
	ExpDouble,		// 獲得経験値2倍
}
