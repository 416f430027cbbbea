using System;

namespace nsRouteSearch
{
	//-----------------------------------------------------------------
	// 移動ルール: どのマスからどのマスへ直進できるか、その歩数
	//-----------------------------------------------------------------
	/// <summary>
	/// A movement rule for the searches in SearchBase: which straight moves a map allows and what
	/// they cost. Steps are in cells, a diagonal cell costing about 1.414.
	/// </summary>
	public abstract class DirectBase
	{
		/// <summary>
		/// The goal is an object standing on its cell (SearchBase.IsGoal overrides may use it).
		/// </summary>
		public bool isObject;

		/// <summary>
		/// Steps counted as equal when closer than this.
		/// </summary>
		public const float STEP_EPSILON = 0.0001f;

		/// <summary>
		/// Whether a_step is a better (smaller) step count than a_base. A negative a_base stands
		/// for "none yet" or "no limit", and anything is less than it; equal steps are not less.
		/// </summary>
		public static bool IsLessStep(float a_base, float a_step)
		{
			if (a_base < 0.0f)
			{
				return true;
			}
			return a_base - a_step > STEP_EPSILON;
		}

		/// <summary>
		/// Cost of the straight move from a_fromIndex to a_toIndex.
		/// </summary>
		public abstract float GetLinearStep(GridMap a_map, int a_fromIndex, int a_toIndex);

		/// <summary>
		/// Estimate of the steps still needed from a_fromIndex to a_toIndex; never more than the
		/// real route costs.
		/// </summary>
		public abstract float GetDistance(GridMap a_map, int a_fromIndex, int a_toIndex);

		/// <summary>
		/// Whether one straight move may go from a_fromIndex to a_toIndex.
		/// </summary>
		public abstract bool IsDirectly(GridMap a_map, int a_fromIndex, int a_toIndex);

		/// <summary>
		/// Whether a_index can be entered at all (a route may end there).
		/// </summary>
		public virtual bool IsApproachPossible(GridMap a_map, int a_index)
		{
			if (!a_map.IsIndexValid(a_index))
			{
				return false;
			}
			if (a_map.GetDirection(a_index) == Direction.None)
			{
				return false;
			}
			return isObject || !a_map.IsOccupied(a_index);
		}
	}
}
