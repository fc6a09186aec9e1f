// Stand-in for the Unity engine's Physics, RaycastHit, Collision and ContactPoint.
namespace UnityEngine
{
    /// <summary>No physics world is kept: every query finds no hits. Layer collision settings are held.</summary>
    public sealed class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        private static readonly bool[,] g_ignoredLayers = new bool[32, 32];

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool SphereCast(Ray ray, float radius, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return false;
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            return new Collider[0];
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            g_ignoredLayers[layer1, layer2] = ignore;
            g_ignoredLayers[layer2, layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return g_ignoredLayers[layer1, layer2];
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.GetComponent<Rigidbody>() : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; private set; }
        public Vector3 normal { get; private set; }

        public ContactPoint(Vector3 point, Vector3 normal) : this()
        {
            this.point = point;
            this.normal = normal;
        }
    }

    /// <summary>What OnCollisionEnter/Stay receive. No physics runs here, so only a test or host delivers one.</summary>
    public class Collision
    {
        public Collider collider { get; private set; }
        public ContactPoint[] contacts { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.GetComponent<Rigidbody>() : null; } }

        public Collision(Collider collider, ContactPoint[] contacts, Vector3 relativeVelocity)
        {
            this.collider = collider;
            this.contacts = contacts;
            this.relativeVelocity = relativeVelocity;
        }
    }
}
