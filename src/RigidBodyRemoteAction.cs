/*
 * Syncs a rigidbody over the network. Each send tick packs the body's motion and sends it
 * unreliably. Receivers set velocities and rotation directly but pass the position to
 * DeadReckoning.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (DeadReckoning))]
class RigidBodyRemoteAction : RemoteActionBehaviour
{
	DeadReckoning m_deadReckoning;
	public bool m_locallyUpdated = true;
	
	void Start()
	{
        // With m_locallyUpdated false, the object registers with no send callback, so it only
        // receives.
        if (m_locallyUpdated)
            RegisterRemoteAction("RigidBodyRemoteAction", OnSendDataTick);
        else
            RegisterRemoteAction("RigidBodyRemoteAction", null);

		m_deadReckoning = gameObject.GetComponent<DeadReckoning>();
	}
	
	void OnDisable()
	{
		UnRegisterRemoteAction(null);
	}
	
	void OnSendDataTick()
	{
		// A sleeping body sends nothing, so receivers keep the last state they got.
		if (rigidbody.IsSleeping())
		{
			return;
		}

		// Key layout, read back by HandleRemoteEvent: 0–2 velocity, 3–5 angular velocity, 6–8
		// position, 9–12 rotation, and 20 for the send time.
		HashtableUtils.AddVectorToHash(g_photonEvent, 0, rigidbody.velocity);
		HashtableUtils.AddVectorToHash(g_photonEvent, 3, rigidbody.angularVelocity);
		HashtableUtils.AddVectorToHash(g_photonEvent, 6, rigidbody.position);
		HashtableUtils.AddQuatToHash(g_photonEvent, 9, rigidbody.rotation);
		g_photonEvent[(byte)20] = RemoteManager.m_serverTime;
		
		SendRemoteEvent(0, false);
	}
	
	public override void HandleRemoteEvent(byte eventCode, Hashtable photonEvent)
	{
		rigidbody.velocity = HashtableUtils.GetVectorFromHash(photonEvent, 0);
		rigidbody.angularVelocity = HashtableUtils.GetVectorFromHash(photonEvent, 3);
		rigidbody.rotation = HashtableUtils.GetQuatFromHash(photonEvent, 9);
		
		float remoteUpdatedTime = (float)photonEvent[(byte)20];
		
		Vector3 remotePosition = HashtableUtils.GetVectorFromHash(photonEvent, 6);
		
		m_deadReckoning.ApplyDeadReckoning(remotePosition, rigidbody.velocity, remoteUpdatedTime);
	}
}
