// Stand-in for the Unity engine's Mesh and MeshFilter.
namespace UnityEngine
{
    /// <summary>
    /// Holds its vertex data. As in Unity, the arrays are copied in and out, and setting the vertices recomputes
    /// the bounds.
    /// </summary>
    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private int[] m_triangles = new int[0];
        private Vector2[] m_uv = new Vector2[0];
        private Color[] m_colors = new Color[0];

        /// <summary>The mesh filter whose own mesh this is, if any.</summary>
        internal MeshFilter m_instanceOf;

        public Mesh()
        {
            name = "";
        }

        internal Mesh(Mesh source)
        {
            name = source.name;
            m_vertices = source.m_vertices;
            m_triangles = source.m_triangles;
            m_uv = source.m_uv;
            m_colors = source.m_colors;
            bounds = source.bounds;
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set { m_vertices = Copy(value); RecalculateBounds(); }
        }

        public int[] triangles { get { return (int[])m_triangles.Clone(); } set { m_triangles = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Copy(value); } }
        public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = Copy(value); } }
        public int vertexCount { get { return m_vertices.Length; } }
        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_vertices = new Vector3[0];
            m_triangles = new int[0];
            m_uv = new Vector2[0];
            m_colors = new Color[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (Vector3 v in m_vertices)
            {
                b.Encapsulate(new Bounds(v, Vector3.zero));
            }
            bounds = b;
        }

        private static T[] Copy<T>(T[] values)
        {
            return values == null ? new T[0] : (T[])values.Clone();
        }
    }

    /// <summary>
    /// Holds the mesh of its object. As in Unity, reading mesh gives this filter its own copy of a mesh it does not
    /// own yet (one shared with the original of an Instantiate copy), or a new empty mesh when there is none.
    /// </summary>
    public class MeshFilter : Component
    {
        private Mesh m_mesh;

        public Mesh mesh
        {
            get
            {
                if (m_mesh == null || !ReferenceEquals(m_mesh.m_instanceOf, this))
                {
                    m_mesh = m_mesh == null ? new Mesh() : new Mesh(m_mesh);
                    m_mesh.m_instanceOf = this;
                }
                return m_mesh;
            }
            set
            {
                m_mesh = value;
                if (value != null)
                {
                    value.m_instanceOf = this;
                }
            }
        }
    }
}
