/*
 * Keeps inactive prefab copies under one parent transform. m_created lists every copy made and
 * m_available queues the free ones. Instantiate dequeues, places and activates a copy;
 * ReturnToPool deactivates, reparents and requeues it. Each copy gets a PooledGameObject pointing
 * back here.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectPool
{
	private Transform m_parent;
	public GameObject m_prefab;
	public Queue<GameObject> m_available;
	public List<GameObject> m_created;
	
	private bool m_dynamic;
	
	public GameObjectPool(GameObject prefab, Transform parent, int size, bool dynamicSize)
	{
		m_created = new List<GameObject>( size );
		m_available = new Queue<GameObject>( size );
		m_prefab = prefab;
		m_parent = parent;
		
		EnsureSize(size, dynamicSize);
	}
	
	public void DestroyAll()
	{
		for( int i = 0; i < m_created.Count; i++ )
		{
			if( m_created[i] != null )
			{
				GameObject.Destroy( m_created[i] );
			}
		}
		
		m_created.Clear();
		m_available.Clear();
	}
	
	/// <summary>
	/// Checking m_available first keeps a copy from being queued twice, which would hand it out
	/// twice.
	/// </summary>
	public void ReturnAllToPool()
	{
		for( int i = m_created.Count - 1; i >= 0; i-- )
		{
			if( !m_available.Contains(m_created[i]) )
			{
				ReturnToPool(m_created[i]);
			}
		}
	}
	
	public void ReturnDisabledToPool()
	{
		for( int i = m_created.Count - 1; i >= 0; i-- )
		{
			if( !m_created[i].activeInHierarchy && !m_available.Contains(m_created[i]) )
			{
				ReturnToPool(m_created[i]);
			}
		}
	}
	
	/// <summary>
	/// Only grows: a smaller size creates nothing, though the dynamic flag is always replaced.
	/// </summary>
	public void EnsureSize( int size, bool dynamicSize )
	{
		Validate();
		
		for( int i = m_created.Count; i < size; i++ )
		{
			CreateInstance();
		}
		
		m_dynamic = dynamicSize;
	}
	
	private void CreateInstance()
	{
		Validate();
				
		GameObject go = GameObject.Instantiate(m_prefab) as GameObject;
		
		go.transform.parent = m_parent;
		
		PooledGameObject proxy = go.AddComponent<PooledGameObject>();
		proxy.Init(this);
		
		go.SetActive( false );
		
		m_created.Add( go );
		m_available.Enqueue( go );
	}
	
	public GameObject Instantiate()
	{
		return Instantiate( null, m_prefab.transform.position, m_prefab.transform.rotation );
	}
	
	public GameObject Instantiate( Vector3 position, Quaternion rotation )
	{
		return Instantiate( null, position, rotation );
	}
	
	/// <summary>
	/// When empty, a dynamic pool makes one more copy and a fixed one returns null. Position and
	/// rotation are local to parent, so world values when parent is null.
	/// </summary>
	public GameObject Instantiate( Transform parent, Vector3 position, Quaternion rotation )
	{
		if( m_available.Count == 0 )
		{
			if( m_dynamic )
			{
				CreateInstance();
			}
			else
			{
				return null;
			}
		}
		
		GameObject go = m_available.Dequeue();
		go.transform.parent = parent;
		go.transform.localPosition = position;
		go.transform.localRotation = rotation;
		go.transform.localScale = m_prefab.transform.localScale;
		go.SetActive( true );
		return go;
	}
	
	public void ReturnToPool( GameObject go )
	{
		if( go.activeInHierarchy )
		{
			go.SetActive( false );
		}
		
		go.transform.parent = m_parent;
		
		m_available.Enqueue( go );
		
		Validate();
	}
	
	public void Validate()
	{
		
	}
}
