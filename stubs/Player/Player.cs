// Stand-in for the engine's player: starts the game at Boot with its servers on loopback, runs the frame loop and reads typed commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

public static class Player
{
	public class Options
	{
		// Start the game server and Photon server stand-ins (on free loopback ports) and point the game's host names at them.
		public bool Servers = true;
		// Folder for saved data (GAME_DATA_DIR); null keeps the environment's, else ./gamedata.
		public string DataDir;
	}

	// The start's table: scenes whose root behaviour has another name than the scene.
	static readonly string[][] SceneRoots =
	{
		new[] { "_System", "SystemInitializer" },
		new[] { "SceneSingleSelectCharacter", "SceneSelectCharacter" },
		new[] { "SceneMultiSelectCharacter", "SceneSelectCharacter" },
		new[] { "ScenePvPSelectCharacter", "SceneSelectCharacter" },
		new[] { "SceneTutorialBattle", "SceneTutorialBattleBase" },
	};

	static readonly string[] GameHosts =
	{
		"api.app.example", "webview.app.example", "dev.app.example",
		"staging-api.app.example", "staging-webview.app.example", "obt-api.app.example", "obt-webview.app.example",
		"cdn.gameresource.example", "origin.gameresource.example", "dev.gameresource.example",
		"staging.gameresource.example", "obt.gameresource.example", "192.168.233.209",
	};

	static readonly string[] PhotonHosts = { "app-jp.exitgamescloud.com" };

	// The PvP server (the Photon server's PvP port, where the server is the rooms' master).
	static readonly string[] PvpHosts = { "pvp-live.example" };

	static readonly string[] Panels = { "PanelGUI", "PanelFrontGUI", "PanelTopGUI", "PanelSystemGUI" };

	// The battle's world objects that the game's touches aim at, by their controllers: characters, castles, heart machines,
	// stray hearts, Pandora boxes.
	static readonly string[] Targets = { "PlayerController", "EnemyController", "CastleController", "HeartMachineController", "HeartObjController", "PandoraBoxController" };

	static readonly List<Process> servers = new List<Process>();

	// Set when Start wrote the host map for servers it launched; Stop then drops it, so a later Start launches them again.
	static bool ownHosts;

	public static int Main(string[] args)
	{
		Options options = new Options();
		foreach (string a in args)
		{
			if (a == "--no-servers")
			{
				options.Servers = false;
			}
			else
			{
				System.Console.Error.WriteLine("usage: Player [--no-servers]");
				return 2;
			}
		}
		AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
		System.Console.CancelKeyPress += (s, e) => Stop();
		Start(options);
		string line;
		while (!Engine.QuitRequested && (line = System.Console.ReadLine()) != null)
		{
			string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
			{
				continue;
			}
			if (parts[0] == "quit")
			{
				break;
			}
			System.Console.Write(Run(parts));
		}
		Stop();
		return 0;
	}

	static string Run(string[] parts)
	{
		int n;
		switch (parts[0])
		{
			case "step":
				Step(parts.Length > 1 && int.TryParse(parts[1], out n) ? n : 1);
				return "frame " + Time.frameCount + "\n";
			case "screen":
				return Screen();
			case "tap":
				return parts.Length < 2 ? "usage: tap NAME\n" : Tap(parts[1]) + "\n";
			case "touch":
				string[] xy = parts.Length > 2 ? (parts[1] + " " + parts[2]).Split(' ') : new string[0];
				float x, y;
				return xy.Length < 2 || !float.TryParse(xy[0], out x) || !float.TryParse(xy[1], out y) ? "usage: touch X Y [NAME]\n"
					: Touch(x, y, xy.Length > 2 ? xy[2] : null) + "\n";
			case "drag":
				string[] d = parts.Length > 2 ? (parts[1] + " " + parts[2]).Split(' ') : new string[0];
				float x1, y1, x2, y2;
				return d.Length < 5 || !float.TryParse(d[0], out x1) || !float.TryParse(d[1], out y1) || !float.TryParse(d[2], out x2)
					|| !float.TryParse(d[3], out y2) ? "usage: drag X1 Y1 X2 Y2 NAME\n" : Drag(x1, y1, x2, y2, d[4]) + "\n";
			case "press":
				string[] pr = parts.Length > 2 ? (parts[1] + " " + parts[2]).Split(' ') : new string[0];
				float px, py;
				int frames;
				return pr.Length < 3 || !float.TryParse(pr[0], out px) || !float.TryParse(pr[1], out py) || !int.TryParse(pr[2], out frames)
					? "usage: press X Y FRAMES [NAME]\n" : Press(px, py, frames, pr.Length > 3 ? pr[3] : null) + "\n";
			case "type":
				return parts.Length < 2 ? "usage: type NAME TEXT\n" : TypeText(parts[1], parts.Length > 2 ? parts[2] : "") + "\n";
			default:
				return "commands: step N | tap NAME | touch X Y [NAME] | press X Y FRAMES [NAME] | drag X1 Y1 X2 Y2 NAME | type NAME TEXT | screen | quit\n";
		}
	}

