/*
 * Each time the object is enabled, grows its local scale from zero to m_targetLocalScale over
 * m_time seconds. It then disables itself until the next enable.
 */
using UnityEngine;

public class ScaleUpOnEnable : MonoBehaviour
{
	private Transform m_transform = null;
	public Vector3 m_targetLocalScale = Vector3.one;
	public float m_time = 1.0f;
	private float m_speed = 1.0f;
	private float m_t = 0.0f;
	
	void Awake()
	{
		m_transform = transform;
	}
	
	void OnEnable()
	{
		m_transform.localScale = Vector3.zero;
		// An m_time of 0.5 gives a speed of 2, so the object reaches half scale after 0.25
		// seconds.
		m_speed = 1.0f / m_time;
		m_t = 0.0f;
	}
	
	void Update()
	{
		// increase amount live
		m_t += Time.deltaTime * m_speed;
	
		// update scale
		m_transform.localScale = Vector3.Lerp( Vector3.zero, m_targetLocalScale, m_t );
	
		// are we still alive?
		if( m_t >= 1.0f )
		{
			m_transform.localScale = m_targetLocalScale;
			this.enabled = false;
		}
	}	
}
