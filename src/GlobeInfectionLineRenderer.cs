using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws the infected part of every link as one mesh of flat strips lying on the globe. A link
/// marks itself dirty when its infection changes; the strips of the dirty links are rebuilt and
/// the mesh put together again once per frame.
/// </summary>
public class GlobeInfectionLineRenderer : MonoBehaviour
{
	private static GlobeInfectionLineRenderer g_instance = null;
	public static GlobeInfectionLineRenderer Instance() { return g_instance; }

	public float m_lineWidth = 12.0f;
	/// <summary>
	/// Length of line one repeat of the texture covers.
	/// </summary>
	public float m_textureLength = 50.0f;

	class LineStrips
	{
		public List<Vector3> m_vertices = new List<Vector3>( 64 );
		public List<Vector2> m_uvs = new List<Vector2>( 64 );
	}

	private Dictionary<GlobeLocationLink, LineStrips> m_lines = new Dictionary<GlobeLocationLink, LineStrips>();
	private List<GlobeLocationLink> m_dirtyLines = new List<GlobeLocationLink>( 64 );
	private bool m_meshDirty = false;

	private MeshFilter m_meshFilter = null;

	void Awake()
	{
		g_instance = this;

		m_meshFilter = gameObject.GetComponent<MeshFilter>();
		if( m_meshFilter == null )
		{
			m_meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		m_meshFilter.mesh = new Mesh();
	}

	public void AddDirtyLine( GlobeLocationLink link )
	{
		if( !m_dirtyLines.Contains( link ) )
		{
			m_dirtyLines.Add( link );
		}
	}

	public void RemoveLine( GlobeLocationLink link )
	{
		m_dirtyLines.Remove( link );
		if( m_lines.Remove( link ) )
		{
			m_meshDirty = true;
		}
	}

	void LateUpdate()
	{
		foreach( GlobeLocationLink link in m_dirtyLines )
		{
			if( link != null )
			{
				m_lines[link] = BuildStrips( link );
				m_meshDirty = true;
			}
		}
		m_dirtyLines.Clear();

		if( m_meshDirty )
		{
			m_meshDirty = false;
			RebuildMesh();
		}
	}

	/// <summary>
	/// The link's path runs through its line points, or straight between its locations when it has
	/// none. The strip from A covers the first part of the path by A's infection level and the strip
	/// from B the last part by B's.
	/// </summary>
	private LineStrips BuildStrips( GlobeLocationLink link )
	{
		LineStrips strips = new LineStrips();

		Vector3[] path = link.m_linePoints;
		if( path == null || path.Length < 2 )
		{
			path = new Vector3[] { link.m_locationA.transform.position, link.m_locationB.transform.position };
		}

		float length = 0.0f;
		for( int i = 1; i < path.Length; ++i )
		{
			length += ( path[i] - path[i - 1] ).magnitude;
		}

		AddStrip( strips, path, 0.0f, Mathf.Clamp01( link.m_infectionLevelA ) * length );
		AddStrip( strips, path, ( 1.0f - Mathf.Clamp01( link.m_infectionLevelB ) ) * length, length );
		return strips;
	}

	/// <summary>
	/// Adds a quad for each piece of the path between the two distances along it.
	/// </summary>
	private void AddStrip( LineStrips strips, Vector3[] path, float from, float to )
	{
		if( to - from <= 0.0f )
		{
			return;
		}

		Vector3 centre = ( Globe.Instance() != null ) ? Globe.Instance().transform.position : Vector3.zero;
		float halfWidth = m_lineWidth * 0.5f;

		float segmentStart = 0.0f;
		for( int i = 1; i < path.Length; ++i )
		{
			Vector3 p0 = path[i - 1];
			Vector3 p1 = path[i];
			float segmentLength = ( p1 - p0 ).magnitude;
			float segmentEnd = segmentStart + segmentLength;

			float start = Mathf.Max( from, segmentStart );
			float end = Mathf.Min( to, segmentEnd );
			if( end > start && segmentLength > 0.0f )
			{
				Vector3 a = Vector3.Lerp( p0, p1, ( start - segmentStart ) / segmentLength );
				Vector3 b = Vector3.Lerp( p0, p1, ( end - segmentStart ) / segmentLength );
				Vector3 up = ( ( a + b ) * 0.5f - centre ).normalized;
				Vector3 side = Vector3.Cross( up, b - a ).normalized * halfWidth;

				strips.m_vertices.Add( a - side );
				strips.m_vertices.Add( a + side );
				strips.m_vertices.Add( b - side );
				strips.m_vertices.Add( b + side );

				strips.m_uvs.Add( new Vector2( start / m_textureLength, 0.0f ) );
				strips.m_uvs.Add( new Vector2( start / m_textureLength, 1.0f ) );
				strips.m_uvs.Add( new Vector2( end / m_textureLength, 0.0f ) );
				strips.m_uvs.Add( new Vector2( end / m_textureLength, 1.0f ) );
			}

			segmentStart = segmentEnd;
		}
	}

	private void RebuildMesh()
	{
		List<Vector3> vertices = new List<Vector3>( 1024 );
		List<Vector2> uvs = new List<Vector2>( 1024 );

		foreach( LineStrips strips in m_lines.Values )
		{
			vertices.AddRange( strips.m_vertices );
			uvs.AddRange( strips.m_uvs );
		}

		// Four vertices a quad, two triangles a quad.
		int[] triangles = new int[vertices.Count / 4 * 6];
		for( int quad = 0; quad < vertices.Count / 4; ++quad )
		{
			int v = quad * 4;
			int t = quad * 6;
			triangles[t + 0] = v;
			triangles[t + 1] = v + 1;
			triangles[t + 2] = v + 2;
			triangles[t + 3] = v + 2;
			triangles[t + 4] = v + 1;
			triangles[t + 5] = v + 3;
		}

		Mesh mesh = m_meshFilter.mesh;
		mesh.triangles = new int[0];
		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = triangles;
	}
}
