// Stand-in for the Unity engine's GameObject.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            m_components.Add(transform);
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in m_components)
            {
                if (c is T t) return t;
            }
            return null;
        }
    }
}
