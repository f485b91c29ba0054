// Stand-in for the game's server: the accounts and the api.php?cmd=... commands that NetworkController sends.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>One level as setLevels sends it and as the account data gives it back.</summary>
public class LevelResult
{
	public int id { get; set; }
	public int stars { get; set; }
	public int score { get; set; }
}

/// <summary>The resources object of setResources; keys the client leaves out stay out.</summary>
public class Resources
{
	public int? coins { get; set; }
	public bool? isEnergyInfinity { get; set; }
	public bool? isShowAds { get; set; }
	public int? Swap { get; set; }
	public int? Break { get; set; }
	public int? Remove { get; set; }
	public int? Find { get; set; }
}

public class Account
{
	public int Id { get; set; }
	public string SessionKey { get; set; }
	/// <summary>"Vk", "Ok" or "Fb" once signed in through a social network; null for a guest.</summary>
	public string SocialType { get; set; }
	public string SocialUserId { get; set; }
	public string AccessToken { get; set; }
	/// <summary>When AccessToken was stored (UTC); the token expires TokenLifetime after it.</summary>
	public DateTime AccessTokenDate { get; set; }
	public string Name { get; set; }
	public string PhotoUrl { get; set; }
	public SortedDictionary<int, LevelResult> Levels { get; set; } = new SortedDictionary<int, LevelResult>();
	/// <summary>Null until the first setResources.</summary>
	public Resources Resources { get; set; }
	public List<string> UsedCodes { get; set; } = new List<string>();
}

public class ServerState
{
	public int LastId { get; set; }
	public List<Account> Accounts { get; set; } = new List<Account>();
}

public class Api
{
	public const int OK = 0;
	public const int UNKNOWN_CMD = 1;
	public const int BAD_FIELD = 2;
	public const int UNKNOWN_CODE = 3;
	public const int CODE_USED = 4;
	/// <summary>One of the codes (4001, 5001, 6001) on which the friends calls ask for a new sign-in.</summary>
	public const int AUTH_ERROR = 4001;
	/// <summary>Friends shown on a level's bar: the number of slots the bar has.</summary>
	public const int LEVEL_FRIENDS_MAX = 3;

	public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
	{
		DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
		Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
	};

	/// <summary>GAME_SERVER_TOKEN_LIFETIME (seconds, read at each call), else 60 days.</summary>
	private static TimeSpan TokenLifetime
	{
		get
		{
			string setting = Environment.GetEnvironmentVariable("GAME_SERVER_TOKEN_LIFETIME");
			return TimeSpan.FromSeconds(string.IsNullOrEmpty(setting) ? 60 * 24 * 3600 : double.Parse(setting, CultureInfo.InvariantCulture));
		}
	}

	private readonly string stateFile;
	private readonly Dictionary<string, int> codes;
	private readonly ServerState state;

