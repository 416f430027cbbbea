/// <summary>
/// バトル専用のConsoleクラスのエイリアスクラス
/// </summary>
public static class BattleConsole 
{
	/// <summary>
	/// As a static bool, LogEnable starts out false, so nothing is written until a caller sets it
	/// to true.
	/// </summary>
	public static bool LogEnable {get;set;}
	
	/// <summary>
	/// コンソールにログを表示する.
	/// </summary>
	public static void Log(object log, bool useDisplay = true)
	{
		if(BattleConsole.LogEnable)
		{
			// Forwards to the global Console with true as the second argument, the same way
			// LogWarning and LogError do.
			global::Console.Log(log, true);
		}
	}
	
	/// <summary>
	/// コンソールに警告を表示する.
	/// </summary>
	public static void LogWarning(object log, bool useDisplay = true)
	{
		if(BattleConsole.LogEnable)
		{
			global::Console.LogWarning(log, true);
		}
	}
	
	/// <summary>
	/// コンソールにエラーを表示する.
	/// </summary>
	public static void LogError(object log, bool useDisplay = true)
	{
		if(BattleConsole.LogEnable)
		{
			global::Console.LogError(log, true);
		}
	}
}
