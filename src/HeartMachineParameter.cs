/// <summary>
/// Adds per-heart-machine battle state to BaseParameter: its index and side, its build state, wait
/// and recover count, HP difference values, builder and attacker ids, defense, and a
/// MultiBattleHeartMachineSubManager reference. Each property is a plain get and set with no
/// checks, so callers must keep these values consistent with each other.
/// </summary>
public class HeartMachineParameter : BaseParameter
{

    private int _index;

    private HeartMachineController.State _BuildState;
    private int _BuildWait;
    private int _RecoverNum;
    private MultiBattleHeartMachineSubManager _hmSubManager;

   public HeartMachineParameter()
    {}

    public int index{
        get{ return _index; }
        set{ _index = value; }
    }

    public int diffCurrentHp { get; set; }
    public int targetDiffCurrentHp { get; set; }

    public BattleSide side { get; set; }

    public HeartMachineController.State BuildState {
        get{ return _BuildState; }
        set { _BuildState = value; }
    }
    public int BuildWait {
        get{ return _BuildWait; }
        set { _BuildWait = value; }
    }
    public int RecoverNum {
        get{ return _RecoverNum; }
        set { _RecoverNum = value; }
    }
    public MultiBattleHeartMachineSubManager hmSubManager {
        get{ return _hmSubManager; }
        set { _hmSubManager = value; }
    }

    public int  builderId { get; set; }

    public int  Defense { get; set; }

    public int  AttackerId { get; set; }
}
