/*
 * Uses only the shared BaseStatus states. GetStatusName checks the base table, then a table
 * holding only 999, and otherwise returns "StateNotFound".
 */
using UnityEngine;
using System.Collections.Generic;

public class NewUnitStatus : BaseStatus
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
