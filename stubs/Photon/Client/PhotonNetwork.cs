// Stand-in for the Photon client library (PUN classic): PhotonNetwork, talking to the Photon server stand-in over TCP.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;

// The socket is read on a background thread; what arrives is queued and handled on the frame loop by PhotonHandler.Update
// (a hidden object made on the first connect), so state changes and the hooks run on the game's thread.
public static class PhotonNetwork
{
	internal const int CloudPort = 5055;

	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static bool autoJoinLobby = true;
	public static int sendRate = 20;
	public static short LastOperationResponseReturnCode;

	// Hooks: events raised by players (code, content, sender actor), the join (255) and leave (254) events (content: the
	// actors now in the room), and master-server events.
	public static Action<byte, object, int> OnEventCall;
	public static Action<byte, object, int> OnWellKnownEventCall;
	public static Action<Dictionary<byte, object>> OnMasterServerCall;

	struct Incoming
	{
		public int Generation;
		public JsonObject Message;	// null: the connection ended
		public long Received;
	}

	static PeerState state = PeerState.PeerCreated;
	static readonly PhotonPlayer localPlayer = new PhotonPlayer(-1);
	static TypedLobby currentLobby = TypedLobby.Default;
	static bool inLobby;
	static Room currentRoom;
	static RoomInfo[] roomList = new RoomInfo[0];

	static readonly ConcurrentQueue<Incoming> incoming = new ConcurrentQueue<Incoming>();
	static readonly object sendLock = new object();
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static int generation;
	static TcpClient tcp;
	static StreamWriter writer;
	static bool welcomed;
	static long helloSent;
	static long serverTimeAtWelcome;
	static long localTimeAtWelcome;
	static int ping;
	internal static PhotonHandler handler;

	public static PeerState connectionStateDetailed
	{
		get { return state; }
	}

	public static bool connected
	{
		get { return welcomed && state != PeerState.Disconnected && state != PeerState.Disconnecting; }
	}

	public static Room room
	{
		get { return currentRoom; }
	}

	public static TypedLobby lobby
	{
		get { return currentLobby; }
	}

	public static PhotonPlayer player
	{
		get { return localPlayer; }
	}

	public static PhotonPlayer[] playerList
	{
		get
		{
			if (currentRoom == null)
			{
				return new PhotonPlayer[0];
			}
			PhotonPlayer[] list = new PhotonPlayer[currentRoom.actors.Length];
			for (int i = 0; i < list.Length; i++)
			{
				int id = currentRoom.actors[i];
				list[i] = id == localPlayer.ID ? localPlayer : new PhotonPlayer(id);
			}
			return list;
		}
	}

	// Server time in seconds.
	public static double time
	{
		get { return welcomed ? (serverTimeAtWelcome + clock.ElapsedMilliseconds - localTimeAtWelcome) / 1000.0 : 0.0; }
	}

	/// <summary>
	/// Here the ping is measured once, as the time from sending hello to receiving the welcome, and
	/// stays fixed for the rest of the connection; PUN's GetPing reports the peer's round-trip
	/// time, which it keeps updating while connected.
	/// </summary>
	public static int GetPing()
	{
		return ping;
	}

	public static RoomInfo[] GetRoomList()
	{
		return (RoomInfo[])roomList.Clone();
	}

