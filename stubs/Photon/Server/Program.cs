// Stand-in for the Photon server (master and game server in one): lobbies, rooms, properties and events on 127.0.0.1;
// on a second port the PvP server, where the server itself is each room's master client (PvpMaster below).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

// One line-delimited JSON message per line, each an object with "op" (the client stand-in in stubs/Photon/Client speaks it).
// Property and event values are typed by the client ({"t":..,"v":..}); the server stores and relays them as they are and
// reads them only to match lobby filters.
public static class PhotonServer
{
	public const short ErrGameIdAlreadyExists = 32766;
	public const short ErrGameFull = 32765;
	public const short ErrGameClosed = 32764;
	public const short ErrGameDoesNotExist = 32758;
	public const short ErrNoRandomMatchFound = 32760;
	public const byte EventJoin = 255;
	public const byte EventLeave = 254;

	class Peer
	{
		public TcpClient Tcp;
		public StreamWriter Writer;
		public string Lobby;	// "type:name" while in a lobby, else null
		public Room Room;
		public int Actor;
		public bool Pvp;		// came in on the PvP port
	}

	class Room
	{
		public string Name;
		public string Lobby;
		public int MaxPlayers;
		public bool Visible = true;
		public bool Open = true;
		public JsonObject Props = new JsonObject();
		public string[] LobbyProps;
		public List<Peer> Players = new List<Peer>();
		public int NextActor = 1;
		public int Master;
		// PvP: the server is the master (actor 0); the battle's players and state.
		public bool Pvp;
		public HashSet<int> Ready = new HashSet<int>();
		public JsonObject Battle;	// the begin parameters of the battle under way (host/guest user and Photon ids, match type)
		public bool Ended;
	}

	static readonly object sync = new object();
	static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	static readonly List<Peer> peers = new List<Peer>();
	static readonly Stopwatch clock = Stopwatch.StartNew();

	// The game server stand-in (its /pvp/<operate> requests), for the PvP server's battles.
	static string gameServer;

	// Start: PhotonServer [port (5055)] [PvP port] [game server URL]
	public static int Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 5055;
		gameServer = args.Length > 2 ? args[2].TrimEnd('/') : null;
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		if (args.Length > 1)
		{
			TcpListener pvp = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
			pvp.Start();
			Thread accept = new Thread(() =>
			{
				while (true)
				{
					TcpClient tcp = pvp.AcceptTcpClient();
					Thread thread = new Thread(() => Serve(tcp, true));
					thread.IsBackground = true;
					thread.Start();
				}
			});
			accept.IsBackground = true;
			accept.Start();
		}
		Console.WriteLine("PhotonServer listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		while (true)
		{
			TcpClient tcp = listener.AcceptTcpClient();
			Thread thread = new Thread(() => Serve(tcp, false));
			thread.IsBackground = true;
			thread.Start();
		}
	}

