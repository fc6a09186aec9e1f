// Stand-in for the Unity engine's object copying behind Object.Instantiate: copies a GameObject with its
// children and components, every field of each component, and points references into the original
// hierarchy at the matching objects of the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // TypeAttributes.Serializable: telling [Serializable] classes, as the engine's serializer does

namespace UnityEngine
{
    internal sealed class Cloner
    {
        private readonly Dictionary<Object, Object> m_map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<object, object> m_plain = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        private readonly List<KeyValuePair<Component, Component>> m_pairs = new List<KeyValuePair<Component, Component>>();

        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject;
            Component sourceComponent = original as Component;
            if (source == null && sourceComponent != null) source = sourceComponent.gameObject;
            if (source == null) return original.CloneAsset();

            Cloner cloner = new Cloner();
            GameObject copy = cloner.CopyHierarchy(source, null);
            copy.name = source.name + "(Clone)";
            Transform st = source.transform;
            copy.transform.SetLocal(null, placed ? position : st.position, placed ? rotation : st.rotation, st.localScale);
            foreach (KeyValuePair<Component, Component> pair in cloner.m_pairs)
            {
                if (!(pair.Key is Transform)) cloner.CopyFields(pair.Key, pair.Value);
            }
            if (copy.activeInHierarchy) World.ChangeActivation(copy, true);
            if (sourceComponent != null)
            {
                Object mapped;
                return cloner.m_map.TryGetValue(sourceComponent, out mapped) ? mapped : null;
            }
            return copy;
        }

        private GameObject CopyHierarchy(GameObject source, Transform parentCopy)
        {
            Transform st = source.transform;
            Transform tCopy = new Transform();
            GameObject copy = new GameObject(source.name, tCopy);
            copy.m_activeSelf = source.m_activeSelf;
            copy.layer = source.layer;
            tCopy.SetLocal(parentCopy, st.localPosition, st.localRotation, st.localScale);
            m_map[source] = copy;
            m_map[st] = tCopy;
            World.RegisterComponent(tCopy);
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component cc = CreateInstance(c.GetType());
                cc.gameObject = copy;
                copy.m_components.Add(cc);
                World.RegisterComponent(cc);
                m_map[c] = cc;
                m_pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in st.m_children)
            {
                if (!child.gameObject.m_destroyed) CopyHierarchy(child.gameObject, tCopy);
            }
            return copy;
        }

        private static Component CreateInstance(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
                c.ResetIdentity();
                return c;
            }
        }

        /// <summary>The fields a component copy takes: those of its own classes, down to (not including) Component.</summary>
        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (s_fields.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral) list.Add(f);
                }
            }
            fields = list.ToArray();
            s_fields[type] = fields;
            return fields;
        }

        private void CopyFields(object from, object to)
        {
            foreach (FieldInfo f in FieldsOf(from.GetType()))
            {
                f.SetValue(to, CloneValue(f.GetValue(from), f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)));
            }
        }

        /// <summary>
        /// A field's value for the copy: engine objects of the copied hierarchy are mapped into the copy, arrays,
        /// lists and dictionaries are new containers, and serializable classes held by serialized fields are copied.
        /// </summary>
        private object CloneValue(object value, bool serialized)
        {
            if (value == null) return null;
            if (value is Object uo)
            {
                Object mapped;
                return m_map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string || value is Delegate || value is Type) return value;
            object done;
            // A plain object that is reached twice gets one shared copy here, unlike Unity's
            // serializer, which stores serializable classes by value, so references that were
            // shared come out as separate copies.
            if (m_plain.TryGetValue(value, out done)) return done;

            if (value is Array array)
            {
                if (array.Rank != 1) return array.Clone();
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                m_plain[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), serialized), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                m_plain[value] = copy;
                foreach (object item in (IList)value) copy.Add(CloneValue(item, serialized));
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                m_plain[value] = copy;
                foreach (DictionaryEntry e in (IDictionary)value) copy[CloneValue(e.Key, false)] = CloneValue(e.Value, serialized);
                return copy;
            }
            if (serialized && (type.Attributes & TypeAttributes.Serializable) != 0 && type.IsClass && type.Assembly != typeof(object).Assembly)
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                m_plain[value] = copy;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(copy, CloneValue(f.GetValue(value), !f.IsDefined(typeof(NonSerializedAttribute), false)));
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
