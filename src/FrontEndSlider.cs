/*
 * Turns a four-vertex quad into a horizontal fill bar by sliding one side's two vertices along x
 * between the quad's left and right edges. Awake copies the mesh's vertices and UVs and sorts the
 * corners by comparing each one with the vertex centroid on the quad's two widest axes. For both
 * the bottom and top edges it records which vertex moves, that edge's x limits and its UV
 * endpoints. SetValue lerps those vertices and their UVs and writes the arrays back to the mesh.
 * SetValueFromTouch maps a screen point onto the track and then calls SetValue, so Awake must run
 * before either setter.
 */
using System.Collections.Generic;
using UnityEngine;

public class FrontEndSlider : MonoBehaviour
{
	public GameObject m_sliderMesh;
	public bool m_reverseSlider;

	private MeshFilter m_meshFilter;
	private Vector3[] m_vertices;
	private Vector2[] m_uvs;
	/// <summary>
	/// Starts at 1, so GetValue reports a full bar until SetValue is first called, even though the
	/// mesh is not touched before then.
	/// </summary>
	private float m_value = 1f;

	/// <summary>
	/// m_posXLimits holds the left edge x in x and the right edge x in y, and the two UVs belong to
	/// the left and right corners of the same edge.
	/// </summary>
	private struct MovingVert
	{
		public int m_index;
		public Vector2 m_posXLimits;
		public Vector2 m_lowerUV;
		public Vector2 m_upperUV;
	}
	/// <summary>
	/// Entry 0 is the bottom edge and entry 1 the top edge; SetValueFromTouch reads the track
	/// limits from entry 0.
	/// </summary>
	private List<MovingVert> m_movingVerts = new List<MovingVert>(2);

	public void Awake()
	{
		m_meshFilter = m_sliderMesh.GetComponent<MeshFilter>();
		// Any mesh without exactly four vertices disables the component here, before any arrays or
		// moving vertices are built.
		if(m_meshFilter.mesh.vertexCount != 4)
		{
			Debug.LogError("Sliders only work with quads");
			enabled = false;
			return;
		}

		Mesh sliderMesh = m_meshFilter.mesh;
		m_vertices = new Vector3[sliderMesh.vertexCount];
		m_uvs = new Vector2[sliderMesh.vertexCount];
		for (int i = 0; i < sliderMesh.vertexCount; i++)
		{
			// Works on local arrays so that SetValue can edit single entries and then assign whole
			// arrays back to the mesh.
			m_vertices[i] = sliderMesh.vertices[i];
			m_uvs[i] = sliderMesh.uv[i];
		}

		// Each corner of the quad lies on a different side of this centroid on both in-plane axes,
		// which is how the corners are told apart below.
		Vector3 centre = Vector3.zero;
		for(int i=0; i<m_vertices.Length; i++)
		{
			centre += m_vertices[i];
		}
		centre /= m_vertices.Length;

		Vector3 extents = sliderMesh.bounds.extents;
		int bottomLeft = 0;
		int bottomRight = 0;
		int topLeft = 0;
		int topRight = 0;

		for(int i=0; i<m_vertices.Length; i++)
		{
			// The smallest bounds extent is taken as the quad's normal; a flat quad lying in the
			// x-z plane uses z as its up axis.
			if (extents.y < extents.x && extents.y < extents.z)
			{
				// Bottom and top faces
				if(m_vertices[i].x < centre.x && m_vertices[i].z < centre.z)
				{
					// Bottom left
					bottomLeft = i;
				}
				else if(m_vertices[i].x > centre.x && m_vertices[i].z < centre.z)
				{
					// Bottom right
					bottomRight = i;
				}
				else if(m_vertices[i].x > centre.x && m_vertices[i].z > centre.z)
				{
					// Top right
					topRight = i;
				}
				else if(m_vertices[i].x < centre.x && m_vertices[i].z > centre.z)
				{
					// Top left
					topLeft = i;
				}
			}
			else if (extents.z < extents.x && extents.z < extents.y)
			{
				// Front anf back faces
				if(m_vertices[i].x < centre.x && m_vertices[i].y < centre.y)
				{
					// Bottom left
					bottomLeft = i;
				}
				else if(m_vertices[i].x > centre.x && m_vertices[i].y < centre.y)
				{
					// Bottom right
					bottomRight = i;
				}
				else if(m_vertices[i].x > centre.x && m_vertices[i].y > centre.y)
				{
					// Top right
					topRight = i;
				}
				else if(m_vertices[i].x < centre.x && m_vertices[i].y > centre.y)
				{
					// Top left
					topLeft = i;
				}
			}
			else
			{
				// Left and right faces
			}
		}

		MovingVert bottomMovingVert = new MovingVert();
		// A reversed slider moves the left vertex, so the bar shrinks toward the right edge, while
		// the x limits still run from left to right.
		bottomMovingVert.m_index = m_reverseSlider?bottomLeft:bottomRight;
		bottomMovingVert.m_posXLimits.x = m_vertices[bottomLeft].x;
		bottomMovingVert.m_posXLimits.y = m_vertices[bottomRight].x;
		bottomMovingVert.m_lowerUV = m_uvs[bottomLeft];
		bottomMovingVert.m_upperUV = m_uvs[bottomRight];
		m_movingVerts.Add(bottomMovingVert);
		MovingVert topMovingVert = new MovingVert();
		topMovingVert.m_index = m_reverseSlider?topLeft:topRight;
		topMovingVert.m_posXLimits.x = m_vertices[topLeft].x;
		topMovingVert.m_posXLimits.y = m_vertices[topRight].x;
		topMovingVert.m_lowerUV = m_meshFilter.mesh.uv[topLeft];
		topMovingVert.m_upperUV = m_meshFilter.mesh.uv[topRight];
		m_movingVerts.Add(topMovingVert);
	}

