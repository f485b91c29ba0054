// Stand-in for Unity's web transport: the one shared HttpClient and the GAME_HOSTS rewrite used by UnityWebRequest and WWW.
using System;
using System.Net.Http;

namespace UnityEngine.Networking
{
    internal static class WebHost
    {
        internal static readonly HttpClient Client = new HttpClient();

        // GAME_HOSTS = "https://game-api.example=http://127.0.0.1:8765;https://assets.example=http://127.0.0.1:8765":
        // a URL that starts with a key (followed by its end, '/', '?' or '#') gets the value in its place.
        // Read on every call, so each run or test may set its own. Unmapped URLs are kept as they are.
        internal static string RewriteUrl(string url)
        {
            string map = Environment.GetEnvironmentVariable("GAME_HOSTS");
            if (string.IsNullOrEmpty(map) || string.IsNullOrEmpty(url))
                return url;

            foreach (string pair in map.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                int equals = pair.IndexOf('=');
                if (equals <= 0)
                    continue;

                string from = pair.Substring(0, equals).Trim().TrimEnd('/');
                string to = pair.Substring(equals + 1).Trim().TrimEnd('/');
                if (from.Length == 0 || !url.StartsWith(from, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (url.Length == from.Length || "/?#".IndexOf(url[from.Length]) >= 0)
                    return to + url.Substring(from.Length);
            }
            return url;
        }
    }
}
