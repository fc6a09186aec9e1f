using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the objects that are shared between players in a networked game: their behaviours by ID,
/// who owns each one, and the clock they stamp their updates with. While online in a room it calls
/// every registered send tick m_sendRate times a second. Requests meant for the owner are handled
/// at once when the local player owns the object, as it does for everything while offline.
/// Events for other machines need an event operation on the Photon peer, which the Photon library
/// in this project does not offer, so they are not sent.
/// </summary>
public class RemoteManager : MonoBehaviour
{
	private static RemoteManager g_instance = null;

	public static RemoteManager Instance()
	{
		return g_instance;
	}

	/// <summary>
	/// Seconds on the shared clock.
	/// </summary>
	public static float m_serverTime = 0.0f;

	public float m_sendRate = 10.0f;

	Dictionary<int, RemoteActionBehaviour> m_actions = new Dictionary<int, RemoteActionBehaviour>();
	Dictionary<int, OwnedRemoteActionBehaviour> m_ownedActions = new Dictionary<int, OwnedRemoteActionBehaviour>();
	Dictionary<int, RemoteID> m_remoteIDs = new Dictionary<int, RemoteID>();
	List<OnSendDataTick> m_sendTicks = new List<OnSendDataTick>();
	float m_sendTimer = 0.0f;

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public bool IsOnline()
	{
		LobbyPhotonClient client = LobbyPhotonClient.Instance();
		return client != null && client.LobbyState == LobbyPhotonClient.LobbyStateOption.InStagingRoom;
	}

	int GetLocalActorNumber()
	{
		LobbyPhotonClient client = LobbyPhotonClient.Instance();
		return client != null ? client.ActorNumber : 0;
	}

	public void Add(RemoteActionBehaviour action, OnSendDataTick sendDataTick)
	{
		m_actions[action.GetID()] = action;
		if (sendDataTick != null)
		{
			m_sendTicks.Add(sendDataTick);
		}
	}

	public void Add(OwnedRemoteActionBehaviour action, OnSendDataTick sendDataTick)
	{
		m_ownedActions[action.GetID()] = action;
		if (sendDataTick != null)
		{
			m_sendTicks.Add(sendDataTick);
		}
	}

	public void Remove(RemoteActionBehaviour action, OnSendDataTick sendDataTick)
	{
		if (m_actions.ContainsKey(action.GetID()) && m_actions[action.GetID()] == action)
		{
			m_actions.Remove(action.GetID());
		}
		if (sendDataTick != null)
		{
			m_sendTicks.Remove(sendDataTick);
		}
	}

	public void Remove(OwnedRemoteActionBehaviour action, OnSendDataTick sendDataTick)
	{
		if (m_ownedActions.ContainsKey(action.GetID()) && m_ownedActions[action.GetID()] == action)
		{
			m_ownedActions.Remove(action.GetID());
		}
		if (sendDataTick != null)
		{
			m_sendTicks.Remove(sendDataTick);
		}
	}

	internal void AddRemoteID(RemoteID id)
	{
		m_remoteIDs[id.Value()] = id;
	}

	/// <summary>
	/// Offline the local player owns everything.
	/// </summary>
	public bool IsOwner(OwnedRemoteActionBehaviour action)
	{
		return !IsOnline() || action.GetOwnerActorNumber() == GetLocalActorNumber();
	}

	/// <summary>
	/// Taking ownership is granted at once when no other player can hold it, that is while offline
	/// or when the local player owns it already.
	/// </summary>
	public void AskForOwnership(OwnedRemoteActionBehaviour action, Hashtable photonEvent)
	{
		if (IsOwner(action))
		{
			Hashtable state = new Hashtable(action.OnReleaseOwnershipRequest(photonEvent));
			action.SetOwnerActorNumber_CallFromRemoteManagerOnly(GetLocalActorNumber());
			action.OnGivenOwnership(state);
		}
	}

	public void SendRemoteEventToOwner(OwnedRemoteActionBehaviour action, byte eventCode, Hashtable photonEvent, bool reliable)
	{
		if (IsOwner(action))
		{
			// The caller clears the shared table after sending, so the owner gets a copy.
			action.HandleRemoteEventRequestFromClient(eventCode, new Hashtable(photonEvent));
		}
	}

	public void SendRemoteEventToClients(OwnedRemoteActionBehaviour action, byte eventCode, Hashtable photonEvent, bool reliable)
	{
		// Only other machines are clients of the owner; see the class summary.
	}

	public void SendRemoteActionEvent(RemoteActionBehaviour action, byte eventCode, Hashtable photonEvent, bool reliable)
	{
		// Goes to the other players only; see the class summary.
	}

	void Update()
	{
		m_serverTime += Time.deltaTime;

		if (!IsOnline() || m_sendRate <= 0.0f)
		{
			return;
		}

		m_sendTimer -= Time.deltaTime;
		if (m_sendTimer <= 0.0f)
		{
			m_sendTimer = 1.0f / m_sendRate;
			foreach (OnSendDataTick tick in m_sendTicks.ToArray())
			{
				tick();
			}
		}
	}
}
