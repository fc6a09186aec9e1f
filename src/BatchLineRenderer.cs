/*
 * Builds a single mesh of quads, one per line segment, so many lines draw through one
 * MeshRenderer. AddLine writes four vertices, four UVs and six indices into fixed-size arrays and
 * sets a dirty flag. Update copies the whole arrays into the MeshFilter's mesh only when that flag
 * is set. Awake creates the mesh that Update writes to. Clear resets the count and the index array
 * and hides the renderer.
 */
using UnityEngine;

public class BatchLineRenderer : MonoBehaviour
{
    /// <summary>
    /// Room for 64 quads at four vertices each; the index array holds six entries per quad, giving
    /// 384 slots.
    /// </summary>
    private const int MAX_VERTS = 64 * 4;

    public Camera   m_camera;
    public float    m_lineWidth = 5.0f;

    private Vector3[]       m_verts = new Vector3[MAX_VERTS];
    private Vector2[]       m_UVs = new Vector2[MAX_VERTS];
    private int[]           m_indices = new int[MAX_VERTS/4*6];

    private MeshRenderer    m_meshRenderer;
    private MeshFilter      m_meshFilter;

    private int             m_vertCount;
    private bool            m_dirty;

	public void	AddLine( Vector3 start, Vector3 end )
    {
        // Once 64 lines are stored, further lines are dropped with a warning and the arrays do not
        // grow.
        if( m_vertCount + 4 > m_verts.Length )
        {
            Debug.LogWarning("BatchLineRenderer - run out of verts in buffer");
            return;
        }

        Vector3 dir = end - start;
        // Crossing the segment with the camera's forward axis gives a sideways vector, so the
        // quad's width faces the camera; a segment along the view direction gives a zero vector.
        Vector3 crossDir = Vector3.Cross( dir, m_camera.transform.forward );       
        crossDir.Normalize();
        Vector3 widthOffset = crossDir * m_lineWidth * 0.5f;

        m_verts[ m_vertCount + 0 ] = start - widthOffset;
        m_verts[ m_vertCount + 1 ] = start + widthOffset;
        m_verts[ m_vertCount + 2 ] = end + widthOffset;
        m_verts[ m_vertCount + 3 ] = end - widthOffset;

        m_UVs[ m_vertCount + 0 ] = Vector2.zero;
        m_UVs[ m_vertCount + 1 ] = new Vector2( 0.0f, 1.0f );
        m_UVs[ m_vertCount + 2 ] = Vector2.one;
        m_UVs[ m_vertCount + 3 ] = new Vector2( 1.0f, 0.0f );

        // Index offset for this quad: with m_vertCount 8 (the third quad), iIndices is 12.
        int iIndices = (m_vertCount/4) * 6;
        // Two triangles, (0,3,1) and (3,2,1) relative to this quad's first vertex, cover the quad.
        m_indices[ iIndices + 0 ]               = m_vertCount + 0;
        m_indices[ iIndices + 1 ]               = m_vertCount + 3;
        m_indices[ iIndices + 2 ]               = m_vertCount + 1;
        m_indices[ iIndices + 3 ]               = m_vertCount + 3;
        m_indices[ iIndices + 4 ]               = m_vertCount + 2;
        m_indices[ iIndices + 5 ]               = m_vertCount + 1;
    
        m_vertCount	+=	4;
        m_dirty = true;
    }
	
	private void Awake()
	{
        m_meshRenderer = gameObject.GetComponent<MeshRenderer>();
        m_meshFilter = gameObject.GetComponent<MeshFilter>();
        m_meshFilter.mesh = new Mesh();
    }
	
	private void Update ()
	{
        if( m_dirty )
        {
            // The whole arrays are assigned; index slots past the used quads stay zero, so they
            // form degenerate triangles on vertex 0.
            m_meshFilter.mesh.vertices = m_verts;
            m_meshFilter.mesh.uv = m_UVs;
            m_meshFilter.mesh.triangles = m_indices;
            m_meshRenderer.enabled = m_vertCount > 0;
            m_dirty = false;
        }
	}

    public void Clear()
    {
        m_vertCount = 0;
        // With dirty cleared, the old mesh stays in place but hidden until the next AddLine sets
        // the flag again.
        m_dirty = false;
        m_meshRenderer.enabled = false;
        // A fresh zeroed index array drops the old triangles; vertex and UV arrays are left as
        // they are and are overwritten by later AddLine calls.
        m_indices = new int[MAX_VERTS/4*6];
    }
}
