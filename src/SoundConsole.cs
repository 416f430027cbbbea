/*
 * Gates logging behind LogEnable, which starts false: each method forwards to the matching Console
 * call only while the flag is on, and useDisplay is ignored.
 */
using System;

/// <summary>
/// 関数名による抑制クラスコンソール
/// ※logの呼び出し先は常にConsole
/// LogEnableをtrueにすることで内部でlogがConsoleに送信され出力される。
/// </summary>
public static class SoundConsole
{
	//出力を有効にするかフラグ
	public static bool LogEnable { get; set; }

	public static void Log( object log, bool useDisplay = true )
	{
		if( LogEnable == true )
		{
			Console.Log( log );
		}
	}

	public static void LogWarning( object log, bool useDisplay = true )
	{
		if( LogEnable == true )
		{
			Console.LogWarning( log );
		}
	}

	public static void LogError( object log, bool useDisplay = true )
	{
		if( LogEnable == true )
		{
			Console.LogError( log );
		}
	}
}
