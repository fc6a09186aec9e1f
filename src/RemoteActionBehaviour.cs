/*
 * Base for networked behaviours without ownership. Registration hashes the object and behaviour
 * names into an ID and adds it to RemoteManager, with an optional send callback, once a manager
 * exists. Subclasses fill the shared static table and call SendRemoteEvent, which passes the table
 * on and clears it; incoming data arrives through HandleRemoteEvent.
 */
using UnityEngine;
using System.Collections;

public delegate void OnSendDataTick();

public abstract class RemoteActionBehaviour : MonoBehaviour
{
	private int m_ID;
	protected static Hashtable g_photonEvent = new Hashtable(32);
	
	public int GetID()
	{
		return m_ID;
	}
	
	protected void RegisterRemoteAction(string behaviourName, OnSendDataTick sendDataCallback)
	{
        m_ID = (gameObject.name + behaviourName).GetHashCode();
        
        StartCoroutine(AddToController(sendDataCallback));
    }

    IEnumerator AddToController(OnSendDataTick sendDataCallback)
    {
        while (RemoteManager.Instance() == null)
        {
            yield return 0;
        }
        RemoteManager.Instance().Add(this, sendDataCallback);
    }
	
	protected void UnRegisterRemoteAction(OnSendDataTick sendDataCallback)
    {
        // Unregistering does nothing when no RemoteManager instance exists.
        if (RemoteManager.Instance() == null)
        {
            return;
        }
        RemoteManager.Instance().Remove(this, sendDataCallback);
	}

	protected void SendRemoteEvent(byte eventCode, bool reliable)
	{
		RemoteManager.Instance().SendRemoteActionEvent(this, eventCode, g_photonEvent, reliable);
		g_photonEvent.Clear();
	}

	public bool IsOnline()
	{
		return RemoteManager.Instance().IsOnline();
	}

	public abstract void HandleRemoteEvent(byte eventCode, Hashtable photonEvent);
}
