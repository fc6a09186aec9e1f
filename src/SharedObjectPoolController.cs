/*
 * Streams real objects in for SharedObjectProxy placeholders near the local player. Proxies
 * register when enabled; each Update checks one disabled and one active proxy in round-robin,
 * placing a pooled copy under a proxy within 35 units and returning it beyond 40, a gap that keeps
 * objects at the edge from flipping each frame. Unregistrations are queued and applied at the end
 * of Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharedObjectPoolController : MonoBehaviour
{
	private static SharedObjectPoolController g_instance = null;
	
	public static SharedObjectPoolController Instance()
	{
		return g_instance;
	}
	
	private GameObjectPoolController 		m_poolController;
	private List<SharedObjectProxy>			m_disabledProxies = new List<SharedObjectProxy>(128);
	private List<SharedObjectProxy>			m_activeProxies = new List<SharedObjectProxy>(128);
	private List<SharedObjectProxy>			m_proxiesToDisable = new List<SharedObjectProxy>(16);
	
	private int	m_disabledRR = 0;
	private int	m_activeRR = 0;
	
	private void Awake()
	{
		g_instance = this;
		m_poolController = GameObjectPoolController.Instance();
	}
	
	public string CreatePool(GameObject prefab)
	{		
		string id = prefab.GetInstanceID().ToString();
		
		if(m_poolController.ContainsPool(id))
		{
			return id;
		}
		
		// Four copies, no growth: at most four proxies per prefab hold a copy at once; the rest
		// stay disabled and are retried on later passes.
		m_poolController.EnsurePool(id, prefab, 4, false);
		return id;
	}
	
	public GameObject Create(string id, Vector3 pos, Quaternion rot)
	{
		GameObject go = m_poolController.Instantiate(id, pos, rot);
		
		if(go != null)
		{
			GameObjectUtils.SetActiveRecursively(go,true);
		}
		
		return go;
	}
	
	public void RegisterProxy( SharedObjectProxy proxy )
	{
		// Removing from the active list first keeps a re-enabled proxy out of both lists at once.
		m_activeProxies.Remove(proxy);
		m_disabledProxies.Add(proxy);
	}
	
	public void UnregisterProxy( SharedObjectProxy proxy )
	{
		m_proxiesToDisable.Add(proxy);
	}
	
	public void ProxyDestroyed( SharedObjectProxy proxy )
	{
		m_activeProxies.Remove(proxy);
		m_proxiesToDisable.Remove(proxy);
		m_disabledProxies.Remove(proxy);
	}
	
	private void Update()
	{
		if(LocalPlayer.Instance() == null)
		{
			return;
		}
		
		Vector3 localPlayerPos = LocalPlayer.Instance().transform.position;
		
		if( m_disabledProxies.Count > 0 )
		{
			// Advancing before indexing, then wrapping, visits each entry in turn across frames.
			m_disabledRR++;
			
			if( m_disabledRR >= m_disabledProxies.Count )
			{
				m_disabledRR = 0;
			}
			
			SharedObjectProxy proxy = m_disabledProxies[m_disabledRR];
			
			float dist = ( proxy.transform.position - localPlayerPos ).sqrMagnitude;
			
			// Squared thresholds: 35 * 35 = 1225 here and 40 * 40 = 1600 below.
			if( dist < 35.0f * 35.0f )
			{
				GameObject go = m_poolController.Instantiate(proxy.GetPoolID(), proxy.transform.position, proxy.transform.rotation);
			
				if( go != null )
				{
					go.transform.parent = proxy.transform;
					go.transform.localScale = proxy.transform.localScale;
					proxy.SetConcreteObject( go );
					m_activeProxies.Add( proxy );
					m_disabledProxies.RemoveAt(m_disabledRR);
					
					// After RemoveAt(k) the next proxy slides into k; stepping back to k - 1 lets
					// next frame's increment land on it.
					if( m_disabledRR > 0 )
					{
						m_disabledRR--;
					}
				}
			}
		}
		
		if( m_activeProxies.Count > 0 )
		{
			m_activeRR++;
			
			if( m_activeRR >= m_activeProxies.Count )
			{
				m_activeRR = 0;
			}
			
			SharedObjectProxy proxy = m_activeProxies[m_activeRR];
			float dist = ( proxy.transform.position - localPlayerPos ).sqrMagnitude;
			
			if( dist > 40.0f * 40.0f )
			{
				GameObject go = proxy.GetConcreteObject();
				if( go != null )
				{
					proxy.SetConcreteObject( null );
					m_poolController.Destroy( go );
					m_disabledProxies.Add( proxy );
					m_activeProxies.RemoveAt(m_activeRR);
					
					if( m_activeRR > 0 )
					{
						m_activeRR--;
					}
				}
			}
		}
		
		// A queued proxy holding a copy returns it and leaves the active list; one without leaves
		// the disabled list.
		foreach( SharedObjectProxy proxy in m_proxiesToDisable )
		{
			GameObject go = proxy.GetConcreteObject();
			if( go != null )
			{
				m_poolController.Destroy( go );
				proxy.SetConcreteObject( null );
				m_activeProxies.Remove( proxy );
			}
			else
			{
				m_disabledProxies.Remove( proxy );
			}
		}
		
		m_proxiesToDisable.Clear();
	}
}
