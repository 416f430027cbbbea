/// <summary>
/// A grid position as the server and the stage JSON give it (start cell, patrol cells, the map
/// features): x, y and the height h, with the feature flags of that cell.
/// </summary>
public class GridPosFormat
{
	public int x { get; set; }
	public int y { get; set; }
	public int h { get; set; }
	public BattleSide Side { get; set; }
	public int Cost { get; set; }
	public bool IsCastle { get; set; }
	public bool IsCastleCenter { get; set; }
	public bool IsStair { get; set; }
	public bool IsStrayHeart { get; set; }
	public bool IsHeartMachine { get; set; }
	public bool IsPond { get; set; }
	public bool IsPandoraSpawn { get; set; }
	public bool IsPandoraBox { get; set; }
}
