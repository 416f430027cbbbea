/*
 * Plain holder for a heart machine's model, build cost and time, HP, hearts gained per second,
 * default grids, carry and defense.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeartMachineData
{
	public HeartMachineData()
	{}

	public string ModelId { get; set; }
	public int BuildCost { get; set; }
	public int BuildTimeSec { get; set; }
	public int MaxHp { get; set; }
	public int OneSecPlusHearts { get; set; }
	public List<GridPosFormat> DefBuildedGrid { get; set; }
	public int DefCarry { get; set; }
	public int Defense { get; set; }
}
