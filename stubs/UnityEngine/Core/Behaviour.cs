// Stand-in for the Unity engine's Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool m_enabled = true;

        internal override bool IsEnabledFlag { get { return m_enabled; } }

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_destroyed || gameObject == null || !m_awake || !gameObject.activeInHierarchy) return;
                if (value) World.Activate(this);
                else World.Deactivate(this);
            }
        }
    }
}
