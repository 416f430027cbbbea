/*
 * Wraps the Wwise sound engine for the game. At start it creates the engine initializer under this
 * object, plus one child GameObject and one playing-event tracker per SoundCategory, then
 * registers itself in the Toolbox. Sound banks load from byte arrays or asset bundles into a
 * name-keyed table. Events, RTPCs, switches and states are forwarded to AkSoundEngine either by id
 * or by name, with names hashed through GetIDFromString. Most calls return early or report failure
 * while IsInitialized is false. That flag holds from Awake until Start finishes setup, and stays
 * false if setup is skipped. Each posted event's playing id is tracked per category until its
 * finish callback runs, and OnDestroy cancels the callbacks still tracked before stopping and
 * terminating the engine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WwiseManager : IToolboxSingleton
{
    /// <summary>
    /// Optional prefab. When it is unset, Start builds a bare GameObject with an AkInitializer
    /// instead.
    /// </summary>
    [SerializeField] AkInitializer m_akInitializer;

    AssetBundleManager m_assetBundleManager;

    /// <summary>
    /// Loaded banks by name. A name holds only one bank, and a second load under the same name
    /// keeps the first.
    /// </summary>
    Dictionary<string, WwiseBank> m_banks = new Dictionary<string, WwiseBank>();
    /// <summary>
    /// Both per-category tables are filled once in Start. Lookups by category throw
    /// KeyNotFoundException before that.
    /// </summary>
    Dictionary<SoundCategory, WwisePlayingEvent> m_playingEvents = new Dictionary<SoundCategory, WwisePlayingEvent>();
    Dictionary<SoundCategory, GameObject> m_categoryObjects = new Dictionary<SoundCategory, GameObject>();

    public bool IsInitialized { get; set; }

    /// <summary>
    /// Fetched lazily from the Toolbox on first use and cached afterwards.
    /// </summary>
    AssetBundleManager AssetBundleManager
    {
        get
        {
            if (m_assetBundleManager == null)
            {
                m_assetBundleManager = Toolbox.Get<AssetBundleManager>();
            }
            return m_assetBundleManager;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        this.IsInitialized = false;
    }

    IEnumerator Start()
    {
        SoundConsole.LogEnable = true;

        // When the OS string contains "Android OS 3", no setup happens and IsInitialized stays
        // false, but the manager is still registered in the Toolbox below.
        if (!SystemInfo.operatingSystem.Contains("Android OS 3"))
        {
            GameObject akInitializer = null;
            if (m_akInitializer)
            {
                akInitializer = GameObject.Instantiate(m_akInitializer.gameObject) as GameObject;
            }
            else
            {
                akInitializer = new GameObject();
                akInitializer.AddComponent<AkInitializer>();
            }

            if (akInitializer != null)
            {
                akInitializer.name = "WwiseGlobal";
                akInitializer.transform.parent = transform;

                // If the engine is not yet initialized, the coroutine yields one frame and then
                // continues without checking again.
                if (false == AkSoundEngine.IsInitialized())
                {
                    yield return 0;
                }

                foreach (SoundCategory category in Enum.GetValues(typeof(SoundCategory)))
                {
                    GameObject go = new GameObject();
                    go.name = category.ToString();
                    go.transform.parent = transform;
                    // Each category object gets a Rigidbody with gravity off and both position and
                    // rotation frozen, so physics does not move it.
                    var rb = go.AddComponent<Rigidbody>();
                    rb.useGravity = false;
                    rb.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
                    m_categoryObjects.Add(category, go);

                    m_playingEvents.Add(category, new WwisePlayingEvent());
                }

                this.IsInitialized = true;
                SoundConsole.Log("WwiseManager initialize done.");
            }
            else
            {
                SoundConsole.LogWarning("WwiseManager initialize failed.");
            }
        }
        else
        {
            SoundConsole.LogWarning("Wwise does not support Android3.");
        }

        // Runs on every path, so other code can obtain this manager even when setup was skipped.
        // Callers must therefore still check IsInitialized.
        Toolbox.Set<WwiseManager>(this);
    }

    void OnDestroy()
    {
        // Cancels the callback of every still-tracked playing id first, so no finish callback runs
        // for the sounds that StopAll then ends.
        if (AkSoundEngine.IsInitialized())
        {
            //Cancell Event Callback.
            foreach (var wwisePlayingEvent in m_playingEvents.Values)
            {
                foreach (var playingId in wwisePlayingEvent.GetAllPlayingIds())
                {
                    AkSoundEngine.CancelEventCallback(playingId);
                }
            }

            AkSoundEngine.StopAll();
        }

        // Both Term calls run even when the engine never initialized.
        AkSoundEngine.Term();
        AkCallbackManager.Term();
    }

    /// <summary>
    /// Fetches the "Init" bundle through AssetBundleManager, loads the bank of the same name from
    /// it, and then releases the bundle. Any old "Init" bank is released first, because
    /// LoadBankFromBytes would otherwise keep the old bank and drop the new one. finishCallback is
    /// called on each of the three paths: after a load attempt, on a download error, or when no
    /// AssetBundleManager is in the Toolbox.
    /// </summary>
    public void InitBankFromAssetBundle(Action finishCallback)
    {
        string fileName = "Init";

        // Initializeは明示的に破棄
        ReleaseBank(fileName);

        if (Toolbox.IsExist<AssetBundleManager>())
        {
            AssetBundleManager.Download(fileName
                , (assetBundle) =>
                {
                    if (!LoadBankFromAssetBundle("Init", assetBundle))
                    {
                        SoundConsole.LogError("Init.bnk load failed.");
                    }

                    // The bundle is released once its bank bytes have gone to the engine, whether
                    // or not the load succeeded.
                    AssetBundleManager.Release(fileName);

                    if (finishCallback != null)
                    {
                        finishCallback();
                    }
                }
                , (errorFileName) =>
                {
                    SoundConsole.LogError("Init.bndl not initialized.");

                    if (finishCallback != null)
                    {
                        finishCallback();
                    }
                }
                , ".bndl");
        }
        else
        {
            SoundConsole.LogError("AssetBundleManager not initialized.");

            if (finishCallback != null)
            {
                finishCallback();
            }
        }
    }

    /// <summary>
    /// Returns false with nothing stored in any of these cases: the manager is not initialized, the
    /// name is null or empty, bytes is null or empty, or the bank fails to initialize (that bank is
    /// terminated first).
    /// </summary>
    public bool LoadBankFromBytes(string bankName, byte[] bytes)
    {
        if (!IsInitialized)
        {
            return false;
        }

        if (string.IsNullOrEmpty(bankName))
        {
            return false;
        }

        if (bytes == null)
        {
            return false;
        }

        if (0 >= bytes.Length)
        {
            return false;
        }

        WwiseBank bank = new WwiseBank();
        if (!bank.Initialize(bytes))
        {
            bank.Terminate();
            return false;
        }

        // A duplicate name keeps the existing bank, terminates the new one and still returns true.
        // A true result therefore does not mean these bytes are the ones in use.
        if (m_banks.ContainsKey(bankName))
        {
            SoundConsole.LogWarning("WwiseManager::LoadBankFromBytes() > m_banks contains key = " + bankName);
            bank.Terminate();
        }
        else
        {
            SoundConsole.Log("LoadBank : " + bankName);
            m_banks.Add(bankName, bank);
        }

        return true;
    }

    public bool LoadBankFromAssetBundle(string bankName, AssetBundle assetBundle)
    {
        if (!IsInitialized)
        {
            return false;
        }

        if (string.IsNullOrEmpty(bankName))
        {
            return false;
        }

        // The bundle must hold a TextAsset with the same name as the bank, and its raw bytes are
        // the bank data.
        TextAsset bankAsset = assetBundle.LoadAsset(bankName, typeof(TextAsset)) as TextAsset;
        if (bankAsset == null)
        {
            return false;
        }

        return LoadBankFromBytes(bankName, bankAsset.bytes);
    }

    public void ReleaseBank(string bankName)
    {
        if (!IsInitialized)
        {
            return;
        }

        // Unknown names are ignored, so a second release of the same name does nothing.
        if (m_banks.ContainsKey(bankName))
        {
            m_banks[bankName].Terminate();
            m_banks.Remove(bankName);

            SoundConsole.Log("ReleaseBank : " + bankName);
        }
    }

    public bool PostEvent(SoundCategory category, string eventName, Action finishCallback = null, GameObject targetObject = null)
    {
        uint eventId = EventNameToEventId(eventName);
        return PostEvent(category, eventId, finishCallback, targetObject);
    }

    /// <summary>
    /// Returns true only when the engine gives back a non-zero playing id. On every false path
    /// finishCallback is still invoked, so a caller waiting on it is not left hanging.
    /// </summary>
    public bool PostEvent(SoundCategory category, uint eventId, Action finishCallback = null, GameObject targetObject = null)
    {
        if (!IsInitialized)
        {
            if (finishCallback != null)
            {
                finishCallback();
            }
            return false;
        }

        // An id of 0 is rejected before it reaches the engine.
        if (0 == eventId)
        {
            SoundConsole.LogWarning("WwiseManager::PostEvent() illegal eventId [ " + eventId + " ] ");

            if (finishCallback != null)
            {
                finishCallback();
            }
            return false;
        }

        uint playingId = 0;
        // The closure captures the variable playingId rather than its current value of 0, so when
        // it runs it removes the id assigned below. After this line finishCallback is never null,
        // so the later null check always passes. On failure the removal still runs, but it finds
        // nothing because only non-zero ids are ever added.
        finishCallback += () =>
        {
            // Remove automatically
            m_playingEvents[category].RemovePlayingId(eventId, playingId);
        };

        var goTarget = targetObject;
        // With no target, the sound plays on the category's own object, which is the object
        // StopCategory and SetSwitchValue act on.
        if (targetObject == null)
        {
            goTarget = m_categoryObjects[category];
        }

        // The flags value goes to the engine unchanged. The combined callback is handed over
        // inside a WwiseEventCallback, together with its static PostEventCallback handler.
        playingId = AkSoundEngine.PostEvent(eventId, goTarget, 2049u,
            WwiseEventCallback.PostEventCallback, new WwiseEventCallback(finishCallback));

        if (playingId != 0)
        {
            m_playingEvents[category].AddPlayingId(eventId, playingId);
        }
        else
        {
            SoundConsole.LogWarning("AkSoundEngine.PostEvent failed. [ " + eventId + " ] ");

            if (finishCallback != null)
            {
                finishCallback();
            }
        }

        return (playingId != 0);
    }

    public void StopCategory(SoundCategory category)
    {
        if (!IsInitialized)
        {
            SoundConsole.LogError("###");
            return;
        }

        // Stops only the sounds on the category object. Events posted with an explicit
        // targetObject keep playing and need StopObject.
        AkSoundEngine.StopAll(m_categoryObjects[category]);
    }

    public void StopObject(GameObject targetObject)
    {
        if (!IsInitialized)
        {
            SoundConsole.LogError("###");
            return;
        }

        if (targetObject == null)
        {
            return;
        }

        AkSoundEngine.StopAll(targetObject);
    }

    public void StopAll()
    {
        if (!IsInitialized)
        {
            return;
        }

        // Goes category by category, so sounds on custom target objects keep playing, unlike the
        // engine-wide StopAll used in OnDestroy.
        foreach (SoundCategory category in Enum.GetValues(typeof(SoundCategory)))
        {
            StopCategory(category);
        }
    }

    public void SetRTPCValue(string rtpcName, float value)
    {
        SetRTPCValue(RTPCNameToRTPCId(rtpcName), value);
    }

    public void SetRTPCValue(uint rtpcId, float value)
    {
        if (!IsInitialized)
        {
            return;
        }

        // Names arrive here already hashed by GetIDFromString. An id of 0 is treated as invalid
        // and logged.
        if (0 == rtpcId)
        {
            SoundConsole.LogError("WwiseManager::SetRTPCValue() failed. [ " + rtpcId + " ] ");
            return;
        }

        var result = AkSoundEngine.SetRTPCValue(rtpcId, value);
        if (result != AKRESULT.AK_Success)
        {
            SoundConsole.LogError("WwiseManager::SetRTPCValue() failed. [ " + rtpcId + " ] ");
        }
    }

    public bool GetRTPCValue(string rtpcName, out float value)
    {
        return GetRTPCValue(RTPCNameToRTPCId(rtpcName), out value);
    }

    public bool GetRTPCValue(uint rtpcId, out float value)
    {
        if (!IsInitialized)
        {
            value = 0.0f;
            return false;
        }

        if (0 == rtpcId)
        {
            SoundConsole.LogError("WwiseManager::GetRTPCValue() failed. [ " + rtpcId + " ] ");
            value = 0.0f;
            return false;
        }

        int nTemp = 0;
        // Queries with a null game object. When the engine reports failure, false is returned and
        // value should not be relied on.
        var result = AkSoundEngine.GetRTPCValue(rtpcId, null, out value, ref nTemp);
        if (result != AKRESULT.AK_Success)
        {
            SoundConsole.LogError("WwiseManager::GetRTPCValue() failed. [ " + rtpcId + " ] ");
            return false;
        }

        return true;
    }

    public void ResetRTPCValue(string rtpcName)
    {
        ResetRTPCValue(RTPCNameToRTPCId(rtpcName));
    }

    public void ResetRTPCValue(uint rtpcId)
    {
        if (!IsInitialized)
        {
            return;
        }

        if (0 == rtpcId)
        {
            SoundConsole.LogError("WwiseManager::ResetRTPCValue() failed. [ " + rtpcId + " ] ");
            return;
        }

        var result = AkSoundEngine.ResetRTPCValue(rtpcId);
        if (result != AKRESULT.AK_Success)
        {
            SoundConsole.LogError("WwiseManager::ResetRTPCValue() failed. [ " + rtpcId + " ] ");
        }
    }

    /// <summary>
    /// The switch is set on the category object, so only events posted to that category without a
    /// custom target see it.
    /// </summary>
    public void SetSwitchValue(string switchName, string switchValue, SoundCategory category)
    {
        if (!IsInitialized)
        {
            return;
        }

        var result = AkSoundEngine.SetSwitch(switchName, switchValue, m_categoryObjects[category]);
        if (result != AKRESULT.AK_Success)
        {
            SoundConsole.LogError("WwiseManager::SetSwitchValue() failed. [ " + switchName + " = " + switchValue + " ] ");
        }
    }

    public void SetSwitchValue(uint switchId, uint switchValue, SoundCategory category)
    {
        if (!IsInitialized)
        {
            return;
        }

        if (0 == switchId)
        {
            SoundConsole.LogError("WwiseManager::SetSwitchValue() failed. [ " + switchId + " = " + switchValue + " ] ");
            return;
        }

        var result = AkSoundEngine.SetSwitch(switchId, switchValue, m_categoryObjects[category]);
        if (result != AKRESULT.AK_Success)
        {
            SoundConsole.LogError("WwiseManager::SetSwitchValue() failed. [ " + switchId + " = " + switchValue + " ] ");
        }
    }

    public void SetStateValue(string group, string state)
    {
        if (!IsInitialized)
        {
            return;
        }

        var result = AkSoundEngine.SetState(group, state);
        if (result != AKRESULT.AK_Success)
        {
            SoundConsole.LogError("WwiseManager::SetState() failed. [ " + group + " = " + state + " ] ");
        }
    }

    /// <summary>
    /// Returns 0 when not initialized. The result code from GetState is not checked, so state is
    /// returned as the engine left it.
    /// </summary>
    public uint GetStateValue(string group)
    {
        uint state = 0;
        if (!this.IsInitialized)
        {
            return state;
        }

        AkSoundEngine.GetState(group, out state);
        return state;
    }

    /// <summary>
    /// Not guarded by IsInitialized, so it throws KeyNotFoundException before Start has created the
    /// category objects.
    /// </summary>
    public GameObject GetCategoryObject(SoundCategory category)
    {
        return m_categoryObjects[category];
    }

    public uint EventNameToEventId(string eventName)
    {
        return AkSoundEngine.GetIDFromString(eventName);
    }

    /// <summary>
    /// RTPC names use the same string-to-id hash as event names.
    /// </summary>
    uint RTPCNameToRTPCId(string rtpcName)
    {
        return EventNameToEventId(rtpcName);
    }
}
