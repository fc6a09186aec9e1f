/*
 * Every frame, clamps this object's own local position between m_minPosition and m_maxPosition
 * with MathUtils.Clamp. When selected, it draws the x/y limits as a red rectangle.
 */
using UnityEngine;

class ConstrainPosition : MonoBehaviour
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
		m_transform.localPosition = MathUtils.Clamp( m_transform.localPosition, m_minPosition, m_maxPosition );
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;

		Vector3 p0 = new Vector3( m_minPosition.x, m_maxPosition.y, 0.0f );
		Vector3 p1 = new Vector3( m_maxPosition.x, m_maxPosition.y, 0.0f );
		Vector3 p2 = new Vector3( m_minPosition.x, m_minPosition.y, 0.0f );
		Vector3 p3 = new Vector3( m_maxPosition.x, m_minPosition.y, 0.0f );
				
		// Local position is measured in the parent's space, so the corners are transformed by the
		// parent, which must exist. m_transform is set in Awake.
		p0 = m_transform.parent.TransformPoint(p0);
		p1 = m_transform.parent.TransformPoint(p1);
		p2 = m_transform.parent.TransformPoint(p2);
		p3 = m_transform.parent.TransformPoint(p3);
		
		Gizmos.DrawLine( p0, p1 );
		Gizmos.DrawLine( p2, p3 );
		
		Gizmos.DrawLine( p0, p2 );
		Gizmos.DrawLine( p1, p3 );
		
	}
}