	// Sets the data, resources and host settings, starts the servers, and loads the first scene (its root holds Boot).
	public static void Start(Options options)
	{
		string root = RepoRoot();
		if (options.DataDir != null)
		{
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", options.DataDir);
		}
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR")))
		{
			Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", Path.Combine(root, "src", "Resources"));
		}
		Directory.CreateDirectory(Engine.DataDir);
		// A new data folder starts with no saved settings and no master data, even when an earlier start in this process kept
		// some in memory.
		if (!File.Exists(Path.Combine(Application.persistentDataPath, "playerprefs.json")))
		{
			PlayerPrefs.DeleteAll();
			Assembly.Load(new AssemblyName("Game")).GetType("StaticGameVarbs").GetMethod("MasterCacheClear").Invoke(null, new object[] { null });
		}
		if (options.Servers && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_HOSTS")))
		{
			int gamePort = FreePort();
			int photonPort = FreePort();
			int pvpPort = FreePort();
			StringBuilder map = new StringBuilder("# Written by the start: the game's server names on this machine.\n");
			foreach (string h in GameHosts)
			{
				map.Append(h + " 127.0.0.1:" + gamePort + "\n");
			}
			foreach (string h in PhotonHosts)
			{
				map.Append(h + " 127.0.0.1:" + photonPort + "\n");
			}
			foreach (string h in PvpHosts)
			{
				map.Append(h + " 127.0.0.1:" + pvpPort + "\n");
			}
			string file = Path.Combine(Engine.DataDir, "hosts");
			File.WriteAllText(file, map.ToString());
			Environment.SetEnvironmentVariable("GAME_HOSTS", file);
			ownHosts = true;
			foreach (string h in GameHosts)
			{
				Hosts.Set(h, "127.0.0.1:" + gamePort);
			}
			foreach (string h in PhotonHosts)
			{
				Hosts.Set(h, "127.0.0.1:" + photonPort);
			}
			foreach (string h in PvpHosts)
			{
				Hosts.Set(h, "127.0.0.1:" + pvpPort);
			}
			Launch(Path.Combine(root, "stubs", "GameServer", "bin", Configuration(), "net10.0", "GameServer.dll"), new[] { "--urls", "http://127.0.0.1:" + gamePort }, gamePort);
			Launch(Path.Combine(root, "stubs", "Photon", "Server", "bin", Configuration(), "net10.0", "PhotonServer.dll"), new[] { photonPort.ToString(), pvpPort.ToString(), "http://127.0.0.1:" + gamePort }, photonPort);
		}
		Engine.Reset();
		ResetStatics(Assembly.Load(new AssemblyName("Game")));
		foreach (string[] pair in SceneRoots)
		{
			Engine.SceneRoots[pair[0]] = pair[1];
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene("Boot");
	}

	// The first value of each static of the game that a type initializer gives: null, a number, a flag, an enum or text.
	static Dictionary<FieldInfo, object> firstValues;

	// A start is a new process: each static of the game whose first value is null, a number, a flag, an enum or text goes
	// back to it (a type initializer can't run twice), so what an earlier start in this process kept (saved settings read,
	// models, the last scene's choices) is gone.
	static void ResetStatics(Assembly game)
	{
		if (firstValues == null)
		{
			firstValues = new Dictionary<FieldInfo, object>();
			foreach (Type t in game.GetTypes())
			{
				if (t.ContainsGenericParameters || t.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
				{
					continue;
				}
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.IsLiteral || f.IsInitOnly ? null : f.GetValue(null);
					if (!f.IsLiteral && !f.IsInitOnly && (value == null || value is string || value.GetType().IsPrimitive || value is Enum))
					{
						firstValues[f] = value;
					}
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> first in firstValues)
		{
			first.Key.SetValue(null, first.Value);
		}
	}

	// Advances n frames (each gives the servers a millisecond of wall time); stops early when the game quits.
	public static void Step(int n)
	{
		for (int i = 0; i < n && !Engine.QuitRequested; i++)
		{
			Engine.Step();
			Thread.Sleep(1);
		}
	}

	// Ends the servers this start launched.
	public static void Stop()
	{
		lock (servers)
		{
			foreach (Process p in servers)
			{
				try
				{
					if (!p.HasExited)
					{
						p.Kill(true);
						p.WaitForExit(5000);
					}
				}
				catch (Exception)
				{
				}
			}
			servers.Clear();
		}
		if (ownHosts)
		{
			Environment.SetEnvironmentVariable("GAME_HOSTS", null);
			ownHosts = false;
		}
	}

	public static string Tap(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			return "no active object " + name;
		}
		return UICamera.Tap(go) ? "tapped " + PathOf(go) : "tap did not reach " + PathOf(go);
	}

	// A finger down at screen position (x, y) (pixels from the bottom left) for one frame, the mouse there too; with a name,
	// that object gets the touch's press, release and click while the finger is down (the object under the finger).
	public static string Touch(float x, float y, string name)
	{
		GameObject go = name == null ? null : GameObject.Find(name);
		if (name != null && go == null)
		{
			return "no active object " + name;
		}
		Input.Press(new Vector2(x, y));
		try
		{
			string tapped = go == null ? "touched " + x + " " + y : (UICamera.Tap(go) ? "touched " + PathOf(go) + " at " + x + " " + y : "touch did not reach " + PathOf(go));
			Step(1);
			return tapped;
		}
		finally
		{
			Input.Release();
		}
	}

	// A finger held still at (x, y) (on that object, if named) for that many frames, then lifted: a long press when held
	// 0.5 s or more (no click).
	public static string Press(float x, float y, int frames, string name)
	{
		GameObject go = name == null ? null : GameObject.Find(name);
		if (name != null && go == null)
		{
			return "no active object " + name;
		}
		Input.Press(new Vector2(x, y));
		if (go != null && !UICamera.Press(go, true))
		{
			Input.Release();
			return "press did not reach " + PathOf(go);
		}
		Step(frames);
		Input.Release();
		UICamera.Press(go, false);
		Step(1);
		return "pressed " + (go == null ? "" : PathOf(go) + " ") + "at " + x + " " + y + " for " + frames + " frames";
	}

	// A finger pressed on that object at (x1, y1), moved to (x2, y2) over ten frames, the object getting each frame's OnDrag,
	// then lifted (a drag's release: no click).
	public static string Drag(float x1, float y1, float x2, float y2, string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			return "no active object " + name;
		}
		Input.Press(new Vector2(x1, y1));
		if (!UICamera.Press(go, true))
		{
			Input.Release();
			return "drag did not reach " + PathOf(go);
		}
		Step(1);
		Vector2 last = new Vector2(x1, y1);
		for (int i = 1; i <= 10; i++)
		{
			Vector2 at = new Vector2(x1, y1) + (new Vector2(x2, y2) - new Vector2(x1, y1)) * (i / 10f);
			Input.Press(at);
			UICamera.Drag(go, at - last);
			last = at;
			Step(1);
		}
		Input.Release();
		UICamera.Press(go, false);
		Step(1);
		return "dragged " + PathOf(go) + " from " + x1 + " " + y1 + " to " + x2 + " " + y2;
	}

	public static string TypeText(string name, string text)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			return "no active object " + name;
		}
		return UICamera.TypeText(go, text) ? "typed into " + PathOf(go) : "no input at " + PathOf(go);
	}

