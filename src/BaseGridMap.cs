using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle map: the cells read from the stage (fixedGridMap, indexed [y, x]), the lists of
/// special cells, and the route search over them (shortSearch, a table of first steps, and
/// nsGridMap or searchMap, depending on GameConst.IS_ENABLE_SEARCH_TABLE). MapInfo and
/// MultiBattleMapInfo fill it from a stage.
/// </summary>
public abstract class BaseGridMap
{
	public Grid[,] fixedGridMap;
	public int gridWidth;
	public int gridHeight;

	public List<Grid> PlayerCastleGridList;
	public List<Grid> EnemyCastleGridList;
	public List<Grid> StairsGridList;
	public List<Grid> StrayHeartGridList;
	public List<Grid> HeartGridList;
	public List<Grid> PlayerHeartMachineGridList;
	public List<Grid> EnemyHeartMachineGridList;
	public List<Grid> PondList;
	public List<Grid> PandoraSpawnGridList;
	public List<Grid> WallGridList;

	public Grid PlayerCastleCenterGrid;
	public Grid EnemyCastleCenterGrid;
	/// <summary>
	/// The cell of the pandora box on the field; null while there is none.
	/// </summary>
	public Grid PandoraGrid;

	public StageInfo stageInfo;

	// Route search. Fields, not properties: the subclasses pass them by ref.
	public nsRouteSearch.SearchMap nsGridMap;
	public nsRouteSearch.SearchMap searchMap;
	public nsRouteSearch.ShortTableSearch shortSearch;

	public virtual int GetWidth()
	{
		return gridWidth;
	}

	public virtual int GetHeight()
	{
		return gridHeight;
	}

	public StageInfo GetStageInfo()
	{
		return stageInfo;
	}

	public nsRouteSearch.ShortTableSearch GetShortSearch()
	{
		return shortSearch;
	}

	/// <summary>
	/// The route map whose cells callers set (searchMap when it exists, else nsGridMap).
	/// </summary>
	public nsRouteSearch.SearchMap GetSimpleMap()
	{
		return (searchMap != null) ? searchMap : nsGridMap;
	}

	/// <summary>
	/// Row-major index of a cell, as the route maps number them: x + y * width; -1 off the map.
	/// </summary>
	public int GetIndex(int x, int y)
	{
		if (IsOutOfRange(x, y))
		{
			return -1;
		}
		return x + (y * GetWidth());
	}

	public bool IsOutOfRange(int x, int y)
	{
		return x < 0 || y < 0 || x >= GetWidth() || y >= GetHeight();
	}

	/// <summary>
	/// The cell at (x, y), or null off the map or where the stage gave none.
	/// </summary>
	public Grid Get(int x, int y)
	{
		if (fixedGridMap == null || IsOutOfRange(x, y))
		{
			return null;
		}
		if (y >= fixedGridMap.GetLength(0) || x >= fixedGridMap.GetLength(1))
		{
			return null;
		}
		return fixedGridMap[y, x];
	}

	public float GetGridCenterPositionX(int x)
	{
		return GridConverter.GetCenterX(x);
	}

	/// <summary>
	/// World z of the centre of row y (the map's y is the world's z).
	/// </summary>
	public float GetGridCenterPositionY(int y)
	{
		return GridConverter.GetCenterZ(y);
	}

	/// <summary>
	/// World position of the middle of the whole map, on the ground.
	/// </summary>
	public Vector3 GetStageCenterPosition()
	{
		return new Vector3(GetWidth() * GridConverter.GRID_SIZE * 0.5f, 0.0f, -GetHeight() * GridConverter.GRID_SIZE * 0.5f);
	}

	public Point ConvertToPoint(Grid grid)
	{
		return new Point(grid.X, grid.Y);
	}

	public List<Point> ConvertToPointList(List<Grid> list)
	{
		List<Point> result = new List<Point>();
		if (list == null)
		{
			return result;
		}
		foreach (Grid grid in list)
		{
			result.Add(ConvertToPoint(grid));
		}
		return result;
	}

	public void GetAroundGridPosition(List<Point> list, int x, int y, int range)
	{
		GetAroundGridPosition(list, x, y, range, false);
	}

	/// <summary>
	/// Clears list and fills it with the cells on the map within range steps of (x, y), counting a
	/// diagonal as one step (a square of side 2 * range + 1), row by row from the top. The centre
	/// is included only when includeCenter is true.
	/// </summary>
	public void GetAroundGridPosition(List<Point> list, int x, int y, int range, bool includeCenter)
	{
		list.Clear();
		for (int j = y - range; j <= y + range; j++)
		{
			for (int i = x - range; i <= x + range; i++)
			{
				if (IsOutOfRange(i, j))
				{
					continue;
				}
				if (i == x && j == y && !includeCenter)
				{
					continue;
				}
				list.Add(new Point(i, j));
			}
		}
	}

