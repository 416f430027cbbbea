/*
 * Answers route queries on a grid from a precomputed table of shorts, and reads such tables from
 * encrypted text assets. MakeTable runs one queue search from every valid cell of a GridMap and
 * stores, for each (from, goal) pair, the rootIndex of the queue entry that reached the goal. The
 * query methods read that table through the same m_table, so it must be built or passed in before
 * they give real answers; until then they return false, -1 or null. The near-grid searches walk
 * the grid again but only follow moves the table marks as direct. TableDataReader builds a
 * ShortTable from a header line plus one comma-separated row per cell.
 */
namespace nsRouteSearch
{
    using System.Collections.Generic;

    public class ShortTableSearch : SearchBase
    {
        /// <summary>
        /// Null until a table is passed in or MakeTable runs; isTableValid and every lookup below
        /// depend on it.
        /// </summary>
        private ShortTable m_table;

        /// <summary>
        /// Leaves the table empty, so queries return their "no table" values until MakeTable is
        /// called.
        /// </summary>
        public ShortTableSearch() : this((ShortTable) null)
        {
        }

        public ShortTableSearch(ShortTable a_table)
        {
            this.m_table = a_table;
        }

        public ShortTable table
        {
            get
            {
                return this.m_table;
            }
        }

        /// <summary>
        /// Replaces any existing table. Each valid cell gets its own search, so the work grows with
        /// the square of the map size. Indices are cast to short throughout, so the table expects
        /// cell indices that fit in a short.
        /// </summary>
        public void MakeTable(GridMap a_map, MoveType a_moveType)
        {
            this.m_table = new ShortTable((int) a_map.width, (int) a_map.height);
            DirectSimple a_direct = new DirectSimple(a_moveType, false);
            // Diagonal moves next to walls are turned off for every search in this table.
            a_direct.wallDiagonalMovement = false;
            for (short fromIndex = 0; fromIndex < (short) a_map.size; fromIndex = (short) (fromIndex + 1))
            {
                if (a_map.IsIndexValid((int) fromIndex))
                {
                    // Per-search step list: 0 at the start cell and -1 at every other cell, sized
                    // to the whole map.
                    List<float> a_list = new List<float>();
                    for (uint i = 0; i < a_map.size; i++)
                    {
                        a_list.Add((float) ((((long) fromIndex) == i) ? 0 : -1));
                    }
                    a_list[fromIndex] = 0f;
                    SearchBase.Queue queue = new SearchBase.Queue();
                    // The start entry uses fromIndex for all three index fields, with zero steps
                    // and direction 0.
                    SearchBase.QueueData start = new SearchBase.QueueData(fromIndex, fromIndex, fromIndex, 0f, 0f, (Direction) (byte) 0);
                    queue.PushData(start);
                    while (queue.Count > 0)
                    {
                        SearchBase.QueueData current = queue.PopData();
                        // Each popped entry overwrites the table cell for (fromIndex, goalIndex),
                        // so the value left is the rootIndex of the last entry popped for that
                        // goal.
                        this.m_table.Set(fromIndex, (short) current.goalIndex, (short) current.rootIndex);
                        // Expansion of neighbours and updates to a_list are left to the base
                        // class, which is given the same map and movement rules.
                        base.AddQueueNextData(queue, a_list, a_map, fromIndex, a_direct, Direction.Move8, current);
                    }
                }
            }
        }

        /// <summary>
        /// A route exists when the stored entry for the pair is itself a valid grid index.
        /// </summary>
        public bool IsRouteExist(short a_fromIndex, short a_toIndex)
        {
            if (!this.isTableValid)
            {
                return false;
            }
            return this.m_table.IsGridIndexValid(this.m_table.Get(a_fromIndex, a_toIndex));
        }

        /// <summary>
        /// True when the stored entry for the pair is the destination itself, which the near-grid
        /// searches use as their test for a one-step move.
        /// </summary>
        public bool IsDirectly(short a_fromIndex, short a_toIndex)
        {
            if (!this.isTableValid)
            {
                return false;
            }
            return (this.m_table.Get(a_fromIndex, a_toIndex) == a_toIndex);
        }

