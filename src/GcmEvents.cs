/*
 * Registers this object with Toolbox, initializes GCM and attaches callbacks that only write
 * errors, incoming messages, registration changes and deleted-message counts to the log.
 * Registration with the sender list runs only when the stored push token is not the string "0".
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx;
using JsonFx.Json;

public class GcmEvents : IToolboxSingleton
{
void Start()
{
    Toolbox.Set(this);
    GCM.Initialize();
    GCM.SetErrorCallback(delegate(string errorId)
    {
        Debug.Log("#GCM: Error:: " + errorId);
    });
    GCM.SetMessageCallback(delegate(Dictionary<string, System.Object> table)
    {
        Debug.Log("#GCM: Message:: " + table);
    });
    GCM.SetRegisteredCallback(delegate(string registrationId)
    {
        Debug.Log("#GCM: Registered:: " + registrationId);
    });
    GCM.SetUnregisteredCallback(delegate(string registrationId)
    {
        Debug.Log("#GCM: Unregistered:: " + registrationId);
    });
    GCM.SetDeleteMessagesCallback(delegate(int total)
    {
        Debug.Log("#GCM: DeleteMessages:: " + total);
    });
    // A stored token of exactly "0" skips registration. Any other value, including empty,
    // registers again on each Start.
    if(!string.Equals(PlayerPreference.PushNotifyToken, "0"))
    {
        Debug.Log("## GCM: setRegister");
        string[] senderIds = { "YOUR_GCM_SENDER_ID" };
        GCM.Register(senderIds);
    }
}
}
