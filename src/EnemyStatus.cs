/*
 * Adds five enemy-only state numbers in gaps that BaseStatus leaves free, and turns any state
 * number into a name.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyStatus : BaseStatus
{

	// キャラ固有ステータス
	private static readonly Dictionary<int, string> StatusName = new Dictionary<int, string>()
	{
		 { Summon, "Summon" }
		,{ WaitSummon, "WaitSummon" }
		,{ WaitStartMove, "WaitStartMove" }
		,{ SyncWait, "SyncWait" }
		,{ TrailCastleWalk, "TrailCastleWalk" }

		,{ 999, "Dummy" }
	};

	public const int Summon						= 28;		// 召喚状態(キャラクターの状態石)
	public const int WaitSummon					= 29;		// 召喚開始待機状態

	public const int WaitStartMove				= 31;		// 進軍開始待機状態(キャラクターの状態石)
	
	public const int SyncWait					= 45;		// 全兵士が準備完了にして待機する状態

	public const int TrailCastleWalk				= 64;		// 城への追跡移動中
	
	// 名称取得
	public static string GetStatusName(int status)
	{
		// Looks in the base table first, then this one. GetStatusName(28) gives "Summon", 999
		// gives "Dummy", and any other unknown number gives "StateNotFound".
		if(BaseStatus.BaseStatusName.ContainsKey(status))
		{
			return BaseStatus.BaseStatusName[status];
		}
		else if(StatusName.ContainsKey(status))
		{
			return StatusName[status];
		}
		else
		{
			return "StateNotFound";
		}
	}

}
