// Stand-in for the game's API server: co-op and PvP's requests to it (the Photon lobbies to use), answered plainly.
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameApi
	{
		// The one open lobby (no passcode) that hosts make rooms in and guests browse; a passcode picks its own lobby
		// on the game's side.
		const string OpenLobby = "L0";

		partial void RegisterMulti()
		{
			handlers["lobbyName"] = (req, operate, param, reply) => Section(reply, operate, new Dictionary<string, object> { { "name", OpenLobby } });
			handlers["lobbyNames"] = (req, operate, param, reply) => Section(reply, operate, new Dictionary<string, object> { { "names", new List<object> { OpenLobby } } });
			handlers["sendLobbyState"] = (req, operate, param, reply) => Section(reply, operate, new Dictionary<string, object>());
		}
	}
}
