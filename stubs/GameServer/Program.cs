// Stand-in for the game's own server and its asset server: one plain program on loopback (127.0.0.1 only).
// Start: dotnet run --project stubs/GameServer -- [--port 8080 | --urls http://127.0.0.1:8080] [--data DIR]
//   --data (or env GAME_SERVER_DATA, default ./serverdata): where the users are kept (users.json), so a second launch
//   of the same user works. The data/ folder beside the program holds the master data (*.json), the bundle list
//   (bundles.txt) and the bundles' text assets (bundles/<name>/...).
// Game server: POST (any path, the game uses /api) with form field JsonData = url-safe base64 of Blowfish-ECB of the
//   MiniJSON list of sections; the reply is raw Blowfish-ECB of the JSON list [{"bundle":…},{"response":…,"params":{…}},…]
//   with header ENCRYPTED: 1 (see GameApi.cs).
// PvP server's requests (the Photon server stand-in): POST /pvp/<operate> with the plain JSON params, answered with the
//   plain JSON list of sections (MultiApi.cs).
// Asset server: GET /<platform>/<name>.pbdl gives the bundle index (plain text lines), GET /<platform>/<name>_<crc>.bndl
//   gives a bundle: a zip of the text files in bundles/<name>/ (an empty zip when there is no such folder).
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 8080;
			string data = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
			for (int i = 0; i < args.Length; i++)
			{
				string next = i + 1 < args.Length ? args[i + 1] : null;
				if (args[i] == "--port" && next != null) { port = int.Parse(next); i++; }
				else if (args[i] == "--urls" && next != null) { port = new Uri(next.Split(';')[0]).Port; i++; }
				else if (args[i] == "--data" && next != null) { data = next; i++; }
				else if (int.TryParse(args[i], out int p)) { port = p; }
			}
			if (string.IsNullOrEmpty(data)) data = Path.Combine(Directory.GetCurrentDirectory(), "serverdata");
			string master = Path.Combine(AppContext.BaseDirectory, "data");

			MasterData masters = new MasterData(master);
			UserStore users = new UserStore(data);
			GameApi api = new GameApi(masters, users);
			AssetServer assets = new AssetServer(masters);

			WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = new string[0] });
			builder.Logging.ClearProviders();
			builder.WebHost.UseUrls("http://127.0.0.1:" + port);
			WebApplication app = builder.Build();
			app.MapPost("/pvp/{operate}", (HttpContext ctx) => api.HandlePvp(ctx));
			app.MapPost("/{**path}", (HttpContext ctx) => api.Handle(ctx));
			app.MapGet("/{**path}", (HttpContext ctx) => assets.Handle(ctx));
			Console.Error.WriteLine("GameServer on http://127.0.0.1:" + port + " data=" + data + " master=" + master);
			app.Run();
		}
	}
}
