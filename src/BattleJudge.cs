/// <summary>
/// 戦闘結果
/// </summary>
public enum BattleJudge
{
	/// <summary>
	/// None is 0, so a default value reads as battle not finished.
	/// </summary>
	None,			// 戦闘は終了していない
	Win,			// 戦闘に勝利した
	Lose,			// 戦闘に敗北した
	Draw,			// 戦闘がドローした
}
