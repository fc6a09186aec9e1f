// Stand-in for the Unity engine's Collider and BoxCollider.
using System;

namespace UnityEngine
{
    /// <summary>A shape that Physics' queries and its own Raycast test; a plain Collider has no shape and is never hit.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>This collider alone, whatever its layer: the nearest hit within distance.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Cast(ray, 0f, out hitInfo, distance);
        }

        /// <summary>
        /// The ray against the shape grown by radius (a sphere cast when radius is above 0). A ray that starts
        /// inside the shape does not hit it, as in the engine.
        /// </summary>
        internal virtual bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        /// <summary>Whether the sphere touches or holds the shape.</summary>
        internal virtual bool Overlaps(Vector3 position, float radius)
        {
            return false;
        }
    }

    /// <summary>A box of size about center, placed by its transform's position, rotation and lossy scale.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>Slab test in the box's own axes, kept at world scale so distances need no converting.</summary>
        internal override bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            Quaternion rotation = transform.rotation;
            Quaternion inverse = Quaternion.Inverse(rotation);
            float[] o = ToArray(inverse * (ray.origin - transform.TransformPoint(center)));
            float[] d = ToArray(inverse * ray.direction);
            float[] h = HalfSize(radius);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    if (Math.Abs(o[i]) > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    axis = i;
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (axis < 0 || near < 0f || near > far || near > distance) return false;

            float[] n = new float[3];
            n[axis] = d[axis] > 0f ? -1f : 1f;
            Vector3 normal = rotation * new Vector3(n[0], n[1], n[2]);
            hitInfo.collider = this;
            hitInfo.distance = near;
            hitInfo.normal = normal;
            hitInfo.point = ray.GetPoint(near) - normal * radius;
            return true;
        }

        /// <summary>The point of the box nearest the sphere's centre, within the radius.</summary>
        internal override bool Overlaps(Vector3 position, float radius)
        {
            float[] p = ToArray(Quaternion.Inverse(transform.rotation) * (position - transform.TransformPoint(center)));
            float[] h = HalfSize(0f);
            float outside = 0f;
            for (int i = 0; i < 3; i++)
            {
                float gap = Math.Max(Math.Abs(p[i]) - h[i], 0f);
                outside += gap * gap;
            }
            return outside <= radius * radius;
        }

        /// <summary>Half the size in world units along the box's axes, grown by radius.</summary>
        private float[] HalfSize(float radius)
        {
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            return new float[] { Math.Abs(s.x) * 0.5f + radius, Math.Abs(s.y) * 0.5f + radius, Math.Abs(s.z) * 0.5f + radius };
        }

        private static float[] ToArray(Vector3 v)
        {
            return new float[] { v.x, v.y, v.z };
        }
    }
}
