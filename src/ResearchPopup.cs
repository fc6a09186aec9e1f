/*
 * Popup that starts hidden and, when enabled or disabled, toggles both its own hierarchy and a
 * separate overlay model; button presses are only logged.
 */
using System;
using UnityEngine;

public class ResearchPopup : MonoBehaviour
{
	public GameObject m_overlayModel;

	void Awake()
	{
		gameObject.SetActive(false);
	}
	
	public void OnEnable()
	{
		GameObjectUtils.EnableRecursive(transform, true);
		// m_overlayModel must be assigned, since both OnEnable and OnDisable use it without a
		// check.
		GameObjectUtils.EnableRecursive(m_overlayModel.transform, true);
	}

	void OnDisable()
	{
		GameObjectUtils.EnableRecursive(transform, false);
		GameObjectUtils.EnableRecursive(m_overlayModel.transform, false);
	}

	public void OnButtonPressed(String buttonName)
	{
		Debug.Log("Button: "+buttonName);
	}
}
