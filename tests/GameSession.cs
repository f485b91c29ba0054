using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game run as its user starts it: the server stand-in on a free port of 127.0.0.1 (one for the whole
/// test run, its data in a fresh folder), the game's fixed hosts pointed at it, a fresh data folder per
/// session, and the host's scenes booted from LoaderScene.
/// </summary>
public class GameSession
{
	static int serverPort;

	public readonly GameHost Host = new GameHost();
	public readonly string DataFolder;
	public string BootOutput { get; private set; }

	/// <summary>A new player (empty data folder), or the one whose data folder is given (a second start).</summary>
	public GameSession(string dataFolder = null)
	{
		if (serverPort == 0)
		{
			serverPort = FreePort();
			Program.Start(serverPort, NewFolder());
		}
		string server = "http://127.0.0.1:" + serverPort;
		Environment.SetEnvironmentVariable("GAME_HOSTS", "https://game-api.example=" + server + ";https://assets.example=" + server);
		DataFolder = dataFolder ?? NewFolder();
		Environment.SetEnvironmentVariable("GAME_DATA", DataFolder);
		// A new start is a new process: the last run's store listeners are gone with it.
		foreach (FieldInfo field in typeof(PurchaseHandler).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			field.SetValue(null, null);
		BootOutput = Host.Start();
	}

	/// <summary>
	/// A player whose levels 1..lastOpen are open, the earlier ones won with three stars, at level current,
	/// started again on the map (setup changes more of the saved state before that).
	/// </summary>
	public static GameSession Restarted(int lastOpen, int current, Action setup = null)
	{
		string folder = new GameSession().DataFolder;
		for (int i = 1; i <= lastOpen; i++)
		{
			LevelManager.Instance.GetLevel(i).IsOpen = true;
			LevelManager.Instance.GetLevel(i).Stars = i < lastOpen ? 3 : 0;
		}
		LevelManager.Instance.CurrLevelIndex = current;
		setup?.Invoke();
		PlayerPrefs.Save();
		return new GameSession(folder);
	}

	public string Run(params string[] commands)
	{
		return string.Concat(commands.Select(Host.Run));
	}

	public string Look()
	{
		return Host.Look();
	}

	public static string NewFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}