        public int GetObjectiveIndex(short a_fromIndex, short a_toIndex)
        {
            if (!this.isTableValid)
            {
                return -1;
            }
            // Returns the raw table entry, so it can be an invalid index when no route is stored.
            return (int) this.m_table.Get(a_fromIndex, a_toIndex);
        }

        public List<short> GetObjectiveIndexList(short a_fromIndex, short a_toIndex)
        {
            if (!this.isTableValid)
            {
                return null;
            }
            // Null when no table is loaded; otherwise the route comes from the table's own
            // GetRoute.
            return this.m_table.GetRoute(a_fromIndex, a_toIndex);
        }

        public bool isTableValid
        {
            get
            {
                return (this.m_table != null);
            }
        }

        /// <summary>
        /// Defaults to a fresh eight-directional DirectSimple with priority off.
        /// </summary>
        public int SearchValidNearGrid(int a_fromIndex, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            return this.SearchValidNearGrid(a_fromIndex, new DirectSimple(MoveType.EightDirectionalStep, false), a_directionEnum, a_invalidList);
        }

        /// <summary>
        /// Searches outward from a_fromIndex and returns the first popped cell that is not in
        /// a_invalidList, which can be the start cell itself; -1 if the start is invalid or every
        /// reachable cell is listed.
        /// </summary>
        public int SearchValidNearGrid(int a_fromIndex, DirectBase a_direct, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            if (!this.IsIndexValid(a_fromIndex))
            {
                return -1;
            }
            // Sized by mapSize, which is the table's size, not a GridMap's.
            List<float> stepList = new List<float>();
            for (uint i = 0; i < this.mapSize; i++)
            {
                stepList.Add((float) ((((long) a_fromIndex) == i) ? 0 : -1));
            }
            SearchBase.Queue queue = new SearchBase.Queue();
            SearchBase.QueueData start = new SearchBase.QueueData(a_fromIndex, a_fromIndex, a_fromIndex, 0f, 0f, (Direction) (byte) 0);
            queue.PushData(start);
            while (queue.Count > 0)
            {
                SearchBase.QueueData current = queue.PopData();
                if (!a_invalidList.Contains(current.goalIndex))
                {
                    return current.goalIndex;
                }
                foreach (Direction direction in a_directionEnum)
                {
                    // A direction that IsBack reports against the direction that reached the
                    // current cell is not tried.
                    if (direction.IsBack(current.lastDirection))
                    {
                        continue;
                    }
                    // GetIndexDirection only checks x bounds; y overflow is caught by the
                    // IsIndexValid test that follows.
                    int nextIndex = this.GetIndexDirection(current.goalIndex, direction);
                    if (!this.IsIndexValid(nextIndex))
                    {
                        continue;
                    }
                    // A neighbour is followed only when the table says the move from the current
                    // cell goes straight to it.
                    if (!this.IsDirectly((short) current.goalIndex, (short) nextIndex))
                    {
                        continue;
                    }
                    // Costs come from straight-line distances between cell centres, from both the
                    // previous cell and the current cell.
                    bool isPrevDirect = this.IsDirectly((short) current.prevIndex, (short) nextIndex);
                    float prevStep = this.GetLinearStep(current.prevIndex, nextIndex);
                    float currentStep = this.GetLinearStep(current.goalIndex, nextIndex);
                    SearchBase.QueueData next = current.MakeNext(a_fromIndex, nextIndex, a_direct, direction, isPrevDirect, prevStep, currentStep);
                    // The entry is queued only when both IsLessStep checks pass; stepList keeps
                    // the total step stored for each cell so later arrivals are compared against
                    // it.
                    if (!DirectBase.IsLessStep(current.totalStep, next.totalStep) && DirectBase.IsLessStep(stepList[next.goalIndex], next.totalStep))
                    {
                        stepList[next.goalIndex] = next.totalStep;
                        queue.PushData(next);
                    }
                }
            }
            // Reached when the queue empties without finding a cell outside a_invalidList.
            return -1;
        }

        public List<int> SearchValidNearGrids(int a_fromIndex, int a_getNum, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            return this.SearchValidNearGrids(a_fromIndex, new DirectSimple(MoveType.EightDirectionalStep, false), a_getNum, a_directionEnum, a_invalidList);
        }

