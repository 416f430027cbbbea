// Stand-in for the Tapjoy ads/analytics SDK: offline, Connect reports success at once with no content; user data and tracked events are kept, nothing is sent and nothing is sold.
using System.Collections.Generic;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public delegate void OnConnectSuccessHandler();
		public delegate void OnConnectFailureHandler();

		public static event OnConnectSuccessHandler OnConnectSuccess;
		public static event OnConnectFailureHandler OnConnectFailure;

		public static bool IsConnected { get; private set; }
		public static string UserId { get; private set; }
		public static string AppDataVersion { get; private set; }
		public static int UserLevel { get; private set; }
		public static int UserFriendCount { get; private set; }
		public static readonly Dictionary<int, string> CohortVariables = new Dictionary<int, string>();
		public static readonly List<string> TrackedEvents = new List<string>();

		public static void SetGcmSender(string senderId)
		{
		}

		public static void SetDebugEnabled(bool enabled)
		{
		}

		/// <summary>
		/// Connect ignores the SDK key, sets IsConnected and raises OnConnectSuccess before it
		/// returns, and OnConnectFailure is never raised; the Tapjoy SDK connects in the background
		/// and raises one of them later.
		/// </summary>
		public static void Connect(string sdkKey)
		{
			IsConnected = true;
			if (OnConnectSuccess != null)
			{
				OnConnectSuccess();
			}
		}

		public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId)
		{
			TrackedEvents.Add("purchase " + productId + " " + price + " " + currencyCode);
		}

		public static void TrackEvent(string category, string name, long value)
		{
			TrackedEvents.Add(category + " " + name + " " + value);
		}

		public static void SetAppDataVersion(string version)
		{
			AppDataVersion = version;
		}

		public static void SetUserID(string userId)
		{
			UserId = userId;
		}

		public static void SetUserLevel(int level)
		{
			UserLevel = level;
		}

		public static void SetUserFriendCount(int count)
		{
			UserFriendCount = count;
		}

		public static void SetUserCohortVariable(int index, string value)
		{
			CohortVariables[index] = value;
		}
	}
}
