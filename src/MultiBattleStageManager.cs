/*
 * Builds and holds a multi-battle's stage info, grid map and grid converter. Init must run first;
 * until then the getters return null.
 */
using System;
using UnityEngine;

public class MultiBattleStageManager
{
	public StageInfo stageInfo;

	public BaseGridMap gridMap;

	public GridConverter gridConverter;
	
	public MultiBattleStageManager ()
	{
	}

	public BaseGridMap GetGridMap()
	{
		return gridMap;
	}

	public GridConverter GetGridConverter()
	{
		return gridConverter;
	}

	public void Init(BattleData battleData, BattleMode battleMode, Func<string, JsonNode> makeGridJson, Func<string, string> loadRouteAsset)
	{
		StageInfo battleStage = MultiBattleSharedLogic.MakeBattleStage(battleData, battleMode, makeGridJson);
		this.stageInfo = battleStage;
		// This needs the stage built on the line above, so these two steps must keep this order.
		this.gridMap = new MultiBattleMapInfo(battleData, battleStage, loadRouteAsset);
		this.gridConverter = new GridConverter();
	}
}
