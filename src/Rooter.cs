using System;
using System.Collections.Generic;

/// <summary>
/// The older path finder, working on BaseGridMap cells: an A* search over the eight neighbours
/// (no cutting past a closed cell's corner; a diagonal costs about 1.414), then ConvertToSmoothRoot
/// drops the corners a straight line can skip. A cell is open when the map has it, it is
/// reachable and it is not in the block list; the goal is open whatever the block list says.
/// CachedSearchRoot keeps its last answer and gives it again while start, goal, map and block
/// list stay the same.
/// </summary>
public class Rooter
{
	private Point start;
	private Point goal;
	private BaseGridMap gridMap;
	// The cell that is open whatever the block list says (the goal of the current work).
	private Point exempt;

	private NodeHolder cachedHolder;
	private Point cachedStart;
	private Point cachedGoal;
	private BaseGridMap cachedMap;
	private List<Point> cachedBlockList;

	public Rooter()
	{
	}

	public void Init(Point start, Point goal, BaseGridMap gridMap)
	{
		this.start = start;
		this.goal = goal;
		this.gridMap = gridMap;
	}

	/// <summary>
	/// The route from start to goal as the goal's node, or null when there is none.
	/// </summary>
	public NodeHolder CachedSearchRoot(List<Point> blockList)
	{
		if (cachedBlockList != null && cachedMap == gridMap && cachedStart == start && cachedGoal == goal && SameList(cachedBlockList, blockList))
		{
			return cachedHolder;
		}
		cachedHolder = SearchRoot(blockList);
		cachedStart = start;
		cachedGoal = goal;
		cachedMap = gridMap;
		cachedBlockList = (blockList != null) ? new List<Point>(blockList) : new List<Point>();
		return cachedHolder;
	}

	private NodeHolder SearchRoot(List<Point> blockList)
	{
		exempt = goal;
		if (gridMap == null || gridMap.Get(start.x, start.y) == null || !IsOpen(goal, blockList))
		{
			return null;
		}
		Dictionary<Point, Node> openNodes = new Dictionary<Point, Node>();
		HashSet<Point> closed = new HashSet<Point>();
		Node first = new Node(start.x, start.y);
		first.G = 0.0f;
		first.F = Estimate(start);
		openNodes[start] = first;

		while (openNodes.Count > 0)
		{
			Node current = null;
			foreach (Node node in openNodes.Values)
			{
				if (current == null || node.F < current.F)
				{
					current = node;
				}
			}
			Point here = new Point(current.X, current.Y);
			if (here == goal)
			{
				return new NodeHolder(current);
			}
			openNodes.Remove(here);
			closed.Add(here);

			for (int dy = -1; dy <= 1; dy++)
			{
				for (int dx = -1; dx <= 1; dx++)
				{
					if (dx == 0 && dy == 0)
					{
						continue;
					}
					Point next = new Point(here.x + dx, here.y + dy);
					if (closed.Contains(next) || !CanStep(here, next, blockList))
					{
						continue;
					}
					float g = current.G + ((dx != 0 && dy != 0) ? 1.41421356f : 1.0f);
					Node known;
					if (openNodes.TryGetValue(next, out known) && known.G <= g)
					{
						continue;
					}
					Node node = new Node(next.x, next.y);
					node.G = g;
					node.F = g + Estimate(next);
					node.SetParent(current);
					openNodes[next] = node;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The route start, nodes... with every node dropped that a straight open line from the last
	/// kept node can pass over. The list begins with start's node and ends with the last node
	/// (goal's node when nodes is empty).
	/// </summary>
	public List<Node> ConvertToSmoothRoot(List<Node> nodes, Point start, Point goal, List<Point> blockList)
	{
		exempt = goal;
		List<Node> all = new List<Node>();
		all.Add(new Node(start.x, start.y));
		if (nodes == null || nodes.Count == 0)
		{
			if (start != goal)
			{
				all.Add(new Node(goal.x, goal.y));
			}
			return all;
		}
		all.AddRange(nodes);

		List<Node> result = new List<Node>();
		result.Add(all[0]);
		int anchor = 0;
		for (int i = 2; i < all.Count; i++)
		{
			if (!IsStraightOpen(all[anchor], all[i], blockList))
			{
				anchor = i - 1;
				result.Add(all[anchor]);
			}
		}
		result.Add(all[all.Count - 1]);
		return result;
	}

	private bool IsStraightOpen(Node from, Node to, List<Point> blockList)
	{
		int x0 = from.X;
		int y0 = from.Y;
		int dx = Math.Abs(to.X - x0);
		int dy = -Math.Abs(to.Y - y0);
		int sx = (x0 < to.X) ? 1 : -1;
		int sy = (y0 < to.Y) ? 1 : -1;
		int err = dx + dy;
		while (x0 != to.X || y0 != to.Y)
		{
			Point here = new Point(x0, y0);
			int e2 = 2 * err;
			if (e2 >= dy)
			{
				err += dy;
				x0 += sx;
			}
			if (e2 <= dx)
			{
				err += dx;
				y0 += sy;
			}
			if (!CanStep(here, new Point(x0, y0), blockList))
			{
				return false;
			}
		}
		return true;
	}

	private bool CanStep(Point from, Point to, List<Point> blockList)
	{
		if (!IsOpen(to, blockList))
		{
			return false;
		}
		if (from.x != to.x && from.y != to.y)
		{
			if (!IsOpen(new Point(to.x, from.y), blockList) || !IsOpen(new Point(from.x, to.y), blockList))
			{
				return false;
			}
		}
		return true;
	}

	private bool IsOpen(Point p, List<Point> blockList)
	{
		Grid grid = gridMap.Get(p.x, p.y);
		if (grid == null || !grid.IsReachable())
		{
			return false;
		}
		if (p == exempt)
		{
			return true;
		}
		return blockList == null || !blockList.Contains(p);
	}

	private float Estimate(Point p)
	{
		int dx = Math.Abs(goal.x - p.x);
		int dy = Math.Abs(goal.y - p.y);
		return Math.Max(dx, dy) + 0.41421356f * Math.Min(dx, dy);
	}

	private static bool SameList(List<Point> a, List<Point> b)
	{
		int countB = (b != null) ? b.Count : 0;
		if (a.Count != countB)
		{
			return false;
		}
		for (int i = 0; i < a.Count; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}
		return true;
	}
}
