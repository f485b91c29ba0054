// Stand-in for Unity's engine: asset types (Sprite, Texture, Texture2D, AudioClip, TextAsset) as blank placeholders that hold names and data.
using System;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal Texture() { }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are dropped here; a Unity Texture2D keeps them as its width and height
        /// and allocates pixel data.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    /// <summary>A blank sprite: a quad of its texture's size at 100 pixels per unit.</summary>
    public sealed class Sprite : Object
    {
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit = 100f;

        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var s = new Sprite { m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit };
            if (texture != null) s.name = texture.name;
            return s;
        }

        /// <summary>A 100 x 100 blank sprite named after its asset.</summary>
        internal static Sprite Blank(string name)
        {
            var tex = new Texture2D(100, 100) { name = name };
            Sprite s = Create(tex, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        public Rect rect => m_Rect;
        public float pixelsPerUnit => m_PixelsPerUnit;

        public Bounds bounds
        {
            get
            {
                var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                var center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }

        /// <summary>Quad corners in units: bottom-left, top-left, top-right, bottom-right.</summary>
        public Vector2[] vertices
        {
            get
            {
                Bounds b = bounds;
                Vector3 min = b.min, max = b.max;
                return new[] { new Vector2(min.x, min.y), new Vector2(min.x, max.y), new Vector2(max.x, max.y), new Vector2(max.x, min.y) };
            }
        }

        public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 3, 0 };

        /// <summary>
        /// Always the full 0..1 square here, whatever the rect; Unity's uv cover the sprite's rect
        /// within its texture.
        /// </summary>
        public Vector2[] uv => new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
    }

    /// <summary>A silent clip; placeholders last one second.</summary>
    public sealed class AudioClip : Object
    {
        private float m_Length = 1f;

        private AudioClip() { }

        public float length => m_Length;

        /// <summary>
        /// Channels and stream are ignored here; Unity's clip keeps channels and frequency, and its
        /// length likewise comes from samples divided by frequency.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }

        internal static AudioClip Blank(string name) => new AudioClip { name = name, m_Length = 1f };
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes, string name)
        {
            m_Bytes = bytes ?? Array.Empty<byte>();
            this.name = name;
        }

        public byte[] bytes => (byte[])m_Bytes.Clone();

        /// <summary>The bytes as UTF-8 text (a byte-order mark is dropped).</summary>
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public override string ToString() => text;
    }
}
