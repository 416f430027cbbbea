using System;
using System.Collections.Generic;

namespace nsRouteSearch
{
	//-----------------------------------------------------------------
	// 標準の移動ルール
	//-----------------------------------------------------------------
	/// <summary>
	/// The plain movement rule, by MoveType:
	/// the *Step types move one neighbouring cell at a time (FourDirectionalStep: no diagonals);
	/// FourDirectional and EightDirectional move straight along a row, a column (and, for eight,
	/// a diagonal) over any number of open cells; Omnidirectional moves along any straight line
	/// whose cells are open. A move enters a cell only if that cell lets it pass in the move's
	/// direction (GridMap.IsPassable) and leaves one only in a direction the cell allows. With
	/// wallDiagonalMovement off, a diagonal step also needs both cells beside it open (no cutting
	/// past a wall's corner). Costs are straight-line lengths in cells; with usePriority each
	/// entered cell's length is weighted by its priority.
	/// </summary>
	public class DirectSimple : DirectBase
	{
		public MoveType moveType;
		public bool usePriority;
		public bool wallDiagonalMovement;

		public DirectSimple(MoveType a_moveType, bool a_usePriority)
		{
			moveType = a_moveType;
			usePriority = a_usePriority;
			wallDiagonalMovement = true;
		}

		public override float GetLinearStep(GridMap a_map, int a_fromIndex, int a_toIndex)
		{
			if (!a_map.IsIndexValid(a_fromIndex) || !a_map.IsIndexValid(a_toIndex) || a_fromIndex == a_toIndex)
			{
				return 0.0f;
			}
			int dx = a_map.GetX(a_toIndex) - a_map.GetX(a_fromIndex);
			int dy = a_map.GetY(a_toIndex) - a_map.GetY(a_fromIndex);
			float length = (float)Math.Sqrt(dx * dx + dy * dy);
			if (!usePriority)
			{
				return length;
			}
			// The length is shared out over the cells entered, each weighted by its priority.
			List<int> line = GetLine(a_map, a_fromIndex, a_toIndex);
			float sum = 0.0f;
			for (int i = 1; i < line.Count; i++)
			{
				sum += a_map.GetPriority(line[i]);
			}
			return length * sum / (line.Count - 1);
		}

		public override float GetDistance(GridMap a_map, int a_fromIndex, int a_toIndex)
		{
			if (!a_map.IsIndexValid(a_fromIndex) || !a_map.IsIndexValid(a_toIndex))
			{
				return 0.0f;
			}
			int dx = Math.Abs(a_map.GetX(a_toIndex) - a_map.GetX(a_fromIndex));
			int dy = Math.Abs(a_map.GetY(a_toIndex) - a_map.GetY(a_fromIndex));
			switch (moveType)
			{
				case MoveType.FourDirectional:
				case MoveType.FourDirectionalStep:
					return dx + dy;
				case MoveType.EightDirectional:
				case MoveType.EightDirectionalStep:
					return Math.Max(dx, dy) + (float)(Math.Sqrt(2.0) - 1.0) * Math.Min(dx, dy);
				default:
					return (float)Math.Sqrt(dx * dx + dy * dy);
			}
		}

		public override bool IsDirectly(GridMap a_map, int a_fromIndex, int a_toIndex)
		{
			if (!a_map.IsIndexValid(a_fromIndex) || !a_map.IsIndexValid(a_toIndex))
			{
				return false;
			}
			if (a_fromIndex == a_toIndex)
			{
				return true;
			}
			int dx = a_map.GetX(a_toIndex) - a_map.GetX(a_fromIndex);
			int dy = a_map.GetY(a_toIndex) - a_map.GetY(a_fromIndex);
			int adx = Math.Abs(dx);
			int ady = Math.Abs(dy);
			switch (moveType)
			{
				case MoveType.FourDirectionalStep:
					if (adx + ady != 1) return false;
					break;
				case MoveType.EightDirectionalStep:
					if (Math.Max(adx, ady) != 1) return false;
					break;
				case MoveType.FourDirectional:
					if (adx != 0 && ady != 0) return false;
					break;
				case MoveType.EightDirectional:
					if (adx != 0 && ady != 0 && adx != ady) return false;
					break;
			}
			List<int> line = GetLine(a_map, a_fromIndex, a_toIndex);
			for (int i = 1; i < line.Count; i++)
			{
				if (!CanStep(a_map, line[i - 1], line[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// One move between neighbouring cells.
		/// </summary>
		private bool CanStep(GridMap a_map, int a_fromIndex, int a_toIndex)
		{
			int dx = a_map.GetX(a_toIndex) - a_map.GetX(a_fromIndex);
			int dy = a_map.GetY(a_toIndex) - a_map.GetY(a_fromIndex);
			Direction horizontal = (dx < 0) ? Direction.Left : (dx > 0) ? Direction.Right : Direction.None;
			Direction vertical = (dy > 0) ? Direction.Down : (dy < 0) ? Direction.Up : Direction.None;
			Direction direction = horizontal | vertical;
			if ((a_map.GetDirection(a_fromIndex) & direction) != direction)
			{
				return false;
			}
			if (!a_map.IsPassable(a_toIndex, direction))
			{
				return false;
			}
			if (dx != 0 && dy != 0 && !wallDiagonalMovement)
			{
				// Both cells beside a diagonal step must be open for the straight moves into them.
				int side1 = a_map.GetIndexMove(a_fromIndex, dx, 0);
				int side2 = a_map.GetIndexMove(a_fromIndex, 0, dy);
				if (!a_map.IsIndexValid(side1) || !a_map.IsPassable(side1, horizontal))
				{
					return false;
				}
				if (!a_map.IsIndexValid(side2) || !a_map.IsPassable(side2, vertical))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The cells of the straight line from a_fromIndex to a_toIndex, both included, each a
		/// neighbour (diagonals too) of the one before (Bresenham).
		/// </summary>
		private static List<int> GetLine(GridMap a_map, int a_fromIndex, int a_toIndex)
		{
			List<int> line = new List<int>();
			int x0 = a_map.GetX(a_fromIndex);
			int y0 = a_map.GetY(a_fromIndex);
			int x1 = a_map.GetX(a_toIndex);
			int y1 = a_map.GetY(a_toIndex);
			int dx = Math.Abs(x1 - x0);
			int dy = -Math.Abs(y1 - y0);
			int sx = (x0 < x1) ? 1 : -1;
			int sy = (y0 < y1) ? 1 : -1;
			int err = dx + dy;
			while (true)
			{
				line.Add(a_map.GetIndex(x0, y0));
				if (x0 == x1 && y0 == y1)
				{
					break;
				}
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
			}
			return line;
		}
	}
}
