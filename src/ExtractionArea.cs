/*
 * A trigger volume that tracks which civilians are inside and whether the local player is, and
 * deactivates any object whose CanPerformAction flag is set while inside. Civilians that enter can
 * be sent to a ground-level safe point.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExtractionArea : MonoBehaviour
{
	public List<Civilian> m_collectedCivilians = new List<Civilian>(16);

	public bool m_takeCiviliansToSafePoint;

	public Transform m_safePoint;

	private bool m_playerInExtractionArea;

	private void Awake()
	{
		// Reset to false on wake whatever the inspector says, so routing stays off until something
		// sets it.
		m_takeCiviliansToSafePoint = false;
		if (m_safePoint != null)
		{
			Vector3 position = m_safePoint.position;
			// Flattens the safe point to ground height, e.g. (4, 2.5, 9) becomes (4, 0, 9).
			position.y = 0f;
			m_safePoint.position = position;
		}
		GameObjectUtils.SetLayersRecursive(base.transform, LayerManager.m_playerTriggerLayerBit);
	}

	private void OnTriggerEnter(Collider other)
	{
		Civilian civilian = other.gameObject.GetComponent<Civilian>();
		// The Contains check keeps a civilian with several colliders from being listed twice.
		if (civilian != null && !m_collectedCivilians.Contains(civilian))
		{
			if (m_safePoint != null && m_takeCiviliansToSafePoint)
			{
				CharacterFollowObject followObject = civilian.GetComponent<CharacterFollowObject>();
				followObject.SetTargetPosition(m_safePoint.position);
			}
			m_collectedCivilians.Add(civilian);
		}
		LocalPlayer localPlayer = other.gameObject.GetComponent<LocalPlayer>();
		if (localPlayer != null)
		{
			m_playerInExtractionArea = true;
		}
	}

	private void OnTriggerStay(Collider other)
	{
		CanPerformAction actionPerformer = other.gameObject.GetComponent<CanPerformAction>();
		if (actionPerformer != null && actionPerformer.m_wantingAction)
		{
			Debug.Log("Exit the world " + actionPerformer.gameObject.name);
			actionPerformer.gameObject.SetActive(false);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		LocalPlayer localPlayer = other.gameObject.GetComponent<LocalPlayer>();
		if (localPlayer != null)
		{
			m_playerInExtractionArea = false;
			return;
		}
		Civilian civilian = other.gameObject.GetComponent<Civilian>();
		if (civilian != null)
		{
			m_collectedCivilians.Remove(civilian);
		}
	}

	public bool IsPlayerInArea()
	{
		// A disabled area reports no player even while the flag is still set.
		return base.enabled && m_playerInExtractionArea;
	}

	public int GetNumCiviliansInArea()
	{
		return m_collectedCivilians.Count;
	}
}