	public void SetValue(float delta)
	{
		// Stores the value before any reversal, so GetValue returns exactly what the caller passed
		// in.
		m_value = delta;
		
		if(m_reverseSlider)
		{
			// Example: reversed with value 0.25 gives delta 0.75, which moves the left vertex
			// three quarters of the way right and leaves the right quarter filled.
			delta = 1f-delta;
		}
		
		foreach(MovingVert vert in m_movingVerts)
		{
			m_vertices[vert.m_index].x = Mathf.Lerp(vert.m_posXLimits.x, vert.m_posXLimits.y, delta);
			// The UVs are lerped along with the position, so the texture is cropped rather than
			// stretched as the bar changes length.
			m_uvs[vert.m_index].x = Mathf.Lerp(vert.m_lowerUV.x, vert.m_upperUV.x, delta);
			m_uvs[vert.m_index].y = Mathf.Lerp(vert.m_lowerUV.y, vert.m_upperUV.y, delta);
		}
		// Assigning the arrays back is what pushes the edits to the mesh.
		m_meshFilter.mesh.vertices = m_vertices;
		m_meshFilter.mesh.uv = m_uvs;
	}

	public bool SetValueFromTouch(Vector2 pos, Camera frontendCamera)
	{
		// Uses the quad's full local x range, so the hit area covers the whole track rather than
		// the current fill.
		Bounds localBounds = m_meshFilter.mesh.bounds;
		// Uses the mesh bounds for y and z, so the hit rectangle covers the quad's full height and
		// depth.
		Vector3 bottomLeft = m_meshFilter.transform.TransformPoint(new Vector3(m_movingVerts[0].m_posXLimits.x, localBounds.min.y, localBounds.min.z));
		Vector3 topRight = m_meshFilter.transform.TransformPoint(new Vector3(m_movingVerts[0].m_posXLimits.y, localBounds.max.y, localBounds.max.z));
		
		Vector3 bottomLeftScreen = frontendCamera.WorldToScreenPoint(bottomLeft);
		Vector3 topRightScreen = frontendCamera.WorldToScreenPoint(topRight);
		
		// Assumes the bottom-left corner projects to smaller screen coordinates than the top-right
		// corner.
		if(pos.x >= bottomLeftScreen.x && pos.y >= bottomLeftScreen.y && pos.x <= topRightScreen.x && pos.y <= topRightScreen.y)
		{
			// Example: screen edges at 100 and 300 with a touch at 150 give 0.25; when reversed
			// this becomes 0.75, and SetValue flips it back, so the fill starts at the touch
			// point.
			float delta = (pos.x - bottomLeftScreen.x)/(topRightScreen.x - bottomLeftScreen.x);
			if(m_reverseSlider) delta = 1f-delta;
			SetValue(delta);
			return true;
		}
		
		return false;
	}

	public float GetValue() { return m_value; }
	/// <summary>
	/// Current drawn width.
	/// </summary>
	public float GetWorldWidth() { return m_meshFilter.renderer.bounds.size.x; }

	/// <summary>
	/// The slider mesh's renderer is shown or hidden together with this component, and a missing
	/// mesh object is skipped.
	/// </summary>
	public void OnEnable()
	{
		if(m_sliderMesh)
		{
			m_sliderMesh.GetComponent<MeshRenderer>().enabled = true;
		}
	}

	void OnDisable()
	{
		if(m_sliderMesh)
		{
			m_sliderMesh.GetComponent<MeshRenderer>().enabled = false;
		}
	}
}
