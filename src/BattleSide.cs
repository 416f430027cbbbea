/// <summary>
/// バトル陣営
/// </summary>
public enum BattleSide
{
	Player = 0,	// プレイヤ側の陣営
	Enemys,	// 敵側の陣営
	/// <summary>
	/// Unknown is 2 and comes after both real sides.
	/// </summary>
	Unknown,
};
