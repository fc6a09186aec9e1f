/*
 * Wraps the shared GameObjectPoolController for effects: CreatePool registers a four-copy,
 * non-growing pool per prefab, keyed by the prefab's instance ID, and Update returns copies that
 * have gone inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExplosionPoolController : MonoBehaviour
{
	private static ExplosionPoolController g_instance = null;
	
	public static ExplosionPoolController Instance()
	{
		return g_instance;
	}
	
	private GameObjectPoolController m_poolController;
	private List<GameObjectPool>	 m_pools = new List<GameObjectPool>(16);
	
	private void Awake()
	{
		g_instance = this;
	}

	private void Start()
	{
		m_poolController = GameObjectPoolController.Instance();
	}
	
	public string CreatePool(GameObject prefab)
	{		
		// Fetched again because CreatePool may run before this component's Start.
		if(m_poolController == null)
		{
			m_poolController = GameObjectPoolController.Instance();
		}
		
		string id = prefab.GetInstanceID().ToString();
		
		if(m_poolController.ContainsPool(id))
		{
			return id;
		}
		
		// Added to the prefab itself so every pooled copy carries it; a missing one gets an active
		// time of 2.
		DisableAfterTime disablePostDelay = prefab.GetComponent<DisableAfterTime>();
		
		if(disablePostDelay == null)
		{
			disablePostDelay = prefab.AddComponent<DisableAfterTime>();
			disablePostDelay.m_activeTime = 2.0f;
		}
		
		GameObjectPool pool = m_poolController.EnsurePool(id, prefab, 4, false);
	
		if(!m_pools.Contains(pool))
		{
			m_pools.Add(pool);
		}
		
		return id;
	}
	
	public GameObject Create(string id, Vector3 pos, Quaternion rot)
	{
		if(string.IsNullOrEmpty(id))
		{
			return null;
		}
		
		// Returns null when all four copies are out.
		GameObject go = m_poolController.Instantiate(id, pos, rot);
		
		if(go != null)
		{
			GameObjectUtils.SetActiveRecursively(go,true);
		}
		
		return go;
	}
	
	private void Update()
	{
		foreach(GameObjectPool pool in m_pools)
		{
			pool.ReturnDisabledToPool();
		}
	}
}
