// Stand-in for the Unity engine's GameObject: components, activation, component lookups and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;
        internal bool m_destroying;
        public Transform transform { get; private set; }
        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity logs an error for a layer
        /// outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, (Type[])null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            m_components.Add(transform);
            World.Register(this);
            World.RegisterComponent(transform);
            if (components != null)
            {
                foreach (Type t in components) AddComponent(t);
            }
        }

        /// <summary>A bare object for Instantiate, which fills the components itself.</summary>
        internal GameObject(string name, Transform copiedTransform)
        {
            this.name = name;
            transform = copiedTransform;
            transform.gameObject = this;
            m_components.Add(transform);
            World.Register(this);
        }

        public GameObject gameObject { get { return this; } }

        // ---- activation ----

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_parent)
                {
                    if (!t.gameObject.m_activeSelf || t.gameObject.m_destroying) return false;
                }
                return !m_destroyed;
            }
        }

        /// <summary>The old (Unity 3) flag: reads whether the object is active in the scene, sets it like SetActive.</summary>
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy) World.ChangeActivation(this, !was);
        }

        public void SetActiveRecursively(bool state)
        {
            // Every flag is set first, then each object whose activeInHierarchy changed switches, parents first.
            List<GameObject> all = new List<GameObject>();
            CollectSubtree(all);
            bool[] before = new bool[all.Count];
            for (int i = 0; i < all.Count; i++) before[i] = all[i].activeInHierarchy;
            foreach (GameObject go in all) go.m_activeSelf = state;
            for (int i = 0; i < all.Count; i++)
            {
                if (!all[i].m_destroyed && before[i] != all[i].activeInHierarchy) World.ChangeActivationSingle(all[i], state);
            }
        }

        internal void CollectSubtree(List<GameObject> into)
        {
            into.Add(this);
            foreach (Transform child in transform.m_children.ToArray()) child.gameObject.CollectSubtree(into);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (componentType == typeof(Transform)) return transform;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            FillSerialized(c, 0);
            m_components.Add(c);
            World.RegisterComponent(c);
            if (activeInHierarchy) World.Activate(c);
            return c;
        }

        /// <summary>
        /// As the engine's serializer leaves a new component (or a [Serializable] object in it, a few levels
        /// down): no public field of an array, a List or a [Serializable] class type is null.
        /// </summary>
        private static void FillSerialized(object target, int depth)
        {
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type t = f.FieldType;
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(target) != null) continue;
                if (t.IsArray && t.GetArrayRank() == 1)
                {
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(target, Activator.CreateInstance(t));
                }
                else if (depth < 7 && t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
                    && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    object value = Activator.CreateInstance(t, true);
                    FillSerialized(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed) found.Add(t);
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            Component c = FindInChildren(this, typeof(T), false);
            return c == null ? default(T) : (T)(object)c;
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = FindInChildren(this, typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type)
        {
            return FindInChildren(this, type, false);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        private static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return null;
            Component c = go.GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in go.transform.m_children)
            {
                c = FindInChildren(child.gameObject, type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_components)
            {
                if (c is T t && !c.m_destroyed) found.Add(t);
            }
            foreach (Transform child in go.transform.m_children) CollectInChildren(child.gameObject, includeInactive, found);
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        // ---- messages ----

        public void SendMessage(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { Send(methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true, options); }

        private void Send(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = activeInHierarchy && Messages.SendToObject(this, methodName, value, hasValue);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
            }
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            bool received = false;
            // The climb stops at the first object that has a receiver, unlike Unity, which calls
            // the method on this object and on every ancestor.
            for (Transform t = transform; t != null && !received; t = t.parent)
            {
                received = t.gameObject.activeInHierarchy && Messages.SendToObject(t.gameObject, methodName, null, false);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!", this);
            }
        }

        public void BroadcastMessage(string methodName) { Broadcast(methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { Broadcast(methodName, parameter, true, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { Broadcast(methodName, null, false, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Broadcast(methodName, parameter, true, options); }

        private void Broadcast(string methodName, object parameter, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                List<GameObject> all = new List<GameObject>();
                CollectSubtree(all);
                foreach (GameObject go in all)
                {
                    if (go.activeInHierarchy && Messages.SendToObject(go, methodName, parameter, hasValue)) received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!", this);
            }
        }

        // ---- destruction ----

        internal override void DestroyInternal()
        {
            if (m_destroyed || m_destroying) return;
            bool wasActive = activeInHierarchy;
            m_destroying = true;
            if (wasActive) World.ChangeActivation(this, false);
            foreach (Transform child in transform.m_children.ToArray()) child.gameObject.DestroyInternal();
            for (int i = m_components.Count - 1; i >= 0; i--) m_components[i].DestroyInternal();
            if (transform.m_parent != null) transform.m_parent.m_children.Remove(transform);
            transform.m_parent = null;
            m_destroyed = true;
            World.Unregister(this);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
