// Stand-in for Unity's engine: Camera, Screen (720 x 1280), QualitySettings, layers and 2D physics point queries (Physics2D, colliders).
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public int cullingMask { get; set; } = -1;

        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllGameObjectsSnapshot())
                {
                    if (!go.m_Live || go.tag != "MainCamera") continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        /// <summary>Screen pixels map one to one onto world units: x and y are kept, z comes from the argument.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Screen
    {
        public static int width => 720;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    /// <summary>Layer names: a fixed table (Unity's built-in layers plus the game's "Window").</summary>
    public struct LayerMask
    {
        private static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Window",
        };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        /// <summary>Whether the world point lies in the collider (placed at its object's world position).</summary>
        internal virtual bool Contains(Vector2 point) => false;

        /// <summary>Product of the local scales up the hierarchy.</summary>
        internal Vector2 LossyScale2D()
        {
            float sx = 1f, sy = 1f;
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                sx *= t.m_LocalScale.x;
                sy *= t.m_LocalScale.y;
            }
            return new Vector2(Math.Abs(sx), Math.Abs(sy));
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool Contains(Vector2 point)
        {
            Vector2 scale = LossyScale2D();
            Vector2 center = transform.position;
            float hw = size.x * scale.x / 2f, hh = size.y * scale.y / 2f;
            return point.x >= center.x - hw && point.x <= center.x + hw && point.y >= center.y - hh && point.y <= center.y + hh;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool Contains(Vector2 point)
        {
            Vector2 scale = LossyScale2D();
            Vector2 d = point - (Vector2)transform.position;
            float r = radius * Math.Max(scale.x, scale.y);
            return d.sqrMagnitude <= r * r;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>
        /// A point query at origin (the game casts with a zero direction; the direction is not used): the enabled
        /// collider (triggers included) of an active object whose area holds the point. Of several, the one whose
        /// object has the lowest world z (nearest a camera looking along +z); on a tie the one made last.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D best = null;
            float bestZ = float.MaxValue;
            foreach (GameObject go in Engine.AllGameObjectsSnapshot())
            {
                if (!go.m_Live) continue;
                foreach (Component c in go.m_Components)
                {
                    if (!(c is Collider2D col) || !col.enabled || !col.Contains(origin)) continue;
                    float z = go.transform.position.z;
                    if (best == null || z <= bestZ)
                    {
                        best = col;
                        bestZ = z;
                    }
                }
            }
            return new RaycastHit2D { collider = best };
        }
    }
}
