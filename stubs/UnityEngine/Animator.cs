// Stand-in for Unity's engine: Animator (fixed-length clips whose end sends the clip's animation-event messages) and RuntimeAnimatorController.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An animator controller asset; the stand-in plays the same fixed clips with or without one.</summary>
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>
    /// Plays a state as a clip of <see cref="ClipLength"/> seconds of game time (advanced each frame while the
    /// animator is enabled and its object active, or by <see cref="Update"/>). The clip's animation events are
    /// sent as messages to the components of the animator's GameObject:
    /// by convention the state "XAnimation" ends with "OnEndXAnimation"; the clips whose events have other
    /// names are listed in <see cref="ClipEvents"/>. A state with no receiver for its messages sends nothing.
    /// When the object becomes active the controller's default state restarts; its events come only from the table.
    /// </summary>
    public class Animator : Behaviour
    {
        internal const float ClipLength = 0.25f;

        /// <summary>Name used in <see cref="ClipEvents"/> for the controller's default state.</summary>
        private const string DefaultState = "";

        private struct ClipEvent
        {
            public float time;      // fraction of the clip, 0..1
            public string message;

            public ClipEvent(float time, string message) { this.time = time; this.message = message; }
        }

        /// <summary>
        /// Clips whose events are not the convention's, by a component class on the animator's GameObject
        /// (or a base class of one) and the state name. These replace the convention for that clip.
        /// </summary>
        private static readonly Dictionary<(string component, string state), ClipEvent[]> ClipEvents = new Dictionary<(string, string), ClipEvent[]>
        {
            // The show clip of the talking windows starts the voice half-way, then ends as usual.
            { ("ManWindow", "ShowAnimation"), new[] { new ClipEvent(0.5f, "PlayVoice"), new ClipEvent(1f, "OnEndShowAnimation") } },
            { ("GuardWindow", "ShowAnimation"), new[] { new ClipEvent(0.5f, "PlayVoice"), new ClipEvent(1f, "OnEndShowAnimation") } },
            // The prize window's show clip plays the reward sound half-way.
            { ("PrizeWindow", "ShowAnimation"), new[] { new ClipEvent(0.5f, "OnPlaySound"), new ClipEvent(1f, "OnEndShowAnimation") } },
            { ("UiLevelFrendBar", "ShowAnimation"), new[] { new ClipEvent(1f, "OnShowEndAnimation") } },
            { ("UiStar", "ShowAnimation"), new[] { new ClipEvent(1f, "OnEndAnimation") } },
            // Effects with an AnimationHelper play their default clip when spawned and recycle themselves at its end.
            { ("AnimationHelper", DefaultState), new[] { new ClipEvent(1f, "DestroyObject") } },
        };

        private static readonly Dictionary<int, string> stateNames = new Dictionary<int, string>();

        private string m_State;
        private float m_Elapsed;
        private bool m_Playing;
        private int m_NextEvent;
        private ClipEvent[] m_Events;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed { get; set; } = 1f;

        /// <summary>Unity's hash of a state name (CRC-32); the stand-in remembers the name for each hash.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int hash = (int)~crc;
            lock (stateNames) stateNames[hash] = name;
            return hash;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string name;
            lock (stateNames)
            {
                if (!stateNames.TryGetValue(stateNameHash, out name))
                {
                    Debug.LogWarning("Animator.GotoState: State could not be found");
                    return;
                }
            }
            Start(name, normalizedTime);
        }

        /// <summary>Advances the current clip by deltaTime seconds (0 only applies the current frame).</summary>
        public void Update(float deltaTime)
        {
            if (m_GameObject == null || !m_GameObject.m_Live) return;
            Advance(deltaTime);
        }

        private void Start(string state, float normalizedTime)
        {
            if (m_GameObject == null || !m_GameObject.m_Live)
            {
                Debug.LogWarning("Animator is not playing an AnimatorController");
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime) && m_Playing && m_State == state) return;
            m_State = state;
            m_Playing = true;
            m_Elapsed = float.IsNegativeInfinity(normalizedTime) ? 0f : Math.Max(0f, normalizedTime) * ClipLength;
            m_Events = EventsFor(state);
            m_NextEvent = 0;
            while (m_NextEvent < m_Events.Length && m_Events[m_NextEvent].time * ClipLength < m_Elapsed) m_NextEvent++;
        }

        private ClipEvent[] EventsFor(string state)
        {
            foreach (Component c in m_GameObject.m_Components)
            {
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    if (ClipEvents.TryGetValue((t.Name, state), out ClipEvent[] events)) return events;
            }
            if (state.Length > 0 && state.EndsWith("Animation", StringComparison.Ordinal))
                return new[] { new ClipEvent(1f, "OnEnd" + state) };
            return Array.Empty<ClipEvent>();
        }

        /// <summary>The frame loop's step (and Update's): moves the clip on and sends the events it passes.</summary>
        internal void Advance(float deltaTime)
        {
            if (!m_Playing) return;
            m_Elapsed += deltaTime;
            while (m_Playing && m_NextEvent < m_Events.Length && m_Events[m_NextEvent].time * ClipLength <= m_Elapsed + 1e-5f)
            {
                string message = m_Events[m_NextEvent++].message;
                if (m_NextEvent >= m_Events.Length) m_Playing = false;
                if (m_GameObject.m_Live) Engine.SendMessage(m_GameObject, message, null, false);
            }
            if (m_Elapsed >= ClipLength - 1e-5f && m_NextEvent >= m_Events.Length) m_Playing = false;
        }

        /// <summary>When the object becomes active the controller starts again from its default state; inactive, it stops.</summary>
        internal override void OnLiveChanged(bool live)
        {
            m_Playing = false;
            if (!live) return;
            m_State = DefaultState;
            m_Elapsed = 0f;
            m_Events = EventsFor(DefaultState);
            m_NextEvent = 0;
            m_Playing = m_Events.Length > 0;
        }
    }
}
