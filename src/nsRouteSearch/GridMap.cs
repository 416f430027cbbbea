/*
 * Keeps a width by height grid of Grid cells in one flat array in row-major order, with index = x
 * + y*width, and provides index and coordinate conversion, neighbour lookup, and per-cell
 * direction, priority and occupancy. Of the SearchMap members, it implements only size and
 * isGridChanged; every other member throws NotSupportedException. Each setter ORs the cell's
 * "changed" result into a single dirty flag, which stays set until GridFix clears it.
 */
using System;
using System.Collections.Generic;

namespace nsRouteSearch
{
    public class GridMap : nsRouteSearch.SearchMap
    {
        #region 멤버변수들
        uint m_sizeX;
        uint m_sizeY;

        // 이차원 배열을 일차원으로 변환하여 보관하자!!
        Grid[] m_data;
        #endregion

        #region SearchMap 구현

        #region 미사용 함수
        /// <summary>
        /// These explicit interface members are reachable only through a SearchMap reference, and
        /// every one in this region throws.
        /// </summary>
        int SearchMap.GetObjectiveIndex(int a_nowIndex, int a_goalIndex)
        {
            throw new NotSupportedException();
        }
        int SearchMap.GetObjectiveIndex(int a_nowIndex, int a_goalIndex, DirectBase a_direct)
        {
            throw new NotSupportedException();
        }

        List<int> SearchMap.GetObjectiveIndexList(int a_nowIndex, int a_goalIndex)
        {
            throw new NotSupportedException();
        }
        List<int> SearchMap.GetObjectiveIndexList(int a_nowIndex, int a_goalIndex, DirectBase a_direct)
        {
            throw new NotSupportedException();
        }

        int SearchMap.GetNearest(int a_fromIndex, int a_toIndex)
        {
            throw new NotSupportedException();
        }

        int SearchMap.GetNearest(int a_fromIndex, int a_toIndex, float a_limitStep)
        {
            throw new NotSupportedException();
        }

        int SearchMap.GetNearest(int a_fromIndex, int a_toIndex, DirectBase a_direct)
        {
            throw new NotSupportedException();
        }

        int SearchMap.GetNearest(int a_fromIndex, int a_toIndex, DirectBase a_direct, float a_limitStep)
        {
            throw new NotSupportedException();
        }

        List<int> SearchMap.GetNearestList(int a_fromIndex, int a_toIndex)
        {
            throw new NotSupportedException();
        }

        List<int> SearchMap.GetNearestList(int a_fromIndex, int a_toIndex, float a_limitStep)
        {
            throw new NotSupportedException();
        }

        List<int> SearchMap.GetNearestList(int a_fromIndex, int a_toIndex, DirectBase a_direct)
        {
            throw new NotSupportedException();
        }

        List<int> SearchMap.GetNearestList(int a_fromIndex, int a_toIndex, DirectBase a_direct, float a_limitStep)
        {
            throw new NotSupportedException();
        }

        int SearchMap.SearchValidNearGrid(int a_fromIndex, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            throw new NotSupportedException();
        }

        int SearchMap.SearchValidNearGrid(int a_fromIndex, DirectBase a_direct, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            throw new NotSupportedException();
        }

        List<int> SearchMap.SearchValidNearGrids(int a_fromIndex, int a_getNum, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            throw new NotSupportedException();
        }

        List<int> SearchMap.SearchValidNearGrids(int a_fromIndex, DirectBase a_direct, int a_getNum, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            throw new NotSupportedException();
        }

        bool SearchMap.usePriority
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        MoveType SearchMap.moveType
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        /// <summary>
        /// Forwards to the public property of the same name, so the interface and the class report
        /// the same value.
        /// </summary>
        uint SearchMap.size
        {
            get { return size; }
        }
        bool SearchMap.isGridChanged
        {
            get { return isGridChanged; }
        }
        #endregion

        #region 생성자
        public GridMap(uint a_width, uint a_height)
        {
            Initialize(a_width, a_height);
        }
        #endregion

