/// <summary>
/// The states MultiBattleUnitController gives a unit: the first state of each of UnitController's (UnitStatus's)
/// sequences, so UnitController runs on from them. A single touch moves as a leader's Move does, a double touch as its
/// ForceMove (MultiBattleBaseController.OrderIdleUnitMove_); a player unit dies into DEAD_SWORD, an enemy's into DEAD
/// (both isDead); a win stops a unit as a give-up does.
/// </summary>
public static class MultiBattleTable
{
	public const int IDLE = UnitStatus.IDLE;
	public const int MOVE_ENEMY = UnitStatus.MOVING_SWORD;
	public const int MOVE_CASTLE = UnitStatus.MOVING;
	public const int ATTACK_ENEMY = UnitStatus.ATTACK_ENEMY_START;
	public const int ATTACK_PLAYER = UnitStatus.ATTACK_PLAYER_START;
	public const int ATTACK_CASTLE_E = UnitStatus.ATTACK_CASTLE_ENEMY_START;
	public const int ATTACK_CASTLE_P = UnitStatus.ATTACK_CASTLE_PLAYER_START;
	public const int ATTACK_HEART_MACHINE_E = UnitStatus.ATTACK_HEART_MACHINE_ENEMY_START;
	public const int ATTACK_HEART_MACHINE_P = UnitStatus.ATTACK_HEART_MACHINE_PLAYER_START;
	public const int DIE_CASTLE_E = UnitStatus.DEAD_SWORD;
	public const int DIE_CASTLE_P = UnitStatus.DEAD;
	public const int WIN = UnitStatus.GIVE_UP_ATTACK;
}