	// Dials the cloud region's master ("app-<region>.exitgamescloud.com":5055) or the self-hosted address, each only
	// through the host map; an address the map does not point at this machine is not dialed.
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != PeerState.PeerCreated && state != PeerState.Disconnected)
		{
			return false;
		}
		string host;
		int port;
		if (PhotonServerSettings.HostType == ServerSettings.HostingOption.SelfHosted)
		{
			host = PhotonServerSettings.ServerAddress;
			port = PhotonServerSettings.ServerPort;
		}
		else
		{
			host = "app-" + PhotonServerSettings.PreferredRegion + ".exitgamescloud.com";
			port = CloudPort;
		}
		string mappedHost;
		int mappedPort;
		UnityEngine.StandIn.Hosts.Resolve(host, port, out mappedHost, out mappedPort);
		IPAddress address;
		if (mappedHost != "localhost" && !(IPAddress.TryParse(mappedHost, out address) && IPAddress.IsLoopback(address)))
		{
			UnityEngine.Debug.LogError("Photon: " + host + ":" + port + " is not in the host map; not connecting.");
			state = PeerState.Disconnected;
			return false;
		}
		if (handler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			handler = go.AddComponent<PhotonHandler>();
		}
		int gen = ++generation;
		welcomed = false;
		state = PeerState.ConnectingToMasterserver;
		string hello = new JsonObject { ["op"] = "hello", ["app"] = PhotonServerSettings.AppID, ["version"] = gameVersion }.ToJsonString();
		Thread thread = new Thread(() => Run(gen, mappedHost, mappedPort, hello));
		thread.IsBackground = true;
		thread.Start();
		return true;
	}

	static void Run(int gen, string host, int port, string hello)
	{
		TcpClient client = new TcpClient();
		try
		{
			client.NoDelay = true;
			client.Connect(host, port);
			NetworkStream stream = client.GetStream();
			lock (sendLock)
			{
				if (gen != generation)
				{
					client.Close();
					return;
				}
				tcp = client;
				writer = new StreamWriter(stream, new UTF8Encoding(false));
				writer.AutoFlush = true;
				helloSent = clock.ElapsedMilliseconds;
				writer.WriteLine(hello);
			}
			StreamReader reader = new StreamReader(stream, Encoding.UTF8);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				incoming.Enqueue(new Incoming { Generation = gen, Message = JsonNode.Parse(line).AsObject(), Received = clock.ElapsedMilliseconds });
			}
		}
		catch (Exception)
		{
			// Refused or broken: reported below as the end of the connection.
		}
		incoming.Enqueue(new Incoming { Generation = gen, Message = null });
	}

	static bool Send(JsonObject msg)
	{
		lock (sendLock)
		{
			if (writer == null)
			{
				return false;
			}
			try
			{
				writer.WriteLine(msg.ToJsonString());
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	public static void Disconnect()
	{
		lock (sendLock)
		{
			generation++;
			if (tcp != null)
			{
				tcp.Close();
			}
			tcp = null;
			writer = null;
		}
		welcomed = false;
		state = PeerState.Disconnected;
		currentRoom = null;
		inLobby = false;
		roomList = new RoomInfo[0];
		localPlayer.ID = -1;
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (!welcomed || (state != PeerState.ConnectedToMaster && state != PeerState.JoinedLobby))
		{
			return false;
		}
		TypedLobby target = typedLobby ?? TypedLobby.Default;
		return Send(new JsonObject { ["op"] = "joinLobby", ["lobby"] = target.Name, ["type"] = (int)target.Type });
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return Join("create", roomName, roomOptions, typedLobby, null);
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return Join("joinOrCreate", roomName, roomOptions, typedLobby, null);
	}

	public static bool JoinRoom(string roomName)
	{
		return Join("join", roomName, null, null, null);
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter)
	{
		JsonObject random = new JsonObject
		{
			["expected"] = expectedCustomRoomProperties == null ? null : PhotonWire.EncodeProps(expectedCustomRoomProperties),
			["expectedMax"] = (int)expectedMaxPlayers,
			["filter"] = sqlLobbyFilter
		};
		return Join("random", null, null, typedLobby, random);
	}

	// A room made or looked for in the default lobby goes into the lobby the client is in.
	static bool Join(string mode, string roomName, RoomOptions options, TypedLobby typedLobby, JsonObject extra)
	{
		if (!welcomed || (state != PeerState.ConnectedToMaster && state != PeerState.JoinedLobby))
		{
			return false;
		}
		TypedLobby target = typedLobby == null || typedLobby.IsDefault ? currentLobby : typedLobby;
		options = options ?? new RoomOptions();
		JsonArray lobbyProps = new JsonArray();
		if (options.customRoomPropertiesForLobby != null)
		{
			foreach (string key in options.customRoomPropertiesForLobby)
			{
				lobbyProps.Add(key);
			}
		}
		JsonObject msg = new JsonObject
		{
			["op"] = "join",
			["mode"] = mode,
			["room"] = roomName,
			["lobby"] = target.Name,
			["type"] = (int)target.Type,
			["options"] = new JsonObject
			{
				["maxPlayers"] = (int)options.maxPlayers,
				["isVisible"] = options.isVisible,
				["isOpen"] = options.isOpen,
				["props"] = PhotonWire.EncodeProps(options.customRoomProperties),
				["lobbyProps"] = lobbyProps
			}
		};
		if (extra != null)
		{
			foreach (KeyValuePair<string, JsonNode> pair in extra)
			{
				msg[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();
			}
		}
		if (!Send(msg))
		{
			return false;
		}
		state = PeerState.Joining;
		return true;
	}

	public static bool LeaveRoom()
	{
		if (currentRoom == null || state != PeerState.Joined || !Send(new JsonObject { ["op"] = "leave" }))
		{
			return false;
		}
		state = PeerState.Leaving;
		return true;
	}

	/// <summary>
	/// sendReliable is ignored here, and every event goes down the one TCP stream; PUN sends an
	/// event reliably or unreliably as this flag says.
	/// </summary>
	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		if (currentRoom == null || state != PeerState.Joined)
		{
			return false;
		}
		options = options ?? new RaiseEventOptions();
		JsonArray targets = null;
		if (options.TargetActors != null)
		{
			targets = new JsonArray();
			foreach (int actor in options.TargetActors)
			{
				targets.Add(actor);
			}
		}
		return Send(new JsonObject
		{
			["op"] = "raise",
			["code"] = (int)eventCode,
			["content"] = PhotonWire.Encode(eventContent),
			["receivers"] = (int)options.Receivers,
			["targets"] = targets
		});
	}

	internal static void SendRoomProperties(Room target, Hashtable props)
	{
		if (target == currentRoom && welcomed)
		{
			Send(new JsonObject { ["op"] = "setProps", ["props"] = PhotonWire.EncodeProps(props) });
		}
	}

	internal static void SendRoomVisible(Room target, bool visible)
	{
		if (target == currentRoom && welcomed)
		{
			Send(new JsonObject { ["op"] = "setRoom", ["visible"] = visible });
		}
	}

	// Called each frame by PhotonHandler: handles what the server sent since the last frame.
	internal static void Dispatch()
	{
		Incoming item;
		while (incoming.TryDequeue(out item))
		{
			if (item.Generation != generation)
			{
				continue;
			}
			if (item.Message == null)
			{
				UnityEngine.Debug.LogWarning("Photon: connection to the server ended.");
				Disconnect();
				continue;
			}
			Handle(item.Message, item.Received);
		}
	}

	static void Handle(JsonObject msg, long received)
	{
		switch ((string)msg["op"])
		{
			case "welcome":
				welcomed = true;
				ping = (int)(received - helloSent);
				serverTimeAtWelcome = (long)msg["time"] + ping / 2;
				localTimeAtWelcome = received;
				state = PeerState.ConnectedToMaster;
				if (autoJoinLobby)
				{
					JoinLobby(TypedLobby.Default);
				}
				break;
			case "lobby":
				currentLobby = new TypedLobby((string)msg["lobby"], (LobbyType)(int)msg["type"]);
				inLobby = true;
				if (state == PeerState.ConnectedToMaster)
				{
					state = PeerState.JoinedLobby;
				}
				goto case "rooms";
			case "rooms":
				JsonArray rooms = msg["rooms"].AsArray();
				RoomInfo[] list = new RoomInfo[rooms.Count];
				for (int i = 0; i < list.Length; i++)
				{
					JsonNode r = rooms[i];
					list[i] = new RoomInfo((string)r["name"], (int)r["maxPlayers"], (int)r["playerCount"], PhotonWire.DecodeProps(r["props"]));
				}
				roomList = list;
				break;
			// This stub only sets its own state here and in every other case. PUN classic also
			// sends OnJoinedRoom, and its other callback messages such as OnConnectedToMaster or
			// OnLeftRoom, to the game's MonoBehaviours, and this stub sends none of them.
			case "joined":
				JsonNode info = msg["room"];
				currentRoom = new Room((string)info["name"], (int)info["maxPlayers"], (bool)info["visible"], PhotonWire.DecodeProps(info["props"]));
				localPlayer.ID = (int)msg["actor"];
				inLobby = false;
				roomList = new RoomInfo[0];
				LastOperationResponseReturnCode = 0;
				state = PeerState.Joined;
				break;
			case "joinFailed":
				LastOperationResponseReturnCode = (short)msg["code"];
				state = inLobby ? PeerState.JoinedLobby : PeerState.ConnectedToMaster;
				break;
			case "left":
				currentRoom = null;
				localPlayer.ID = -1;
				state = PeerState.ConnectedToMaster;
				if (autoJoinLobby)
				{
					JoinLobby(currentLobby);
				}
				break;
			case "props":
				if (currentRoom != null)
				{
					foreach (System.Collections.DictionaryEntry pair in PhotonWire.DecodeProps(msg["props"]))
					{
						if (pair.Value == null)
						{
							currentRoom.customProperties.Remove(pair.Key);
						}
						else
						{
							currentRoom.customProperties[pair.Key] = pair.Value;
						}
					}
				}
				break;
			case "event":
				byte code = (byte)(int)msg["code"];
				int sender = (int)msg["sender"];
				if (msg["well"] != null)
				{
					if (currentRoom == null)
					{
						break;
					}
					JsonArray players = msg["players"].AsArray();
					int[] actors = new int[players.Count];
					for (int i = 0; i < actors.Length; i++)
					{
						actors[i] = (int)players[i];
					}
					currentRoom.actors = actors;
					if (OnWellKnownEventCall != null)
					{
						OnWellKnownEventCall(code, actors.Clone(), sender);
					}
				}
				else if (OnEventCall != null)
				{
					OnEventCall(code, PhotonWire.Decode(msg["content"]), sender);
				}
				break;
		}
	}
}
