// Stand-in for the Unity engine's script messaging: finds message methods by name (any visibility,
// inherited private ones included) and caches them per type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The engine messages a component type answers, looked up once per type.</summary>
    internal sealed class ScriptInfo
    {
        public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnEnable, OnDisable, OnDestroy;
        public MethodInfo OnLevelWasLoaded, OnApplicationPause, OnApplicationQuit;

        private static readonly Dictionary<Type, ScriptInfo> s_cache = new Dictionary<Type, ScriptInfo>();

        public static ScriptInfo Get(Type t)
        {
            ScriptInfo info;
            if (s_cache.TryGetValue(t, out info)) return info;
            info = new ScriptInfo
            {
                Awake = Messages.FindMethod(t, "Awake", false, 0),
                Start = Messages.FindMethod(t, "Start", false, 0),
                Update = Messages.FindMethod(t, "Update", false, 0),
                LateUpdate = Messages.FindMethod(t, "LateUpdate", false, 0),
                FixedUpdate = Messages.FindMethod(t, "FixedUpdate", false, 0),
                OnGUI = Messages.FindMethod(t, "OnGUI", false, 0),
                OnEnable = Messages.FindMethod(t, "OnEnable", false, 0),
                OnDisable = Messages.FindMethod(t, "OnDisable", false, 0),
                OnDestroy = Messages.FindMethod(t, "OnDestroy", false, 0),
                OnLevelWasLoaded = Messages.FindMethod(t, "OnLevelWasLoaded", true, 1),
                OnApplicationPause = Messages.FindMethod(t, "OnApplicationPause", true, 1),
                OnApplicationQuit = Messages.FindMethod(t, "OnApplicationQuit", false, 0),
            };
            s_cache[t] = info;
            return info;
        }
    }

    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Instance methods of that name taking 0 or 1 parameter, most derived first (the engine's own base classes left out).</summary>
        internal static MethodInfo[] Candidates(Type type, string name)
        {
            MethodInfo[] found;
            if (s_cache.TryGetValue((type, name), out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    // an override is represented by the most derived declaration only
                    if (m.IsVirtual && list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) continue;
                    list.Add(m);
                }
            }
            found = list.ToArray();
            s_cache[(type, name)] = found;
            return found;
        }

        /// <summary>The method to call for a message: with an argument, one taking one parameter is preferred.</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
        {
            return FindMethod(type, name, withArgument, -1);
        }

        internal static MethodInfo FindMethod(Type type, string name, bool withArgument, int exactParams)
        {
            MethodInfo[] all = Candidates(type, name);
            int want = withArgument ? 1 : 0;
            foreach (MethodInfo m in all)
            {
                if (m.GetParameters().Length == want) return m;
            }
            if (exactParams >= 0) return null;
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Calls the named method on every component of the object that has it; true when any had it.</summary>
        internal static bool SendToObject(GameObject go, string name, object value, bool hasValue)
        {
            bool received = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                MethodInfo[] all = Candidates(c.GetType(), name);
                if (all.Length == 0) continue;
                MethodInfo m = Choose(all, value, hasValue);
                received = true;
                object[] args = null;
                if (m.GetParameters().Length == 1)
                {
                    Type pt = m.GetParameters()[0].ParameterType;
                    object arg;
                    if (!TryConvert(value, pt, out arg))
                    {
                        Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": the parameter does not match.", c);
                        continue;
                    }
                    args = new object[] { arg };
                }
                World.Call(c, m, args);
            }
            return received;
        }

        private static MethodInfo Choose(MethodInfo[] all, object value, bool hasValue)
        {
            if (hasValue)
            {
                foreach (MethodInfo m in all)
                {
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value))) return m;
                }
            }
            foreach (MethodInfo m in all)
            {
                if (m.GetParameters().Length == 0) return m;
            }
            return all[0];
        }

        private static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (value == null)
            {
                result = type.IsValueType ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (type.IsInstanceOfType(value)) return true;
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type) && !type.IsEnum)
            {
                try
                {
                    result = Convert.ChangeType(value, type);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }
    }
}
