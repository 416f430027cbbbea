// Stand-in for the Unity engine: Debug. Each message is one line on standard error.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string kind, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			text = text.Replace("\r", "").Replace("\n", "\\n");
			Console.Error.WriteLine("[" + kind + "] " + text);
		}

		public static void Log(object message)
		{
			Write("Log", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning", message);
		}

		public static void LogError(object message)
		{
			Write("Error", message);
		}

		// The exception with its stack, on one line.
		public static void LogException(Exception exception)
		{
			Write("Exception", exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}
	}
}
