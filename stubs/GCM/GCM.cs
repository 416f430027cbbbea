// Stand-in for the GCM push-notification plug-in: Initialize and Register/Unregister are recorded; no registration id and no message ever arrive.
using System;
using System.Collections.Generic;

public static class GCM
{
	private static bool s_initialized;
	private static bool s_registered;
	private static bool s_registeredOnServer;
	private static string[] s_senderIds = new string[0];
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
	}

	public static void Unregister()
	{
		s_registered = false;
	}

	public static bool IsRegistered()
	{
		return s_registered;
	}

	public static void SetRegisteredOnServer(bool registered)
	{
		s_registeredOnServer = registered;
	}

	// No token ever arrives.
	public static string GetRegistrationId()
	{
		return string.Empty;
	}
}
