// Stand-in for the Wwise sound engine integration (AkSoundEngine, AkInitializer, AkGameObj, AkCallbackManager): plays nothing; banks load, posted events end after a fixed game time and report AK_EndOfEvent; RTPCs, states and switches are kept.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public enum AKRESULT
{
	AK_Success = 1,
	AK_Fail = 2,
}

[Flags]
public enum AkCallbackType
{
	AK_EndOfEvent = 1,
}

public static class AkCallbackManager
{
	public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_callbackInfo);

	public static void Term()
	{
	}
}

public static class AkSoundEngine
{
	// Game time a posted event "plays" before it ends.
	public const float EventLength = 1.0f;

	private class PlayingEvent
	{
		public uint PlayingId;
		public GameObject Target;
		public float TimeLeft;
		public uint Flags;
		public AkCallbackManager.EventCallback Callback;
		public object Cookie;
	}

	private static bool s_initialized;
	private static uint s_nextPlayingId = 1;
	private static uint s_nextBankId = 1;
	private static readonly List<PlayingEvent> s_playing = new List<PlayingEvent>();
	private static readonly Dictionary<uint, float> s_rtpc = new Dictionary<uint, float>();
	private static readonly Dictionary<string, string> s_states = new Dictionary<string, string>();
	private static readonly Dictionary<GameObject, Dictionary<uint, uint>> s_switches = new Dictionary<GameObject, Dictionary<uint, uint>>();

	internal static void Init()
	{
		s_initialized = true;
	}

	public static bool IsInitialized()
	{
		return s_initialized;
	}

	public static void Term()
	{
		s_initialized = false;
		s_playing.Clear();
		s_rtpc.Clear();
		s_states.Clear();
		s_switches.Clear();
	}

	public static void Suspend()
	{
	}

	public static void WakeupFromSuspend()
	{
	}

	public static void RenderAudio()
	{
	}

	// Wwise names map to ids by the 32-bit FNV-1 hash of the lower-case name.
	public static uint GetIDFromString(string name)
	{
		uint hash = 2166136261;
		foreach (byte b in Encoding.UTF8.GetBytes(name.ToLowerInvariant()))
		{
			hash = unchecked(hash * 16777619) ^ b;
		}
		return hash;
	}

	public static AKRESULT LoadBank(IntPtr pointer, uint size, out uint bankId)
	{
		bankId = s_nextBankId++;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT UnloadBank(uint bankId, IntPtr pointer)
	{
		return AKRESULT.AK_Success;
	}

	// Returns the playing id, or 0 when the engine is not initialized.
	public static uint PostEvent(uint eventId, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
	{
		if (!s_initialized)
		{
			return 0;
		}
		PlayingEvent e = new PlayingEvent();
		e.PlayingId = s_nextPlayingId++;
		e.Target = gameObject;
		e.TimeLeft = EventLength;
		e.Flags = flags;
		e.Callback = callback;
		e.Cookie = cookie;
		s_playing.Add(e);
		return e.PlayingId;
	}

	public static void CancelEventCallback(uint playingId)
	{
		foreach (PlayingEvent e in s_playing)
		{
			if (e.PlayingId == playingId)
			{
				e.Callback = null;
			}
		}
	}

	// Stopped events end on the next update, with their end callback.
	public static void StopAll()
	{
		foreach (PlayingEvent e in s_playing)
		{
			e.TimeLeft = 0f;
		}
	}

	public static void StopAll(GameObject gameObject)
	{
		foreach (PlayingEvent e in s_playing)
		{
			if (e.Target == gameObject)
			{
				e.TimeLeft = 0f;
			}
		}
	}

	public static AKRESULT SetRTPCValue(uint rtpcId, float value)
	{
		s_rtpc[rtpcId] = value;
		return AKRESULT.AK_Success;
	}

	// A value never set reads as 0.
	public static AKRESULT GetRTPCValue(uint rtpcId, GameObject gameObject, out float value, ref int valueType)
	{
		s_rtpc.TryGetValue(rtpcId, out value);
		return AKRESULT.AK_Success;
	}

	public static AKRESULT ResetRTPCValue(uint rtpcId)
	{
		s_rtpc.Remove(rtpcId);
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject)
	{
		return SetSwitch(GetIDFromString(switchGroup), GetIDFromString(switchState), gameObject);
	}

	public static AKRESULT SetSwitch(uint switchGroup, uint switchState, GameObject gameObject)
	{
		Dictionary<uint, uint> switches;
		if (!s_switches.TryGetValue(gameObject, out switches))
		{
			switches = new Dictionary<uint, uint>();
			s_switches[gameObject] = switches;
		}
		switches[switchGroup] = switchState;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetState(string stateGroup, string state)
	{
		s_states[stateGroup] = state;
		return AKRESULT.AK_Success;
	}

	// The id of the group's current state, 0 when none was set.
	public static AKRESULT GetState(string stateGroup, out uint state)
	{
		string name;
		state = s_states.TryGetValue(stateGroup, out name) ? GetIDFromString(name) : 0;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetListenerPosition(float frontX, float frontY, float frontZ, float topX, float topY, float topZ, float posX, float posY, float posZ, uint listenerIndex)
	{
		return AKRESULT.AK_Success;
	}

	// Called once a frame by AkInitializer: events whose time is up end and report AK_EndOfEvent.
	internal static void Advance(float deltaTime)
	{
		List<PlayingEvent> ended = new List<PlayingEvent>();
		foreach (PlayingEvent e in s_playing)
		{
			e.TimeLeft -= deltaTime;
			if (e.TimeLeft <= 0f)
			{
				ended.Add(e);
			}
		}
		foreach (PlayingEvent e in ended)
		{
			s_playing.Remove(e);
			if (e.Callback != null && (e.Flags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
			{
				e.Callback(e.Cookie, AkCallbackType.AK_EndOfEvent, null);
			}
		}
	}
}

// The sound engine's global object: starts the engine and drives it each frame.
public class AkInitializer : MonoBehaviour
{
	void Awake()
	{
		AkSoundEngine.Init();
	}

	void LateUpdate()
	{
		AkSoundEngine.Advance(Time.deltaTime);
	}
}

// Marks a game object as a sound emitter.
public class AkGameObj : MonoBehaviour
{
	public bool isEnvironmentAware;
}
