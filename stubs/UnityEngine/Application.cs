// Stand-in for Unity's engine: Application (paths from settings, platform LinuxPlayer, English), RuntimePlatform, SystemLanguage and PlayerPrefs (a JSON file written by Save).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        tvOS = 31,
    }

    /// <summary>
    /// Only four of Unity's languages are declared, each with the number Unity gives it.
    /// </summary>
    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        Russian = 30,
        Unknown = 42,
    }

    public static class Application
    {
        /// <summary>$GAME_DATA, else "&lt;current directory&gt;/data"; the folder is created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_DATA");
                string path = !string.IsNullOrEmpty(env) ? env : Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The StreamingAssets folder inside the asset folder ($GAME_ASSETS).</summary>
        public static string streamingAssetsPath => Path.Combine(AssetPaths.Root, "StreamingAssets");

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>
        /// Fixed values here; Unity reads version, productName and identifier from the build's
        /// Player Settings.
        /// </summary>
        public static string version => "1.0";

        public static string productName => "Word puzzle";

        public static string identifier => "com.example.wordpuzzle";

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Opens nothing: records the URL in EngineHost.OpenedUrls.</summary>
        public static void OpenURL(string url) => EngineHost.RecordUrl(url);
    }

    /// <summary>Kept in memory (read from $GAME_DATA/prefs.json at first use) and written to that file by Save.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) values = Read();
                return values;
            }
        }

        internal static void ResetCache() => values = null;

        private static Dictionary<string, object> Read()
        {
            var result = new Dictionary<string, object>();
            string file = FilePath;
            if (!File.Exists(file)) return result;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        string type = p.Value.GetProperty("type").GetString();
                        JsonElement v = p.Value.GetProperty("value");
                        switch (type)
                        {
                            case "int": result[p.Name] = v.GetInt32(); break;
                            case "float": result[p.Name] = v.GetSingle(); break;
                            default: result[p.Name] = v.GetString(); break;
                        }
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException || e is FormatException)
            {
                Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message);
            }
            return result;
        }

        /// <summary>
        /// Only this call writes the file; Unity also writes PlayerPrefs to disk on its own when
        /// the application quits.
        /// </summary>
        public static void Save()
        {
            string file = FilePath;
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> pair in Values)
                    {
                        w.WriteStartObject(pair.Key);
                        switch (pair.Value)
                        {
                            case int i: w.WriteString("type", "int"); w.WriteNumber("value", i); break;
                            case float f: w.WriteString("type", "float"); w.WriteNumber("value", f); break;
                            default: w.WriteString("type", "string"); w.WriteString("value", (string)pair.Value); break;
                        }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(file, stream.ToArray());
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteAll() => Values.Clear();
    }
}
