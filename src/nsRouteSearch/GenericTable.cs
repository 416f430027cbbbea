/*
 * Stores one DataType value for every ordered pair of cells on a width by height grid, in a flat
 * list of (width*height)^2 entries, and can follow those entries as next-step links to build a
 * route. Subclasses decide how a pair maps to a list index, what counts as invalid or equal, and
 * how a cell value maps to coordinates. Set and Get bounds-check that index before they touch the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------------------------------------------------
// 2차원 넓이값
//-----------------------------------------------------
namespace nsRouteSearch
{
    public abstract class GenericTable<DataType>
    {
        protected abstract int GetTableIndex(DataType a_from, DataType a_to);
        protected abstract DataType DefaultValue(int a_index);
        protected abstract DataType InvalidValue();
        protected abstract bool IsInvalid(DataType a_data);
        protected abstract bool IsSame(DataType a_dataA, DataType a_dataB);

        public abstract DataType GetGridIndex(int a_x, int a_y);
        public abstract int GetGridX(DataType a_gridIndex);
        public abstract int GetGridY(DataType a_gridIndex);
        public abstract bool IsGridIndexValid(DataType a_gridIndex);

        /// <summary>
        /// Fills every entry through DefaultValue while the base constructor runs, so a subclass's
        /// DefaultValue cannot rely on fields that its own constructor body assigns. Example: a 4
        /// by 3 grid gives 12 cells and 144 entries.
        /// </summary>
        public GenericTable(int a_width, int a_height)
        {
            m_width = a_width;
            m_height = a_height;
            m_gridNum = a_width * a_height;

            m_data = new List<DataType>();
            InitData();
        }
        /// <summary>
        /// The list is kept as given, with no check that its count equals tableSize; Get and Set
        /// only compare indices against tableSize.
        /// </summary>
        public GenericTable(int a_width, int a_height, List<DataType> a_data)
        {
            m_width = a_width;
            m_height = a_height;
            m_gridNum = a_width * a_height;

            m_data = a_data;
        }
        private void InitData()
        {
            for (int i = 0; i < tableSize; ++i)
            {
                m_data.Add(DefaultValue(i));
            }
        }

        /// <summary>
        /// An index outside the table is ignored without notice, whereas Get returns InvalidValue
        /// for it.
        /// </summary>
        public void Set(DataType a_from, DataType a_to, DataType a_data)
        {
            int tableIndex = GetTableIndex(a_from, a_to);
            if (IsIndexValid(tableIndex) == false)
                return;
            m_data[tableIndex] = a_data;
        }
        public DataType Get(DataType a_from, DataType a_to)
        {
            int tableIndex = GetTableIndex(a_from, a_to);
            if (IsIndexValid(tableIndex) == false)
                return InvalidValue();
            return m_data[tableIndex];
        }
        /// <summary>
        /// from에서 to로 도착하는 최적의 경로를 얻습니다.<br />
        /// <b>from에는 이동의 경로가 포함되지 않습니다.</b><br />
        /// ex) 1번에서 3번으로 이동 : 1 -> 2 -> 3 -> 5 으로 이동하려 할 때<br />
        /// from = 1, to = 3 -> { 2, 3 }을 반환합니다.
        /// </summary>
        public List<DataType> GetRoute(DataType a_from, DataType a_to)
        {
            // Each step looks up the next cell from the current one toward the goal. With entries
            // 1→2 and 2→3 for goal 3, starting from 1 gives {2, 3}. The walk stops early on an
            // invalid entry or on an entry that points back at the current cell, so the list may
            // not end at a_to.
            List<DataType> route = new List<DataType>();
            DataType now = a_from;
            do
            {
                DataType next = Get(now, a_to);
                if (IsInvalid(next))
                    break;
                if (IsSame(now, next))
                    break;

                route.Add(next);
                now = next;
            }
            while (IsSame(now, a_to) == false);
            return route;
        }

        protected bool IsIndexValid(int a_tableIndex)
        {
            if (a_tableIndex < 0)
                return false;
            if (a_tableIndex >= tableSize)
                return false;
            return true;
        }

        /// <summary>
        /// CSV파일 추출용
        /// </summary>
        public List<DataType> ExportData()
        {
            // Returns the internal list itself, so changes made to it change the table.
            return m_data;
        }

        public int tableSize
        {
            get { return m_gridNum * m_gridNum; }
        }
        public int mapSize
        {
            get { return m_gridNum; }
        }
        public int mapWidth { get { return m_width; } }
        public int mapHeight { get { return m_height; } }
        public bool IsGridXValid(int a_x)
        {
            if (a_x < 0)
                return false;
            if (a_x >= mapWidth)
                return false;
            return true;
        }
        public bool IsGridYValid(int a_y)
        {
            if (a_y < 0)
                return false;
            if (a_y >= mapHeight)
                return false;
            return true;
        }
        public bool IsCoordinateValid(int a_x, int a_y)
        {
            return IsGridXValid(a_x) && IsGridYValid(a_y);
        }

        private List<DataType> m_data;
        private int m_gridNum;
        private int m_width;
        private int m_height;
    }
}