	/// <summary>
	/// Clears dict and fills it with the eight cells around (x, y) that exist, keyed by
	/// MakeKey(i, j); ConvertI and ConvertJ read the coordinates back from a key.
	/// </summary>
	public void GetAroundGrid(Dictionary<string, Grid> dict, int x, int y)
	{
		dict.Clear();
		for (int j = y - 1; j <= y + 1; j++)
		{
			for (int i = x - 1; i <= x + 1; i++)
			{
				if (i == x && j == y)
				{
					continue;
				}
				Grid grid = Get(i, j);
				if (grid != null)
				{
					dict[MakeKey(i, j)] = grid;
				}
			}
		}
	}

	public static string MakeKey(int i, int j)
	{
		return i + "_" + j;
	}

	public int ConvertI(string key)
	{
		return int.Parse(key.Substring(0, key.IndexOf('_')));
	}

	public int ConvertJ(string key)
	{
		return int.Parse(key.Substring(key.IndexOf('_') + 1));
	}

	/// <summary>
	/// True when the straight line from start to goal (cell coordinates in x and z) passes through
	/// the wall cell (wallX, wallY), a unit square around its centre. Touching only a corner or an
	/// edge does not count, nor does a wall that is the start or goal cell itself.
	/// </summary>
	public bool IsCrossWall(Vector3 start, Vector3 goal, int wallX, int wallY)
	{
		if ((IsZero(start.x - wallX) && IsZero(start.z - wallY)) || (IsZero(goal.x - wallX) && IsZero(goal.z - wallY)))
		{
			return false;
		}
		const float half = 0.5f - 0.0001f;
		float dx = goal.x - start.x;
		float dz = goal.z - start.z;
		float t0 = 0.0f;
		float t1 = 1.0f;
		if (!ClipLine(-dx, start.x - (wallX - half), ref t0, ref t1)) return false;
		if (!ClipLine(dx, (wallX + half) - start.x, ref t0, ref t1)) return false;
		if (!ClipLine(-dz, start.z - (wallY - half), ref t0, ref t1)) return false;
		if (!ClipLine(dz, (wallY + half) - start.z, ref t0, ref t1)) return false;
		return t0 <= t1;
	}

	private static bool IsZero(float v)
	{
		return System.Math.Abs(v) < 0.0001f;
	}

	// One edge of the Liang-Barsky clip: keeps the part of the line on the inner side of the edge.
	private static bool ClipLine(float p, float q, ref float t0, ref float t1)
	{
		if (p == 0.0f)
		{
			return q >= 0.0f;
		}
		float r = q / p;
		if (p < 0.0f)
		{
			if (r > t1) return false;
			if (r > t0) t0 = r;
		}
		else
		{
			if (r < t0) return false;
			if (r < t1) t1 = r;
		}
		return true;
	}

	/// <summary>
	/// Writes the cells back into the route map: reachable cells may be passed in every direction,
	/// the others in none. Undoes cells that a search blocked for the time being.
	/// </summary>
	public void RevertSimpleMapGirdData()
	{
		nsRouteSearch.SearchMap map = GetSimpleMap();
		if (map == null)
		{
			return;
		}
		for (int y = 0; y < GetHeight(); y++)
		{
			for (int x = 0; x < GetWidth(); x++)
			{
				Grid grid = Get(x, y);
				bool reachable = grid != null && grid.IsReachable();
				map.SetGrid(GetIndex(x, y), reachable ? nsRouteSearch.Direction.All : nsRouteSearch.Direction.None);
			}
		}
	}

	/// <summary>
	/// Builds the table of first steps (shortSearch) from the cells themselves, with the route
	/// search's own classes, for a map whose route asset is not at hand. The size is taken from
	/// fixedGridMap; unreachable or missing cells are closed.
	/// </summary>
	public void MakeTable(nsRouteSearch.MoveType moveType)
	{
		gridHeight = fixedGridMap.GetLength(0);
		gridWidth = fixedGridMap.GetLength(1);
		nsRouteSearch.GridMap map = new nsRouteSearch.GridMap((uint)gridWidth, (uint)gridHeight);
		for (int y = 0; y < gridHeight; y++)
		{
			for (int x = 0; x < gridWidth; x++)
			{
				Grid grid = fixedGridMap[y, x];
				bool reachable = grid != null && grid.IsReachable();
				map.SetGrid(map.GetIndex(x, y), reachable ? nsRouteSearch.Direction.All : nsRouteSearch.Direction.None);
			}
		}
		shortSearch = new nsRouteSearch.ShortTableSearch();
		shortSearch.MakeTable(map, moveType);
	}
}
