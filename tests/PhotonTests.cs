using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Co-op over loopback: the game's PhotonManager hosts a room on the Photon server stand-in, a second player (a plain
// client speaking the stand-in's wire lines) finds it in the lobby and joins, and each side gets the other's event.
public class PhotonTests
{
	[Fact]
	public void TwoPlayersInOneCoopRoomExchangeAnEvent()
	{
		int port = FreePort();
		Process server = StartServer(port);
		try
		{
			// The co-op host dials the cloud region's master; the host map points it here.
			Hosts.Set("app-jp.exitgamescloud.com", "127.0.0.1:" + port);
			Engine.Reset();

			// What the co-op scenes have set by the time the host makes its room (SceneMultiRoomLastConfirmation).
			StaticGameVarbs.SelectStageData = new StageQuestData { PlayType = PlayType.MultiCoop };
			StaticGameVarbs.MultiPasscodeDict = new Dictionary<PlayType, string> { { PlayType.MultiCoop, string.Empty }, { PlayType.MultiPvp, string.Empty } };
			StaticGameVarbs.HostQuestData = null;
			StaticGameVarbs.MyMultiSendData = new MultiSendData { UserID = "u1", UserName = "Host", Characters = new List<MultiCharacterData>() };
			// The one manager the event handler reads (the current scene's name); a scene with no behaviour stands for the room scene.
			SceneManager scenes = new GameObject("SceneManager").AddComponent<SceneManager>();
			scenes.SetScene("PhotonTestRoom");

			PhotonManager host = PhotonManager.Instance;
			host.Init(StaticGameVarbs.NowPlayType);
			PhotonManager.OnJoinEvent = host.JoinEventInJoinRoom;
			PhotonManager.OnLeaveEvent = host.LeaveEventInJoinRoom;

			host.Connect();
			Until(host.IsReadyLobby, "connected to master");
			string lobby = host.MakeLobbyName(StaticGameVarbs.MultiPasscodeDict[host.ManagePlayType]);
			Assert.True(host.EnterLobby(lobby));
			Until(host.IsJoinedLobby, "in the lobby");
			string roomName = Guid.NewGuid().ToString();
			Assert.True(host.CreateRoom(roomName));
			Until(() => host.IsJoinedRoom() && host.ContainsSenderIdSlot(host.GetID()), "in the room, own join handled");

			using (Wire guest = new Wire(port))
			{
				guest.Send(new JsonObject { ["op"] = "hello", ["app"] = "guest", ["version"] = "v4.2" });
				guest.Next(m => (string)m["op"] == "welcome");
				guest.Send(new JsonObject { ["op"] = "joinLobby", ["lobby"] = lobby, ["type"] = 0 });
				guest.Next(m => (string)m["op"] == "rooms" && m["rooms"].AsArray().Any(r => (string)r["name"] == roomName));
				guest.Send(new JsonObject { ["op"] = "join", ["mode"] = "join", ["room"] = roomName, ["lobby"] = lobby, ["type"] = 0 });
				int guestId = (int)guest.Next(m => (string)m["op"] == "joined")["actor"];

				// The host's join handler (well-known event 255) gives the guest a slot.
				Until(() => host.ContainsSenderIdSlot(guestId), "guest join handled");
				Assert.Equal(2, host.GetPlayerNum());

				// Guest -> master: the players it sees (code 1: {0: event code, 1: trace, 2..: parameters}); the game's handler
				// hands them on to the others as ProvideJoinUserToOthers.
				guest.Send(new JsonObject
				{
					["op"] = "raise", ["code"] = 1, ["receivers"] = 2,
					["content"] = Table((byte)0, (int)PhotonManager.MultiBattleEventCode.ProvideJoinUserToMaster, (byte)1, "trace", (byte)2, "1-0," + guestId + "-1")
				});
				for (int i = 0; i < 100; i++)
				{
					Engine.Step();
					System.Threading.Thread.Sleep(10);
				}
				JsonObject ev = guest.Next(m => (string)m["op"] == "event" && m["well"] == null);
				Assert.Equal(1, (int)ev["code"]);
				Assert.Equal(host.GetID(), (int)ev["sender"]);
				string content = ev["content"].ToJsonString();
				Assert.Contains("{\"t\":\"i\",\"v\":" + (int)PhotonManager.MultiBattleEventCode.ProvideJoinUserToOthers + "}", content);
				Assert.Contains("\"1-0," + guestId + "-1\"", content);
			}
		}
		finally
		{
			PhotonManager.OnJoinEvent = null;
			PhotonManager.OnLeaveEvent = null;
			Engine.Reset();
			server.Kill();
			server.WaitForExit(5000);
			server.Dispose();
		}
	}

	// Steps frames until the condition holds; fails after 300 frames (10 s of game time, a few seconds of wall time).
	static void Until(Func<bool> condition, string what)
	{
		for (int i = 0; i < 300; i++)
		{
			if (condition())
			{
				return;
			}
			Engine.Step();
			System.Threading.Thread.Sleep(10);
		}
		Assert.Fail("Timed out waiting: " + what);
	}

	static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	static Process StartServer(int port)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet");
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "PhotonServer.dll"));
		info.ArgumentList.Add(port.ToString());
		info.RedirectStandardOutput = true;
		info.UseShellExecute = false;
		Process server = Process.Start(info);
		string line = server.StandardOutput.ReadLine();
		Assert.StartsWith("PhotonServer listening", line);
		return server;
	}

	// A Photon table as the stand-in's wire writes it: pairs of typed key and value.
	static JsonObject Table(params object[] keysAndValues)
	{
		JsonArray pairs = new JsonArray();
		for (int i = 0; i < keysAndValues.Length; i += 2)
		{
			pairs.Add(new JsonArray(Typed(keysAndValues[i]), Typed(keysAndValues[i + 1])));
		}
		return new JsonObject { ["t"] = "H", ["v"] = pairs };
	}

	static JsonObject Typed(object value)
	{
		if (value is byte)
		{
			return new JsonObject { ["t"] = "y", ["v"] = (byte)value };
		}
		if (value is int)
		{
			return new JsonObject { ["t"] = "i", ["v"] = (int)value };
		}
		return new JsonObject { ["t"] = "s", ["v"] = (string)value };
	}

	// The second player: one JSON message a line over TCP, reads time out after 5 s.
	class Wire : IDisposable
	{
		readonly TcpClient tcp = new TcpClient();
		readonly StreamReader reader;
		readonly StreamWriter writer;

		public Wire(int port)
		{
			tcp.Connect(IPAddress.Loopback, port);
			tcp.ReceiveTimeout = 5000;
			reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
			writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
		}

		public void Send(JsonObject msg)
		{
			writer.WriteLine(msg.ToJsonString());
		}

		public JsonObject Next(Func<JsonObject, bool> match)
		{
			for (int i = 0; i < 50; i++)
			{
				string line = reader.ReadLine();
				Assert.NotNull(line);
				JsonObject msg = System.Text.Json.Nodes.JsonNode.Parse(line).AsObject();
				if (match(msg))
				{
					return msg;
				}
			}
			throw new Exception("No matching message from the server.");
		}

		public void Dispose()
		{
			tcp.Close();
		}
	}
}
