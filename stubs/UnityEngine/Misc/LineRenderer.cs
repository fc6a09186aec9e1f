// Stand-in for the Unity engine's LineRenderer.
namespace UnityEngine
{
    /// <summary>Holds its points and widths; nothing is drawn.</summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] m_positions = new Vector3[2];

        public bool useWorldSpace { get; set; } = true;
        /// <summary>
        /// Only SetWidth sets these; Unity's setters are public.
        /// </summary>
        public float startWidth { get; private set; } = 1f;
        public float endWidth { get; private set; } = 1f;
        public int positionCount { get { return m_positions.Length; } }

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref m_positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_positions[index];
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }
}
