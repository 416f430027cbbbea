// Stand-in for the game's native device bridge: the clipboard is kept in memory, local notifications are only logged.

/// <summary>
/// The device side of the game, as a plain stand-in: no mail account, no community app, a
/// clipboard in memory and local notifications that are only logged.
/// </summary>
public static class NativeUnityPlugin
{
	private static string s_clipboard = string.Empty;

	public static string GetApplicationVersion()
	{
		return AppVersionGetter.AndroidAppVersionGetter();
	}

	public static void SetClipboardValue(string value)
	{
		s_clipboard = value ?? string.Empty;
	}

	/// <summary>
	/// The clipboard text; the object name is where the device would send it as a message.
	/// </summary>
	public static string GetClipboardValue(string gameObjectName)
	{
		return s_clipboard;
	}

	public static bool IsMailAccountAlreadyRegistered()
	{
		return false;
	}

	public static void LobiCommunityOpen()
	{
		Console.Log("NativeUnityPlugin: community page asked for", true);
	}

	public static void ScheduledLocalNotify(int seconds, string message, string title)
	{
		Console.Log("NativeUnityPlugin: local notification in " + seconds + " s: " + title, true);
	}

	public static void CancelAllLocalNotify()
	{
	}
}
