/*
 * Placeholder for a pooled prefab copy. Awake gets the prefab's pool id from
 * SharedObjectPoolController, which must already exist; enable, disable and destroy report to that
 * controller, which stores the copy it places here through SetConcreteObject. Unity runs Awake
 * before OnEnable, so the id is set before registration.
 */
using UnityEngine;

public class SharedObjectProxy : MonoBehaviour
{
	public GameObject		m_prefab;
	private GameObject 		m_concreteObject;
	private string			m_id = string.Empty;

	private void Awake()
	{
		if( m_prefab == null )
		{
			Debug.LogError("Null prefab on SharedObjectProxy", gameObject);
			return;
		}
		
		if( SharedObjectPoolController.Instance() == null )
		{
			Debug.LogError("Null SharedObjectPoolController during proxy Awake", gameObject);
			return;
		}
		
		m_id = SharedObjectPoolController.Instance().CreatePool(m_prefab);
	}
	
	private void OnEnable()
	{
		// Without a controller the proxy is never listed and never gets a copy.
		if( SharedObjectPoolController.Instance() != null )
		{
			SharedObjectPoolController.Instance().RegisterProxy(this);
		}
	}
	
	private void OnDisable()
	{
		if( SharedObjectPoolController.Instance() != null )
		{
			SharedObjectPoolController.Instance().UnregisterProxy(this);
		}
	}
	
	private void OnDestroy()
	{
		if( SharedObjectPoolController.Instance() != null )
		{
			SharedObjectPoolController.Instance().ProxyDestroyed(this);
		}
	}
	
	public string GetPoolID()
	{
		return m_id;
	}
	
	public void SetConcreteObject( GameObject ob )
	{
		m_concreteObject = ob;
	}
	
	public GameObject GetConcreteObject()
	{
		return m_concreteObject;
	}
}
