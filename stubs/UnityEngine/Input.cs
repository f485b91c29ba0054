// Stand-in for Unity's engine: Input (one pointer, seen both as the mouse and as a single touch) set by EngineHost.SetPointer.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Mouse0 = 323,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// The pointer the host sets: each SetPointer call is taken by one frame in order (a press and a release
    /// given between two frames are seen in two frames). While down: Mouse0 held, one touch (Began on the
    /// first frame, then Moved or Stationary); the frame it goes up: a touch with phase Ended.
    /// </summary>
    public static class Input
    {
        private static readonly Queue<KeyValuePair<bool, Vector2>> pending = new Queue<KeyValuePair<bool, Vector2>>();
        private static bool down, wasDown;
        private static Vector2 pointer, lastPointer;

        internal static void SetPointer(bool isDown, Vector2 screenPosition) =>
            pending.Enqueue(new KeyValuePair<bool, Vector2>(isDown, screenPosition));

        internal static void BeginFrame()
        {
            wasDown = down;
            lastPointer = pointer;
            if (pending.Count > 0)
            {
                KeyValuePair<bool, Vector2> next = pending.Dequeue();
                down = next.Key;
                pointer = next.Value;
            }
        }

        internal static bool HasPending => pending.Count > 0;

        internal static void Reset()
        {
            pending.Clear();
            down = wasDown = false;
            pointer = lastPointer = Vector2.zero;
        }

        private static bool IsMouse(KeyCode key) => key == KeyCode.Mouse0;

        public static bool GetKey(KeyCode key) => IsMouse(key) && down;

        public static bool GetKeyDown(KeyCode key) => IsMouse(key) && down && !wasDown;

        public static bool anyKeyDown => down && !wasDown;

        public static Vector3 mousePosition => new Vector3(pointer.x, pointer.y, 0f);

        public static int touchCount => down || wasDown ? 1 : 0;

        public static Touch[] touches
        {
            get
            {
                if (touchCount == 0) return new Touch[0];
                TouchPhase phase = !down ? TouchPhase.Ended
                    : !wasDown ? TouchPhase.Began
                    : pointer != lastPointer ? TouchPhase.Moved : TouchPhase.Stationary;
                return new[] { new Touch { position = pointer, phase = phase } };
            }
        }
    }
}
