/*
 * Static fields share battle data, mode, judge and item tables across the whole program;
 * BattleInObjects stays null until something assigns it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiBattleStaticGameVarbs
{
	public static BattleData BattleInObjects = null;
	
	public static BattleMode BattleMode;
	
	public static BattleJudge judge;
	
	public static Dictionary<int, RubyItemData> RubyItemFormat;
	
	public static Dictionary<int, GoldItemData> GoldItemFormat;

	public MultiBattleStaticGameVarbs ()
	{
	}
}
