/// <summary>
/// States of a unit (soldier) in UnitController; only compared with each other.
/// </summary>
public static class UnitStatus
{
	public const int IDLE = 0;
	public const int MOVING = 1;
	public const int MOVING_SWORD = 2;
	public const int MOVE_END = 3;
	public const int ATTACK_ENEMY_START = 4;
	public const int ATTACK_ENEMY_START_WAIT = 5;
	public const int ATTACK_ENEMY_TURN = 6;
	public const int ATTACK_ENEMY = 7;
	public const int ATTACK_PLAYER_START = 8;
	public const int ATTACK_PLAYER_START_WAIT = 9;
	public const int ATTACK_PLAYER_TURN = 10;
	public const int ATTACK_PLAYER = 11;
	public const int ATTACK_PLAYER_END = 12;
	public const int ATTACK_CASTLE_ENEMY_START = 13;
	public const int ATTACK_CASTLE_ENEMY_TURN = 14;
	public const int ATTACK_CASTLE_ENEMY = 15;
	public const int ATTACK_CASTLE_PLAYER_START = 16;
	public const int ATTACK_CASTLE_PLAYER_TURN = 17;
	public const int ATTACK_CASTLE_PLAYER = 18;
	public const int ATTACK_HEART_MACHINE_ENEMY_START = 19;
	public const int ATTACK_HEART_MACHINE_ENEMY_TURN = 20;
	public const int ATTACK_HEART_MACHINE_ENEMY = 21;
	public const int ATTACK_HEART_MACHINE_PLAYER_START = 22;
	public const int ATTACK_HEART_MACHINE_PLAYER_TURN = 23;
	public const int ATTACK_HEART_MACHINE_PLAYER = 24;
	public const int MOVE_HEART_MACHINE_END = 25;
	public const int MOVE_HEART_MACHINE_END_SWORD = 26;
	public const int DEAD = 27;
	public const int DEAD_SWORD = 28;
	public const int VANISH = 29;
	public const int GIVE_UP_ATTACK = 30;
}
