/// <summary>
/// バトルの種類
/// </summary>
public enum BattleMode
{
	/// <summary>
	/// Values are implicit, so reordering the entries changes them.
	/// </summary>
	Single = 0,	// シングルバトル
	Multi,		// マルチバトル
	PvP,		// 対人バトル
	GvG,		// ギルドバトル
};