	static void Serve(TcpClient tcp, bool pvp)
	{
		tcp.NoDelay = true;
		Peer peer = new Peer();
		peer.Pvp = pvp;
		peer.Tcp = tcp;
		NetworkStream stream = tcp.GetStream();
		peer.Writer = new StreamWriter(stream, new UTF8Encoding(false));
		peer.Writer.AutoFlush = true;
		lock (sync)
		{
			peers.Add(peer);
		}
		try
		{
			StreamReader reader = new StreamReader(stream, Encoding.UTF8);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (line.Length == 0)
				{
					continue;
				}
				JsonObject msg = JsonNode.Parse(line).AsObject();
				lock (sync)
				{
					Handle(peer, msg);
				}
			}
		}
		catch (Exception e)
		{
			if (!(e is IOException) && !(e is ObjectDisposedException))
			{
				Console.WriteLine("PhotonServer: " + e);
			}
		}
		lock (sync)
		{
			LeaveRoom(peer);
			peers.Remove(peer);
		}
		tcp.Close();
	}

	static void Send(Peer peer, JsonObject msg)
	{
		try
		{
			peer.Writer.WriteLine(msg.ToJsonString());
		}
		catch (Exception)
		{
			// The reading thread of that peer sees the broken socket and cleans up.
		}
	}

	static void Handle(Peer peer, JsonObject msg)
	{
		switch ((string)msg["op"])
		{
			case "hello":
				Send(peer, new JsonObject { ["op"] = "welcome", ["time"] = clock.ElapsedMilliseconds });
				break;
			case "joinLobby":
				if (peer.Room == null)
				{
					peer.Lobby = (int)msg["type"] + ":" + (string)msg["lobby"];
					// The lobby's room list comes with the join: a game that reads it on the frame it has joined finds it there.
					Send(peer, new JsonObject { ["op"] = "lobby", ["lobby"] = (string)msg["lobby"], ["type"] = (int)msg["type"], ["rooms"] = RoomList(peer.Lobby)["rooms"].DeepClone() });
				}
				break;
			case "join":
				Join(peer, msg);
				break;
			case "leave":
				if (peer.Room != null)
				{
					LeaveRoom(peer);
					Send(peer, new JsonObject { ["op"] = "left" });
				}
				break;
			case "setProps":
				if (peer.Room != null)
				{
					JsonObject props = msg["props"].AsObject();
					Merge(peer.Room.Props, props);
					JsonObject note = new JsonObject { ["op"] = "props", ["props"] = props.DeepClone() };
					foreach (Peer other in peer.Room.Players)
					{
						if (other != peer)
						{
							Send(other, note);
						}
					}
					LobbyChanged(peer.Room.Lobby);
				}
				break;
			case "setRoom":
				if (peer.Room != null)
				{
					peer.Room.Visible = (bool)msg["visible"];
					LobbyChanged(peer.Room.Lobby);
				}
				break;
			case "raise":
				Raise(peer, msg);
				break;
		}
	}

	static void Join(Peer peer, JsonObject msg)
	{
		if (peer.Room != null)
		{
			return;
		}
		string mode = (string)msg["mode"];
		string name = (string)msg["room"];
		string lobby = (int)msg["type"] + ":" + (string)msg["lobby"];
		Room room = null;
		if (name != null)
		{
			rooms.TryGetValue(name, out room);
		}
		short error = 0;
		if (mode == "random")
		{
			int expectedMax = (int)msg["expectedMax"];
			JsonObject expected = msg["expected"] as JsonObject;
			string filter = (string)msg["filter"];
			room = rooms.Values.FirstOrDefault(r => r.Lobby == lobby && r.Open && r.Visible
				&& (r.MaxPlayers == 0 || r.Players.Count < r.MaxPlayers)
				&& (expectedMax == 0 || r.MaxPlayers == expectedMax)
				&& Matches(r.Props, expected) && Filter.Match(filter, r.Props));
			if (room == null)
			{
				error = ErrNoRandomMatchFound;
			}
		}
		else if (mode == "create" && room != null)
		{
			error = ErrGameIdAlreadyExists;
		}
		else if (mode == "join" && room == null)
		{
			error = ErrGameDoesNotExist;
		}
		else if (room == null)
		{
			room = new Room();
			room.Name = name ?? Guid.NewGuid().ToString();
			room.Lobby = lobby;
			room.Pvp = peer.Pvp;
			JsonObject options = msg["options"].AsObject();
			room.MaxPlayers = (int)options["maxPlayers"];
			room.Visible = (bool)options["isVisible"];
			room.Open = (bool)options["isOpen"];
			Merge(room.Props, options["props"].AsObject());
			JsonArray lobbyProps = options["lobbyProps"] as JsonArray;
			room.LobbyProps = lobbyProps == null ? new string[0] : lobbyProps.Select(k => (string)k).ToArray();
			rooms[room.Name] = room;
		}
		else if (!room.Open)
		{
			error = ErrGameClosed;
		}
		else if (room.MaxPlayers != 0 && room.Players.Count >= room.MaxPlayers)
		{
			error = ErrGameFull;
		}

		if (error != 0)
		{
			Send(peer, new JsonObject { ["op"] = "joinFailed", ["code"] = error });
			return;
		}

		peer.Lobby = null;
		peer.Room = room;
		peer.Actor = room.NextActor++;
		if (room.Players.Count == 0 && !room.Pvp)
		{
			room.Master = peer.Actor;
		}
		room.Players.Add(peer);
		JsonObject info = new JsonObject
		{
			["name"] = room.Name,
			["maxPlayers"] = room.MaxPlayers,
			["visible"] = room.Visible,
			["open"] = room.Open,
			["props"] = room.Props.DeepClone()
		};
		Send(peer, new JsonObject { ["op"] = "joined", ["actor"] = peer.Actor, ["room"] = info });
		PlayerEvent(room, EventJoin, peer.Actor);
		LobbyChanged(room.Lobby);
	}

	static void LeaveRoom(Peer peer)
	{
		Room room = peer.Room;
		if (room == null)
		{
			return;
		}
		peer.Room = null;
		room.Players.Remove(peer);
		if (room.Players.Count == 0)
		{
			rooms.Remove(room.Name);
		}
		else
		{
			if (room.Master == peer.Actor && !room.Pvp)
			{
				room.Master = room.Players.Min(p => p.Actor);
			}
			PlayerEvent(room, EventLeave, peer.Actor);
			if (room.Pvp && room.Battle != null && !room.Ended)
			{
				// A player who leaves the battle loses it.
				PvpResult(room, room.Players[0].Actor, peer.Actor, LoseDisconnect);
			}
		}
		LobbyChanged(room.Lobby);
	}

	// Join and leave go to everyone in the room (the joiner included), with the actors now in it and the master client.
	static void PlayerEvent(Room room, byte code, int actor)
	{
		JsonArray players = new JsonArray();
		foreach (Peer p in room.Players)
		{
			players.Add(p.Actor);
		}
		JsonObject msg = new JsonObject { ["op"] = "event", ["well"] = true, ["code"] = code, ["sender"] = actor, ["players"] = players, ["master"] = room.Master };
		foreach (Peer p in room.Players)
		{
			Send(p, msg);
		}
	}

	static void Raise(Peer peer, JsonObject msg)
	{
		Room room = peer.Room;
		if (room == null)
		{
			return;
		}
		JsonObject ev = new JsonObject { ["op"] = "event", ["code"] = (int)msg["code"], ["content"] = msg["content"]?.DeepClone(), ["sender"] = peer.Actor };
		JsonArray targets = msg["targets"] as JsonArray;
		int receivers = (int)msg["receivers"];
		if (room.Pvp && targets == null && receivers == 2)
		{
			PvpMaster(room, peer, msg["content"] as JsonObject);
			return;
		}
		// A battle event (code 1) of a PvP battle under way, which the server may judge.
		int judged = room.Pvp && room.Battle != null && !room.Ended && (int)msg["code"] == 1 ? EventCode(msg["content"] as JsonObject) : -1;
		if (judged == SendGiveUpToOthers)
		{
			// A player's give-up is the server's to judge: the other player wins.
			PvpResult(room, room.Players.First(p => p != peer).Actor, peer.Actor, LoseGiveUp);
			return;
		}
		foreach (Peer p in room.Players)
		{
			bool send;
			if (targets != null)
			{
				send = targets.Any(t => (int)t == p.Actor);
			}
			else if (receivers == 1)	// All
			{
				send = true;
			}
			else if (receivers == 2)	// MasterClient
			{
				send = p.Actor == room.Master;
			}
			else	// Others
			{
				send = p != peer;
			}
			if (send)
			{
				Send(p, ev);
			}
		}
	}

	// The PvP server as the master client. A battle event (code 1) is a table {0: event code, 1: trace, 2..: parameters}.
	// It answers with battle events of its own (sender 0): the room's joined players (ProvideJoinUserToMaster, 197) to
	// every player as ProvideJoinUserToOthers (198), as a master hands them on; GameStart (34) once every player's battle screen is ready
	// (FinishInitializeToMaster, 32); PlayPvPBattleStart (244) once every player's opening camera has ended
	// (FinishPlayStartCamera, 243); for BeginBattleParameter (10001, {fromNo, the game's begin parameters as JSON}) the
	// game server's beginPvpBattlePlay reply as JSON, under the same code; the result (PvpGameResult, 10008) as JSON once
	// a player has left the battle; ServerError (10009, the message) when the game server does not answer. A player's
	// give-up (SendGiveUpToOthers, 110) is not handed on: the server answers the result. The players' other events to the
	// master go on as the master hands them on (Relays); a rematch choice (PvpGameResult from a player) goes nowhere.
	const int GameStart = 34, FinishInitializeToMaster = 32, BeginBattleParameter = 10001, PvpGameResult = 10008,
		ServerError = 10009, ProvideJoinUserToMaster = 197, ProvideJoinUserToOthers = 198,
		SendGiveUpToOthers = 110, FinishPlayStartCamera = 243, PlayPvPBattleStart = 244;
	const int LoseGiveUp = 1, LoseDisconnect = 2;

	static Dictionary<int, JsonNode> Table(JsonObject content)
	{
		Dictionary<int, JsonNode> table = new Dictionary<int, JsonNode>();
		foreach (JsonNode pair in content["v"].AsArray())
		{
			table[(int)pair[0]["v"]] = pair[1];
		}
		return table;
	}

	static int EventCode(JsonObject content)
	{
		JsonNode code;
		return content != null && Table(content).TryGetValue(0, out code) ? (int)code["v"] : -1;
	}

	static void PvpMaster(Room room, Peer peer, JsonObject content)
	{
		Dictionary<int, JsonNode> table = Table(content);
		switch ((int)table[0]["v"])
		{
			case FinishInitializeToMaster:
				room.Ready.Add(peer.Actor);
				if (room.Players.All(p => room.Ready.Contains(p.Actor)))
				{
					room.Ready.Clear();
					PvpSend(room, GameStart, Typed("i", 0));
				}
				break;
			case FinishPlayStartCamera:
				room.Ready.Add(peer.Actor);
				if (room.Players.All(p => room.Ready.Contains(p.Actor)))
				{
					room.Ready.Clear();
					PvpSend(room, PlayPvPBattleStart);
				}
				break;
			case ProvideJoinUserToMaster:
				PvpSend(room, ProvideJoinUserToOthers, table[2].DeepClone().AsObject());
				break;
			case BeginBattleParameter:
				room.Battle = JsonNode.Parse((string)table[3]["v"]).AsObject();
				PvpBegin(room);
				break;
			default:
				int[] relay;
				if (Relays.TryGetValue((int)table[0]["v"], out relay))
				{
					Relay(room, peer, table, relay[0], relay[1] == 1);
				}
				break;
		}
	}

	// A battle event a player sends the master goes on to both players as the master hands it on (PhotonManager's
	// ProcMultiBattleEvent), with its parameters and its sender's side as they came, the sender kept as the event's sender
	// (so the other player flips it). Code → {code, 1 when the sender's actor goes first}. Not here: the damage to a
	// character or unit (DamageEnemyToMaster, UnitDamageEnemyToMaster: the master applies it and judges the death from
	// the HP it keeps), and the co-op continue (SendGuestLoseToMaster, SendCompleteContinueProcToMaster). What PvP's master
	// decides from the battle's state is not played either: a player's tap (TapForMultiBattle, 10000, to which no player
	// answers) as its character's move, and a summon's end (the master completes it and sends PlayerSummonCompleteToOthers).
	static readonly Dictionary<int, int[]> Relays = new Dictionary<int, int[]>
	{
		// SummonToMaster goes on as SummonToOthers (its sender first): PvP's flip turns that, not SummonToAll, to the enemy's.
		[3] = new[] { 142, 1 },
		[5] = new[] { 6, 0 },		// BuildStrayHeart
		[7] = new[] { 8, 0 },		// PauseBuildHeart
		[9] = new[] { 10, 0 },		// AttackEnemyCastle
		[11] = new[] { 12, 0 },		// DamageEnemyCastle
		[13] = new[] { 14, 0 },		// AttackEnemyHeartMachine
		[15] = new[] { 16, 0 },		// DamageEnemyHeartMachine
		[17] = new[] { 18, 0 },		// AttackEnemy
		[28] = new[] { 29, 0 },		// CounterAttackEnemy
		[30] = new[] { 31, 1 },		// PlayerRevive (its sender first)
		[37] = new[] { 38, 0 },		// UnitDamageEnemyCastle
		[39] = new[] { 40, 0 },		// UnitDamageEnemyHeartMachine
		[53] = new[] { 54, 0 },		// DamagePlayerHeartMachine
		[71] = new[] { 72, 0 },		// UnitDamagePlayerHeartMachine
		[73] = new[] { 74, 0 },		// UnitDamagePlayerCastle
		[78] = new[] { 79, 0 },		// SwapStatusToAttackEnemyHeartMachine
		[82] = new[] { 83, 0 },		// SwapStatusToAttackEnemy
		[140] = new[] { 141, 0 },	// GainPlayerHeart
		[189] = new[] { 190, 0 },	// PlayerUnitDead
		[194] = new[] { 195, 0 },	// EnemyUnitDead
		[201] = new[] { 202, 0 },	// HeartMachineBuildComplete
		[204] = new[] { 205, 0 },	// HeartMachineDestroy
		[212] = new[] { 213, 0 },	// EnemyTap02
		[222] = new[] { 223, 0 },	// TapHeartMachine02
		[224] = new[] { 225, 0 },	// EnemyCastleTap02
		[228] = new[] { 230, 0 },	// StrayHeartTap01
	};

	static void Relay(Room room, Peer sender, Dictionary<int, JsonNode> table, int code, bool senderFirst)
	{
		JsonArray pairs = new JsonArray(new JsonArray(Typed("y", 0), Typed("i", code)), new JsonArray(Typed("y", 1), table[1].DeepClone()));
		int shift = senderFirst ? 1 : 0;
		if (senderFirst)
		{
			pairs.Add(new JsonArray(Typed("y", 2), Typed("i", sender.Actor)));
		}
		for (int key = 2; table.ContainsKey(key); key++)
		{
			pairs.Add(new JsonArray(Typed("y", key + shift), table[key].DeepClone()));
		}
		JsonObject ev = new JsonObject { ["op"] = "event", ["code"] = 1, ["content"] = new JsonObject { ["t"] = "H", ["v"] = pairs }, ["sender"] = sender.Actor };
		foreach (Peer p in room.Players)
		{
			Send(p, ev);
		}
	}

	static void PvpBegin(Room room)
	{
		string reply = GameServer("beginPvpBattlePlay", room.Battle.ToJsonString());
		if (reply == null)
		{
			PvpSend(room, ServerError, Typed("s", "b001-0300"));
			return;
		}
		PvpSend(room, BeginBattleParameter, Typed("s", reply));
	}

	// The winner and loser by Photon id; the game server keeps their battle points and answers the result.
	static void PvpResult(Room room, int winner, int loser, int loseType)
	{
		room.Ended = true;
		Func<int, string> user = actor => (int)room.Battle["hostPhotonId"] == actor ? (string)room.Battle["hostUserId"] : (string)room.Battle["guestUserId"];
		JsonObject param = new JsonObject { ["winnerUserId"] = user(winner), ["loserUserId"] = user(loser), ["loseType"] = loseType,
			["matchType"] = room.Battle["matchType"]?.DeepClone(), ["fPrivateRoom"] = room.Battle["fPrivateRoom"]?.DeepClone() };
		string reply = GameServer("battleResult", param.ToJsonString());
		if (reply == null)
		{
			PvpSend(room, ServerError, Typed("s", "b001-0300"));
			return;
		}
		// The game reads the result's section itself.
		JsonNode section = JsonNode.Parse(reply).AsArray().FirstOrDefault(n => (string)n["response"] == "battleResult");
		PvpSend(room, PvpGameResult, Typed("s", section?["params"]?.ToJsonString() ?? "{}"));
	}

	static string GameServer(string operate, string json)
	{
		if (gameServer == null)
		{
			return null;
		}
		try
		{
			using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
			{
				System.Net.Http.HttpResponseMessage answer = http.PostAsync(gameServer + "/pvp/" + operate,
					new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json")).Result;
				return answer.IsSuccessStatusCode ? answer.Content.ReadAsStringAsync().Result : null;
			}
		}
		catch (Exception)
		{
			return null;
		}
	}

	static JsonObject Typed(string type, JsonNode value)
	{
		return new JsonObject { ["t"] = type, ["v"] = value };
	}

	// A battle event from the server (actor 0) to everyone in the room.
	static void PvpSend(Room room, int code, params JsonObject[] parameters)
	{
		JsonArray pairs = new JsonArray(new JsonArray(Typed("y", 0), Typed("i", code)), new JsonArray(Typed("y", 1), Typed("s", "pvp-server")));
		for (int i = 0; i < parameters.Length; i++)
		{
			pairs.Add(new JsonArray(Typed("y", i + 2), parameters[i]));
		}
		JsonObject ev = new JsonObject { ["op"] = "event", ["code"] = 1, ["content"] = new JsonObject { ["t"] = "H", ["v"] = pairs }, ["sender"] = 0 };
		foreach (Peer p in room.Players)
		{
			Send(p, ev);
		}
	}

	static void Merge(JsonObject target, JsonObject props)
	{
		foreach (KeyValuePair<string, JsonNode> pair in props)
		{
			if (pair.Value == null)
			{
				target.Remove(pair.Key);
			}
			else
			{
				target[pair.Key] = pair.Value.DeepClone();
			}
		}
	}

	static bool Matches(JsonObject props, JsonObject expected)
	{
		if (expected == null)
		{
			return true;
		}
		foreach (KeyValuePair<string, JsonNode> pair in expected)
		{
			if (!props.ContainsKey(pair.Key) || !JsonNode.DeepEquals(props[pair.Key], pair.Value))
			{
				return false;
			}
		}
		return true;
	}

	static JsonObject RoomList(string lobby)
	{
		JsonArray list = new JsonArray();
		foreach (Room room in rooms.Values)
		{
			if (room.Lobby != lobby || !room.Visible)
			{
				continue;
			}
			JsonObject props = new JsonObject();
			foreach (string key in room.LobbyProps)
			{
				if (room.Props.ContainsKey(key))
				{
					props[key] = room.Props[key].DeepClone();
				}
			}
			list.Add(new JsonObject
			{
				["name"] = room.Name,
				["maxPlayers"] = room.MaxPlayers,
				["open"] = room.Open,
				["playerCount"] = room.Players.Count,
				["props"] = props
			});
		}
		return new JsonObject { ["op"] = "rooms", ["rooms"] = list };
	}

	static void LobbyChanged(string lobby)
	{
		JsonObject list = null;
		foreach (Peer p in peers)
		{
			if (p.Lobby == lobby)
			{
				list = list ?? RoomList(lobby);
				Send(p, list);
			}
		}
	}
}

