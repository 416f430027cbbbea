/*
 * Declares the movement modes and the contract for a grid map that route searches run over. Cells
 * are addressed by one int index that GetIndex builds from x/y coordinates. Each cell carries a
 * Direction value for the ways it can be passed, a float priority and an occupancy flag. The
 * search members take a start and a goal index and return either one index or a list of indices.
 * Their overloads add a DirectBase, a float step limit, or indices to skip.
 */
using System.Collections.Generic;

namespace nsRouteSearch
{
	//-----------------------------------------------------------------
	// 移動タイプ
	//-----------------------------------------------------------------
	public enum MoveType : byte
	{
		Omnidirectional,    // 全方向移動
		EightDirectional,	// 8方向移動
		FourDirectional,	// 4方向移動
		EightDirectionalStep,	// 8方向単純移動
		FourDirectionalStep,	// 4方向単純移動
		/// <summary>
		/// Not a movement mode. As the last member with implicit values it equals 5, the count of
		/// the modes above, so it can act as a count or an upper bound.
		/// </summary>
		Num,
	}
	//-----------------------------------------------------------------
	// 経路探索用マップ
	//-----------------------------------------------------------------
	public interface SearchMap
	{
		//-----------------------------------------------------------------
		// 経路探索
		//-----------------------------------------------------------------
		#region 経路探索
		int		GetObjectiveIndex( int a_nowIndex , int a_goalIndex );
		int		GetObjectiveIndex( int a_nowIndex , int a_goalIndex , DirectBase a_direct );
		/// <summary>
		/// The List forms return several indices where the int forms above return a single one, for
		/// the same start and goal.
		/// </summary>
		List<int>	GetObjectiveIndexList( int a_nowIndex , int a_goalIndex );
		List<int>	GetObjectiveIndexList( int a_nowIndex , int a_goalIndex , DirectBase a_direct );
		int		GetNearest( int a_fromIndex , int a_toIndex );
		/// <summary>
		/// a_limitStep is a float, so the step limit passed in need not be a whole number.
		/// </summary>
		int		GetNearest( int a_fromIndex , int a_toIndex , float a_limitStep );
		int		GetNearest( int a_fromIndex , int a_toIndex , DirectBase a_direct );
		int		GetNearest( int a_fromIndex , int a_toIndex , DirectBase a_direct , float a_limitStep );
		List<int>	GetNearestList( int a_fromIndex , int a_toIndex );
		List<int>	GetNearestList( int a_fromIndex , int a_toIndex , float a_limitStep );
		List<int>	GetNearestList( int a_fromIndex , int a_toIndex , DirectBase a_direct );
		List<int>	GetNearestList( int a_fromIndex , int a_toIndex , DirectBase a_direct , float a_limitStep );
		/// <summary>
		/// Returns one index, while SearchValidNearGrids below also takes a_getNum for how many to
		/// return. Both take the directions to try as an enumerable and the indices to exclude as a
		/// list.
		/// </summary>
		int		SearchValidNearGrid( int						a_fromIndex ,
									 IEnumerable<Direction>	a_directionEnum ,
									 List<int>				a_invalidList );
		int		SearchValidNearGrid( int						a_fromIndex ,
									 DirectBase				a_direct ,
									 IEnumerable<Direction>	a_directionEnum ,
									 List<int>				a_invalidList );
		List<int>	SearchValidNearGrids( int						a_fromIndex ,
										  int						a_getNum ,
										  IEnumerable<Direction>	a_directionEnum ,
										  List<int>				a_invalidList );
		List<int>	SearchValidNearGrids( int						a_fromIndex ,
										  DirectBase				a_direct ,
										  int						a_getNum ,
										  IEnumerable<Direction>	a_directionEnum ,
										  List<int>				a_invalidList );
		#endregion

		//-----------------------------------------------------------------
		// マップの状態を設定する
		//-----------------------------------------------------------------
		#region マップ状態の設定
		int		GetIndex( int a_x , int a_y );
		/// <summary>
		/// GetX and GetY take the same flat index that GetIndex returns and that the search methods
		/// use.
		/// </summary>
		int		GetX( int a_index );
		int		GetY( int a_index );
		
		bool	IsIndexValid( int a_index );	// インデックスの値が正常か
		bool	IsXValid( int a_x );			// X座標の値が正常か
		bool	IsYValid( int a_y );			// Y座標の値が正常か
		
		bool	IsCoordinateValid( int a_x , int a_y );	// 座標の値が正常か

		void	GridFix();		// マップ情報を固定化
		// 方向で移動できなくする
		void	SetGrid( int a_index , Direction a_direction );
		/// <summary>
		/// This overload also sets the priority that GetPriority reads back. The usePriority
		/// property decides whether priority is used.
		/// </summary>
		void	SetGrid( int a_index , Direction a_direction , float a_priority );
		// その方向に移動できるか？
		bool	IsPassable( int a_index , Direction a_direction );
		// 指定した方向に移動する場合のインデックスを返す
		int		GetIndexMove( int a_index , int a_moveX , int a_moveY );
		// 指定した方向のインデックスを返す
		int		GetIndexDirection( int a_index , Direction a_direction );
		// 移動可能方向を取得
		Direction	GetDirection( int a_index );
		Direction	GetDirection( int a_x , int a_y );
		float	GetPriority( int a_index );
		float	GetPriority( int a_x , int a_y );
		// 周囲のインデックスを取得
		IEnumerable<int>	GetSurround( int a_index );
		IEnumerable<int>	GetSurround( int a_x , int a_y );

		/// <summary>
		/// Occupancy is a per-index boolean read by IsOccupied. The List and IEnumerable overloads
		/// take batches of indices, and the single-index overload sets or clears one flag.
		/// </summary>
		void	ClearOccupancy();
		void	SetOccupancy( List<int> a_list );
		void	SetOccupancy( IEnumerable<int> a_enum );
		void	SetOccupancy( int a_index , bool a_value );
		bool	IsOccupied( int a_index );
		#endregion

		//-----------------------------------------------------------------
		// アクセス
		//-----------------------------------------------------------------
		#region
		// プライオリティを使用するか
		bool	usePriority { get; set; }
		// 経路探索の種類
		MoveType	moveType { get; set; }
		// マップのデータの大きさ
		// マップ情報を初期化したりなんだりで使う
		uint	size { get; }
		// マップの変更がされたか
		bool	isGridChanged { get; }
		#endregion

	}
}
