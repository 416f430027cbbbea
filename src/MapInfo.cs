/*
 * Builds the grid and route-search data for one battle stage. The constructor keeps the stage and
 * calls Init with its grid list. Init first reads the route table, which sets the width and
 * height. It then indexes the grids into a [Y, X] array and into category lists, and finally
 * creates and fills a route-search map of the same size. The dimensions come from the table named
 * by the current battle map's route asset id, not from the stage passed in.
 */
using System.Collections.Generic;

[System.Serializable]
public class MapInfo : BaseGridMap
{
	public MapInfo( StageInfo stage ) 
	{
		stageInfo = stage;

		Init( stage.GetMapGridList() );
    }

	/// <summary>
	/// 経路探索用の情報を生成する
	/// </summary>
	public void Init( List<Grid> grid )
	{
		// This must run first, because SetGridInfo and MakeRouteInstance size their data from the
		// width and height it sets. If the table fails to load, those values stay as they were.
		MakeTable( );

		SetGridInfo( grid );
		MakeRouteInstance();
		SetToRouteMap();
    }

	/// <summary>
	/// マップの情報から、マップデータを生成する
	/// </summary>
	private void SetGridInfo( List<Grid> list )
	{
		fixedGridMap			= new Grid[gridHeight, gridWidth];
		PlayerCastleGridList	= new List<Grid>();
		EnemyCastleGridList		= new List<Grid>();
		StairsGridList			= new List<Grid>();
		StrayHeartGridList		= new List<Grid>();
		HeartGridList			= new List<Grid>();
		PlayerHeartMachineGridList = new List<Grid>();
		EnemyHeartMachineGridList = new List<Grid>();
		PondList				= new List<Grid>();
		PandoraSpawnGridList	= new List<Grid>();
		WallGridList			= new List<Grid>();

		foreach( var grid in list )
		{
			// Each grid's own coordinates pick its cell; coordinates outside the table's size
			// throw an index exception.
			fixedGridMap[grid.Y, grid.X]	= grid;

			// Each flag is checked on its own, so one grid can land in several lists.
			if( grid.IsCastle )
			{
				if( grid.BattleSide == BattleSide.Player )
				{
					PlayerCastleGridList.Add(grid);
				}
				else if( grid.BattleSide == BattleSide.Enemys )
				{
					EnemyCastleGridList.Add(grid);
				}
			}
			if( grid.IsCastleCenter )
			{
				if( grid.BattleSide == BattleSide.Player )
				{
					PlayerCastleCenterGrid = grid;
				}
				else if( grid.BattleSide == BattleSide.Enemys )
				{
					EnemyCastleCenterGrid = grid;
				}
			}
			if( grid.IsPandoraSpawn )
			{
			}
			if( grid.IsPond )
			{
				PondList.Add(grid);
			}
			if( grid.IsStair )
			{
				StairsGridList.Add(grid);
			}
			if( grid.IsStrayHeart )
			{
				StrayHeartGridList.Add(grid);
				// Stray hearts and both sides' heart machines are all collected in HeartGridList
				// as well.
				HeartGridList.Add( grid );
			}
			if( grid.IsHeartMachine )
			{
				if( grid.BattleSide == BattleSide.Player )
				{
					PlayerHeartMachineGridList.Add( grid );
				}
				else if( grid.BattleSide == BattleSide.Enemys )
				{
					EnemyHeartMachineGridList.Add( grid );
				}
				HeartGridList.Add( grid );
			}
			// Any grid for which IsPlane is false counts as a wall.
			if( !grid.IsPlane() )
			{
				WallGridList.Add( grid );
			}
		}
	}

	/// <summary>
	/// 経路探索のインスタンスの生成と、レベルに応じたツリーの情報の書き込みを行う
	/// </summary>
	private void MakeRouteInstance()
	{
		// Only one of nsGridMap and searchMap is created; SetToRouteMap receives both by ref.
		if( GameConst.IS_ENABLE_SEARCH_TABLE )
		{
			nsGridMap	= new nsRouteSearch.GridMap((uint)GetWidth(), (uint)GetHeight());
		}
		else
		{
			searchMap	= new nsRouteSearch.SimpleMap( (uint)GetWidth(), (uint)GetHeight(), nsRouteSearch.MoveType.Omnidirectional, false );
		}
	}

	/// <summary>
	///  経路探索に情報を格納する
	/// </summary>
	private void SetToRouteMap()
	{
		MultiBattleMapInfo.SetToRouteMap( GetWidth(), GetHeight(), GetIndex, fixedGridMap, ref nsGridMap, ref searchMap );
	}

	/// <summary>
	///ショートテーブルの生成
	/// </summary>
	public void MakeTable()
	{
		string	mapName		= StaticGameVarbs.BattleInObjects.Map.RouteAssetId;
		// Loads the table through a decrypting reader, keyed by the battle map's route asset id.
		var		shortTable	= TableDataReader.MakeTableWithDecrypt( mapName );

		if( shortTable == null )
		{
			Console.LogError( "経路テーブルが読み込めない！！ : " + mapName, true );
			return;
		}

		gridHeight	= shortTable.mapHeight;
		gridWidth	= shortTable.mapWidth;

		shortSearch	= new nsRouteSearch.ShortTableSearch( shortTable );
	}

	public override int GetWidth()
	{
		return gridWidth;
	}

	public override int GetHeight()
	{
		return gridHeight;
	}
}
