/*
 * Patrol AI holding a route of points and an index into it. A null or empty route gives index 0
 * and no current point.
 */
using System.Collections.Generic;

public class AIEnemyPatrol : AIEnemyCharacter
{
	#region
	private List<Point>	m_route;
	private int			m_current;
	#endregion
	
	#region
	public	AIEnemyPatrol( MultiBattleCharacterController a_subject, List<Point> a_route )
		: base( a_subject,
				BaseParameter.AIType.Patrol )
	{
		m_route		= a_route;
		m_current	= 0;
	}
	#endregion

	#region
	public void NextPoint()
	{
		if( m_route == null ) { m_current = 0; return; }
		if( m_route.Count == 0 ) { m_current = 0; return; }
		// The index wraps around: with three points it goes 0, 1, 2, 0.
		m_current = ( m_current + 1 ) % m_route.Count;
	}

	public Point? GetCurrentPoint()
	{
		if( m_route == null ) { return	null; }
		if( m_route.Count == 0 ) { return null; }
		return m_route[ m_current ];
	}
	#endregion
};
