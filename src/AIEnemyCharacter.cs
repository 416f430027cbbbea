
/// <summary>
/// Specializes the main/substitute thinking wrapper for battle characters. It either adopts a given
/// enemy thinking or builds one from a controlled character and an AI type. The type and subject
/// are read from whichever thinking is active, and the subject is null when that thinking is not an
/// enemy one.
/// </summary>
public class AIEnemyCharacter : AIBase<MultiBattleBaseController>
{
	#region
	public	AIEnemyCharacter( ThinkingEnemyCharacter a_main )
		: base( a_main )
	{
	}

	public	AIEnemyCharacter( MultiBattleCharacterController a_subject, BaseParameter.AIType a_aiType )
		: base( new ThinkingEnemyCharacter( a_subject, a_aiType ) )
	{
	}
	#endregion

	#region
	protected ThinkingEnemyCharacter thinkingEnemy
	{
		get{ return thinking as ThinkingEnemyCharacter; }
	}
	public ThinkingEnemyCharacter.Type type
	{
		// Falls back to Defense whenever the active thinking is not a
		// ThinkingEnemyCharacter.
		get{ return ( thinkingEnemy == null ) ? ThinkingEnemyCharacter.Type.Defense : thinkingEnemy.type; }
	}
	public MultiBattleCharacterController subject
	{
		get{ return ( thinkingEnemy == null ) ? null : thinkingEnemy.subject; }
	}
	#endregion
};