	public Api(string dataFolder, string codesFile)
	{
		Directory.CreateDirectory(dataFolder);
		stateFile = Path.Combine(dataFolder, "accounts.json");
		state = File.Exists(stateFile)
			? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(stateFile), Json)
			: new ServerState();
		codes = LoadCodes(codesFile);
	}

	public int AccountCount { get { return state.Accounts.Count; } }
	public int CodeCount { get { return codes.Count; } }

	/// <summary>Lines "CODE TYPE"; '#' starts a comment.</summary>
	private static Dictionary<string, int> LoadCodes(string file)
	{
		Dictionary<string, int> result = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		foreach (string raw in File.ReadAllLines(file))
		{
			string line = raw.Split('#')[0].Trim();
			if (line.Length == 0) continue;
			string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			int type;
			if (parts.Length != 2 || !int.TryParse(parts[1], out type) || type < 0 || type > 5)
				throw new FormatException(file + ": expected \"CODE TYPE\" with TYPE 0..5, got \"" + raw + "\"");
			result[parts[0]] = type;
		}
		return result;
	}

	/// <summary>Runs one command and returns the reply envelope {code, message, data}.</summary>
	public Dictionary<string, object> Handle(string cmd, NameValueCollection form)
	{
		switch (cmd)
		{
			case "users.guest": return Reply(UserData(NewAccount()));
			case "users.completeVk": return Complete("Vk", form);
			case "users.completeOk": return Complete("Ok", form);
			case "users.completeFb": return Complete("Fb", form);
		}

		Account me = BySession(form["session_key"]);
		if (me == null)
		{
			if (!IsKnown(cmd)) return Error(UNKNOWN_CMD, "unknown cmd: " + cmd);
			return Error(AUTH_ERROR, "unknown session_key");
		}
		// An expired social token: every call but the one that stores a new token asks for a new sign-in.
		if (me.AccessToken != null && cmd != "users.setAccessToken" && DateTime.UtcNow - me.AccessTokenDate > TokenLifetime)
			return Error(AUTH_ERROR, "access_token expired");

		switch (cmd)
		{
			case "users.setLevels": return SetLevels(me, form["levels"]);
			case "users.setResources": return SetResources(me, form["resources"]);
			case "users.getMapFriends":
				return Reply(new Dictionary<string, object> { ["friends"] = Friends(me).Select(a => new Dictionary<string, object>
				{
					["name"] = a.Name,
					["photo_url"] = a.PhotoUrl,
					["level_id"] = a.Levels.Count > 0 ? a.Levels.Keys.Max() : 1
				}).ToList() });
			case "users.getLevelFriends":
				int levelId;
				if (!int.TryParse(form["level_id"], out levelId)) return Error(BAD_FIELD, "level_id must be an integer");
				return Reply(new Dictionary<string, object> { ["friends"] = Friends(me)
					.Where(a => a.Levels.ContainsKey(levelId) && a.Levels[levelId].score > 0)
					.OrderByDescending(a => a.Levels[levelId].score)
					.Take(LEVEL_FRIENDS_MAX)
					.Select(a => new Dictionary<string, object>
					{
						["name"] = a.Name,
						["photo_url"] = a.PhotoUrl,
						["score"] = a.Levels[levelId].score
					}).ToList() });
			case "users.getFriends":
				return Reply(new Dictionary<string, object> { ["friends"] = Friends(me).Select(a => new Dictionary<string, object>
				{
					["id"] = a.SocialUserId,
					["name"] = a.Name,
					["photo_url"] = a.PhotoUrl
				}).ToList() });
			case "users.useCode": return UseCode(me, form["code"]);
			case "users.setAccessToken":
				if (string.IsNullOrEmpty(form["access_token"])) return Error(BAD_FIELD, "access_token is missing");
				me.AccessToken = form["access_token"];
				me.AccessTokenDate = DateTime.UtcNow;
				Save();
				return Reply(new Dictionary<string, object>());
			default: return Error(UNKNOWN_CMD, "unknown cmd: " + cmd);
		}
	}

	private static bool IsKnown(string cmd)
	{
		return cmd == "users.setLevels" || cmd == "users.setResources" || cmd == "users.getMapFriends" || cmd == "users.getLevelFriends"
			|| cmd == "users.getFriends" || cmd == "users.useCode" || cmd == "users.setAccessToken";
	}

	/// <summary>
	/// Sign-in through a social network. The server cannot ask the network who the token belongs to, so the
	/// token names the social user: the account of that network holding the same token is that user. A new
	/// token signs up a new social user: the guest account of session_key (if any) becomes it, else a new account.
	/// An unknown session_key is treated as none, since sign-in gives the client a session anyway.
	/// </summary>
	private Dictionary<string, object> Complete(string socialType, NameValueCollection form)
	{
		string token = form["access_token"];
		if (string.IsNullOrEmpty(token)) return Error(BAD_FIELD, "access_token is missing");

		Account account = state.Accounts.FirstOrDefault(a => a.SocialType == socialType && a.AccessToken == token);
		if (account == null)
		{
			Account current = BySession(form["session_key"]);
			account = current != null && current.SocialType == null ? current : NewAccount();
			account.SocialType = socialType;
			account.SocialUserId = socialType.ToLowerInvariant() + account.Id;
			account.AccessToken = token;
			account.AccessTokenDate = DateTime.UtcNow;
			Save();
		}
		return Reply(UserData(account));
	}

	private Dictionary<string, object> SetLevels(Account me, string json)
	{
		List<LevelResult> levels;
		try { levels = JsonSerializer.Deserialize<List<LevelResult>>(json ?? "", Json); }
		catch (JsonException e) { return Error(BAD_FIELD, "levels: " + e.Message); }
		if (levels == null || levels.Any(l => l == null || l.id < 1)) return Error(BAD_FIELD, "levels must be a list of {id, stars, score}");

		// The best of what the server has and what the client sends is kept.
		foreach (LevelResult level in levels)
		{
			LevelResult old;
			if (me.Levels.TryGetValue(level.id, out old))
			{
				old.stars = Math.Max(old.stars, level.stars);
				old.score = Math.Max(old.score, level.score);
			}
			else
			{
				me.Levels[level.id] = level;
			}
		}
		Save();
		return Reply(new Dictionary<string, object>());
	}

	/// <summary>The client sends all its resources each time, so they replace the stored ones.</summary>
	private Dictionary<string, object> SetResources(Account me, string json)
	{
		Resources resources;
		try { resources = JsonSerializer.Deserialize<Resources>(json ?? "", Json); }
		catch (JsonException e) { return Error(BAD_FIELD, "resources: " + e.Message); }
		if (resources == null) return Error(BAD_FIELD, "resources must be an object");

		me.Resources = resources;
		Save();
		return Reply(new Dictionary<string, object>());
	}

	/// <summary>The client gives the reward by type; the server only checks the code and marks it used.</summary>
	private Dictionary<string, object> UseCode(Account me, string code)
	{
		int type;
		code = (code ?? "").Trim().ToUpperInvariant();
		if (!codes.TryGetValue(code, out type)) return Error(UNKNOWN_CODE, "unknown code");
		if (me.UsedCodes.Contains(code)) return Error(CODE_USED, "code already used");

		me.UsedCodes.Add(code);
		Save();
		return Reply(new Dictionary<string, object> { ["type"] = type });
	}

	/// <summary>Friends: the other accounts signed in through the same social network as me.</summary>
	private IEnumerable<Account> Friends(Account me)
	{
		if (me.SocialType == null) return Enumerable.Empty<Account>();
		return state.Accounts.Where(a => a != me && a.SocialType == me.SocialType);
	}

	private Account BySession(string sessionKey)
	{
		if (string.IsNullOrEmpty(sessionKey)) return null;
		return state.Accounts.FirstOrDefault(a => a.SessionKey == sessionKey);
	}

	private Account NewAccount()
	{
		Account account = new Account();
		account.Id = ++state.LastId;
		account.SessionKey = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
		account.Name = "Player " + account.Id;
		account.PhotoUrl = "";
		state.Accounts.Add(account);
		Save();
		return account;
	}

	/// <summary>The data of guest and complete*, as SetUserData reads it.</summary>
	private static Dictionary<string, object> UserData(Account a)
	{
		Dictionary<string, object> data = new Dictionary<string, object>
		{
			["id"] = a.Id,
			["session_key"] = a.SessionKey,
			["name"] = a.Name,
			["photo_url"] = a.PhotoUrl,
			["levels"] = a.Levels.Values.ToList(),
			["resources"] = (object)a.Resources ?? new Dictionary<string, object>()
		};
		if (a.AccessToken != null) data["access_token"] = a.AccessToken;
		return data;
	}

	private static Dictionary<string, object> Reply(Dictionary<string, object> data)
	{
		return new Dictionary<string, object> { ["code"] = OK, ["message"] = "", ["data"] = data };
	}

	private static Dictionary<string, object> Error(int code, string message)
	{
		return new Dictionary<string, object> { ["code"] = code, ["message"] = message, ["data"] = new Dictionary<string, object>() };
	}

	private void Save()
	{
		string temp = stateFile + ".tmp";
		File.WriteAllText(temp, JsonSerializer.Serialize(state, Json));
		File.Move(temp, stateFile, true);
	}
}
