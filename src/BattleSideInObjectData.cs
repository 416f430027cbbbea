using System.Collections.Generic;

/// <summary>
/// One side of a battle: its castle, its heart machine settings and its characters.
/// </summary>
public class BattleSideInObjectData
{
	public CastleData Castle { get; set; }
	public HeartMachineData Heart { get; set; }
	public List<CharaStatusData> Characters { get; set; }
}
