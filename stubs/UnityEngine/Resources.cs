// Stand-in for Unity's engine: Resources (files under $GAME_ASSETS/Resources and the host's prefabs) and AssetBundle (a zip of files and prefab markers).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>Locates the asset folder: $GAME_ASSETS, else the first "Assets" folder above the current directory or the program.</summary>
    internal static class AssetPaths
    {
        internal static string Root
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_ASSETS");
                if (!string.IsNullOrEmpty(env)) return env;
                return FindAbove(Directory.GetCurrentDirectory()) ?? FindAbove(AppContext.BaseDirectory) ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
        }

        private static string FindAbove(string start)
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "Assets");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        /// <summary>Files named path.* (any extension, case-insensitive) under Resources/.</summary>
        internal static List<string> FindResourceFiles(string path)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(path)) return result;
            string dir = Path.Combine(Root, "Resources");
            string[] parts = path.Replace('\\', '/').Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return result;
                string next = null;
                foreach (string sub in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(sub), parts[i], StringComparison.OrdinalIgnoreCase)) { next = sub; break; }
                if (next == null) return result;
                dir = next;
            }
            if (!Directory.Exists(dir)) return result;
            string name = parts[parts.Length - 1];
            foreach (string file in Directory.GetFiles(dir))
                if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase) &&
                    !file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                    result.Add(file);
            result.Sort(StringComparer.Ordinal);
            return result;
        }
    }

    /// <summary>Turns named data into assets of a requested type (shared by Resources and AssetBundle).</summary>
    internal static class AssetFactory
    {
        internal static readonly string[] TextExtensions = { ".txt", ".bytes", ".json" };

        /// <summary>A blank placeholder for a clip, sprite or texture named name; null for other types.</summary>
        internal static Object Placeholder(string name, Type type)
        {
            if (type == typeof(AudioClip)) return AudioClip.Blank(name);
            if (type == typeof(Sprite)) return Sprite.Blank(name);
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(100, 100) { name = name };
            return null;
        }

        /// <summary>A registered prefab as a GameObject, or its component of the requested type.</summary>
        internal static Object FromPrefab(GameObject prefab, Type type)
        {
            if (prefab == null) return null;
            if (type == typeof(GameObject) || type == typeof(Object)) return prefab;
            if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            return null;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache() => cache.Clear();

        /// <summary>
        /// Loads from $GAME_ASSETS/Resources: a TextAsset from path.txt/.bytes/.json; a clip/sprite/texture placeholder when some file path.* exists (the same asset on later loads);
        /// a GameObject, or a Component of it, from the host's prefab registry. Null when missing.
        /// </summary>
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
                return AssetFactory.FromPrefab(EngineHost.FindPrefab(path), systemTypeInstance);
            string key = systemTypeInstance.FullName + "|" + path.ToLowerInvariant();
            if (cache.TryGetValue(key, out Object cached) && Object.IsAlive(cached)) return cached;
            Object asset = LoadUncached(path, systemTypeInstance);
            if (asset != null) cache[key] = asset;
            return asset;
        }

        private static Object LoadUncached(string path, Type type)
        {
            string assetName = Path.GetFileName(path);
            if (typeof(TextAsset).IsAssignableFrom(type))
            {
                foreach (string ext in AssetFactory.TextExtensions)
                {
                    string file = FindFile(path, ext);
                    if (file != null) return new TextAsset(File.ReadAllBytes(file), assetName);
                }
                return null;
            }
            if (AssetPaths.FindResourceFiles(path).Count == 0) return null;
            return AssetFactory.Placeholder(assetName, type);
        }

        private static string FindFile(string path, string extension)
        {
            foreach (string file in AssetPaths.FindResourceFiles(path))
                if (string.Equals(Path.GetExtension(file), extension, StringComparison.OrdinalIgnoreCase)) return file;
            return null;
        }

        /// <summary>Nothing to free: returns an operation that is already done.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }
    }

    /// <summary>Loaded from the "AssetBundleManifest" entry of a bundle; the game only keeps it.</summary>
    public sealed class AssetBundleManifest : Object
    {
        internal AssetBundleManifest() { }
    }

    /// <summary>
    /// A bundle is a zip. LoadAsset(name) takes the entry whose file name without extension is name (any case):
    /// a TextAsset of its bytes; blank placeholders for clips, sprites and textures; for a GameObject (or a
    /// component of it) the entry is a marker (e.g. "Cartoon_0.prefab") whose text names the registered prefab
    /// (empty: the entry's own name).
    /// </summary>
    public sealed class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private AssetBundle() { }

        /// <summary>Reads a downloaded bundle (used by WWW.assetBundle).</summary>
        internal static AssetBundle LoadFromZip(byte[] data)
        {
            var bundle = new AssetBundle();
            using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    if (entry.FullName.EndsWith("/")) continue;
                    using (Stream s = entry.Open())
                    using (var ms = new MemoryStream())
                    {
                        s.CopyTo(ms);
                        bundle.entries[entry.FullName] = ms.ToArray();
                    }
                }
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed) throw new InvalidOperationException("The AssetBundle has been unloaded.");
            string key = type.FullName + "|" + name?.ToLowerInvariant();
            if (loaded.TryGetValue(key, out Object cached) && IsAlive(cached)) return cached;
            Object asset = LoadUncached(name, type);
            if (asset != null) loaded[key] = asset;
            return asset;
        }

        private Object LoadUncached(string name, Type type)
        {
            string entryName = FindEntry(name);
            if (entryName == null) return null;
            byte[] bytes = entries[entryName];
            string assetName = Path.GetFileNameWithoutExtension(entryName);
            if (type == typeof(AssetBundleManifest)) return new AssetBundleManifest { name = assetName };
            if (typeof(TextAsset).IsAssignableFrom(type)) return new TextAsset(bytes, assetName);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string prefabName = new TextAsset(bytes, assetName).text.Trim();
                if (prefabName.Length == 0) prefabName = assetName;
                GameObject prefab = EngineHost.FindPrefab(prefabName);
                if (prefab == null)
                {
                    Debug.LogError("AssetBundle: no prefab registered as '" + prefabName + "' for asset '" + name + "'.");
                    return null;
                }
                return AssetFactory.FromPrefab(prefab, type);
            }
            return AssetFactory.Placeholder(assetName, type);
        }

        private string FindEntry(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string wanted = name.Replace('\\', '/');
            bool isPath = wanted.Contains('/');
            foreach (string entry in entries.Keys)
            {
                string candidate = isPath
                    ? Path.ChangeExtension(entry, null)
                    : Path.GetFileNameWithoutExtension(entry);
                if (string.Equals(candidate, isPath ? Path.ChangeExtension(wanted, null) : wanted, StringComparison.OrdinalIgnoreCase))
                    return entry;
            }
            return null;
        }

        /// <summary>Frees the bundle; with true the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in loaded.Values)
                    if (!(asset is GameObject) && !(asset is Component)) asset.m_Destroyed = true;
            loaded.Clear();
            entries.Clear();
            m_Destroyed = true;
        }
    }
}
