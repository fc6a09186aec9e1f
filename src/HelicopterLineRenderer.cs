/*
 * Draws two camera-facing ribbon meshes over the globe: one from a helicopter's destination to its
 * current position, and one from its position to its home outpost. Show records the helicopter,
 * outpost and destination and triggers an immediate rebuild. Update then rebuilds every two
 * seconds: it resets the buffers, samples the camera, calls RebuildLines (which fills fixed-size
 * buffers through AddLineSegment), and copies the buffers into the child meshes. Every frame it
 * scrolls both materials' texture offsets so the lines appear to flow. Hide stops this by
 * disabling the component and both renderers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class HelicopterLineRenderer : MonoBehaviour
{
    /// <summary>
    /// Fixed buffer capacities. Index arrays hold 6 indices per 4-vertex quad, so 128 vertices give
    /// 192 indices.
    /// </summary>
    const int MAX_DESTINATION_VERTS = 128;
    const int MAX_OUTPOST_VERTS = 128;

	/// <summary>
	/// Full ribbon width; GetQuadOffset applies half of it on each side of the line.
	/// </summary>
	public float m_lineWidth = 20;
	public Material m_outpostMaterialPrefab;
	public Material m_destinationMaterialPrefab;

    /// <summary>
    /// Line length above which AddLineSegment keeps adding subdivisions.
    /// </summary>
    float MAX_SEG_LENGTH = 25.0f;
    /// <summary>
    /// Per-instance copies made in Awake, so colour, scale and offset changes here do not touch the
    /// prefab materials.
    /// </summary>
    Material m_outpostMaterial;
	Material m_destinationMaterial;

	HelicopterData m_helicopter;
	GlobeOutPostTowerData m_outpost;
	GlobeLocationData m_destination;
	float m_timeToRedraw;
    /// <summary>
    /// Camera position sampled at each rebuild; GetQuadOffset uses it to face the ribbon toward the
    /// viewer.
    /// </summary>
    Vector3 m_cameraPos = Vector3.zero;
	
	MeshRenderer m_destinationMeshRenderer;
	MeshFilter m_destinationMeshFilter;
    /// <summary>
    /// Number of vertices written so far this rebuild; it is also the next free slot.
    /// </summary>
    int m_destinationCount;
    Vector3[] m_destinationVerts = new Vector3[MAX_DESTINATION_VERTS];
    Vector2[] m_destinationUVs = new Vector2[MAX_DESTINATION_VERTS];
    int[] m_destinationIndices = new int[MAX_DESTINATION_VERTS / 4 * 6];
	
	MeshRenderer m_outpostMeshRenderer;
	MeshFilter m_outpostMeshFilter;
    int m_outpostCount;
    Vector3[] m_outpostVerts = new Vector3[MAX_OUTPOST_VERTS];
    Vector2[] m_outpostUVs = new Vector2[MAX_OUTPOST_VERTS];
    int[] m_outpostIndices = new int[MAX_OUTPOST_VERTS / 4 * 6];

    /// <summary>
    /// Set in Awake, so the most recently woken instance is the one Instance returns.
    /// </summary>
    static HelicopterLineRenderer g_instance = null;

	void Awake()
	{		
        g_instance = this;

        int scenarioObjectsLayer = LayerMask.NameToLayer("ScenarioObjects");

		// Each line gets its own material so the two can carry different colours, texture scales
		// and offsets.
		m_outpostMaterial = new Material(m_outpostMaterialPrefab);
        m_destinationMaterial = new Material(m_destinationMaterialPrefab);

		// Each line lives on its own child object on the ScenarioObjects layer with an empty mesh,
		// and Update fills that mesh later.
		GameObject destinationLine = new GameObject("Destination");
		destinationLine.layer = scenarioObjectsLayer;
		destinationLine.transform.parent = transform;
		m_destinationMeshRenderer = destinationLine.AddComponent<MeshRenderer>();
        m_destinationMeshRenderer.sharedMaterial = m_destinationMaterial;
		m_destinationMeshFilter = destinationLine.AddComponent<MeshFilter>();
		m_destinationMeshFilter.mesh = new Mesh();

		GameObject outpostLine = new GameObject("Outpost");
		outpostLine.layer = scenarioObjectsLayer;
		outpostLine.transform.parent = transform;		
		m_outpostMeshRenderer = outpostLine.AddComponent<MeshRenderer>();
        m_outpostMeshRenderer.sharedMaterial = m_outpostMaterial;
		m_outpostMeshFilter = outpostLine.AddComponent<MeshFilter>();
		m_outpostMeshFilter.mesh = new Mesh();
	}

	public void Show(HelicopterData helicopter, GlobeOutPostTowerData outpost)
	{
		m_helicopter = helicopter;
		m_outpost = outpost;

		// A negative location ID means there is no destination, and RebuildLines then skips the
		// destination line.
		if(m_helicopter.GetLocationID() >= 0)
		{
			m_destination = GlobeDataController.Instance().GetLocationData(helicopter.GetLocationID());

			// The destination line is red for an infected location and yellow otherwise.
			if(m_destination.IsInfected() == true)
				m_destinationMaterial.color = Color.red;
			else
				m_destinationMaterial.color = Color.yellow;
		}
		else
			m_destination = null;
		
		// A zero timer makes the direct Update call below see a negative timer after subtracting
		// deltaTime, so the lines draw this frame instead of up to two seconds later.
		m_timeToRedraw = 0;
		Update();		// kick it off right away

		enabled = true;
	}

	public void Hide() 
	{
		enabled = false;
		m_destinationMeshRenderer.enabled = false;
		m_outpostMeshRenderer.enabled = false;
	}

    /// <summary>
    /// Appends a ribbon from p1 to p2 as a chain of quads offset by ±pOff, writing into the given
    /// buffers from vertCount onward and advancing vertCount. Subdivision makes the ribbon follow
    /// the sphere's curve instead of cutting through it.
    /// </summary>
    void AddLineSegment(Vector3 p1, Vector3 p2, Vector3 pOff, 
        Vector2 uv0, Vector2 uv1, ref Vector3[] verts, ref Vector2[] uvs, ref int[] indices, ref int vertCount)
    {
        // The count grows by one each time the remaining length halves. A length of 100 gives
        // 100→50→25, so 3 segments.
        int numSegments = 1;
        float curLen = (p2-p1).magnitude;
        while (curLen > MAX_SEG_LENGTH)
        {
            numSegments++;
            curLen *= 0.5f;
        }

        // Reserves room for one quad more than the segment count. If it does not fit, the segment
        // is dropped and the buffers stay as they were.
        if (vertCount + (numSegments + 1) * 4 > verts.Length)
        {
            Debug.LogWarning("HelicopterLineRenderer - run out of verts in buffer");
            return;
        }

        float lerpInc = 1.0f / numSegments;
        
        var vertPositions = new List<Vector3>(numSegments + 1);
        // Points are pushed out to distance 2160 from the world origin. Interior points sit 0.1%
        // further out, so the midsection lifts slightly above the endpoints.
        vertPositions.Add((p1.normalized * 2160.0f));
        for (float l = lerpInc; l < 1.0f; l += lerpInc)
            vertPositions.Add((Vector3.Lerp(p1, p2, l).normalized * 2160.0f * 1.001f));
        vertPositions.Add((p2.normalized * 2160.0f));

        // U runs along the line from uv0.x to uv1.x, matching each interpolated position.
        var vertUValues = new List<float>(numSegments + 1);
        vertUValues.Add(uv0.x);
        for (float l = lerpInc; l < 1.0f; l += lerpInc)
            vertUValues.Add(Mathf.Lerp(uv0.x, uv1.x, l));
        vertUValues.Add(uv1.x);

        for (int i = 0; i < vertPositions.Count-1; i++)
        {
            // Quad corners are ordered: start −offset, start +offset, end +offset, end −offset. V
            // is uv0.y on the −offset side and uv1.y on the +offset side.
            verts[vertCount + 0] = vertPositions[i] - pOff;
            verts[vertCount + 1] = vertPositions[i] + pOff;
            verts[vertCount + 2] = vertPositions[i + 1] + pOff;
            verts[vertCount + 3] = vertPositions[i + 1] - pOff;

            uvs[vertCount + 0] = new Vector2(vertUValues[i], uv0.y);
            uvs[vertCount + 1] = new Vector2(vertUValues[i], uv1.y);
            uvs[vertCount + 2] = new Vector2(vertUValues[i + 1], uv1.y);
            uvs[vertCount + 3] = new Vector2(vertUValues[i + 1], uv0.y);

            // Four vertices map to six indices, so the quad starting at vertex 8 writes indices 12
            // to 17. The two triangles are (0,3,1) and (3,2,1).
            int index = (vertCount / 4) * 6;
            indices[index + 0] = vertCount + 0;
            indices[index + 1] = vertCount + 3;
            indices[index + 2] = vertCount + 1;
            indices[index + 3] = vertCount + 3;
            indices[index + 4] = vertCount + 2;
            indices[index + 5] = vertCount + 1;
            vertCount += 4;
        }
       
    }
	
	/// <summary>
	/// The cross product of the line direction and the direction to the camera is perpendicular to
	/// both, so the quad spans sideways as seen from the camera. It is scaled to half the width: a
	/// width of 20 gives ±10.
	/// </summary>
	Vector3 GetQuadOffset (Vector3 start, Vector3 end) 
    {
        Vector3 lineDir = end - start;
        Vector3 viewDir = m_cameraPos - start;
        Vector3 pOff = Vector3.Cross(lineDir, viewDir);
        pOff.Normalize();
        return pOff * m_lineWidth * 0.5f;
	}
	
	void RebuildLines()
	{
		// Nothing is drawn until a Globe exists. The counts stay zero, so Update hides both
		// renderers.
		if( Globe.Instance() == null ) 
		{ 
			return;
		}
		Vector3 curPos = Globe.Instance().GetPosition(m_helicopter.GetCurrentCoords());

		// -- destination line
		if(m_destination != null && m_helicopter.IsAtLocation() == false)
		{
			Vector3 p0 = Globe.Instance().GetPosition(m_destination.GetCoords());
			Vector3 p1 = curPos;
            Vector3 pOff = GetQuadOffset(p1, p0);

            // This line is built from the destination toward the helicopter. The outpost line runs
            // the other way.
            AddLineSegment(p0, p1, pOff, Vector2.zero, Vector2.one, 
                            ref m_destinationVerts, ref m_destinationUVs, ref m_destinationIndices, ref m_destinationCount);
			
            Vector2 texScale = m_destinationMaterial.mainTextureScale;
            texScale.x = (p0-p1).magnitude / 50.0f;
            m_destinationMaterial.mainTextureScale = texScale;
		}

		// -- outpost line
		if(m_helicopter.IsAtBase() == false)
		{
			// Looks up the outpost's location through its location ID to get globe coordinates.
			GlobeLocationData outpostLocData = GlobeDataController.Instance().GetLocationData(m_outpost.GetLocationID());
			Vector3 p0 = curPos;
			Vector3 p1 = Globe.Instance().GetPosition(outpostLocData.GetCoords());
			Vector3 pOff = GetQuadOffset(p0, p1);

            AddLineSegment(p0, p1, pOff, Vector2.zero, Vector2.one,
                            ref m_outpostVerts, ref m_outpostUVs, ref m_outpostIndices, ref m_outpostCount);

            Vector2 texScale = m_destinationMaterial.mainTextureScale;
            texScale.x = (p0 - p1).magnitude / 50.0f;
            m_outpostMaterial.mainTextureScale = texScale;
		}
	}
	
	/// <summary>
	/// The redraw timer starts each rebuild. The texture animation below runs every frame whether
	/// or not a rebuild happened.
	/// </summary>
	void Update()
	{
        m_timeToRedraw -= Time.deltaTime;

        if (m_timeToRedraw < 0 && m_helicopter != null)
        {
            // Rebuilds from scratch each time. Fresh zeroed index arrays mean any triangle slots
            // left unwritten all point at vertex 0 and draw nothing.
            m_outpostCount = 0;
            m_destinationCount = 0;

            m_destinationIndices = new int[192];
            m_outpostIndices = new int[192];

            // Without a main camera, the last sampled position is kept.
            if (Camera.main != null)
                m_cameraPos = Camera.main.transform.position;

            RebuildLines();

            // An empty buffer leaves the previous mesh data in place, but the renderer is disabled
            // below.
            if (m_outpostCount > 0)
            {
                m_outpostMeshFilter.mesh.vertices = m_outpostVerts;
                m_outpostMeshFilter.mesh.uv = m_outpostUVs;
                m_outpostMeshFilter.mesh.triangles = m_outpostIndices;
            }
            m_outpostMeshRenderer.enabled = m_outpostCount > 0;

            if (m_destinationCount > 0)
            {
                m_destinationMeshFilter.mesh.vertices = m_destinationVerts;
                m_destinationMeshFilter.mesh.uv = m_destinationUVs;
                m_destinationMeshFilter.mesh.triangles = m_destinationIndices;
            }
            m_destinationMeshRenderer.enabled = m_destinationCount > 0;

            // Rebuilds roughly every two seconds rather than every frame.
            m_timeToRedraw = 2.0f;
        }

        // -- anim the textures
        Vector2 offset = m_destinationMaterial.mainTextureOffset;
        // The offset advances by one texture repeat per second and wraps into [0,1).
        offset.x = Mathf.Repeat(offset.x + Time.deltaTime, 1.0f);
        m_destinationMaterial.mainTextureOffset = offset;

        offset = m_outpostMaterial.mainTextureOffset;
        // The outpost line scrolls backwards while the helicopter returns to base, so its flow
        // follows the direction of travel.
        if( m_helicopter != null && m_helicopter.IsReturningToBase() == true )
            offset.x = Mathf.Repeat(offset.x - Time.deltaTime, 1.0f);
        else
            offset.x = Mathf.Repeat(offset.x + Time.deltaTime, 1.0f);
        m_outpostMaterial.mainTextureOffset = offset;

	}
    public static HelicopterLineRenderer Instance()
    {
        return g_instance;
    }

}
