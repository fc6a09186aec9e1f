/*
 * Shows the extraction button only while the player is inside the extraction area and extraction
 * has not yet been called, and never during the first 20 seconds after Start. Clicking the button
 * calls for extraction. If the scene has no GameModeExtractionLogic, the widget switches itself
 * off.
 */
using UnityEngine;

class ExtractionWidget : MonoBehaviour
{
	GameModeExtractionLogic m_extractionLogic;
	
	bool m_enabled = false;
	
	float m_timeToAllowButtonToAppear = 0.0f;
	
	GameObject m_extractionButton = null;

	// Use this for initialization
	void Start ()
	{
		m_extractionButton = GameObjectUtils.FindChildTransform(transform, "ExtractionButton").gameObject;

		m_extractionLogic = FindObjectOfType(typeof(GameModeExtractionLogic)) as GameModeExtractionLogic;
		
		EnableButtton(false);
		
		if (m_extractionLogic == null)
		{
			// An inactive object gets no Update calls, so Update never reads the null logic.
			GameObjectUtils.SetActiveRecursively(gameObject, false);
		}
		
		m_timeToAllowButtonToAppear = Time.time + 20;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Time.time > m_timeToAllowButtonToAppear)
		{
			bool shouldBeActive = m_extractionLogic.IsPlayerInArea() && m_extractionLogic.IsExtractionCalled() == false;
			
			// Toggles only when the wanted state changes, not every frame.
			if (shouldBeActive != m_enabled)
			{
				EnableButtton(shouldBeActive);
			}
		}
	}
	
	void OnExtractionClicked()
	{
		m_extractionLogic.CallForExtraction(true, true);
	}
	
	void EnableButtton(bool toggle)
	{
		m_enabled = toggle;
		
		GameObjectUtils.SetActiveRecursively(m_extractionButton, toggle);
	}
}
