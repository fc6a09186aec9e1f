/*
 * Every frame, clamps the local position of each direct child between m_minPosition and
 * m_maxPosition using MathUtils.Clamp. When the object is selected in the editor, it draws the x/y
 * extent of those limits as a red rectangle in this object's local space.
 */
using UnityEngine;

class ConstrainChildPositions : MonoBehaviour
{
	private Transform m_transform = null;
	
	public Vector3 m_minPosition = Vector3.zero;
	public Vector3 m_maxPosition = Vector3.zero;
	
	void Awake()
	{
		m_transform = transform;
	}
	
	void Update()
	{
		int numChildTransforms = m_transform.childCount;
       	for( int i = 0; i < numChildTransforms; ++i )
		{
			Transform childTransform = m_transform.GetChild( i );
			
			childTransform.localPosition = MathUtils.Clamp( childTransform.localPosition, m_minPosition, m_maxPosition );
		}
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;

		// Only x and y are drawn, at local z 0; the z limits are not shown.
		Vector3 p0 = new Vector3( m_minPosition.x, m_maxPosition.y, 0.0f );
		Vector3 p1 = new Vector3( m_maxPosition.x, m_maxPosition.y, 0.0f );
		Vector3 p2 = new Vector3( m_minPosition.x, m_minPosition.y, 0.0f );
		Vector3 p3 = new Vector3( m_maxPosition.x, m_minPosition.y, 0.0f );
				
		p0 = transform.TransformPoint(p0);
		p1 = transform.TransformPoint(p1);
		p2 = transform.TransformPoint(p2);
		p3 = transform.TransformPoint(p3);
		
		Gizmos.DrawLine( p0, p1 );
		Gizmos.DrawLine( p2, p3 );
		
		Gizmos.DrawLine( p0, p2 );
		Gizmos.DrawLine( p1, p3 );
		
	}
}
