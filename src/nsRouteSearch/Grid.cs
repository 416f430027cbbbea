using System.Linq;

namespace nsRouteSearch
{
    /// <summary>
    /// 격자 하나에 대한 정보
    /// </summary>
    public class Grid
    {
        #region 멤버변수들
        /// <summary>
        /// A bit mask of the directions a move through this cell may use.
        /// </summary>
        private Direction m_direction;
        private float m_priority;
        /// <summary>
        /// 물체 등으로 방향 적용이 안되는 상태<br />
        /// true이면 이동이 불가하다.
        /// </summary>
        private bool m_isOccupied;
        #endregion

        #region 생성자 : 방향, 우선도
        /// <summary>
        /// 생성자 : 모든 방향으로, 우선도 1
        /// </summary>
        public Grid() : this(Direction.All, 1.0f) { }
        /// <summary>
        /// 생성자 : 새로운 방향 필요, 우선도 1
        /// </summary>
        /// <param name="a_direction">방향</param>
        public Grid(Direction a_direction) : this(a_direction, 1.0f) { }
        /// <summary>
        /// 생성자 : 새로운 방향 필요(우선도 변경)
        /// </summary>
        /// <param name="a_direction">방향</param>
        /// <param name="a_priority">우선도</param>
        public Grid(Direction a_direction, float a_priority)
        {
            m_direction = a_direction;
            m_priority = a_priority;
        }
        #endregion

        #region SetMethod
        /// <summary>
        /// 이동가능한 방향 설정
        /// </summary>
        public bool SetDirection(Direction a_direction)
        {
            // 이미 같은 값이면 탈출
            if (direction == a_direction)
                return false;

            // 아니면 저장
            m_direction = a_direction;
            return true;
        }

        /// <summary>
        /// 우선도 설정
        /// </summary>
        public bool SetPriority(float a_priority)
        {
            // 이미 같은 값이면 탈출
            if (Utility.IsFloatEqual(priority, a_priority, 0.0001f))
                return false;

            // 아니면 저장
            m_priority = a_priority;
            return true;
        }

        /// <summary>
        /// 한 격자 안에 설정하고자 하는 모든 값 설정
        /// </summary>
        public bool Set(Direction a_direction, float a_priority)
        {
            bool result = false;
            // |= does not short-circuit, so the priority is set even when the direction changed.
            result |= SetDirection(a_direction);
            result |= SetPriority(a_priority);
            return result;
        }
        #endregion

        #region 판단 & 반환 함수
        /// <summary>
        /// 방향이 맞으면 이동 가능
        /// </summary>
        public bool IsPassable(Direction a_direction)
        {
            if (isOccupied)
                return false;

            // Every bit of a_direction must be allowed. For example, LowerLeft is refused by a
            // cell that allows only Left. None always passes unless the cell is occupied.
            return a_direction == (direction & a_direction);
        }
        public Direction direction
        {
            get { return m_direction; }
        }
        public float priority
        {
            get { return m_priority; }
        }
        #endregion

        /// <summary>
        /// 불가로 설정하고, 변경됬다면 true를 반환한다.
        /// </summary>
        public bool SetOccupancy(bool a_occupied)
        {
            // Returns true only on a real change, so the map's changed flag is raised only when
            // occupancy differs.
            if (isOccupied == a_occupied)
                return false;
            m_isOccupied = a_occupied;
            return true;
        }
        public bool isOccupied { get { return m_isOccupied; } }
    }
}