	// The current scene and screen, then the active UI objects under the screen manager's panels, indented, with labels and
	// buttons, then the battle's world objects in view of Main Camera with the screen position where a touch lands on them.
	public static string Screen()
	{
		Component scenes = FindComponent("SceneManager");
		Component screens = FindComponent("GarbezaScreenManager");
		GameObject scene = Member(scenes, "CurrentSceneObject") as GameObject;
		string screen = Member(screens, "CurrentScreenName") as string;
		StringBuilder sb = new StringBuilder();
		sb.Append("scene " + (scene != null ? scene.name : "-") + "  screen " + (string.IsNullOrEmpty(screen) ? "-" : screen) + "  frame " + Time.frameCount + "\n");
		if (screens != null)
		{
			foreach (Transform panel in screens.transform)
			{
				if (Array.IndexOf(Panels, panel.name) >= 0 && panel.gameObject.activeInHierarchy)
				{
					Write(sb, panel.gameObject, 0);
				}
			}
		}
		GameObject main = GameObject.Find("Main Camera");
		Camera camera = main != null ? main.GetComponent<Camera>() : null;
		foreach (string name in camera != null ? Targets : new string[0])
		{
			foreach (Component c in UnityEngine.Object.FindObjectsOfType(Engine.FindType(name)))
			{
				// Touches meet the ground (height 0): the point there under the object.
				Vector3 at = camera.WorldToScreenPoint(new Vector3(c.transform.position.x, 0f, c.transform.position.z));
				if (at.z > 0f && at.x >= 0f && at.x < camera.pixelWidth && at.y >= 0f && at.y < camera.pixelHeight)
				{
					sb.Append(c.name + " " + name + " at " + Mathf.RoundToInt(at.x) + " " + Mathf.RoundToInt(at.y) + "\n");
				}
			}
		}
		return sb.ToString();
	}

