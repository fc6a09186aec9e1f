/*
 * Builds a ribbon mesh along a polyline, either facing the camera or at a fixed orientation, with
 * colour and width at each point interpolated from arrays. Start creates a child object that holds
 * the mesh and a private copy of m_material. Callers then size the point list with SetVertexCount,
 * fill it with SetPosition, and call RebuildMesh to regenerate the geometry. Each point becomes a
 * pair of vertices, one on either side of it, and each two consecutive pairs are joined by two
 * triangles.
 */
using UnityEngine;

public class ArcMesh : MonoBehaviour
{	
	public Material m_material;
	/// <summary>
	/// Entries run backwards along the arc: the last entry colours the first point and entry 0
	/// colours the last point. An empty array fades from clear to white, and a single entry fades
	/// from clear to that colour.
	/// </summary>
	public Color[] m_colors;
	/// <summary>
	/// Uses the same backward ordering as m_colors; an empty array gives a width of 1.
	/// </summary>
	public float[] m_widths;
	public bool m_faceCamera = true;
	public Vector2 m_UV0 = Vector2.zero;
	public Vector2 m_UV1 = Vector2.one;
	
	private int m_numPoints = 4;
	private Vector3[] m_points = null;
	
	/// <summary>
	/// Offset direction for the vertex pairs when m_faceCamera is false.
	/// </summary>
	private Vector3 m_pointUp = new Vector3( 0.0f, 1.0f, 0.0f );
	
	private GameObject m_arc = null;
	private Mesh m_mesh = null;
	
	private Material m_arcMaterial = null;
	
	/// <summary>
	/// Reallocates only when the count changes, which drops any points already set. RebuildMesh
	/// reads neighbouring points, so use two or more.
	/// </summary>
	public void SetVertexCount( int count )
	{
		if( count != m_numPoints )
		{
			m_points = new Vector3[count];
			m_numPoints = count;
		}
	}
	public void SetPosition( int index, Vector3 pos )
	{
		if( index >= 0 && index < m_numPoints )
		{
			if( m_points == null )
			{
				m_points = new Vector3[m_numPoints];
			}
			m_points[index] = pos;
		}
	}
	
	/// <summary>
	/// Works only after Start has created the child object.
	/// </summary>
	public void SetEnabled( bool state )
	{
		m_arc.GetComponent<MeshRenderer>().enabled = state;
	}
	
	void Start()
	{
		// Replaces any array built by earlier SetVertexCount or SetPosition calls, so positions
		// set before Start are lost.
		m_points = new Vector3[m_numPoints];

		// create arc
		m_arc = new GameObject( "ArcMesh" );
		
		m_arc.transform.parent = this.transform;	
		m_arc.transform.position = Vector3.zero;
		m_arc.transform.rotation = Quaternion.identity;
		m_arc.transform.localScale = Vector3.one;
		
		MeshFilter filter = (MeshFilter)m_arc.AddComponent( typeof( MeshFilter ) );		
		m_mesh = filter.mesh;
		m_arc.AddComponent( typeof( MeshRenderer ) );
		
		// A copy, so changes made through m_arcMaterial affect only this arc and not the shared
		// asset.
		m_arcMaterial = new Material( m_material );
		m_arc.renderer.material = m_arcMaterial;
	}
	
