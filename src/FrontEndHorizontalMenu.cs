using UnityEngine;

public class FrontEndHorizontalMenu : MonoBehaviour 
{	
	public GameObject		m_scrollableModel;
	public GameObject[]		m_menuItems;
	public GameObject[]		m_menuLocks;

	private bool	m_dragging				= false;
	private Vector3	m_beginPoint			= Vector3.zero;
	private Vector3	m_modelOrigin			= Vector3.zero;	
	private Vector3	m_snapToPoint			= Vector3.zero;
	private Vector3	m_limitMin				= Vector3.zero;
	private Vector3	m_limitMax				= Vector3.zero;
	private Vector3 m_meshExtents			= Vector3.zero;
	private int		m_currentMenuItem		= 0;
	private float	m_snapToPositionX		= 0.0f;

	void Start()
	{
		// Adds a trigger box sized to this object's mesh so touches can be hit-tested against it.
		if ( collider == null )
		{
			gameObject.AddComponent( typeof( BoxCollider ) );
			UpdateCollider();
		}

		// find the limits of the touch surface
		m_limitMin = transform.position - transform.lossyScale * 0.5f;
		m_limitMax = transform.position + transform.lossyScale * 0.5f;
		
		Bounds bounds = new Bounds();
		MeshFilter[] meshFilters = m_scrollableModel.GetComponentsInChildren<MeshFilter>();
		foreach(MeshFilter meshFilter in meshFilters)
		{
			// An empty bounds is replaced by the first mesh rather than grown, so the origin is
			// not pulled into the bounds.
			if(bounds.size == Vector3.zero)
			{
				bounds = meshFilter.mesh.bounds;
			}
			else
			{
				bounds.Encapsulate( meshFilter.mesh.bounds );
			}
		}			
		// Local mesh extents are scaled to world size and kept positive under negative scales.
		m_meshExtents.x = Mathf.Abs(bounds.extents.x * m_scrollableModel.transform.lossyScale.x);
		m_meshExtents.y = Mathf.Abs(bounds.extents.y * m_scrollableModel.transform.lossyScale.y);
		m_meshExtents.z = Mathf.Abs(bounds.extents.z * m_scrollableModel.transform.lossyScale.z);

		// re-centre the scrollable model using an intial mesh full of all its children meshs together
		bounds.size = Vector3.zero;
		foreach(MeshFilter meshFilter in meshFilters)
		{
			if(bounds.size == Vector3.zero)
			{
				bounds = meshFilter.renderer.bounds;
			}
			else
			{
				bounds.Encapsulate( meshFilter.renderer.bounds );
			}
		}
		Vector3 deltaPos = m_scrollableModel.transform.position - bounds.center;
		deltaPos.y = 0.0f;
		// Children are shifted so the combined model centres on the parent in x and on this touch
		// surface in z; y is unchanged.
		deltaPos.z += transform.position.z - bounds.center.z;
		for (int i=0, total=m_scrollableModel.transform.childCount; i<total; ++i)
		{
			m_scrollableModel.transform.GetChild(i).transform.position = m_scrollableModel.transform.GetChild(i).transform.position + deltaPos;
		}
		
		m_snapToPositionX = m_menuItems[ m_currentMenuItem ].transform.position.x;
		Vector3 pos = m_scrollableModel.transform.position;
		pos.x = m_snapToPositionX;
		m_scrollableModel.transform.position = pos;
		
		Transform snapPoint = transform.FindChild("SnapPoint");
		// Falls back to this object's centre when no SnapPoint child exists.
		m_snapToPoint = (bool)snapPoint ? snapPoint.position : transform.position;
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
			// The box centre is half the mesh centre, not the centre itself.
			box.center = mesh.bounds.center * 0.5f;
		}
		box.isTrigger = true;
	}

	void Update()
	{
		// if not touching, play the snap animation, else set the snap position 		
		if(!m_dragging)
		{
			Vector3 pos = m_scrollableModel.transform.position;
			// Eases each frame a share of the gap, about a sixth at 60 fps, so the snap slows as
			// it nears the target.
			pos.x = Mathf.Lerp( pos.x, m_snapToPositionX, 10.0f * Time.deltaTime );
			m_scrollableModel.transform.position = pos;
		}
	}

	public void BeginTouch( Vector3 pos )
	{	
		m_dragging = true;
		m_beginPoint = pos;
		m_modelOrigin = m_scrollableModel.transform.position;
	}

	// deal with movement
	public void UpdateTouch(Vector3 pos)
	{
		if (m_dragging)
		{
			Vector3 delta = Vector3.zero;
			// Drags only horizontally; the model moves by the finger's x offset from where the
			// touch began.
			delta.x = pos.x - m_beginPoint.x;
			m_scrollableModel.transform.position = m_modelOrigin + delta;

			// stop the item from going out of bounds
			Vector3 modelMin = m_scrollableModel.transform.position - m_meshExtents;
			Vector3 modelMax = m_scrollableModel.transform.position + m_meshExtents;					
			
			Vector3 positionCorrection = Vector3.zero;
			// The model must always cover the touch area: its left edge may not move right of the
			// left limit, nor its right edge left of the right limit.
			if(modelMin.x > m_limitMin.x)
			{
				positionCorrection.x = m_limitMin.x - modelMin.x;
			}
			else if(modelMax.x < m_limitMax.x)
			{
				positionCorrection.x = m_limitMax.x - modelMax.x;
			}
			
			m_scrollableModel.transform.position = m_scrollableModel.transform.position + positionCorrection;
		}
	}

	public void EndTouch( Vector3 pos )
	{
		m_dragging = false;		
		
		// find which of the buttons is closest to the snap point (our testpoint)
		m_currentMenuItem = GetNearestMenuItem(m_scrollableModel.transform.position.x);
		// The snap target is the model position that would put the chosen item on the snap point.
		m_snapToPositionX = m_snapToPoint.x + (m_scrollableModel.transform.position.x - m_menuItems[m_currentMenuItem].transform.position.x);
		
		// check that a menu item was hit
		foreach (GameObject button in m_menuItems)
		{			
			// intersect with the menu item?	
			MeshFilter meshFilter = button.GetComponent<MeshFilter>();
			if ((bool)meshFilter)
			{				
				// collide against the UV touchable area ( doing me/world coords, swapped z's because of y plane )
				Vector3 buttonExtents;
				buttonExtents.x = meshFilter.mesh.bounds.extents.x * button.transform.lossyScale.x;
				buttonExtents.y = meshFilter.mesh.bounds.extents.y * button.transform.lossyScale.y;
				buttonExtents.z = meshFilter.mesh.bounds.extents.z * button.transform.lossyScale.z;
				Vector3 buttonMin = button.transform.position - buttonExtents;
				Vector3 buttonMax = button.transform.position + buttonExtents;
				
				// will always be on a horizontal UI
				if (pos.x >= buttonMin.x && pos.x <= buttonMax.x && 
				    pos.z >= buttonMin.z && pos.z <= buttonMax.z)
				{
					// sends the mesh object name
					transform.parent.gameObject.SendMessage("OnButtonPressed", button.name, SendMessageOptions.DontRequireReceiver);
				}
			}
		}				
	}

	// toggle the visibility of our models
	public void OnEnable()
	{
		GameObjectUtils.EnableRecursive( m_scrollableModel.transform, true );
	}
	
	// toggle the visibility of our models
	public void OnDisable()
	{
		// Checked because the model may already be destroyed when this is disabled during
		// teardown.
		if ((bool)m_scrollableModel)
		{
			GameObjectUtils.EnableRecursive( m_scrollableModel.transform, false );
		}
	}

	int GetNearestMenuItem(float posX)
	{
		int nearestItem = -1;
		// With an empty item list this returns -1, which the caller then uses as an index.
		float nearestDistance = 99999.9f;
		for(int i = 0; i<m_menuItems.Length; ++i)
		{
			// Distance is measured from this object's position, so the posX argument does not
			// affect the choice.
			float dist = Mathf.Abs(m_menuItems[i].transform.position.x - transform.position.x);
			if (dist < nearestDistance)
			{
				nearestItem = i;
				nearestDistance = dist;
			}
		}
		return nearestItem;
	}

	// returns the name of the currently selected stat
	public string GetSelectedItem()
	{
		return m_menuItems[m_currentMenuItem].name;
	}
	
	// lock/unlock the selected stat upgrades
	public void EnableLock(int index, bool enable)
	{
		GameObjectUtils.SetActiveRecursively( m_menuLocks[index], enable );
	}
}
