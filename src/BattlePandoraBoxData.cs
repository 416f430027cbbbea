using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pandora box of a battle: its cell (x and z hold the grid x and y) and the boxes it can give.
/// </summary>
public class BattlePandoraBoxData
{
	public Vector3 PandoraBoxGrid { get; set; }
	public List<PandoraBoxData> PandoraBoxes { get; set; }
}