        #region 판정, 계산 함수들
        /// <summary>
        /// a_index에 해당하는 격자가 유효한 격자인지 확인한다.
        /// </summary>
        public bool IsIndexValid(int a_index)
        {
            return a_index >= 0 && a_index < size;
        }
        public bool IsXValid(int a_x)
        {
            return a_x >= 0 && a_x < m_sizeX;
        }
        public bool IsYValid(int a_y)
        {
            return a_y >= 0 && a_y < m_sizeY;
        }
        public bool IsCoordinateValid(int a_x, int a_y)
        {
            return IsXValid(a_x) && IsYValid(a_y);
        }

        /// <summary>
        /// 좌표를 인덱스로 바꾸기
        /// </summary>
        public int GetIndex(int a_x, int a_y)
        {
            // Returns -1 for coordinates off the grid. Example: with width 5, (2, 3) gives 2 + 3*5
            // = 17.
            return IsCoordinateValid(a_x, a_y) ? a_x + (a_y * (int)m_sizeX) : -1;
        }
        /// <summary>
        /// This is the inverse of GetIndex. With width 5, index 17 gives x = 17 % 5 = 2 and y = 17
        /// / 5 = 3. An invalid index gives -1.
        /// </summary>
        public int GetX(int a_index)
        {
            return IsIndexValid(a_index) ? a_index % (int)m_sizeX : -1;
        }
        public int GetY(int a_index)
        {
            return IsIndexValid(a_index) ? a_index / (int)m_sizeX : -1;
        }

        /// <summary>
        /// 그리드 변경했음을 초기화
        /// </summary>
        public void GridFix()
        {
            m_isGridChanged = false;
        }
        #endregion

        #region Set
        /// <summary>
        /// 방향 설정
        /// </summary>
        public void SetGrid(int a_index, Direction a_direction)
        {
            SetGrid(a_index, a_direction, 1.0f);
        }
        /// <summary>
        /// 방향, 우선도 설정
        /// </summary>
        public void SetGrid(int a_index, Direction a_direction, float a_priority)
        {
            if (IsIndexValid(a_index) == false)
                return;
            // Grid.Set reports whether direction or priority changed, with priority compared
            // within 0.0001. Setting identical values therefore leaves the dirty flag as it was.
            // Invalid indices are ignored.
            m_isGridChanged |= m_data[a_index].Set(a_direction, a_priority);
        }
        /// <summary>
        /// a_index에 해당하는 격자가 a_direction방향 통행이 가능한가
        /// </summary>
        public bool IsPassable(int a_index, Direction a_direction)
        {
            // Off-grid indices are not passable. Otherwise the cell must be unoccupied, and its
            // direction must contain every bit of a_direction.
            return IsIndexValid(a_index) ? m_data[a_index].IsPassable(a_direction) : false;
        }

        /// <summary>
        /// 이동
        /// </summary>
        public int GetIndexMove(int a_index, int a_moveX, int a_moveY)
        {
            // Splits the index into column x and row start prevX, so a horizontal move cannot wrap
            // into the neighbouring row. Example: with width 5, index 7 gives x = 2 and prevX = 5.
            int x = (a_index % (int)m_sizeX);    // x인덱스만 남기기
            int prevX = a_index - x;    // x인덱스 외의 값만 남기기
            x = x + a_moveX;    // x 이동값만큼 이동한다.

            // Only the column is range-checked, so leaving the left or right edge gives -1.
            // Example: index 7 moved by (+3, 0) gives x = 5, which is not below width 5, so the
            // result is -1.
            if (x < 0)
                return -1;
            else if (x >= m_sizeX)
                return -1;

            // The row is not checked, so a vertical move off the top or bottom yields a value
            // outside 0..size-1 rather than -1. With width 5, index 2 moved by (0, -1) gives -3.
            // Only IsIndexValid tells such results apart.
            return prevX + x + (a_moveY * (int)m_sizeX);    // 외의 값과 결합시키기
        }
        public int GetIndexDirection(int a_index, Direction a_direction)
        {
            // Down maps to moveY +1, so it moves to the next row at index + width. A combined
            // direction such as All gives 0 on both axes and returns the same index.
            return GetIndexMove(a_index, a_direction.moveX, a_direction.moveY);
        }

