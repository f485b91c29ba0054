// Stand-in for the Facebook SDK (Facebook.Unity) sign-in: no network; the signed-in user comes from settings.
// Settings (environment variables, read at each call):
//   FB_USER        the Facebook user that signs in (default "fbuser1").
//                  Log-in makes AccessToken { TokenString = "fbtoken:fb_" + FB_USER },
//                  e.g. "fbtoken:fb_fbuser1"; the server stand-in can read the user from the token.
//   FB_INVITE_IDS  comma-separated user ids that AppRequest reports as invited (none by default).
// Init always succeeds. The token is kept across starts, as the SDK keeps it, in fb_token.txt in the data folder
// (Application.persistentDataPath); LogOut deletes it. Callbacks run synchronously.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IAccessTokenRefreshResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
		IEnumerable<string> To { get; }
	}

	public class AccessToken
	{
		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "fb_token.txt"); }
		}

		public static AccessToken CurrentAccessToken
		{
			get { return File.Exists(FilePath) ? new AccessToken(File.ReadAllText(FilePath)) : null; }
			internal set
			{
				if (value == null) File.Delete(FilePath);
				else File.WriteAllText(FilePath, value.TokenString);
			}
		}

		public string TokenString { get; private set; }

		internal AccessToken(string tokenString)
		{
			TokenString = tokenString;
		}
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string user = Environment.GetEnvironmentVariable("FB_USER");
			if (string.IsNullOrEmpty(user)) user = "fbuser1";
			string userId = "fb_" + user;
			AccessToken.CurrentAccessToken = new AccessToken("fbtoken:" + userId);
			Debug.Log("FB stand-in: logged in as " + userId);
			if (callback != null) callback(new Result());
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			List<string> invited = new List<string>();
			string ids = Environment.GetEnvironmentVariable("FB_INVITE_IDS");
			if (!string.IsNullOrEmpty(ids))
			{
				foreach (string id in ids.Split(','))
				{
					if (id.Trim().Length > 0) invited.Add(id.Trim());
				}
			}
			Debug.Log("FB stand-in: app request \"" + message + "\" to " + invited.Count + " user(s)");
			if (callback != null) callback(new Result { To = invited });
		}

		public static class Mobile
		{
			public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
			{
				// Hands back the signed-in user's token (AccessToken.CurrentAccessToken), the same string as at log-in.
				if (callback != null) callback(new Result());
			}
		}

		private class Result : ILoginResult, IAccessTokenRefreshResult, IAppRequestResult
		{
			public IEnumerable<string> To { get; set; }
		}
	}
}
