/*
 * Forwards log, warning and error messages to Console only while LogEnable is set, passing the
 * display flag through; otherwise it drops them.
 */
using System;

public static class NetworkConsole
{
	public static bool LogEnable { get; set; }

	public static void Log(object log, bool useDisplay = true)
	{
		if(LogEnable) { Console.Log(log, useDisplay); }
	}

	public static void LogWarning(object log, bool useDisplay = true)
	{
		if(LogEnable) { Console.LogWarning(log, useDisplay); }
	}

	public static void LogError(object log, bool useDisplay = true)
	{
		if(LogEnable) { Console.LogError(log, useDisplay); }
	}
}