	public void RebuildMesh()
	{
		Vector3[] vertices = new Vector3[m_numPoints * 2];
		Vector2[] uv = new Vector2[m_numPoints * 2];
		// There are n-1 quads, each made of two triangles of three indices; 4 points give 18
		// indices.
		int[] triangles = new int[(m_numPoints - 1) * 2 * 3];
		Color[] vertexColors = new Color[m_numPoints * 2];
		
		// Sets the spacing of fraction along the arc: 4 points give 0, 1/3, 2/3 and 1.
		float stepLength = 1/(float)(m_numPoints - 1);
		
		Vector3 cameraPos = Camera.main.transform.position;
		
		for( int i = 0; i < m_numPoints; i++ )
		{
			Vector3 pos = m_points[i];			
			float fraction = i * stepLength;
			
			Color vertexColour;
			if( m_colors.Length == 0 )
			{
				vertexColour = Color.Lerp( Color.clear, Color.white, fraction );			
			}
			else if( m_colors.Length == 1 )
			{
				vertexColour = Color.Lerp( Color.clear, m_colors[0], fraction );
			}
			else if( m_colors.Length == 2 )
			{
				vertexColour = Color.Lerp( m_colors[1], m_colors[0], fraction );
			}
			else
			{
				// Maps fraction onto the array backwards. With 3 colours and 5 points, point 1 has
				// fraction 0.25 and colourIndex 2 - 0.5 = 1.5, so it blends halfway between
				// entries 1 and 2.
				float colourIndex = (m_colors.Length - 1) - ((fraction)*(m_colors.Length - 1));
				// Only fraction 0 lands exactly on the last index, which has no entry above it to
				// blend toward.
				if( colourIndex == (m_colors.Length-1) )
				{
					vertexColour = m_colors[m_colors.Length-1];
				}
				else
				{
					int index = (int)Mathf.Floor( colourIndex );
					float blend = colourIndex - index;
					vertexColour = Color.Lerp( m_colors[index], m_colors[index+1], blend );
				}
			}
			
			vertexColors[i*2] = vertexColour;
			vertexColors[i*2+1] = vertexColour;
					
			float width;
			if( m_widths.Length == 0 )
			{
				width = 1.0f;			
			}
			else if( m_widths.Length == 1 )
			{
				width = m_widths[0];
			}
			else if( m_widths.Length == 2 )
			{
				width = Mathf.Lerp( m_widths[1], m_widths[0], fraction );
			}
			else
			{
				float widthIndex = (m_widths.Length - 1) - ((fraction)*(m_widths.Length - 1));
				if( widthIndex == (m_widths.Length-1) )
				{
					width = m_widths[m_widths.Length-1];
				}
				else
				{
					int index = (int)Mathf.Floor( widthIndex );
					float blend = widthIndex - index;
					width = Mathf.Lerp( m_widths[index], m_widths[index+1], blend );
				}
			}
			
			if( m_faceCamera )
			{
				// The last point has no successor, so its direction reuses the segment from the
				// previous point.
				Vector3 p0 = (i==(m_numPoints-1))? m_points[i-1] : pos;
				Vector3 p1 = (i==(m_numPoints-1))? pos : m_points[i+1];
				Vector3 side = p1 - p0;
				Vector3 toCam = (cameraPos - pos);
				// This vector is perpendicular to both the segment and the view direction, so the
				// ribbon's width spreads across the screen instead of along the line of sight.
				Vector3 up = Vector3.Cross( side, toCam ).normalized;

				vertices[i*2] = pos + up*width*0.5f;
				vertices[i*2+1] = pos - up*width*0.5f;
			}
			else
			{
				vertices[i*2] = pos + m_pointUp*width*0.5f;
				vertices[i*2+1] = pos - m_pointUp*width*0.5f;
			}

			// setup texture coordinates
			float u0 = m_UV0.x;
			float v0 = m_UV0.y;
			float u1 = Mathf.Lerp( m_UV0.x, m_UV1.x, fraction );
			float v1 = Mathf.Lerp( m_UV0.y, m_UV1.y, fraction );
			uv[i*2] = new Vector2( u0, v0 );
			uv[i*2+1] = new Vector2( u1, v1 );

			if( i > 0 )
			{
				// For i = 1 this writes triangles (0,1,2) and (2,1,3), joining point 0's vertex
				// pair to point 1's pair.
				int triBase = (i-1)*6;
				int vertBase = i*2;
				triangles[triBase] = vertBase-2;
				triangles[triBase+1] = vertBase-1;
				triangles[triBase+2] = vertBase;
				triangles[triBase+3] = vertBase;
				triangles[triBase+4] = vertBase-1;
				triangles[triBase+5] = vertBase+1;
			}
		}
		
		// Vertices come straight from the raw point positions, so the child is reset to the origin
		// with no rotation before the mesh is replaced.
		m_arc.transform.position = Vector3.zero;	
		m_arc.transform.rotation = Quaternion.identity;
	
		// Cleared first so the new triangles are never checked against the vertex count of an
		// earlier, larger build.
		m_mesh.Clear();
		m_mesh.vertices = vertices;		
		m_mesh.colors = vertexColors;
		m_mesh.uv = uv;
		m_mesh.triangles = triangles;
	}
}
