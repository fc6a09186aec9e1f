// Stand-in for the Unity engine's object world: every live object and component, their activation
// (Awake / OnEnable / OnDisable), the per-frame message phases and the end-of-frame destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        private static List<GameObject> s_objects = new List<GameObject>();
        private static List<Component> s_components = new List<Component>();
        private static List<Component> s_startQueue = new List<Component>();
        private static List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
        private static bool s_objectsDirty, s_componentsDirty;

        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static void Unregister(GameObject go) { s_objectsDirty = true; }

        internal static void RegisterComponent(Component c)
        {
            s_components.Add(c);
        }

        internal static void UnregisterComponent(Component c) { s_componentsDirty = true; }

        private static List<GameObject> Objects()
        {
            if (s_objectsDirty)
            {
                s_objects.RemoveAll(o => o.m_destroyed);
                s_objectsDirty = false;
            }
            return s_objects;
        }

        private static Component[] Components()
        {
            if (s_componentsDirty)
            {
                s_components.RemoveAll(c => c.m_destroyed);
                s_componentsDirty = false;
            }
            return s_components.ToArray();
        }

        /// <summary>Objects (GameObjects or components) of the type on active objects, for FindObject(s)OfType.</summary>
        internal static IEnumerable<Object> EnumerateActive(Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                foreach (GameObject go in Objects().ToArray())
                {
                    if (!go.m_destroyed && go.activeInHierarchy) yield return go;
                }
            }
            foreach (Component c in Components())
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) yield return c;
            }
        }

        // ---- calls ----

        internal static object Call(Object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Engine.ReportException(e, target);
                return null;
            }
        }

        // ---- activation ----

        /// <summary>The component's object is (now) active: Awake once, then OnEnable if it is enabled.</summary>
        internal static void Activate(Component c)
        {
            if (c.m_destroyed) return;
            if (!c.m_awake)
            {
                c.m_awake = true;
                Call(c, c.m_info.Awake);
                if (c.m_destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (c.IsEnabledFlag && !c.m_enabledState)
            {
                c.m_enabledState = true;
                if (!c.m_started) s_startQueue.Add(c);
                Call(c, c.m_info.OnEnable);
            }
        }

        internal static void Deactivate(Component c)
        {
            if (!c.m_enabledState) return;
            c.m_enabledState = false;
            Call(c, c.m_info.OnDisable);
        }

        /// <summary>
        /// The object's activeInHierarchy changed: the object and its children that follow it switch. The
        /// children are taken before any Awake runs, so one that an Awake moves elsewhere still switches
        /// there (when it ends up in the new state); one moved in was switched by its move.
        /// </summary>
        internal static void ChangeActivation(GameObject go, bool nowActive)
        {
            List<GameObject> all = new List<GameObject>();
            go.CollectSubtree(all);
            foreach (GameObject o in all)
            {
                if (!o.m_destroyed && o.activeInHierarchy == nowActive) ChangeActivationSingle(o, nowActive);
            }
        }

        internal static void ChangeActivationSingle(GameObject go, bool nowActive)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (go.activeInHierarchy != nowActive) return;
                if (nowActive)
                {
                    Activate(c);
                }
                else
                {
                    Deactivate(c);
                    StopRoutines(c);
                }
            }
        }

        internal static void StopRoutines(Component c)
        {
            if (c is MonoBehaviour mb) Coroutines.Stop(mb, null);
        }

        // ---- frame phases ----

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 32 && s_startQueue.Count > 0; pass++)
            {
                List<Component> batch = s_startQueue;
                s_startQueue = new List<Component>();
                bool any = false;
                foreach (Component c in batch)
                {
                    if (c.m_destroyed || c.m_started) continue;
                    if (!c.m_enabledState)
                    {
                        s_startQueue.Add(c);
                        continue;
                    }
                    c.m_started = true;
                    any = true;
                    MethodInfo start = c.m_info.Start;
                    if (start == null) continue;
                    object result = Call(c, start);
                    if (result is IEnumerator routine && c is MonoBehaviour mb && !mb.m_destroyed)
                    {
                        try
                        {
                            Coroutines.Start(mb, routine, null);
                        }
                        catch (Exception e)
                        {
                            Engine.ReportException(e, mb);
                        }
                    }
                }
                if (!any) break;
            }
        }

        internal static void RunUpdate() { RunPhase(0); }
        internal static void RunLateUpdate() { RunPhase(1); }
        internal static void RunFixedUpdate() { RunPhase(2); }

        /// <summary>One GUI pass: OnGUI to every enabled behaviour, answering the buttons pressed and text typed since the last pass.</summary>
        internal static void RunOnGUI()
        {
            GUIInput.BeginPass();
            RunPhase(3);
            GUIInput.EndPass();
        }

        private static void RunPhase(int phase)
        {
            foreach (Component c in Components())
            {
                ScriptInfo info = c.m_info;
                MethodInfo m = phase == 0 ? info.Update : phase == 1 ? info.LateUpdate : phase == 2 ? info.FixedUpdate : info.OnGUI;
                if (m == null || !c.m_started || !c.m_enabledState || c.m_destroyed) continue;
                Call(c, m);
            }
        }

        /// <summary>Sends a message to every enabled component of every active object (OnLevelWasLoaded, OnApplicationQuit...).</summary>
        internal static void SendToAll(Func<ScriptInfo, MethodInfo> pick, object[] args)
        {
            foreach (Component c in Components())
            {
                MethodInfo m = pick(c.m_info);
                if (m == null || c.m_destroyed || !c.m_awake || !c.gameObject.activeInHierarchy) continue;
                Call(c, m, args);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay <= 0f)
            {
                if (obj.m_destroyQueued) return;
                obj.m_destroyQueued = true;
            }
            s_destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_time + Math.Max(0f, delay)));
        }

        internal static void DestroyNow(Object obj)
        {
            obj.DestroyInternal();
        }

        /// <summary>End of frame: destroys what Destroy asked for (delayed ones once their time has come).</summary>
        internal static void ProcessDestroys()
        {
            if (s_destroys.Count == 0) return;
            List<KeyValuePair<Object, double>> due = new List<KeyValuePair<Object, double>>();
            List<KeyValuePair<Object, double>> later = new List<KeyValuePair<Object, double>>();
            foreach (KeyValuePair<Object, double> d in s_destroys)
            {
                if (d.Value <= Time.s_time + 1e-6) due.Add(d);
                else later.Add(d);
            }
            s_destroys = later;
            foreach (KeyValuePair<Object, double> d in due)
            {
                if (!d.Key.m_destroyed) d.Key.DestroyInternal();
            }
        }

        /// <summary>Destroys every root object (but the kept ones when keepDontDestroy) and its children.</summary>
        internal static void DestroyAll(bool keepDontDestroy)
        {
            foreach (GameObject go in Objects().ToArray())
            {
                if (go.m_destroyed || go.transform.m_parent != null) continue;
                if (keepDontDestroy && go.m_dontDestroyOnLoad) continue;
                go.DestroyInternal();
            }
        }

        internal static void Clear()
        {
            DestroyAll(false);
            s_objects = new List<GameObject>();
            s_components = new List<Component>();
            s_startQueue = new List<Component>();
            s_destroys = new List<KeyValuePair<Object, double>>();
            s_objectsDirty = s_componentsDirty = false;
        }
    }
}
