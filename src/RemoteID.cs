/*
 * Gives an object an ID hashed from its name plus a fixed suffix, and registers it with
 * RemoteManager if one exists at Start.
 */
using UnityEngine;

class RemoteID : MonoBehaviour
{
	int m_id;
	
	void Awake()
	{
		
	}
	
	void Start()
	{
		if (RemoteManager.Instance() != null)
		{
			m_id = (gameObject.name + "AmmoPickupBehaviour").GetHashCode();
			RemoteManager.Instance().AddRemoteID(this);
		}
	}
	
	public int Value()
	{
		return m_id;
	}
}
