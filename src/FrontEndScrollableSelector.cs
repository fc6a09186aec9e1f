using UnityEngine;

/// <summary>
/// A "drag panel" which lets the user scroll around a model
/// Also allows the user to call a function by tapping on a child mesh
/// 
/// Call OnButtonPressed when a child mesh is pressed.
/// </summary>
public class FrontEndScrollableSelector : MonoBehaviour 
{	
	public GameObject		m_scrollableModel;
	public GameObject[]		m_selectables;

	private int		m_activeTouches;
	private Vector3	m_beginPoint			= Vector3.zero;
	private Vector3	m_modelOrigin			= Vector3.zero;
	private Vector3	m_limitMin				= Vector3.zero;
	private Vector3	m_limitMax				= Vector3.zero;
	private Vector3 m_meshExtents			= Vector3.zero;
	private Vector3 [] m_lastTouchPos		= new Vector3[2];
	private Vector3	m_lastTouchDist			= Vector3.zero;
	private Vector3	m_minScale				= Vector3.zero;
	private float	m_scrollableModelDefaultScale = 1.0f;

	void Start()
	{
		if ( collider == null )
		{
			gameObject.AddComponent( typeof( BoxCollider ) );
			UpdateCollider();
		}		

		// find the limits of the touch surface
		m_limitMin = transform.position - transform.lossyScale * 0.5f;
		m_limitMax = transform.position + transform.lossyScale * 0.5f;
		
		// limit movement allow to move it a bit outside as it feels more natural
		Bounds bounds = new Bounds();
		MeshFilter[] meshFilters = m_scrollableModel.GetComponentsInChildren<MeshFilter>();		
		foreach(MeshFilter meshFilter in meshFilters)
		{			
			Bounds newBounds = meshFilter.renderer.bounds;
			// Each renderer's world bounds is offset by the child's local position before
			// combining.
			newBounds.center += meshFilter.transform.localPosition;

			if(bounds.size == Vector3.zero)
			{
				bounds = newBounds;
			}
			else
			{
				bounds.Encapsulate( newBounds );
			}
		}			
		m_meshExtents = bounds.extents;

		// limit the zoom, we want them to see at least a part of the model always
		m_minScale.x = (m_scrollableModel.transform.localScale.x * (m_limitMax.x-m_limitMin.x) / (m_meshExtents.x*2.0f));
		m_minScale.z = (m_scrollableModel.transform.localScale.z * (m_limitMax.z-m_limitMin.z) / (m_meshExtents.z*2.0f));
		// The default scale is taken from x alone and treated as uniform for extent scaling and
		// the 2x zoom cap.
		m_scrollableModelDefaultScale = m_scrollableModel.transform.localScale.x;

		// re-centre the scrollable model using an intial mesh full of all its children meshs together
		Vector3 deltaPos = m_scrollableModel.transform.position - bounds.center;
		deltaPos.y = 0.0f;
		for (int i=0, total=m_scrollableModel.transform.childCount; i<total; ++i)
		{
			m_scrollableModel.transform.GetChild(i).transform.position = m_scrollableModel.transform.GetChild(i).transform.position + deltaPos;
		}
	}

	void UpdateCollider()
	{
		if (!(collider is BoxCollider))
		{
			return;
		}
		BoxCollider box = (BoxCollider)collider;
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		if ((bool)mesh)
		{
			box.size = mesh.bounds.extents * 2;
			box.center = mesh.bounds.center * 0.5f;
		}
		box.isTrigger = true;
	}

	public void BeginTouch( int touch, Vector3 pos )
	{			
		// Only touches 0 and 1 are tracked, matching the two-slot position array.
		if ( touch > 1 )
		{
			return;
		}

		// A second finger records the starting gap between the fingers for pinch zoom instead of
		// restarting the drag.
		if ( m_activeTouches > 0 )
		{
			int index = ( touch == 0 ) ? 1 : 0;
			m_lastTouchDist = m_lastTouchPos[ index ] - pos;
		}
		else
		{
			m_beginPoint = pos;
			m_modelOrigin = m_scrollableModel.transform.position;
		}
		// Bit n marks touch n as down, so both fingers down gives 3.
		m_activeTouches |= 1 << (touch & 31);
		m_lastTouchPos[ touch ] = pos;
	}

