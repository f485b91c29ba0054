// Stand-in for the game's server: HTTP on 127.0.0.1 for api.php?cmd=... and /bundles/<version>/<platform>/<name> (a zip of Assets/Bundles/<name>/).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public static class Program
{
	private static Api api;
	private static string assetsFolder;

	public static void Main()
	{
		string portSetting = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		string dataSetting = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
		Start(string.IsNullOrEmpty(portSetting) ? 8765 : int.Parse(portSetting), string.IsNullOrEmpty(dataSetting) ? "server-data" : dataSetting);
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>Serves on 127.0.0.1:port from a background thread; the state is kept in dataFolder.</summary>
	public static void Start(int port, string dataFolder)
	{
		dataFolder = Path.GetFullPath(dataFolder);
		assetsFolder = FindAssets();
		api = new Api(dataFolder, Path.Combine(AppContext.BaseDirectory, "codes.txt"));

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("GameServer on http://127.0.0.1:" + port + "/, data " + dataFolder + " (" + api.AccountCount + " accounts), assets "
			+ (assetsFolder ?? "(none found)") + ", " + api.CodeCount + " promo codes");

		// One request at a time: the state needs no locks.
		Thread thread = new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Serve(context);
				}
				catch (Exception e)
				{
					Console.WriteLine(context.Request.HttpMethod + " " + context.Request.RawUrl + " -> failed: " + e.Message);
					try { context.Response.StatusCode = 500; } catch (InvalidOperationException) { }
				}
				finally
				{
					context.Response.Close();
				}
			}
		});
		thread.IsBackground = true;
		thread.Start();
	}

	/// <summary>GAME_ASSETS, else the first "Assets" child walking up from the current folder, then from the exe's folder.</summary>
	private static string FindAssets()
	{
		string setting = Environment.GetEnvironmentVariable("GAME_ASSETS");
		if (!string.IsNullOrEmpty(setting)) return Path.GetFullPath(setting);

		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "Assets");
				if (Directory.Exists(candidate)) return candidate;
			}
		}
		return null;
	}

	private static void Serve(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		// RawUrl keeps the empty platform segment of ".../15//common" as it was sent.
		string raw = request.RawUrl;
		int query = raw.IndexOf('?');
		string path = query < 0 ? raw : raw.Substring(0, query);

		if (path == "/api.php")
		{
			string cmd = request.QueryString["cmd"] ?? "";
			NameValueCollection form = new NameValueCollection();
			if (request.HasEntityBody)
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					form = HttpUtility.ParseQueryString(reader.ReadToEnd(), Encoding.UTF8);
				}
			}

			Dictionary<string, object> reply = api.Handle(cmd, form);
			Send(context.Response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, Api.Json)));
			Console.WriteLine(request.HttpMethod + " " + cmd + " -> code " + reply["code"]);
			return;
		}

		if (path.StartsWith("/bundles/"))
		{
			// version / platform (empty on a platform Utility.GetPlatformName does not name) / name
			string[] parts = path.Substring("/bundles/".Length).Split('/');
			string name = parts.Length == 3 ? Uri.UnescapeDataString(parts[2]) : "";
			string folder = assetsFolder == null || name.Length == 0 || name == "." || name == ".." || name.IndexOfAny(new[] { '/', '\\' }) >= 0
				? null
				: Path.Combine(assetsFolder, "Bundles", name);

			if (folder == null || !Directory.Exists(folder))
			{
				Send(context.Response, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("no bundle " + name));
				Console.WriteLine(request.HttpMethod + " " + path + " -> 404");
				return;
			}

			byte[] zip;
			using (MemoryStream stream = new MemoryStream())
			{
				ZipFile.CreateFromDirectory(folder, stream);
				zip = stream.ToArray();
			}
			Send(context.Response, 200, "application/zip", zip);
			Console.WriteLine(request.HttpMethod + " " + path + " -> 200 (" + zip.Length + " bytes)");
			return;
		}

		Send(context.Response, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("not found"));
		Console.WriteLine(request.HttpMethod + " " + path + " -> 404");
	}

	private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
	{
		response.StatusCode = status;
		response.ContentType = contentType;
		response.ContentLength64 = body.Length;
		response.OutputStream.Write(body, 0, body.Length);
	}
}
