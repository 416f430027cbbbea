// Stand-in for the game's native device bridge: the clipboard is kept in memory, local notifications are only recorded.
using System.Collections.Generic;

/// <summary>
/// The device side of the game, as a plain stand-in: no mail account, no community app, a
/// clipboard in memory and a record of the local notifications asked for.
/// </summary>
public static class NativeUnityPlugin
{
	private static string s_clipboard = string.Empty;
	private static List<string> s_notifications = new List<string>();

	/// <summary>
	/// Notifications scheduled and not cancelled, each as "seconds&lt;TAB&gt;title&lt;TAB&gt;message".
	/// </summary>
	public static IList<string> ScheduledNotifications { get { return s_notifications.AsReadOnly(); } }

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
		s_notifications.Add(seconds + "\t" + title + "\t" + message);
	}

	public static void CancelAllLocalNotify()
	{
		s_notifications.Clear();
	}
}
