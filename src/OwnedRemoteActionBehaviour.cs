/*
 * Base for networked behaviours that have an owning actor. A subclass registers a hashed ID and a
 * send callback with RemoteManager, fills the shared event table, and then calls a send or
 * ownership method, which hands the table to RemoteManager and clears it. Incoming host events and
 * client requests come back through the two abstract handlers.
 */
using UnityEngine;
using System.Collections;

public abstract class OwnedRemoteActionBehaviour : MonoBehaviour
{
	private int m_ID;
	private int m_owningActor = 1;			// By default server owns it
	private OnSendDataTick m_sendDataCallback;

	/// <summary>
	/// One table is shared by every instance of every subclass, so it must be filled and sent in
	/// one go; each send clears it for the next caller.
	/// </summary>
	protected static Hashtable g_photonEvent = new Hashtable(32);

	public int GetID()
	{
		return m_ID;
	}

	public int GetOwnerActorNumber()
	{
		return m_owningActor;
	}

	public bool IsLocalPlayerOwner()
	{
		// With no lobby client the game counts as offline, and every object is treated as locally
		// owned.
		return (!IsOnline() || RemoteManager.Instance().IsOwner(this));
	}

	public bool IsOnline()
	{
        return LobbyPhotonClient.Instance() != null;
	}

	public void SetOwnerActorNumber_CallFromRemoteManagerOnly(int actorNumber)
	{
		m_owningActor = actorNumber;
	}

	public OnSendDataTick GetOnSendDataTickCallback()
	{
		return m_sendDataCallback;
	}

    protected void RegisterRemoteAction(string behaviourName, OnSendDataTick sendDataCallback)
    {
		// The ID depends only on the object name and the behaviour name, so objects with the same
		// names produce the same ID.
		m_ID = (gameObject.name + behaviourName).GetHashCode();
		m_sendDataCallback = sendDataCallback;

        StartCoroutine(AddToController());
	}

    IEnumerator AddToController()
    {
        while (RemoteManager.Instance() == null)
        {
            yield return 0;
        }

        RemoteManager.Instance().Add(this, m_sendDataCallback);
    }

    protected void UnRegisterRemoteAction()
    {
        RemoteManager.Instance().Remove(this, m_sendDataCallback);
    }

    protected void SendRemoteEventToOwner(byte eventCode, bool reliable)
	{
		RemoteManager.Instance().SendRemoteEventToOwner(this, eventCode, g_photonEvent, reliable);
		g_photonEvent.Clear();
	}

	protected void SendRemoteEventToClients(byte eventCode, bool reliable)
	{
		RemoteManager.Instance().SendRemoteEventToClients(this, eventCode, g_photonEvent, reliable);
		g_photonEvent.Clear();
	}

	public void AskForRemoteOwnership()
	{
		RemoteManager.Instance().AskForOwnership(this, g_photonEvent);
		g_photonEvent.Clear();
	}

	public virtual Hashtable OnReleaseOwnershipRequest(Hashtable photonEvent)
	{
		return g_photonEvent;
	}

	public virtual void OnGivenOwnership(Hashtable photonEvent)
	{

	}

	public abstract void HandleRemoteEventFromHost(byte eventCode, Hashtable photonEvent);
	public abstract void HandleRemoteEventRequestFromClient(byte eventCode, Hashtable photonEvent);
}
