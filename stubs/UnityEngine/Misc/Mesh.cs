// Stand-in for the Unity engine's Mesh and MeshFilter.
namespace UnityEngine
{
    /// <summary>Holds its vertex data; setting the vertices recomputes the bounds, as in Unity.</summary>
    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public int vertexCount { get { return m_vertices.Length; } }
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        public Mesh()
        {
            name = "";
        }

        public void Clear()
        {
            m_vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            colors = new Color[0];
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
    }

    /// <summary>Holds the mesh of its object; the first read of mesh gives an empty mesh when none was set.</summary>
    public class MeshFilter : Component
    {
        private Mesh m_mesh;

        public Mesh mesh
        {
            get
            {
                if (m_mesh == null)
                {
                    m_mesh = new Mesh();
                }
                return m_mesh;
            }
            set { m_mesh = value; }
        }
    }
}
