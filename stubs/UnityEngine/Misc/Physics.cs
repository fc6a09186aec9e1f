// Stand-in for the Unity engine's Physics, RaycastHit, Collision and ContactPoint.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Geometric queries against the enabled colliders of active objects on the layers of the mask, triggers
    /// included; no bodies are simulated. Casts report the nearest hit. A sphere cast is a ray against each shape
    /// grown by the radius, so past a box's edges and corners it reaches further than a true sphere would (by
    /// up to 0.41 of the radius beside an edge, 0.73 beside a corner). Layer collision settings are held; queries
    /// do not read them, as in the engine.
    /// </summary>
    public sealed class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        private static readonly bool[,] g_ignoredLayers = new bool[32, 32];

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hitInfo;
            return Cast(new Ray(origin, direction), 0f, out hitInfo, distance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(new Ray(origin, direction), 0f, out hitInfo, distance, layerMask);
        }

        public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hitInfo;
            return Cast(ray, 0f, out hitInfo, distance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, 0f, out hitInfo, distance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hitInfo;
            return Cast(ray, radius, out hitInfo, distance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, radius, out hitInfo, distance, layerMask);
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return OverlapSphere(position, radius, layerMask).Length > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            return Colliders(layerMask).FindAll(c => c.Overlaps(position, radius)).ToArray();
        }

        private static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider collider in Colliders(layerMask))
            {
                RaycastHit hit;
                if (collider.Cast(ray, radius, out hit, distance))
                {
                    hitInfo = hit;
                    distance = hit.distance;
                    found = true;
                }
            }
            return found;
        }

        private static List<Collider> Colliders(int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in Object.FindObjectsOfType(typeof(Collider)))
            {
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0) found.Add(collider);
            }
            return found;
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

        internal static void ResetWorld() { System.Array.Clear(g_ignoredLayers); }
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
