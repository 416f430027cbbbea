
/// <summary>
/// Enemy character AI built with the CharacterDefender AI type that also stores a character id,
/// readable but fixed after construction.
/// </summary>
public class AIEnemyCharacterDefender : AIEnemyCharacter
{
	#region
	private int	m_characterId;
	#endregion

	#region
	public	AIEnemyCharacterDefender( MultiBattleCharacterController a_subject, int a_characterId )
		: base( a_subject,
				BaseParameter.AIType.CharacterDefender )
	{
		m_characterId = a_characterId;
	}
	#endregion

	#region
	public int characterId
	{
		get{ return m_characterId; }
	}
	#endregion
};
