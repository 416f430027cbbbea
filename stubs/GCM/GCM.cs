// Stand-in for the GCM push-notification plug-in: Register gives this device a registration id (made once a run, handed to
// the registered callback), Unregister drops it; no message ever arrives.
using System;
using System.Collections.Generic;

public static class GCM
{
	private static bool s_initialized;
	private static bool s_registered;
	private static bool s_registeredOnServer;
	private static string[] s_senderIds = new string[0];
	private static string s_registrationId = string.Empty;
	private static Action<string> s_onError;
	private static Action<Dictionary<string, object>> s_onMessage;
	private static Action<string> s_onRegistered;
	private static Action<string> s_onUnregistered;
	private static Action<int> s_onDeleteMessages;

	public static void Initialize()
	{
		s_initialized = true;
	}

	public static void SetErrorCallback(Action<string> callback)
	{
		s_onError = callback;
	}

	public static void SetMessageCallback(Action<Dictionary<string, object>> callback)
	{
		s_onMessage = callback;
	}

	public static void SetRegisteredCallback(Action<string> callback)
	{
		s_onRegistered = callback;
	}

	public static void SetUnregisteredCallback(Action<string> callback)
	{
		s_onUnregistered = callback;
	}

	public static void SetDeleteMessagesCallback(Action<int> callback)
	{
		s_onDeleteMessages = callback;
	}

	public static void Register(params string[] senderIds)
	{
		if (senderIds.Length > 0)
		{
			s_senderIds = senderIds;
		}
		s_registered = true;
		if (s_registrationId.Length == 0)
		{
			// This stub makes the id locally and passes it to the callback before Register
			// returns, and the sender ids play no part in it; real GCM registration gets the id
			// from Google's servers over the network.
			s_registrationId = "gcm-" + Guid.NewGuid().ToString("N");
		}
		if (s_onRegistered != null)
		{
			s_onRegistered(s_registrationId);
		}
	}

	public static void Unregister()
	{
		s_registered = false;
		string id = s_registrationId;
		s_registrationId = string.Empty;
		if (s_onUnregistered != null)
		{
			s_onUnregistered(id);
		}
	}

	public static bool IsRegistered()
	{
		return s_registered;
	}

	public static void SetRegisteredOnServer(bool registered)
	{
		s_registeredOnServer = registered;
	}

	// The id Register gave, "" while not registered.
	public static string GetRegistrationId()
	{
		return s_registrationId;
	}
}
