using UnityEngine;

/// <summary>
/// Converts between map cells and world positions. A cell is GRID_SIZE world units wide; cell
/// (x, y) spans x..x+1 on the world x axis and -y-1..-y on the world z axis (the map's y grows
/// toward the camera, the world's z away from it), so its centre is ((x + 0.5), 0, -(y + 0.5)).
/// </summary>
public class GridConverter
{
	public const float GRID_SIZE = 1.0f;

	public GridConverter()
	{
	}

	/// <summary>
	/// World x of the centre of column x.
	/// </summary>
	public static float GetCenterX(int x)
	{
		return (x + 0.5f) * GRID_SIZE;
	}

	/// <summary>
	/// World z of the centre of row y.
	/// </summary>
	public static float GetCenterZ(int y)
	{
		return -(y + 0.5f) * GRID_SIZE;
	}

	/// <summary>
	/// The cell that holds a world position (the height is ignored).
	/// </summary>
	public Point ConvertGridPosition(Vector3 position)
	{
		int x = (int)System.Math.Floor(position.x / GRID_SIZE);
		int y = (int)System.Math.Floor(-position.z / GRID_SIZE);
		return new Point(x, y);
	}

	/// <summary>
	/// Same as ConvertGridPosition.
	/// </summary>
	public Point GetGridPosition(Vector3 position)
	{
		return ConvertGridPosition(position);
	}

	/// <summary>
	/// World position of the centre of a cell, on the ground (y 0).
	/// </summary>
	public Vector3 ConvertPosition(Point grid)
	{
		return ConvertPosition(grid.x, grid.y);
	}

	public Vector3 ConvertPosition(int x, int y)
	{
		return new Vector3(GetCenterX(x), 0.0f, GetCenterZ(y));
	}
}
