// Stand-in for Unity's engine: scenes (SceneManager, Scene, LoadSceneMode), built by the builders the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One loaded scene (or the DontDestroyOnLoad scene, or the start-up scene before any load).</summary>
    internal sealed class SceneData
    {
        internal string name;
        internal string path;
        internal bool isLoaded = true;
    }

    internal static class SceneManagerState
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active;
        internal static SceneData dontDestroy;

        internal static SceneData DontDestroyScene => dontDestroy ?? (dontDestroy = new SceneData { name = "DontDestroyOnLoad", path = "" });

        /// <summary>The scene new objects go to; before any load an untitled start-up scene.</summary>
        internal static SceneData ActiveSceneData
        {
            get
            {
                if (active == null)
                {
                    active = new SceneData { name = "", path = "" };
                    loaded.Add(active);
                }
                return active;
            }
        }

        internal static void Register(string name, Action builder)
        {
            builders[name] = builder;
        }

        internal static List<GameObject> Roots(SceneData scene)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.AllGameObjectsSnapshot())
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_Template && go.m_Scene == scene) list.Add(go);
            return list;
        }

        internal static void Unload(SceneData scene)
        {
            foreach (GameObject go in Roots(scene)) Engine.DestroyNow(go);
            scene.isLoaded = false;
            loaded.Remove(scene);
            if (active == scene) active = loaded.Count > 0 ? loaded[0] : null;
        }

        /// <summary>Loads a scene now: a single load first unloads every loaded scene (DontDestroyOnLoad objects stay).</summary>
        internal static void Load(string name, SceneManagement.LoadSceneMode mode)
        {
            Action builder = builders[name];
            var scene = new SceneData { name = name, path = "Assets/Scenes/" + name + ".unity" };
            SceneData[] old = loaded.ToArray();
            loaded.Add(scene);
            SceneData previous = active;
            // The new scene is active first, so objects made while the old ones unload (in OnDestroy) land in it.
            active = scene;
            if (mode == SceneManagement.LoadSceneMode.Single)
                foreach (SceneData o in old) Unload(o);
            try
            {
                builder();
            }
            catch (Exception e)
            {
                Debug.ReportCaught(e);
            }
            if (mode == SceneManagement.LoadSceneMode.Additive && previous != null && previous.isLoaded) active = previous;
        }

        internal static bool Known(string name)
        {
            if (name != null && builders.ContainsKey(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        internal static void Reset()
        {
            builders.Clear();
            loaded.Clear();
            active = null;
            dontDestroy = null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        private readonly SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        public string name => m_Data?.name;
        public string path => m_Data?.path;
        public GameObject[] GetRootGameObjects() => m_Data == null ? new GameObject[0] : SceneManagerState.Roots(m_Data).ToArray();
    }

    public static class SceneManager
    {
        /// <summary>Loads at once (unlike Unity, which finishes on the next frame); meant for the host's first scene.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!SceneManagerState.Known(sceneName)) return;
            SceneManagerState.Load(sceneName, mode);
        }

        /// <summary>Loads at the start of the next frame; the operation is done once the scene is built.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!SceneManagerState.Known(sceneName)) return null;
            var op = new AsyncOperation();
            Engine.AtFrame(Engine.NextFrame, () =>
            {
                SceneManagerState.Load(sceneName, mode);
                op.SetDone();
            });
            return op;
        }

        /// <summary>Unloads the loaded scene with that name or path at the start of the next frame.</summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData data = SceneManagerState.loaded.Find(s => s.name == sceneName || s.path == sceneName);
            if (data == null) return null;
            var op = new AsyncOperation();
            Engine.AtFrame(Engine.NextFrame, () =>
            {
                if (data.isLoaded) SceneManagerState.Unload(data);
                op.SetDone();
            });
            return op;
        }

        public static int sceneCount => SceneManagerState.loaded.Count;

        public static Scene GetSceneAt(int index) => new Scene(SceneManagerState.loaded[index]);
    }
}
