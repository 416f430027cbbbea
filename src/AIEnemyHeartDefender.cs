
/// <summary>
/// Enemy character AI built with the HeartDefender AI type that also holds a heart id fixed at
/// construction.
/// </summary>
public class AIEnemyHeartDefender : AIEnemyCharacter
{
	#region
	private int	m_heartId;
	#endregion

	#region
	public	AIEnemyHeartDefender( MultiBattleCharacterController a_subject, int a_heartId )
		: base( a_subject,
				BaseParameter.AIType.HeartDefender )
	{
		m_heartId = a_heartId;
	}
	#endregion

	#region
	public int heartId
	{
		get{ return m_heartId; }
	}
	#endregion
};
