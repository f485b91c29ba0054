// Stand-in for Unity's engine: EngineHost, the host-facing side of the player (frames, scenes, prefabs, pointer, pause); not used by the game.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>What Unity's player does for the game: the host (and tests) drive the stand-in through this class.</summary>
    public static class EngineHost
    {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly List<string> openedUrls = new List<string>();
        private static readonly List<string> errors = new List<string>();
        private static readonly List<string> playedAudio = new List<string>();

        /// <summary>SceneManager.LoadScene/LoadSceneAsync(name) runs the builder with the new scene active, so the objects it makes belong to it.</summary>
        public static void RegisterScene(string name, Action builder) => SceneManagerState.Register(name, builder);

        /// <summary>
        /// Makes the object a prefab template (outside every scene, no messages) found by Resources.Load and
        /// by asset-bundle marker entries under this name.
        /// </summary>
        public static void RegisterPrefab(string name, GameObject prefab)
        {
            if (prefab == null) throw new ArgumentNullException(nameof(prefab));
            Transform t = prefab.transform;
            if (t.m_Parent != null) t.SetParent(null, true);
            prefab.m_Template = true;
            prefab.m_Scene = null;
            Engine.Refresh(prefab);
            prefabs[name] = prefab;
        }

        /// <summary>A new empty template GameObject: children parented to it and components added to it get no messages.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name, true);

        internal static GameObject FindPrefab(string name) =>
            name != null && prefabs.TryGetValue(name, out GameObject go) && go != null ? go : null;

        /// <summary>Runs one frame (1/60 s of game time).</summary>
        public static void Step() => Engine.Step();

        /// <summary>The pointer (mouse button 0 and one touch) for the next frame; calls queue up one frame each.</summary>
        public static void SetPointer(bool down, Vector2 screenPosition) => Input.SetPointer(down, screenPosition);

        /// <summary>Sends OnApplicationPause(paused) to every active, enabled MonoBehaviour.</summary>
        public static void SetApplicationPause(bool paused) => Engine.SendToAllActive("OnApplicationPause", paused);

        /// <summary>Seeds UnityEngine.Random so a run can be repeated.</summary>
        public static void SetRandomSeed(int seed) => Random.source = new System.Random(seed);

        /// <summary>
        /// True while a coroutine waits on an unfinished AsyncOperation or CustomYieldInstruction, while any
        /// AsyncOperation (web request, scene load) is unfinished (the game also polls isDone with yield return null),
        /// or while a scene load or a SetPointer state waits for its frame.
        /// </summary>
        public static bool IsBusy => Scheduler.IsBusy || AsyncOperation.AnyUnfinished || Engine.HasPendingFrameActions || Input.HasPending;

        /// <summary>The URLs Application.OpenURL was given, in order.</summary>
        public static IReadOnlyList<string> OpenedUrls => openedUrls;

        /// <summary>Debug.LogError messages and exceptions (also those caught in messages and coroutines), in order.</summary>
        public static IReadOnlyList<string> Errors => errors;

        /// <summary>Names of the clips AudioSource.Play / PlayOneShot started, in order.</summary>
        public static IReadOnlyList<string> PlayedAudio => playedAudio;

        internal static void RecordUrl(string url) => openedUrls.Add(url);

        internal static void RecordError(string message)
        {
            lock (errors) errors.Add(message);
        }

        internal static void RecordAudio(string clipName) => playedAudio.Add(clipName);

        /// <summary>Destroys everything and clears scenes, prefabs, registries, the PlayerPrefs cache, input and time.</summary>
        public static void Reset()
        {
            Engine.Reset();
            AsyncOperation.ForgetAll();
            SceneManagerState.Reset();
            prefabs.Clear();
            openedUrls.Clear();
            lock (errors) errors.Clear();
            playedAudio.Clear();
            Input.Reset();
            Debug.ResetLogger();
            PlayerPrefs.ResetCache();
            Resources.ClearCache();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
