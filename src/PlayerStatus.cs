/*
 * Has no state numbers beyond BaseStatus. GetStatusName returns the base name, "Dummy" for 999, or
 * "StateNotFound" for anything else.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerStatus : BaseStatus
{
	// キャラ固有ステータス
	private static readonly Dictionary<int, string> StatusName = new Dictionary<int, string>()
	{
		 { 999, "Dummy" }
	};
	
	// 名称取得
	public static string GetStatusName(int status)
	{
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
