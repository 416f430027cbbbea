/// <summary>
/// Plain holder of a side, a machine build state and a machine id.
/// </summary>
public class HeartObjParameter
{

    public HeartObjParameter()
	{}

    public BattleSide side { get; set; }
    public HeartMachineController.State MachineBuildState { get; set; }
    public int MachineId { get; set; }
}
