// Stand-in for the Unity engine's Rigidbody.
namespace UnityEngine
{
    /// <summary>Holds its motion values; no physics step moves it. position and rotation are those of its transform.</summary>
    public class Rigidbody : Component
    {
        private Vector3 m_velocity;
        private Vector3 m_angularVelocity;
        private bool m_sleeping;

        public bool isKinematic { get; set; }

        public Vector3 velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; m_sleeping = false; }
        }

        public Vector3 angularVelocity
        {
            get { return m_angularVelocity; }
            set { m_angularVelocity = value; m_sleeping = false; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>A sleeping body is at rest until a velocity is set on it.</summary>
        public void Sleep()
        {
            m_velocity = Vector3.zero;
            m_angularVelocity = Vector3.zero;
            m_sleeping = true;
        }

        public bool IsSleeping()
        {
            return m_sleeping;
        }
    }
}
