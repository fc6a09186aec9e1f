/*
 * When killed, switches off every other MonoBehaviour and the collider on its object and stops a
 * non-kinematic rigidbody; OnRevived turns them back on.
 */
using UnityEngine;

internal class DisableComponentsWhenKilled : MonoBehaviour
{
	private MonoBehaviour[] m_behaviours;

	private void Awake()
	{
		// Cached once, so behaviours added after Awake are never toggled.
		m_behaviours = base.gameObject.GetComponents<MonoBehaviour>();
	}

	private void OnKilled(bool killedByPlayer)
	{
		foreach (MonoBehaviour monoBehaviour in m_behaviours)
		{
			if (monoBehaviour != this)
			{
				monoBehaviour.enabled = false;
			}
		}
		base.collider.enabled = false;
		Rigidbody rigidbody = base.rigidbody;
		if (rigidbody != null && !rigidbody.isKinematic)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.Sleep();
		}
	}

	private void OnRevived()
	{
		foreach (MonoBehaviour monoBehaviour in m_behaviours)
		{
			// Includes this component, which stayed enabled anyway.
			monoBehaviour.enabled = true;
		}
		base.collider.enabled = true;
	}
}
