/*
 * Registry of GameObjectPools by string id, all parented under this object. Awake builds the pools
 * listed in the inspector; EnsurePool creates a pool for a new id or grows an existing one;
 * Instantiate draws by id; Destroy returns an object through its PooledGameObject. OnDestroy
 * destroys every pooled copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectPoolController : MonoBehaviour
{	
	[System.Serializable]
	public class CreatePool
	{
		public string m_id = string.Empty;	
		public GameObject m_prefab;
		public int m_size = 1;
		public bool m_dynamicSize = false;
	}
	
	public CreatePool[] m_poolsToCreate;
	
	public Dictionary<string, GameObjectPool> m_idToPool = new Dictionary<string, GameObjectPool>(64);
	
	private static GameObjectPoolController g_instance = null;
	
	public static GameObjectPoolController Instance()
	{
		return g_instance;
	}
	
	private void Awake()
	{
		g_instance = this;
		
		if( m_poolsToCreate != null )
		{
			foreach( CreatePool cp in m_poolsToCreate )
			{
				EnsurePool( cp.m_id, cp.m_prefab, cp.m_size, cp.m_dynamicSize );
			}
		}
	}
	
	private void OnDestroy()
	{
		foreach( KeyValuePair<string, GameObjectPool> kvp in m_idToPool )
		{
			kvp.Value.DestroyAll();
		}
		
		m_idToPool.Clear();
	}
	
	public bool ContainsPool( string id )
	{
		return m_idToPool.ContainsKey( id );
	}
	
	/// <summary>
	/// Loads the prefab from a Resources path; a result that is not a GameObject is passed on as
	/// null.
	/// </summary>
	public GameObjectPool EnsurePool( string id, string prefabPath, int size, bool dynamicSize )
	{
		GameObject prefab = Resources.Load(prefabPath) as GameObject;
		return EnsurePool( id, prefab, size, dynamicSize );
	}
	
	/// <summary>
	/// For an id already registered, the prefab argument is ignored and only size and growth are
	/// updated.
	/// </summary>
	public GameObjectPool EnsurePool( string id, GameObject prefab, int size, bool dynamicSize )
	{
		GameObjectPool pool;
		
		if( m_idToPool.TryGetValue( id, out pool ) )
		{
			pool.EnsureSize( size, dynamicSize );
		}
		else
		{
			pool = new GameObjectPool( prefab, this.transform, size, dynamicSize );
			m_idToPool[id] = pool;
		}
		
		return pool;
		
	}
	
	public void DestroyPool( string id )
	{
		GameObjectPool pool;
		
		if( m_idToPool.TryGetValue( id, out pool ) )
		{
			pool.DestroyAll();
			m_idToPool.Remove( id );
		}
	}
	
	/// <summary>
	/// Unknown ids log an error and return null; a fixed pool with nothing free also returns null.
	/// </summary>
	public GameObject Instantiate( string id, Vector3 postion, Quaternion rotation )
	{
		GameObjectPool pool;
		if( m_idToPool.TryGetValue( id, out pool ) )
		{
			return pool.Instantiate( postion, rotation );
		}
		
		Debug.LogError("COULDNT FIND POOLED GAMEOBJECT : " + id);
		return null;
	}
	
	public GameObject Instantiate( string id )
	{
		GameObjectPool pool;
		if( m_idToPool.TryGetValue( id, out pool ) )
		{
			return pool.Instantiate();
		}
		Debug.LogError("COULDNT FIND POOLED GAMEOBJECT : " + id);
		return null;
	}
	
	/// <summary>
	/// Works only on pool-made objects, since it needs their PooledGameObject component.
	/// </summary>
	public void Destroy( GameObject go )
	{
		PooledGameObject pooledGO = go.GetComponent<PooledGameObject>();
		pooledGO.ReturnToPool();
	}
}
