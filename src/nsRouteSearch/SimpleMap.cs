/*
 * Grid map that searches itself: every query is passed to one shared SearchBase together with this
 * map and a DirectSimple movement rule. Overloads without a DirectBase use the map's own m_direct,
 * so changing usePriority or moveType changes their results; overloads that take one leave
 * m_direct untouched.
 */
namespace nsRouteSearch
{
    using System.Collections.Generic;

    public class SimpleMap : GridMap, SearchMap
    {
        /// <summary>
        /// Built once in the constructor from the move type and priority flag, and changed only
        /// through the two properties below.
        /// </summary>
        private DirectSimple m_direct;
        /// <summary>
        /// One SearchBase instance serves all queries on this map.
        /// </summary>
        private SearchBase m_search;

        public SimpleMap(uint a_width, uint a_height, MoveType a_moveType, bool a_usePriority) : base(a_width, a_height)
        {
            this.m_direct = new DirectSimple(a_moveType, a_usePriority);
            this.m_search = new SearchBase();
        }

        /// <summary>
        /// Uses the map's stored movement rule.
        /// </summary>
        public int GetObjectiveIndex(int a_fromIndex, int a_toIndex)
        {
            return this.m_search.GetObjectiveIndex(this, a_fromIndex, a_toIndex, this.m_direct);
        }

        public int GetObjectiveIndex(int a_fromIndex, int a_toIndex, DirectBase a_direct)
        {
            return this.m_search.GetObjectiveIndex(this, a_fromIndex, a_toIndex, a_direct);
        }

        /// <summary>
        /// Passes start and target to the base class's nearest search with the stored movement
        /// rule.
        /// </summary>
        public int GetNearest(int a_fromIndex, int a_toIndex)
        {
            return this.m_search.NearestSearch(this, a_fromIndex, a_toIndex, this.m_direct);
        }

        /// <summary>
        /// The limit is passed through to NearestSearch unchanged.
        /// </summary>
        public int GetNearest(int a_fromIndex, int a_toIndex, float a_limitStep)
        {
            return this.m_search.NearestSearch(this, a_fromIndex, a_toIndex, this.m_direct, a_limitStep);
        }

        public int GetNearest(int a_fromIndex, int a_toIndex, DirectBase a_direct)
        {
            return this.m_search.NearestSearch(this, a_fromIndex, a_toIndex, a_direct);
        }

        public int GetNearest(int a_fromIndex, int a_toIndex, DirectBase a_direct, float a_limitStep)
        {
            return this.m_search.NearestSearch(this, a_fromIndex, a_toIndex, a_direct, a_limitStep);
        }

        /// <summary>
        /// List form of GetObjectiveIndex, using the stored movement rule.
        /// </summary>
        public List<int> GetObjectiveIndexList(int a_fromIndex, int a_toIndex)
        {
            return this.m_search.GetObjectiveIndexList(this, a_fromIndex, a_toIndex, this.m_direct);
        }

        public List<int> GetObjectiveIndexList(int a_fromIndex, int a_toIndex, DirectBase a_direct)
        {
            return this.m_search.GetObjectiveIndexList(this, a_fromIndex, a_toIndex, a_direct);
        }

        /// <summary>
        /// List form of GetNearest; the limit overloads below pass a_limitStep through.
        /// </summary>
        public List<int> GetNearestList(int a_fromIndex, int a_toIndex)
        {
            return this.m_search.NearestSearchList(this, a_fromIndex, a_toIndex, this.m_direct);
        }

        public List<int> GetNearestList(int a_fromIndex, int a_toIndex, float a_limitStep)
        {
            return this.m_search.NearestSearchList(this, a_fromIndex, a_toIndex, this.m_direct, a_limitStep);
        }

        public List<int> GetNearestList(int a_fromIndex, int a_toIndex, DirectBase a_direct)
        {
            return this.m_search.NearestSearchList(this, a_fromIndex, a_toIndex, a_direct);
        }

        public List<int> GetNearestList(int a_fromIndex, int a_toIndex, DirectBase a_direct, float a_limitStep)
        {
            return this.m_search.NearestSearchList(this, a_fromIndex, a_toIndex, a_direct, a_limitStep);
        }

        public int SearchValidNearGrid(int a_fromIndex, DirectBase a_direct, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            return this.m_search.SearchValidNearGrid(this, a_fromIndex, a_direct, a_directionEnum, a_invalidList);
        }

        /// <summary>
        /// Unlike ShortTableSearch, which builds a new eight-directional rule, this default uses
        /// the map's m_direct.
        /// </summary>
        public int SearchValidNearGrid(int a_fromIndex, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            return this.m_search.SearchValidNearGrid(this, a_fromIndex, this.m_direct, a_directionEnum, a_invalidList);
        }

        public List<int> SearchValidNearGrids(int a_fromIndex, DirectBase a_direct, int a_getNum, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            return this.m_search.SearchValidNearGrids(this, a_fromIndex, a_direct, a_getNum, a_directionEnum, a_invalidList);
        }

        public List<int> SearchValidNearGrids(int a_fromIndex, int a_getNum, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList)
        {
            return this.m_search.SearchValidNearGrids(this, a_fromIndex, this.m_direct, a_getNum, a_directionEnum, a_invalidList);
        }

        /// <summary>
        /// Writes through to m_direct, so it applies to later calls of every overload without a
        /// DirectBase argument.
        /// </summary>
        public bool usePriority
        {
            get
            {
                return this.m_direct.usePriority;
            }
            set
            {
                this.m_direct.usePriority = value;
            }
        }

        /// <summary>
        /// Also writes through to m_direct; the next search uses the new move type.
        /// </summary>
        public MoveType moveType
        {
            get
            {
                return this.m_direct.moveType;
            }
            set
            {
                this.m_direct.moveType = value;
            }
        }
    }
}
