/// <summary>
/// States of a unit in MultiBattleUnitController; only compared with each other.
/// </summary>
public static class MultiBattleTable
{
	public const int IDLE = 0;
	public const int MOVE_ENEMY = 1;
	public const int MOVE_CASTLE = 2;
	public const int ATTACK_ENEMY = 3;
	public const int ATTACK_PLAYER = 4;
	public const int ATTACK_CASTLE_E = 5;
	public const int ATTACK_CASTLE_P = 6;
	public const int ATTACK_HEART_MACHINE_E = 7;
	public const int ATTACK_HEART_MACHINE_P = 8;
	public const int DIE_CASTLE_E = 9;
	public const int DIE_CASTLE_P = 10;
	public const int WIN = 11;
}
