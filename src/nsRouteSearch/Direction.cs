using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace nsRouteSearch
{
    /// <summary>
    /// 방향에 대한 구조체.
    /// 방향이 포함하고 있는 타입을 인식할 수 있으며,
    /// 두 방향이 서로 역방향인지 순방향인지 알려준다.
    /// </summary>
    public struct Direction
    {
        /// <summary>
        /// 방향의 타입.
        /// </summary>
        private enum Type : byte
        {
            /// <summary>
            /// Each value is a 4-bit mask: Down is 1, Left is 2, Right is 4 and Up is 8. The
            /// combined names are the OR of these, so the declaration order must not change.
            /// </summary>
            None,     // 방향이 없음
            Down,     // 아래
            Left,     // 왼쪽
            LowerLeft,    // 왼쪽 아래
            Right,    // 오른쪽
            LowerRight,    // 오른쪽 아래
            /// <summary>
            /// Horizontal is 6, which is Left | Right. Vertical is 9, which is Down | Up.
            /// </summary>
            Horizontal,    // 왼쪽이나 오른쪽
            ExceptingUp,   // 위 방향을 제외한 모든 방향
            Up,       // 위
            Vertical,      // 위나 아래
            UpperLeft,     // 위쪽 왼쪽 대각선
            ExceptingRight, // 오른쪽 방향을 제외한 모든 방향
            UpperRight,    // 위쪽 오른쪽 대각선
            ExceptingLeft, // 왼쪽 방향을 제외한 모든 방향
            ExceptingDown, // 아래 방향을 제외한 모든 방향
            All,      // 모든 방향
            /// <summary>
            /// Num is 16, one past All (15). It counts the masks and is not a direction.
            /// </summary>
            Num,      // 방향의 수
        }

        #region 멤버변수
        private Type m_type;    // 방향의 타입
        #endregion

        #region 생성자
        /// <summary>
        /// Copies only the type, so the copy compares equal to the source.
        /// </summary>
        public Direction(Direction a_direction) : this(a_direction.m_type) { }
        private Direction(Type a_type)
        {
            m_type = a_type;
        }
        #endregion

        #region 구조체를 대표하는 상수 값
        /// <summary>
        /// Each property builds a new value. Equality compares the mask only, so these can be
        /// compared with == freely.
        /// </summary>
        public static Direction None
        {
            get { return new Direction(Type.None); }
        }
        public static Direction Down
        {
            get { return new Direction(Type.Down); }
        }
        public static Direction Left
        {
            get { return new Direction(Type.Left); }
        }
        public static Direction LowerLeft
        {
            get { return new Direction(Type.LowerLeft); }
        }
        public static Direction Right
        {
            get { return new Direction(Type.Right); }
        }
        public static Direction LowerRight
        {
            get { return new Direction(Type.LowerRight); }
        }
        public static Direction Horizontal
        {
            get { return new Direction(Type.Horizontal); }
        }
        public static Direction ExceptingUp
        {
            get { return new Direction(Type.ExceptingUp); }
        }
        public static Direction Up
        {
            get { return new Direction(Type.Up); }
        }
        public static Direction Vertical
        {
            get { return new Direction(Type.Vertical); }
        }
        public static Direction UpperLeft
        {
            get { return new Direction(Type.UpperLeft); }
        }
        public static Direction ExceptingRight
        {
            get { return new Direction(Type.ExceptingRight); }
        }
        public static Direction UpperRight
        {
            get { return new Direction(Type.UpperRight); }
        }
        public static Direction ExceptingLeft
        {
            get { return new Direction(Type.ExceptingLeft); }
        }
        public static Direction ExceptingDown
        {
            get { return new Direction(Type.ExceptingDown); }
        }
        public static Direction All
        {
            get { return new Direction(Type.All); }
        }

        #endregion

        /// <summary>
        /// 정반대 방향을 반환한다.
        /// </summary>
        public Direction invert
        {
            get
            {
                // Diagonals swap both bits, for example LowerLeft (3) becomes UpperRight (12). The
                // Excepting masks map to the mask missing the opposite side.
                switch (m_type)
                {
                    case Type.Down: return Up;
                    case Type.Left: return Right;
                    case Type.LowerLeft: return UpperRight;
                    case Type.Right: return Left;
                    case Type.LowerRight: return UpperLeft;
                    case Type.Up: return Down;
                    case Type.UpperLeft: return LowerRight;
                    case Type.UpperRight: return LowerLeft;
                    case Type.ExceptingUp: return ExceptingDown;
                    case Type.ExceptingRight: return ExceptingLeft;
                    case Type.ExceptingLeft: return ExceptingRight;
                    case Type.ExceptingDown: return ExceptingUp;
                    // None, All, Horizontal, Vertical and any out-of-range mask come back
                    // unchanged.
                    default: return this;
                }
            }
        }

        /// <summary>
        /// 방향에 따른 x축 이동값(1, -1, 0)
        /// </summary>
        public int moveX
        {
            get
            {
                // Only the Left and Right bits are kept. If both are set (Horizontal), neither
                // test matches and the result is 0.
                Direction t = this & Horizontal;
                if (t == Left)
                    return -1;
                else if (t == Right)
                    return 1;
                return 0;
            }
        }
        /// <summary>
        /// 방향에 따른 y축 이동값(1, -1, 0)
        /// </summary>
        public int moveY
        {
            get
            {
                Direction t = this & Vertical;
                // y grows downward here: Down gives +1 and Up gives -1. Vertical gives 0 for the
                // same reason as moveX.
                if (t == Down)
                    return 1;
                else if (t == Up)
                    return -1;
                return 0;
            }
        }

        #region 정적 멤버 변수
        /// <summary>
        /// 8방향 목록
        /// </summary>
        public static IEnumerable<Direction> Move8
        {
            // Straight directions come first, then diagonals. Callers that take the first match
            // get a straight step whenever one fits.
            get
            {
                yield return Down;
                yield return Left;
                yield return Right;
                yield return Up;
                yield return LowerLeft;
                yield return LowerRight;
                yield return UpperLeft;
                yield return UpperRight;
            }
        }

        /// <summary>
        /// 대각선을 제외한 4방향 목록
        /// </summary>
        public static IEnumerable<Direction> Move4
        {
            get
            {
                yield return Down;
                yield return Left;
                yield return Right;
                yield return Up;
            }
        }
        #endregion

        #region Enumerable
        /// <summary>
        /// 방향을 split하여 리스트로 만들어 반환합니다.
        /// </summary>
        public IEnumerable<Direction> split
        {
            get
            {
                // Yields only single-bit directions, in Down, Left, Right, Up order. None yields
                // nothing. For example, LowerRight (5) yields Down and then Right.
                foreach (Direction dir in Move4)
                    if ((this & dir) != None)
                        yield return dir;
            }
        }
        #endregion

        #region 연산 관련 함수
        /// <summary>
        /// 이전 방향을 보고 현재 이전 방향을 역방향으로 갖는지 확인(ex. 이전: 왼쪽, 현재: 왼쪽 위-> 역방향)
        /// </summary>
        /// <param name="a_last">이전 방향</param>
        /// <returns>현재 방향이 넘겨준 방향의 역방향 여부</returns>
        public bool IsBack(Direction a_last)
        {
            // If the last move was straight, going back means this contains the opposite bit. If
            // it was diagonal, going back means this shares no bit with it. For example, last
            // LowerLeft (3) and now Up (8) gives 3 & 8 = 0, so this counts as back.
            switch (a_last.m_type)
            {
                case Type.Left: return (a_last.invert & this) != None;
                case Type.LowerLeft:return (a_last & this) == None;
                case Type.Right: return (a_last.invert & this) != None;
                case Type.LowerRight: return (a_last & this) == None;
                case Type.Up: return (a_last.invert & this) != None;
                case Type.UpperLeft: return (a_last & this) == None;
                case Type.UpperRight: return (a_last & this) == None;
                case Type.Down: return (a_last.invert & this) != None;
                // None and every combined mask never count as back.
                default: return false;
            }
        }
        /// <summary>
        /// 이전 방향을 보고 현재 이전 방향을 역방향으로 갖는지 확인(ex. 이전: 왼쪽, 현재: 왼쪽 위-> 역방향)
        /// </summary>
        /// <param name="a_lastDirection">비교의 기준이 되는 방향</param>
        /// <param name="a_nowDirection">비교할 방향</param>
        /// <returns>현재 방향이 넘겨준 방향의 역방향 여부</returns>
        public static bool IsBack(Direction a_lastDirection, Direction a_nowDirection)
        {
            return a_nowDirection.IsBack(a_lastDirection);
        }

        public override int GetHashCode()
        {
            // Kept consistent with Equals and ==, which compare only m_type.
            return m_type.GetHashCode();
        }

        public override bool Equals(object a_other)
        {
            if ((a_other is Direction) == false)
                return false;

            Direction dir = (Direction)a_other;
            return m_type == dir.m_type;
        }
        #endregion

        #region 연산자 오버로딩
        public static bool operator ==(Direction a_front, Direction a_back)
        {
            return a_front.m_type == a_back.m_type;
        }

        public static bool operator !=(Direction a_front, Direction a_back)
        {
            return a_front.m_type != a_back.m_type;
        }

        /// <summary>
        /// (&amp;) : a_front와 a_back 모두에 포함된 것만 남김
        /// </summary>
        public static Direction operator &(Direction a_front, Direction a_back)
        {
            // Bitwise AND of the masks. For example, ExceptingUp (7) & Horizontal (6) gives
            // Horizontal (6).
            return new Direction((Type)((byte)a_front.m_type & (byte)a_back.m_type));
        }

        /// <summary>
        /// (|) : a_front에 포함된 것 + a_back에 포함된 것
        /// </summary>
        public static Direction operator |(Direction a_front, Direction a_back)
        {
            return new Direction((Type)((byte)a_front.m_type | (byte)a_back.m_type));
        }

        public static Direction operator ~(Direction a_value)
        {
            // The NOT runs over the whole byte, so the high four bits are set in the result. For
            // example, ~Down is 254, not ExceptingDown (14). Mask the result with All before
            // comparing it to a named direction.
            return new Direction((Type)~(byte)a_value.m_type);
        }

        // 암시적 변환
        public static implicit operator Direction(byte a_byte)
        {
            // No range check: any byte becomes a Direction with those bits, including values above
            // All.
            return new Direction((Type)(a_byte));
        }

        /// <summary>
        /// (+) : (|) 연산자의 별칭 : a_front에 포함된 것 + a_back에 포함된 것
        /// </summary>
        public static Direction operator +(Direction a_front, Direction a_back)
        {
            return a_front | a_back;
        }

        /// <summary>
        /// (-) : a_front에 포함된 것 - a_back에 포함된 것
        /// </summary>
        public static Direction operator -(Direction a_front, Direction a_back)
        {
            // The AND with a_front drops the high bits that ~ sets, so the result stays within 0
            // to 15. For example, All - Up gives 15 & ~8 = 7 (ExceptingUp).
            return (a_front & (~a_back));
        }
        #endregion
    }
}
