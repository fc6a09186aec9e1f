// Stand-in for the Unity engine's Component: what every component has (its object, lookups, messages).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        // Engine-side state of the component's life.
        internal bool m_awake;          // Awake called
        internal bool m_enabledState;   // OnEnable delivered and OnDisable not yet
        internal bool m_started;        // Start called
        private ScriptInfo m_infoCache;
        internal ScriptInfo m_info { get { return m_infoCache ?? (m_infoCache = ScriptInfo.Get(GetType())); } }

        internal virtual bool IsEnabledFlag { get { return true; } }

        internal override string ObjectNameGet() { return !ReferenceEquals(gameObject, null) ? gameObject.name : base.ObjectNameGet(); }
        internal override void ObjectNameSet(string value) { if (!ReferenceEquals(gameObject, null)) gameObject.name = value; else base.ObjectNameSet(value); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObject.SendMessageUpwards(methodName, options); }
        public void BroadcastMessage(string methodName) { gameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { gameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, parameter, options); }

        internal override void DestroyInternal()
        {
            if (m_destroyed) return;
            if (this is Transform && gameObject != null && !gameObject.m_destroying)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.", this);
                return;
            }
            World.Deactivate(this);
            if (m_awake) World.Call(this, m_info.OnDestroy);
            World.StopRoutines(this);
            m_destroyed = true;
            if (gameObject != null && !gameObject.m_destroying) gameObject.m_components.Remove(this);
            World.UnregisterComponent(this);
        }
    }
}
