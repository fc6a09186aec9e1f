/*
 * Pans all direct children of this object while the left mouse button is dragged, keeping their
 * combined offset inside m_minTranslation..m_maxTranslation. m_totalTranslation records how far
 * the children have moved. Reset uses it to undo the movement, and SetTranslation uses it to jump
 * to a clamped target by moving the children only by the difference.
 */
using UnityEngine;

public class ChildDragNavigator : MonoBehaviour
{
	public bool m_mainCameraOnly = false;
	public float m_movementScale = 0.01f;
	public Vector3 m_minTranslation = -Vector3.one;
	public Vector3 m_maxTranslation = Vector3.one;
	
	/// <summary>
	/// Sum of every move applied to the children since the last Reset.
	/// </summary>
	private Vector3 m_totalTranslation = Vector3.zero;
	private Vector3 m_lastMousePosition = Vector3.zero;
	
	public void Reset()
	{
		int numChildren = transform.childCount;
		for( int i = 0; i < numChildren; i++ )
		{  
			Transform child = transform.GetChild( i );
			child.position -= m_totalTranslation;
		} 

		m_totalTranslation = Vector3.zero;
	}
	
	public void SetTranslation( Vector3 translation )
	{
		translation.x = Mathf.Clamp( translation.x, m_minTranslation.x, m_maxTranslation.x );
		translation.y = Mathf.Clamp( translation.y, m_minTranslation.y, m_maxTranslation.y );
		translation.z = Mathf.Clamp( translation.z, m_minTranslation.z, m_maxTranslation.z );
		
		Vector3 delta = translation - m_totalTranslation;
		
		int numChildren = transform.childCount;
		for( int i = 0; i < numChildren; i++ )
		{  
			Transform child = transform.GetChild( i );
			child.position += delta;
		} 
		
		m_totalTranslation += delta;
	}
	
	void Update()
	{
		if ( Input.GetMouseButtonDown( 0 ) )
		{
			m_lastMousePosition = Input.mousePosition;
		}
		else if( Input.GetMouseButton( 0 ) )
		{
			// Uses the last camera in Camera.allCameras, which is not necessarily the main camera.
			Camera camera = Camera.allCameras[Camera.allCameras.Length-1];
			if( m_mainCameraOnly && camera != Camera.main  )
			{
				return;
			}
		
			Ray ray = camera.ScreenPointToRay( Input.mousePosition );	
			RaycastHit hitInfo = new RaycastHit(); 

			// When this object has no collider of its own, a drag anywhere on screen counts.
			if( collider == null || collider.Raycast( ray, out hitInfo, 1000.0f ) ) 
			{		
				Vector3 delta = Input.mousePosition - m_lastMousePosition;
								
				// Moves of one pixel or less are ignored and m_lastMousePosition is left
				// unchanged, so slow drags add up until they pass the threshold.
				if( delta.sqrMagnitude > 1.0f )
				{
					// The pixel delta becomes a world direction along the camera's right and up
					// axes; a 50-pixel drag at scale 0.01 moves the children 0.5 units.
					delta = camera.transform.TransformDirection( delta );
					delta *= m_movementScale;
			
					Vector3 newTotalTranslation = m_totalTranslation + delta;
					newTotalTranslation.x = Mathf.Clamp( newTotalTranslation.x, m_minTranslation.x, m_maxTranslation.x );
					newTotalTranslation.y = Mathf.Clamp( newTotalTranslation.y, m_minTranslation.y, m_maxTranslation.y );
					newTotalTranslation.z = Mathf.Clamp( newTotalTranslation.z, m_minTranslation.z, m_maxTranslation.z );
					// Clamping the total and then re-deriving delta keeps the limits exact: a
					// total x of 0.8 plus 0.5 is clamped to 1, so the children move only 0.2.
					delta = newTotalTranslation - m_totalTranslation;
				
					int numChildren = transform.childCount; 
					for( int i = 0; i < numChildren; i++ )
					{  
						Transform child = transform.GetChild( i );
						child.position += delta;
					}  
	
					m_lastMousePosition = Input.mousePosition;
			
					m_totalTranslation = newTotalTranslation;
				}
			}
		}
	}
}
