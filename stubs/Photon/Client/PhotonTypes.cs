// Stand-in for the Photon client library (PUN classic): settings, lobby, room, player and event option types.
using ExitGames.Client.Photon;

public enum PeerState
{
	Uninitialized,
	PeerCreated,
	Queued,
	Authenticated,
	JoinedLobby,
	DisconnectingFromMasterserver,
	ConnectingToGameserver,
	ConnectedToGameserver,
	Joining,
	Joined,
	Leaving,
	DisconnectingFromGameserver,
	ConnectingToMasterserver,
	QueuedComingFromGameserver,
	Disconnecting,
	Disconnected,
	ConnectedToMaster,
	ConnectingToNameServer,
	ConnectedToNameServer,
	DisconnectingFromNameServer,
	Authenticating
}

public enum CloudRegionCode
{
	jp
}

public enum LobbyType
{
	Default,
	SqlLobby
}

public enum MatchmakingMode
{
	RandomMatching
}

public enum ReceiverGroup
{
	Others = 0,
	All = 1,
	MasterClient = 2
}

public class ServerSettings
{
	public enum HostingOption
	{
		PhotonCloud,
		SelfHosted
	}

	public HostingOption HostType = HostingOption.PhotonCloud;
	public CloudRegionCode PreferredRegion = CloudRegionCode.jp;
	public string AppID = "";
	public ConnectionProtocol Protocol = ConnectionProtocol.Udp;
	public string ServerAddress = "";
	public int ServerPort = 5055;
}

public class TypedLobby
{
	// The default lobby (no name); a room made with it goes into the lobby the client is in.
	public static readonly TypedLobby Default = new TypedLobby("", LobbyType.Default);

	public string Name;
	public LobbyType Type;

	public TypedLobby(string name, LobbyType type)
	{
		Name = name ?? "";
		Type = type;
	}

	internal bool IsDefault
	{
		get { return string.IsNullOrEmpty(Name) && Type == LobbyType.Default; }
	}
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public byte maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class RaiseEventOptions
{
	public ReceiverGroup Receivers;
	public int[] TargetActors;
}

public class PhotonPlayer
{
	public int ID;

	internal PhotonPlayer(int id)
	{
		ID = id;
	}
}

// A room as listed in a lobby: only the properties the room lists for the lobby.
public class RoomInfo
{
	protected string roomName;
	protected byte roomMaxPlayers;
	protected int roomPlayerCount;
	protected Hashtable properties = new Hashtable();

	public string name
	{
		get { return roomName; }
	}

	public byte maxPlayers
	{
		get { return roomMaxPlayers; }
	}

	public virtual int playerCount
	{
		get { return roomPlayerCount; }
	}

	public Hashtable customProperties
	{
		get { return properties; }
	}

	internal RoomInfo(string name, int maxPlayers, int playerCount, Hashtable props)
	{
		roomName = name;
		roomMaxPlayers = (byte)maxPlayers;
		roomPlayerCount = playerCount;
		properties = props;
	}
}

// The room the client is in.
public class Room : RoomInfo
{
	bool isVisible;
	internal int[] actors = new int[0];

	internal Room(string name, int maxPlayers, bool visible, Hashtable props) : base(name, maxPlayers, 0, props)
	{
		isVisible = visible;
	}

	public override int playerCount
	{
		get { return actors.Length; }
	}

	public bool visible
	{
		get { return isVisible; }
		set
		{
			isVisible = value;
			PhotonNetwork.SendRoomVisible(this, value);
		}
	}

	// Sets the properties here at once (a null value removes the key) and on the server, which tells the others.
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null)
		{
			return;
		}
		foreach (System.Collections.DictionaryEntry pair in propertiesToSet)
		{
			if (pair.Value == null)
			{
				properties.Remove(pair.Key);
			}
			else
			{
				properties[pair.Key] = pair.Value;
			}
		}
		PhotonNetwork.SendRoomProperties(this, propertiesToSet);
	}
}