        /// <summary>
        /// Same walk as SearchValidNearGrid, but collects cells outside a_invalidList in the order
        /// they are popped and stops once a_getNum are found; returns fewer, possibly none, if the
        /// queue runs out.
        /// </summary>
        public List<int> SearchValidNearGrids(int a_fromIndex, DirectBase a_direct, int a_getNum, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            if (!this.IsIndexValid(a_fromIndex))
            {
                return null;
            }
            List<int> list = new List<int>();
            List<float> stepList = new List<float>();
            for (uint i = 0; i < this.mapSize; i++)
            {
                stepList.Add((float) ((((long) a_fromIndex) == i) ? 0 : -1));
            }
            SearchBase.Queue queue = new SearchBase.Queue();
            SearchBase.QueueData start = new SearchBase.QueueData(a_fromIndex, a_fromIndex, a_fromIndex, 0f, 0f, (Direction) (byte) 0);
            queue.PushData(start);
            while (queue.Count > 0)
            {
                SearchBase.QueueData current = queue.PopData();
                if (!a_invalidList.Contains(current.goalIndex))
                {
                    list.Add(current.goalIndex);
                    // With a_getNum of 0 or less the first accepted cell still gets added before
                    // this check returns.
                    if (list.Count >= a_getNum)
                    {
                        return list;
                    }
                }
                foreach (Direction direction in a_directionEnum)
                {
                    if (direction.IsBack(current.lastDirection))
                    {
                        continue;
                    }
                    int nextIndex = this.GetIndexDirection(current.goalIndex, direction);
                    if (!this.IsIndexValid(nextIndex))
                    {
                        continue;
                    }
                    if (!this.IsDirectly((short) current.goalIndex, (short) nextIndex))
                    {
                        continue;
                    }
                    bool isPrevDirect = this.IsDirectly((short) current.prevIndex, (short) nextIndex);
                    float prevStep = this.GetLinearStep(current.prevIndex, nextIndex);
                    float currentStep = this.GetLinearStep(current.goalIndex, nextIndex);
                    SearchBase.QueueData next = current.MakeNext(a_fromIndex, nextIndex, a_direct, direction, isPrevDirect, prevStep, currentStep);
                    if (!DirectBase.IsLessStep(current.totalStep, next.totalStep) && DirectBase.IsLessStep(stepList[next.goalIndex], next.totalStep))
                    {
                        stepList[next.goalIndex] = next.totalStep;
                        queue.PushData(next);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Euclidean distance between two cells, for example (1,2) to (4,6) gives dx 3, dy 4 and
        /// returns 5; 0 for equal or invalid indices.
        /// </summary>
        public float GetLinearStep(int a_fromIndex, int a_toIndex)
        {
            if (!this.IsIndexValid(a_fromIndex))
            {
                return 0f;
            }
            if (!this.IsIndexValid(a_toIndex))
            {
                return 0f;
            }
            if (a_fromIndex == a_toIndex)
            {
                return 0f;
            }
            int fromX = this.GetX(a_fromIndex);
            int fromY = this.GetY(a_fromIndex);
            int dx = this.GetX(a_toIndex) - fromX;
            int dy = this.GetY(a_toIndex) - fromY;
            return (float) System.Math.Sqrt((double) (dx*dx + dy*dy));
        }

        /// <summary>
        /// Every coordinate helper returns -1 when no table is loaded.
        /// </summary>
        public int GetIndex(int a_x, int a_y)
        {
            if (!this.isTableValid)
            {
                return -1;
            }
            return (int) this.m_table.GetGridIndex(a_x, a_y);
        }

        public int GetX(int a_index)
        {
            if (!this.isTableValid)
            {
                return -1;
            }
            return this.m_table.GetGridX((short) a_index);
        }

        public int GetY(int a_index)
        {
            if (!this.isTableValid)
            {
                return -1;
            }
            return this.m_table.GetGridY((short) a_index);
        }

        /// <summary>
        /// -1 without a table; MakeTable sets it from the map width and height.
        /// </summary>
        public int mapSize
        {
            get
            {
                if (!this.isTableValid)
                {
                    return -1;
                }
                return this.m_table.mapSize;
            }
        }

        public int mapWidth
        {
            get
            {
                if (!this.isTableValid)
                {
                    return -1;
                }
                return this.m_table.mapWidth;
            }
        }

        public int mapHeight
        {
            get
            {
                if (!this.isTableValid)
                {
                    return -1;
                }
                return this.m_table.mapHeight;
            }
        }

        /// <summary>
        /// Index rules come from the table; false when none is loaded.
        /// </summary>
        public bool IsIndexValid(int a_index)
        {
            if (!this.isTableValid)
            {
                return false;
            }
            return this.m_table.IsGridIndexValid((short) a_index);
        }

        public bool IsXValid(int a_x)
        {
            if (!this.isTableValid)
            {
                return false;
            }
            return this.m_table.IsGridXValid(a_x);
        }

        public bool IsYValid(int a_y)
        {
            if (!this.isTableValid)
            {
                return false;
            }
            return this.m_table.IsGridYValid(a_y);
        }

        public bool IsCoordinateValid(int a_x, int a_y)
        {
            if (!this.isTableValid)
            {
                return false;
            }
            return this.m_table.IsCoordinateValid(a_x, a_y);
        }

        /// <summary>
        /// Moves within the row and rejects only x overflow. With width 10, index 23 and move
        /// (1,-1): x is 3, rowStart 20, x becomes 4, result 24 - 10 = 14. A y move off the map
        /// yields an out-of-range index that callers must check.
        /// </summary>
        public int GetIndexMove(int a_index, int a_moveX, int a_moveY)
        {
            int x = a_index % this.mapWidth;
            int rowStart = a_index - x;
            x += a_moveX;
            if (x < 0)
            {
                return -1;
            }
            if (x >= this.mapWidth)
            {
                return -1;
            }
            return ((rowStart + x) + (a_moveY * this.mapWidth));
        }

        /// <summary>
        /// Applies the direction's own x and y offsets.
        /// </summary>
        public int GetIndexDirection(int a_index, Direction a_direction)
        {
            return this.GetIndexMove(a_index, a_direction.moveX, a_direction.moveY);
        }
    }
}

/// <summary>
/// Loads route tables stored as encrypted text assets.
/// </summary>
public class TableDataReader
{
    /// <summary>
    /// Null when the asset cannot be created or the header does not match; the decrypted text is
    /// logged before parsing.
    /// </summary>
    public static nsRouteSearch.ShortTable MakeTableWithDecrypt(string a_assetName)
    {
        UnityEngine.TextAsset asset = Toolbox.Get<ModelCreator>().CreateTextAsset(a_assetName);
        if (asset == null)
        {
            return null;
        }
        string a_text = Encryptor.DecryptStringToBase64(asset.text, true);
        Console.Log("MakeTableWithDecrypt: " + a_text, true);
        // Lines are split on '\n' only.
        nsRouteSearch.ShortTable table = MakeTableWithStringArray(a_text.Split(new char[] { '\n' }));
        return table;
    }

    private static nsRouteSearch.ShortTable MakeTableWithStringArray(string[] a_data)
    {
        // The header pattern is not anchored, so it can match anywhere in the first line; the ver
        // value is matched but not read here.
        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(a_data[0], @"x(\d{1,}),y(\d{1,}),ver(\d{1,})");
        if (!match.Success)
        {
            return null;
        }
        int x = int.Parse(match.Groups[1].Value);
        int y = int.Parse(match.Groups[2].Value);
        int cellCount = x * y;
        System.Collections.Generic.List<short> list = new System.Collections.Generic.List<short>();
        for (int i = 0; i < cellCount; i++)
        {
            // Line i+1 holds the entries for cell i; short.Parse throws on a missing or
            // non-numeric value.
            string[] values = a_data[i + 1].Split(new char[] { ',' });
            for (int j = 0; j < cellCount; j++)
            {
                short value = short.Parse(values[j]);
                list.Add(value);
            }
        }
        return new nsRouteSearch.ShortTable(x, y, list);
    }
}
