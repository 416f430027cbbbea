/// <summary>
/// Runtime parameters of one unit (soldier): BaseParameter's, plus what it is after (an enemy or
/// player character, a heart machine, a castle side), the target it has reserved to attack next,
/// and the manager of its group. A target id of -1 means none.
/// </summary>
public class UnitParameter : BaseParameter
{
	/// <summary>
	/// What a unit has reserved to attack next; None when nothing is.
	/// </summary>
	public enum Target
	{
		None = 0,
		Player,
		Enemy,
		Castle,
		EnemyHeartMachine,
		PlayerHeartMachine,
	}

	public MultiBattleIndividualUnitManager unitManager;

	private int targetEnemyId = -1;
	private int targetPlayerId = -1;
	private int targetHeartMachineId = -1;
	private BattleSide targetCastleSide = BattleSide.Unknown;
	private Target reservationTarget = Target.None;

	public UnitParameter()
	{
	}

	/// <summary>
	/// Attack speed rate of the unit (kept as BaseParameter's attack speed).
	/// </summary>
	public void SetAttackSpeedRate(float rate)
	{
		SetAttackSpeed(rate);
	}

	public int GetTargetEnemyId()
	{
		return targetEnemyId;
	}

	public void SetTargetEnemyId(int id)
	{
		targetEnemyId = id;
	}

	public void ClearTargetEnemyId()
	{
		targetEnemyId = -1;
	}

	public int GetTargetPlayerId()
	{
		return targetPlayerId;
	}

	public void ClearTargetPlayerId()
	{
		targetPlayerId = -1;
	}

	/// <summary>
	/// Targets a character of the given side: a player character for BattleSide.Player, an enemy
	/// character otherwise.
	/// </summary>
	public void SetTargetCharacterId(int id, BattleSide side)
	{
		if (side == BattleSide.Player)
		{
			targetPlayerId = id;
		}
		else
		{
			targetEnemyId = id;
		}
	}

	public int GetTargetHeartMachineId()
	{
		return targetHeartMachineId;
	}

	public void SetTargetHeartMachineId(int id)
	{
		targetHeartMachineId = id;
	}

	public void ClearTargetHeartMachineId()
	{
		targetHeartMachineId = -1;
	}

	/// <summary>
	/// The side whose castle the unit marches on.
	/// </summary>
	public BattleSide GetTargetCastleSide()
	{
		return targetCastleSide;
	}

	public void SetTargetCastleSide(BattleSide side)
	{
		targetCastleSide = side;
	}

	public Target GetReservationTarget()
	{
		return reservationTarget;
	}

	public void SetReservationTarget(Target target)
	{
		reservationTarget = target;
	}

	public void ClearReservationTarget()
	{
		reservationTarget = Target.None;
	}
}
