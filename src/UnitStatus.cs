/// <summary>
/// States of a unit (soldier) in UnitController, in BaseStatus's numbers: a unit's state is read with BaseStatus's
/// checks and names (isDead, IsMoving, IsAttacking*, idle 1), so each attack runs Attack*, RotateToAttack*,
/// WaitAttack* (the swing) and WaitFinishAttack* (the swing's end).
/// </summary>
public static class UnitStatus
{
	/// <summary>
	/// IDLE has the same number as Status.Start and Status.Wait, so code that shares currentStatus
	/// cannot tell them apart, and they cannot be separate case labels in one switch.
	/// </summary>
	public const int IDLE = BaseStatus.Idle;
	public const int MOVING = BaseStatus.Move;
	public const int MOVING_SWORD = BaseStatus.ForceMove;
	public const int ATTACK_ENEMY_START = BaseStatus.AttackEnemy;
	public const int ATTACK_ENEMY_TURN = BaseStatus.RotateToAttackEnemy;
	public const int ATTACK_ENEMY_START_WAIT = BaseStatus.WaitAttackEnemy;
	/// <summary>
	/// ATTACK_ENEMY is the end of the swing, not its start; ATTACK_ENEMY_START_WAIT is the swing
	/// itself. The player attack below follows the same pattern.
	/// </summary>
	public const int ATTACK_ENEMY = BaseStatus.WaitFinishAttackEnemy;
	public const int ATTACK_PLAYER_START = BaseStatus.AttackPlayer;
	public const int ATTACK_PLAYER_TURN = BaseStatus.RotateToAttackPlayer;
	public const int ATTACK_PLAYER_START_WAIT = BaseStatus.WaitAttackPlayer;
	public const int ATTACK_PLAYER = BaseStatus.WaitFinishAttackPlayer;
	public const int ATTACK_CASTLE_ENEMY_START = BaseStatus.AttackEnemyCastle;
	public const int ATTACK_CASTLE_ENEMY_TURN = BaseStatus.RotateToAttackEnemyCastle;
	/// <summary>
	/// For castles, ATTACK_CASTLE_ENEMY is the swing, and MOVE_END takes the number for the end of
	/// that swing. BaseStatus's checks therefore read a unit in MOVE_END as finishing a castle
	/// attack. ATTACK_PLAYER_END does the same for the player castle.
	/// </summary>
	public const int ATTACK_CASTLE_ENEMY = BaseStatus.WaitAttackEnemyCastle;
	public const int MOVE_END = BaseStatus.WaitFinishAttackEnemyCastle;
	public const int ATTACK_CASTLE_PLAYER_START = BaseStatus.AttackPlayerCastle;
	public const int ATTACK_CASTLE_PLAYER_TURN = BaseStatus.RotateToAttackPlayerCastle;
	public const int ATTACK_CASTLE_PLAYER = BaseStatus.WaitAttackPlayerCastle;
	public const int ATTACK_PLAYER_END = BaseStatus.WaitFinishAttackPlayerCastle;
	public const int ATTACK_HEART_MACHINE_ENEMY_START = BaseStatus.AttackEnemyHeartMachine;
	public const int ATTACK_HEART_MACHINE_ENEMY_TURN = BaseStatus.RotateToAttackEnemyHeartMachine;
	public const int ATTACK_HEART_MACHINE_ENEMY = BaseStatus.WaitAttackEnemyHeartMachine;
	/// <summary>
	/// The heart machine end states likewise take the numbers for the end of their attacks' swings.
	/// </summary>
	public const int MOVE_HEART_MACHINE_END_SWORD = BaseStatus.WaitFinishAttackEnemyHeartMachine;
	public const int ATTACK_HEART_MACHINE_PLAYER_START = BaseStatus.AttackPlayerHeartMachine;
	public const int ATTACK_HEART_MACHINE_PLAYER_TURN = BaseStatus.RotateToAttackPlayerHeartMachine;
	public const int ATTACK_HEART_MACHINE_PLAYER = BaseStatus.WaitAttackPlayerHeartMachine;
	public const int MOVE_HEART_MACHINE_END = BaseStatus.WaitFinishAttackPlayerHeartMachine;
	public const int DEAD = BaseStatus.Dead;
	/// <summary>
	/// DEAD_SWORD and VANISH read as BaseStatus's WaitDead and UnitDeadWait.
	/// </summary>
	public const int DEAD_SWORD = BaseStatus.WaitDead;
	public const int VANISH = BaseStatus.UnitDeadWait;
	public const int GIVE_UP_ATTACK = BaseStatus.GiveUp;
}
