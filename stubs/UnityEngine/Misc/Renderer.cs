// Stand-in for the Unity engine's Renderer (and its MeshRenderer and SkinnedMeshRenderer kinds).
namespace UnityEngine
{
    /// <summary>Holds its materials; bounds is the world box of the mesh on the same object. Nothing is drawn.</summary>
    public class Renderer : Component
    {
        private Material m_sharedMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_sharedMaterial; }
            set { m_sharedMaterial = value; }
        }

        /// <summary>
        /// As in Unity, the first read gives this renderer its own copy of the shared material (a copy made by
        /// Instantiate does not own the original's); a material set here is its own.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_sharedMaterial != null && !ReferenceEquals(m_sharedMaterial.m_instanceOf, this))
                {
                    m_sharedMaterial = new Material(m_sharedMaterial);
                    m_sharedMaterial.m_instanceOf = this;
                }
                return m_sharedMaterial;
            }
            set
            {
                m_sharedMaterial = value;
                if (value != null)
                {
                    value.m_instanceOf = this;
                }
            }
        }

        /// <summary>The mesh bounds of the MeshFilter on this object, carried into world space.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = filter.mesh.bounds;
                Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? local.max.x : local.min.x,
                        (i & 2) != 0 ? local.max.y : local.min.y, (i & 4) != 0 ? local.max.z : local.min.z);
                    world.Encapsulate(new Bounds(transform.TransformPoint(corner), Vector3.zero));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