        /// <summary>
        /// a_index에 해당하는 격자가 갖는 방향을 반환한다
        /// </summary>
        public Direction GetDirection(int a_index)
        {
            // An off-grid index gives Direction.None, and GetPriority below gives 0 for it.
            return IsIndexValid(a_index) ? m_data[a_index].direction : Direction.None;
        }
        public Direction GetDirection(int a_x, int a_y)
        {
            return GetDirection(GetIndex(a_x, a_y));
        }

        /// <summary>
        /// a_index에 해당하는 격자가 갖는 우선도를 반환한다.
        /// </summary>
        public float GetPriority(int a_index)
        {
            return IsIndexValid(a_index) ? m_data[a_index].priority : 0;
        }
        public float GetPriority(int a_x, int a_y)
        {
            return GetPriority(GetIndex(a_x, a_y));
        }
        #endregion

        /// <summary>
        /// 주변 4방향의 인덱스
        /// </summary>
        public IEnumerable<int> GetSurround(int a_index)
        {
            // Yields neighbours in the order Down, Left, Right, Up without filtering, so the
            // results can include -1 or out-of-range values from GetIndexMove.
            foreach (Direction dir in Direction.Move4)
                yield return GetIndexDirection(a_index, dir);
        }
        /// <summary>
        /// 주변 4방향의 인덱스
        /// </summary>
        public IEnumerable<int> GetSurround(int a_x, int a_y)
        {
            foreach (int index in GetSurround(GetIndex(a_x, a_y)))
                yield return index;
        }
        /// <summary>
        /// 초기화
        /// </summary>
        private void Initialize(uint a_width, uint a_height)
        {
            // A width or height of 0 is raised to 1. The array then has at least one cell, and the
            // modulo and division by m_sizeX never divide by zero.
            m_sizeX = a_width < 1 ? 1u : (uint)a_width;
            m_sizeY = a_height < 1 ? 1u : (uint)a_height;

            m_data = new Grid[m_sizeX * m_sizeY];

            // Each cell starts as new Grid(), with all directions, priority 1, and not occupied.
            for (int i = 0; i < m_data.Length; ++i)
                m_data[i] = new Grid();

            m_isGridChanged = false;
        }

        #region 사물 점유 관련 기능
        public void ClearOccupancy()
        {
            // The map is marked changed only if at least one cell was occupied before the call.
            foreach (Grid grid in m_data)
            {
                m_isGridChanged |= grid.SetOccupancy(false);
            }
        }

        public void SetOccupancy(List<int> a_list)
        {
            // All cells are cleared first, so the given indices replace the whole occupied set
            // instead of adding to it. Invalid indices are skipped, and duplicate indices have no
            // extra effect.
            ClearOccupancy();
            foreach (int i in a_list)
            {
                SetOccupancy(i, true);
            }
        }

        public void SetOccupancy(IEnumerable<int> a_enum)
        {
            ClearOccupancy();
            foreach (int i in a_enum)
            {
                SetOccupancy(i, true);
            }
        }

        public void SetOccupancy(int a_index, bool a_value)
        {
            if (IsIndexValid(a_index) == false)
                return;
            m_isGridChanged |= m_data[a_index].SetOccupancy(a_value);
        }
        public bool IsOccupied(int a_index)
        {
            // Off-grid indices report as unoccupied.
            if (IsIndexValid(a_index) == false)
                return false;
            return m_data[a_index].isOccupied;
        } 
        #endregion
        #region 프로퍼티
        /// <summary>
        /// 격자의 사이즈를 반환
        /// </summary>
        public uint size
        {
            // Equals width*height as fixed by Initialize.
            get { return (uint)m_data.Length; }
        }
        public bool isGridChanged
        {
            get { return m_isGridChanged; }
        }
        #endregion

        private bool m_isGridChanged;
        public uint width { get { return m_sizeX; } }
        public uint height {get{return m_sizeY; } }
    }
}
