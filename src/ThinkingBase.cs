/*
 * Holds an ordered list of decision units, each pairing an optional start condition, a target
 * selector and an operation with an integer priority. Run tries the units in list order and stops
 * at the first one whose condition holds, whose selector returns a non-null target and whose
 * operation returns true. Add appends units and sorts by ascending priority only when asked, so
 * without Sort the order is insertion order.
 */
using System.Collections.Generic;

public class ThinkingBase<ObjectType>
{
	#region
	public delegate ObjectType		SelectObject();
	public delegate bool			InitiationCondition();
	public delegate bool			Operation( ObjectType a_selectedObject );
	#endregion
	
	#region
	private class ThinkingUnit : System.IComparable
	{
		#region
		private SelectObject		m_selectObject;
		private Operation			m_operation;
		private InitiationCondition	m_initiarionCondition;
		private int					m_priority;
		#endregion
		
		#region
		public	ThinkingUnit(	SelectObject		a_selectObject,
								Operation			a_operation,
								InitiationCondition	a_initiarionCondition,
								int					a_priority )
		{
			m_selectObject			= a_selectObject;
			m_operation				= a_operation;
			m_initiarionCondition	= a_initiarionCondition;
			m_priority				= a_priority;
		}
		#endregion

		#region
		public bool Run()
		{
			// A null condition counts as satisfied. The selector and operation are called
			// directly, so both must be non-null.
			if( m_initiarionCondition != null && !m_initiarionCondition() )
			{
				return false;
			}

			ObjectType l_selectedObject = m_selectObject.Invoke();
			if( l_selectedObject == null )
			{
				return false;
			}

			return m_operation.Invoke(l_selectedObject);
		}

		public int CompareTo( object a_unit )
		{
			ThinkingUnit l_unit = a_unit as ThinkingUnit;
			if( l_unit == null ) { return -1; }
			// Sorts ascending: priorities 3 and 7 give -4, so the unit with 3 runs first.
			return m_priority - l_unit.m_priority;
		}
		#endregion
	};
	#endregion
	
	#region
	private List<ThinkingUnit>	m_units;
	#endregion
	
	#region
	public	ThinkingBase()
	{
		m_units = new List<ThinkingUnit>();
	}
	#endregion
	
	#region
	public void Add(	SelectObject		a_selectObject,
						Operation			a_operation,
						InitiationCondition	a_initiarionCondition,
						int					a_priority,
						bool				a_sort = false )
	{
		m_units.Add(new ThinkingUnit(	a_selectObject,
										a_operation,
										a_initiarionCondition,
										a_priority ));

		if( a_sort )
		{
			Sort();
		}
	}

	public void Add(	SelectObject		a_selectObject,
						Operation			a_operation,
						InitiationCondition	a_initiarionCondition,
						bool				a_sort = false )
	{
		// Without an explicit priority, a unit's priority is its index at insertion: the first
		// added gets 0, the next 1, and so on.
		Add(	a_selectObject,
				a_operation,
				a_initiarionCondition,
				m_units.Count,
				a_sort );
	}

	public void Add(	SelectObject	a_selectObject,
						Operation		a_operation,
						int				a_priority,
						bool			a_sort = false )
	{
		Add(	a_selectObject,
				a_operation,
				null,
				a_priority,
				a_sort );
	}

	public void Add(	SelectObject	a_selectObject,
						Operation		a_operation,
						bool			a_sort = false )
	{
		Add(	a_selectObject,
				a_operation,
				null,
				m_units.Count,
				a_sort );
	}
	#endregion

	#region
	public bool Run()
	{
		foreach( ThinkingUnit l_unit in m_units )
		{
			if( l_unit.Run() ){ return true; }
		}

		return false;
	}

	public void Sort()
	{
		// List.Sort is not stable, so units with equal priorities may change their relative order.
		m_units.Sort();
	}
	#endregion

	#region
	public void Clear()
	{
		m_units.Clear();
	}

	/// <summary>
	/// Removes the first unit, which after Sort has the lowest priority. An empty list is left as
	/// it is.
	/// </summary>
	public void DeleteTop()
	{
		if( m_units.Count == 0 ){ return ; }
		m_units.RemoveAt( 0 );
	}
	#endregion
};
