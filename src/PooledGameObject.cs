/*
 * Lets a pooled copy return itself to the pool that created it.
 */
using UnityEngine;

public class PooledGameObject : MonoBehaviour
{
	private GameObjectPool	m_pool;

 	public void Init( GameObjectPool pool )
	{
		m_pool = pool;
	}
	
	public void ReturnToPool()
	{
		if( m_pool != null )
		{
			m_pool.ReturnToPool( gameObject );
		}
	}
}
