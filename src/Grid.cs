/// <summary>
/// One cell of the battle map, as read from the stage data (see StageMaker.ConvertGridClass and
/// MultiBattleSharedLogic.ConvertGridFormatClass). Not nsRouteSearch.Grid, which is a cell of the
/// route search.
/// </summary>
public class Grid
{
	public int X { get; set; }
	public int Y { get; set; }
	/// <summary>
	/// Height of the cell; units on different levels do not attack each other.
	/// </summary>
	public int Level { get; set; }
	public BattleSide BattleSide { get; set; }
	public bool IsCastle { get; set; }
	public bool IsCastleCenter { get; set; }
	public bool IsStair { get; set; }
	public bool IsStrayHeart { get; set; }
	public bool IsHeartMachine { get; set; }
	public bool IsPond { get; set; }
	public bool IsPandoraBox { get; set; }
	public bool IsPandoraSpawn { get; set; }

	public Grid()
	{
		BattleSide = BattleSide.Unknown;
	}

	public Grid(int x, int y) : this()
	{
		X = x;
		Y = y;
	}

	/// <summary>
	/// Plain ground: a unit may stand here. Castles, ponds and stairs are not plain, and the maps
	/// list every other cell as a wall.
	/// </summary>
	public bool IsPlane()
	{
		return !IsCastle && !IsPond && !IsStair;
	}

	/// <summary>
	/// A route may pass through this cell: everything but castles and ponds (stairs link levels).
	/// </summary>
	public bool IsReachable()
	{
		return !IsCastle && !IsPond;
	}

	/// <summary>
	/// A tapped cell can be moved to.
	/// </summary>
	public bool CanReach()
	{
		return IsReachable();
	}
}
