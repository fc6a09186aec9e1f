// Stand-in for the Unity engine's coroutine types (Coroutine, YieldInstruction, WaitForSeconds,
// AsyncOperation) and the scheduler that resumes coroutines each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>What a coroutine may yield and wait on until it is done (AsyncOperation, WWW).</summary>
    internal interface IYieldWait
    {
        bool isDone { get; }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    /// <summary>
    /// Offers only isDone in this stub; Unity's AsyncOperation also reports progress.
    /// </summary>
    public class AsyncOperation : YieldInstruction, IYieldWait
    {
        private readonly int m_doneFrame = int.MaxValue;
        private bool m_done;

        /// <summary>An operation that is done when MarkDone is called.</summary>
        internal AsyncOperation() { }

        /// <summary>An operation that is done once the given number of frames has started after this one.</summary>
        internal AsyncOperation(int frames) { m_doneFrame = Time.frameCount + frames; }

        internal void MarkDone() { m_done = true; }

        public bool isDone { get { return m_done || Time.frameCount >= m_doneFrame; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_name;
        internal bool m_done;
        internal int m_resumeFrame;
        internal double m_resumeTime = -1;
        internal Coroutine m_waitFor;
        internal IYieldWait m_waitOn;
        internal List<Coroutine> m_waiters;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        private static List<Coroutine> s_running = new List<Coroutine>();

        internal static void Clear() { s_running = new List<Coroutine>(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner ? owner.name : "null") + "' is inactive!", owner);
                return null;
            }
            Coroutine c = new Coroutine { m_owner = owner, m_routine = routine, m_name = name };
            s_running.Add(c);
            Resume(c);
            return c;
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        private static void Resume(Coroutine c)
        {
            while (!c.m_done)
            {
                bool moved;
                try
                {
                    moved = c.m_routine.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.ReportException(e, c.m_owner);
                    moved = false;
                }
                if (c.m_done) return;   // stopped from inside
                if (!moved)
                {
                    Finish(c);
                    return;
                }
                object y = c.m_routine.Current;
                c.m_resumeTime = -1;
                c.m_waitOn = null;
                c.m_resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w)
                {
                    c.m_resumeTime = Time.s_time + w.m_seconds;
                }
                else if (y is IYieldWait wait)
                {
                    c.m_waitOn = wait;
                }
                else if (y is Coroutine || y is IEnumerator)
                {
                    Coroutine child = y as Coroutine;
                    if (child == null)
                    {
                        child = Start(c.m_owner, (IEnumerator)y, null);
                        if (child == null) continue;
                    }
                    if (child.m_done) continue;
                    c.m_waitFor = child;
                    if (child.m_waiters == null) child.m_waiters = new List<Coroutine>();
                    child.m_waiters.Add(c);
                }
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.m_done = true;
            if (c.m_waiters == null) return;
            foreach (Coroutine w in c.m_waiters)
            {
                if (w.m_done || w.m_waitFor != c) continue;
                w.m_waitFor = null;
                if (w.m_owner && w.m_owner.gameObject.activeInHierarchy) Resume(w);
                else w.m_done = true;
            }
        }

        /// <summary>The coroutine phase of a frame: resumes every coroutine whose wait is over.</summary>
        internal static void Tick()
        {
            Coroutine[] snapshot = s_running.ToArray();
            foreach (Coroutine c in snapshot)
            {
                if (c.m_done || c.m_waitFor != null) continue;
                if (!c.m_owner || !c.m_owner.gameObject.activeInHierarchy)
                {
                    c.m_done = true;
                    continue;
                }
                bool due;
                if (c.m_waitOn != null) due = c.m_waitOn.isDone;
                else if (c.m_resumeTime >= 0) due = Time.s_time + 1e-6 >= c.m_resumeTime;
                else due = Time.frameCount >= c.m_resumeFrame;
                if (due) Resume(c);
            }
            s_running.RemoveAll(c => c.m_done);
        }

        internal static void Stop(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in s_running)
            {
                if (c.m_owner == (object)owner && (name == null || c.m_name == name)) c.m_done = true;
            }
        }
    }

    /// <summary>Pending MonoBehaviour.Invoke / InvokeRepeating calls.</summary>
    internal static class Invokes
    {
        private class Entry
        {
            public MonoBehaviour owner;
            public string name;
            public double due;
            public float rate;
            public bool done;
        }

        private static List<Entry> s_entries = new List<Entry>();

        internal static void Clear() { s_entries = new List<Entry>(); }

        internal static void Add(MonoBehaviour owner, string name, float time, float rate)
        {
            s_entries.Add(new Entry { owner = owner, name = name, due = Time.s_time + time, rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (Entry e in s_entries)
            {
                if (e.owner == (object)owner && (name == null || e.name == name)) e.done = true;
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (Entry e in s_entries)
            {
                if (!e.done && e.owner == (object)owner && (name == null || e.name == name)) return true;
            }
            return false;
        }

        internal static void Tick()
        {
            Entry[] snapshot = s_entries.ToArray();
            foreach (Entry e in snapshot)
            {
                if (e.done) continue;
                if (!e.owner)
                {
                    e.done = true;
                    continue;
                }
                if (Time.s_time + 1e-6 < e.due) continue;
                if (e.rate > 0f) e.due += e.rate;
                else if (e.rate == 0f) e.due = Time.s_time;
                else e.done = true;
                System.Reflection.MethodInfo m = Messages.FindMethod(e.owner.GetType(), e.name, false);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.", e.owner);
                    e.done = true;
                    continue;
                }
                World.Call(e.owner, m);
            }
            s_entries.RemoveAll(e => e.done);
        }
    }
}
