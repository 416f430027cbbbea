// Stand-in for the Unity engine: SystemInfo (this machine, as the game asks of it).
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string deviceModel { get { return "StandIn"; } }
	}
}