// The SQL-lobby filter: comparisons "KEY op VALUE" (op = <> != <= >= < >; VALUE a number or 'text') joined by AND / OR.
static class Filter
{
	public static bool Match(string filter, JsonObject props)
	{
		if (string.IsNullOrWhiteSpace(filter))
		{
			return true;
		}
		foreach (string any in Split(filter, "OR"))
		{
			if (Split(any, "AND").All(c => Compare(c.Trim(), props)))
			{
				return true;
			}
		}
		return false;
	}

	static IEnumerable<string> Split(string text, string word)
	{
		return System.Text.RegularExpressions.Regex.Split(text, @"\s+" + word + @"\s+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
	}

	static bool Compare(string condition, JsonObject props)
	{
		System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(condition, @"^(\w+)\s*(<>|!=|<=|>=|=|<|>)\s*(.+)$");
		if (!m.Success || !props.ContainsKey(m.Groups[1].Value))
		{
			return false;
		}
		JsonNode value = props[m.Groups[1].Value]?["v"];
		string op = m.Groups[2].Value;
		string literal = m.Groups[3].Value.Trim();
		int order;
		if (literal.StartsWith("'"))
		{
			if (value == null || value.GetValueKind() != System.Text.Json.JsonValueKind.String)
			{
				return false;
			}
			order = string.CompareOrdinal((string)value, literal.Trim('\''));
		}
		else
		{
			if (value == null || value.GetValueKind() != System.Text.Json.JsonValueKind.Number)
			{
				return false;
			}
			order = ((double)value).CompareTo(double.Parse(literal, System.Globalization.CultureInfo.InvariantCulture));
		}
		switch (op)
		{
			case "=": return order == 0;
			case "<>":
			case "!=": return order != 0;
			case "<": return order < 0;
			case ">": return order > 0;
			case "<=": return order <= 0;
			default: return order >= 0;
		}
	}
}
