using System.Collections.Generic;
using UnityEngine;

public class ExtractionArea : MonoBehaviour
{
	/// <summary>
	/// Civilians currently inside the trigger; Contains prevents duplicates.
	/// </summary>
	public List<Civilian> m_collectedCivilians = new List<Civilian>(16);

	public bool m_takeCiviliansToSafePoint;

	public Transform m_safePoint;

	private bool m_playerInExtractionArea;

	private void Awake()
	{
		m_takeCiviliansToSafePoint = false;
		if (m_safePoint != null)
		{
			Vector3 position = m_safePoint.position;
			// The safe point is flattened to ground height once, in Awake.
			position.y = 0f;
			m_safePoint.position = position;
		}
		// Moves the whole hierarchy onto the player trigger layer so the triggers fire.
		GameObjectUtils.SetLayersRecursive(base.transform, LayerManager.m_playerTriggerLayerBit);
	}

	private void OnTriggerEnter(Collider other)
	{
		Civilian component = other.gameObject.GetComponent<Civilian>();
		if (component != null && !m_collectedCivilians.Contains(component))
		{
			if (m_safePoint != null && m_takeCiviliansToSafePoint)
			{
				CharacterFollowObject component2 = component.GetComponent<CharacterFollowObject>();
				component2.SetTargetPosition(m_safePoint.position);
			}
			m_collectedCivilians.Add(component);
		}
		LocalPlayer component3 = other.gameObject.GetComponent<LocalPlayer>();
		if (component3 != null)
		{
			m_playerInExtractionArea = true;
		}
	}

	private void OnTriggerStay(Collider other)
	{
		CanPerformAction component = other.gameObject.GetComponent<CanPerformAction>();
		if (component != null && component.m_wantingAction)
		{
			Debug.Log("Exit the world " + component.gameObject.name);
			// Objects that request an action inside the area leave the world by being deactivated.
			component.gameObject.SetActive(false);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		LocalPlayer component = other.gameObject.GetComponent<LocalPlayer>();
		if (component != null)
		{
			m_playerInExtractionArea = false;
			// The player exit returns early; the player is never treated as a civilian.
			return;
		}
		Civilian component2 = other.gameObject.GetComponent<Civilian>();
		if (component2 != null)
		{
			m_collectedCivilians.Remove(component2);
		}
	}

	public bool IsPlayerInArea()
	{
		// A disabled area never reports the player inside, which is how the tutorial hides
		// extraction.
		return base.enabled && m_playerInExtractionArea;
	}

	public int GetNumCiviliansInArea()
	{
		return m_collectedCivilians.Count;
	}
}
