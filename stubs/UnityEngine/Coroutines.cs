// Stand-in for Unity's engine: coroutines and the yield instructions they wait on (WaitForSeconds, AsyncOperation, CustomYieldInstruction).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Waits while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    /// <summary>
    /// An operation that finishes later. Subclasses finish it with <see cref="SetDone"/>; it may be
    /// finished from any thread. Unfinished operations keep EngineHost.IsBusy true.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private static readonly HashSet<AsyncOperation> unfinished = new HashSet<AsyncOperation>();

        private volatile bool m_IsDone;

        public AsyncOperation()
        {
            lock (unfinished) unfinished.Add(this);
        }

        public bool isDone => m_IsDone;

        protected internal void SetDone()
        {
            m_IsDone = true;
            lock (unfinished) unfinished.Remove(this);
        }

        internal static bool AnyUnfinished
        {
            get { lock (unfinished) return unfinished.Count > 0; }
        }

        internal static void ForgetAll()
        {
            lock (unfinished) unfinished.Clear();
        }
    }

    /// <summary>A running coroutine, as StartCoroutine returns it.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        /// <summary>What it waits on: null, WaitForSeconds, Coroutine, AsyncOperation, CustomYieldInstruction.</summary>
        internal object m_Wait;
        internal int m_MinFrame;
        internal double m_ResumeTime;

        internal Coroutine() { }
    }

    /// <summary>Runs the coroutines of all behaviours, once a frame after Update.</summary>
    internal static class Scheduler
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co.m_Done) return;
            Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.ToArray())
                if (ReferenceEquals(co.m_Owner, owner)) Finish(co);
        }

        internal static void Clear() => running.Clear();

        /// <summary>True while some coroutine waits on an unfinished AsyncOperation or CustomYieldInstruction.</summary>
        internal static bool IsBusy
        {
            get
            {
                foreach (Coroutine co in running.ToArray())
                {
                    if (co.m_Done) continue;
                    if (co.m_Wait is AsyncOperation op && !op.isDone) return true;
                    if (co.m_Wait is CustomYieldInstruction cy && cy.keepWaiting) return true;
                }
                return false;
            }
        }

        /// <summary>The coroutine phase of a frame: resumes every coroutine whose wait is over.</summary>
        internal static void RunFrame()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.m_Done || Engine.Frame < co.m_MinFrame) continue;
                if (!Ready(co)) continue;
                Advance(co);
            }
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.timeAsDouble + 1e-6 >= co.m_ResumeTime;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        /// <summary>Runs the coroutine until its next yield (nested enumerators run inline).</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.ReportCaught(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return; // stopped from inside its own step
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }

                object current = top.Current;
                co.m_Wait = null;
                co.m_MinFrame = Engine.NextFrame;
                switch (current)
                {
                    case WaitForSeconds w:
                        co.m_Wait = w;
                        co.m_ResumeTime = Time.timeAsDouble + w.m_Seconds;
                        return;
                    case Coroutine other:
                        co.m_Wait = other;
                        return;
                    case AsyncOperation op:
                        co.m_Wait = op;
                        return;
                    case CustomYieldInstruction cy:
                        if (!cy.keepWaiting) continue;
                        co.m_Wait = cy;
                        return;
                    case IEnumerator nested:
                        co.m_Stack.Push(nested);
                        continue;
                    default:
                        return; // null or any other value: the next frame
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Wait = null;
            co.m_Stack.Clear();
            running.Remove(co);
            // A coroutine that waits on this one goes on at once, as in Unity.
            foreach (Coroutine waiter in running.ToArray())
                if (!waiter.m_Done && ReferenceEquals(waiter.m_Wait, co)) Advance(waiter);
        }
    }
}
