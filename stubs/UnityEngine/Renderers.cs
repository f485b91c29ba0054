// Stand-in for Unity's engine: renderers and effects that only hold state (SpriteRenderer, TextMesh, TrailRenderer, ParticleSystem, Gradient, AnimationCurve).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public sealed class TrailRenderer : Renderer
    {
        public Gradient colorGradient { get; set; } = new Gradient();

        /// <summary>Removes the trail's points; nothing is drawn, so there is nothing to remove.</summary>
        public void Clear() { }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";

        public Color color { get; set; } = Color.white;
    }

    /// <summary>Plays on becoming active and stays alive for <see cref="Lifetime"/> seconds of game time.</summary>
    public sealed class ParticleSystem : Component
    {
        internal const float Lifetime = 1f;

        private double m_AliveUntil = double.NegativeInfinity;

        public bool IsAlive() => Time.timeAsDouble < m_AliveUntil;

        internal override void OnLiveChanged(bool live)
        {
            m_AliveUntil = live ? Time.timeAsDouble + Lifetime : double.NegativeInfinity;
        }
    }

    [Serializable]
    public class Gradient
    {
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through its keys, evaluated by linear interpolation (held flat before the first and after the last key).</summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = keys ?? new Keyframe[0];
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time <= b.time)
                    return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }
}