	// Writes the object if it is a panel, shows a widget or a button, or has such an object below it.
	static bool Write(StringBuilder sb, GameObject go, int depth)
	{
		StringBuilder below = new StringBuilder();
		bool shown = false;
		foreach (Transform child in go.transform)
		{
			if (child.gameObject.activeInHierarchy)
			{
				shown |= Write(below, child.gameObject, depth + 1);
			}
		}
		bool button = IsButton(go);
		if (depth > 0 && !shown && !button && go.GetComponents<UIWidget>().Length == 0)
		{
			return false;
		}
		sb.Append(new string(' ', depth * 2)).Append(go.name);
		foreach (UILabel label in go.GetComponents<UILabel>())
		{
			sb.Append(" \"").Append((label.text ?? "").Replace("\n", "\\n")).Append('"');
		}
		if (button)
		{
			sb.Append(" [button]");
		}
		sb.Append('\n').Append(below);
		return true;
	}

	static bool IsButton(GameObject go)
	{
		foreach (string name in new[] { "GarbezaUIButton", "InputPartsUI" })
		{
			System.Type t = Engine.FindType(name);
			if (t != null && go.GetComponents(t).Length > 0)
			{
				return true;
			}
		}
		foreach (Collider c in go.GetComponents<Collider>())
		{
			if (c.enabled)
			{
				return true;
			}
		}
		return false;
	}

	static string PathOf(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
		{
			path = t.name + "/" + path;
		}
		return path;
	}

	// The live component of that game class, found without making anything.
	static Component FindComponent(string typeName)
	{
		System.Type t = Engine.FindType(typeName);
		if (t == null || !typeof(Component).IsAssignableFrom(t))
		{
			return null;
		}
		return UnityEngine.Object.FindObjectOfType(t) as Component;
	}

	static object Member(object o, string name)
	{
		if (o == null)
		{
			return null;
		}
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		PropertyInfo p = o.GetType().GetProperty(name, flags);
		if (p != null)
		{
			return p.GetValue(o);
		}
		FieldInfo f = o.GetType().GetField(name, flags);
		return f != null ? f.GetValue(o) : null;
	}

	// Starts `dotnet dll args` and waits until it listens on port; it is ended by Stop.
	static void Launch(string dll, string[] args, int port)
	{
		if (!File.Exists(dll))
		{
			System.Console.Error.WriteLine("Player: server not built, not started: " + dll);
			return;
		}
		ProcessStartInfo info = new ProcessStartInfo(OperatingSystem.IsWindows() ? "dotnet" : "sh");
		if (!OperatingSystem.IsWindows())
		{
			// The shell ends the server once this process's end closes its input, even when this process dies abruptly.
			info.ArgumentList.Add("-c");
			info.ArgumentList.Add("dotnet \"$@\" & read _; kill $!");
			info.ArgumentList.Add("sh");
		}
		info.ArgumentList.Add(dll);
		foreach (string a in args)
		{
			info.ArgumentList.Add(a);
		}
		info.UseShellExecute = false;
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		info.WorkingDirectory = Engine.DataDir;
		Process p = Process.Start(info);
		p.OutputDataReceived += (s, e) => { if (e.Data != null) System.Console.Error.WriteLine(e.Data); };
		p.BeginOutputReadLine();
		lock (servers)
		{
			servers.Add(p);
		}
		Stopwatch watch = Stopwatch.StartNew();
		while (watch.Elapsed.TotalSeconds < 30 && !p.HasExited)
		{
			try
			{
				using (TcpClient c = new TcpClient())
				{
					c.Connect(IPAddress.Loopback, port);
					return;
				}
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
			}
		}
		System.Console.Error.WriteLine("Player: " + Path.GetFileName(dll) + " is not listening on port " + port);
	}

	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// The build configuration of this output (bin/<Configuration>/<framework>/), so servers are taken from the same one.
	static string Configuration()
	{
		DirectoryInfo framework = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
		return framework.Parent != null && framework.Parent.Parent != null && framework.Parent.Parent.Name == "bin" ? framework.Parent.Name : "Debug";
	}

	// The checkout: the first folder above this output (or the current folder) holding src/Game.csproj.
	static string RepoRoot()
	{
		foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj")))
				{
					return d.FullName;
				}
			}
		}
		return Directory.GetCurrentDirectory();
	}
}
