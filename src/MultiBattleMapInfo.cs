/*
 * Builds the battle's grid map from a route table loaded as text and from the stage's grid list,
 * sorts the grids into per-feature lists, and writes each grid's reachability into a route-search
 * map. The constructor order matters: MakeTable sets gridWidth and gridHeight, which SetGridInfo
 * needs to size fixedGridMap, and SetToRouteMap reads that array after MakeRouteInstance has
 * created the map.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiBattleMapInfo : BaseGridMap
{
	public MultiBattleMapInfo(BattleData battleData, StageInfo stageInfo, System.Func<string,string> loadRouteAsset)
	{
		this.stageInfo   = stageInfo;

		MakeTable(battleData,loadRouteAsset);
		SetGridInfo(stageInfo.GetMapGridList());
		
		MakeRouteInstance();
		SetToRouteMap(this.GetWidth() , this.GetHeight(), this.GetIndex, this.fixedGridMap, ref nsGridMap, ref searchMap);
	}

	//----------------------------------------------------------------------
	//■マップのグリッド情報を作成する
	private void SetGridInfo(List<Grid> list){
		
		fixedGridMap                    = new Grid[gridHeight,gridWidth];

		PlayerCastleGridList            = new List<Grid>();
		EnemyCastleGridList             = new List<Grid>();
		StairsGridList                  = new List<Grid>();
		StrayHeartGridList              = new List<Grid>();	// ※ ゲーム中に増減するので、これはllist
		HeartGridList                   = new List<Grid>();
		PlayerHeartMachineGridList      = new List<Grid>();	// ハートマシン・建設予約中も含む システムハートマシン
		EnemyHeartMachineGridList       = new List<Grid>();
		PondList                        = new List<Grid>();
		PandoraSpawnGridList            = new List<Grid>();
		WallGridList                    = new List<Grid>();

		foreach( Grid item in list ){		
			// Grids are stored at [Y, X], row first, and one grid can land in several of the lists
			// below.
			fixedGridMap[item.Y, item.X] = item;
			
			if(item.IsCastle){
				if(item.BattleSide == BattleSide.Player){
					PlayerCastleGridList.Add( item);
				}
				else if(item.BattleSide == BattleSide.Enemys){
					EnemyCastleGridList.Add( item);
				}
			}
			// If the list holds several centers for one side, the last one wins.
			if (item.IsCastleCenter)
			{
				if(item.BattleSide == BattleSide.Player){
					PlayerCastleCenterGrid = item;
				}
				else if(item.BattleSide == BattleSide.Enemys){
					EnemyCastleCenterGrid = item;
				}
			}
			
			if(item.IsPond){		
				PondList.Add( item);
			}
			if(item.IsStair){
				StairsGridList.Add( item);
			}
			
			if(item.IsStrayHeart ){
				StrayHeartGridList.Add( item);
				// Stray hearts and heart machines both go into HeartGridList.
				HeartGridList.Add( item);
			}
			
			if(item.IsHeartMachine){
				if(item.BattleSide == BattleSide.Player){
					PlayerHeartMachineGridList.Add( item);
				}
				else if(item.BattleSide == BattleSide.Enemys){
					EnemyHeartMachineGridList.Add( item);
				}
				HeartGridList.Add(item);
			}
			
			if(!item.IsPlane()){
				WallGridList.Add( item);
			}
			
		}
	}
	//----------------------------------------------------------------------
	//■ルート検索用のインスタンスを作成する
	private void MakeRouteInstance(){
		// Only one of nsGridMap or searchMap is created, chosen by IS_ENABLE_SEARCH_TABLE;
		// SetToRouteMap checks the same flag to pick which one to write.
		if(GameConst.IS_ENABLE_SEARCH_TABLE)
			nsGridMap = new nsRouteSearch.GridMap((uint)GetWidth(), (uint)GetHeight());
		else
			searchMap = new nsRouteSearch.SimpleMap((uint)GetWidth(), (uint)GetHeight(), nsRouteSearch.MoveType.Omnidirectional, false);
	}
	
	//----------------------------------------------------------------------
	// ルート検索に必要な情報を載せる (public staticにしたのはリプレイ側から呼ぶため)
	public static void SetToRouteMap(int width , int height, System.Func<int,int,int> getIndex, Grid[,] _fixedGridMap, ref nsRouteSearch.SearchMap _nsGridMap, ref nsRouteSearch.SearchMap _searchMap)
	{
		for(int y=0; y<height ;y++){
			for(int x=0; x<width ;x++){
				int index = getIndex(x, y);
				var grid = _fixedGridMap[y,x];
				// Unreachable grids get no directions and all others get every direction; each
				// cell of _fixedGridMap must hold a grid, or this call throws.
				if( !grid.IsReachable() ){
					if(GameConst.IS_ENABLE_SEARCH_TABLE)
						_nsGridMap.SetGrid(index, nsRouteSearch.Direction.None);
					else
						_searchMap.SetGrid(index, nsRouteSearch.Direction.None);
				}
				else{
					if(GameConst.IS_ENABLE_SEARCH_TABLE)
						_nsGridMap.SetGrid(index, nsRouteSearch.Direction.All);
					else
						_searchMap.SetGrid(index, nsRouteSearch.Direction.All);
				}
			}
		}
	}
	//----------------------------------------------------------------------
	//■グラフ作成
	private void MakeTable(BattleData battleData, System.Func<string,string> loadRouteAsset)
	{
		string fileName              = battleData.Map.RouteAssetId;
		
		
		string text                  = loadRouteAsset(fileName);
		
		
		
		
		// The asset text is split on '\n' into the table, and the table's dimensions then set the
		// map's height and width.
		nsRouteSearch.ShortTable table = MultiBattleSharedLogic.MakeTableWithStringArray( text.Split('\n'));
		


		gridHeight                     = table.mapHeight;
		gridWidth                      = table.mapWidth;
		
		
		
		shortSearch                    = new nsRouteSearch.ShortTableSearch(table);

	}
	//----------------------------------------------------------------------
	public override int GetHeight()
	{
		return gridHeight;
	}
	//----------------------------------------------------------------------
	public override int GetWidth()
	{
		return gridWidth;
	}
}