	// deal with movement
	public void UpdateTouch(int touch, Vector3 pos)
	{
		// touch not in use?
		if ( ( m_activeTouches & ( 1 << touch ) ) == 0 )
		{
			return;
		}
		
		// handle dragging x and z
		if( touch == 0 )
		{
			Vector3 delta = pos - m_beginPoint;
			m_scrollableModel.transform.position = m_modelOrigin + delta;

			// stop the item from going out of bounds
			Vector3 modelExtents = m_meshExtents;
			// Extents grow with the zoom ratio so limits match the model's scaled size.
			modelExtents *= m_scrollableModel.transform.localScale.x/m_scrollableModelDefaultScale;
			Vector3 modelMin = m_scrollableModel.transform.position - modelExtents;
			Vector3 modelMax = m_scrollableModel.transform.position + modelExtents;			
			
			Vector3 positionCorrection = Vector3.zero;
			if(modelMin.x > m_limitMin.x)
			{
				positionCorrection.x = m_limitMin.x - modelMin.x;
			}
			else if(modelMax.x < m_limitMax.x)
			{
				positionCorrection.x = m_limitMax.x - modelMax.x;
			}
			if(modelMin.z > m_limitMin.z)
			{
				positionCorrection.z = m_limitMin.z - modelMin.z;
			}
			else if(modelMax.z < m_limitMax.z)
			{
				positionCorrection.z = m_limitMax.z - modelMax.z;
			}
			m_scrollableModel.transform.position = m_scrollableModel.transform.position + positionCorrection;
		}
		m_lastTouchPos[ touch ] = pos;

		// handle zooming since they are pressing with two fingers
		if ( m_activeTouches == 3 )
		{
			int index = ( touch == 0 ) ? 1 : 0;
			Vector3 dist = m_lastTouchPos[ index ] - pos;		// dist of 2 most recent touches 
			float delta = dist.magnitude - m_lastTouchDist.magnitude; // difference in distance between recent touches
			m_lastTouchDist = dist;
			
			// update the model size
			Vector3 scale = m_scrollableModel.transform.localScale + new Vector3(delta*100.0f, 0.0f, delta*100.0f);
			// A zoom step beyond the minimum or twice the default scale is dropped whole, not
			// clamped.
			if(scale.x >= m_minScale.x && scale.z >= m_minScale.z && scale.x <= m_scrollableModelDefaultScale*2.0f)
			{
				m_scrollableModel.transform.localScale = scale;		
			}
		}
	}

	public void EndTouch(int touch, Vector3 pos)
	{
		// touch not in use?
		if ( ( m_activeTouches & ( 1 << touch ) ) == 0 )
		{
			return;
		}

		// reset touch state bitmask
		m_activeTouches &= ~( 1 << (touch & 31) );

		// check that a selectable obj was hit
		foreach (GameObject button	 in m_selectables)
		{			
			// intersect with the menu item?	
			MeshFilter meshFilter = button.GetComponent<MeshFilter>();
			if ((bool)meshFilter)
			{				
				// collide against the UV touchable area ( doing me/world coords, swapped z's because of y plane )
				// will always be on a horizontal UI
				if (pos.x >= meshFilter.renderer.bounds.min.x && pos.x <= meshFilter.renderer.bounds.max.x && 
				    pos.z >= meshFilter.renderer.bounds.min.z && pos.z <= meshFilter.renderer.bounds.max.z)
				{
					// sends the mesh object name
					transform.parent.gameObject.SendMessage("OnButtonPressed", button.name, SendMessageOptions.DontRequireReceiver);
				}
			}
		}				
	}

	// toggle the visiblilty of our scrollable model
	public void OnEnable()
	{
		GameObjectUtils.ToggleRendering( m_scrollableModel.transform, true );
	}
	
	// toggle the visibility of our scrollable model
	public void OnDisable()
	{
		if ((bool)m_scrollableModel)
		{
			GameObjectUtils.ToggleRendering( m_scrollableModel.transform, false );
		}
	}
}
