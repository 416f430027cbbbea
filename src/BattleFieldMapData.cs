using UnityEngine;

/// <summary>
/// The battle map's assets: its model, route table and grid data, the models of the objects on
/// it, and the camera's start and end positions.
/// </summary>
public class BattleFieldMapData
{
	public string ModelId { get; set; }
	public string RouteAssetId { get; set; }
	public string GridAssetId { get; set; }
	public string HeartModelId { get; set; }
	public string ItemBoxModelId { get; set; }
	public string PandoraBoxModelId { get; set; }
	public Vector3 StartCoordinate { get; set; }
	public Vector3 EndCoordinate { get; set; }
}
