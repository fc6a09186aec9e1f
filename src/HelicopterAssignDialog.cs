/*
 * Shows a message and a ground report for a location with yes and no buttons; each button passes
 * its answer to the stored callback and then hides the dialog.
 */
using UnityEngine;

class HelicopterAssignDialog : MonoBehaviour
{
	YesNoCallback m_callback;
		
	GroundReportWidget m_report;
	
	void Awake()
	{
		m_report = gameObject.GetComponentInChildren<GroundReportWidget>();	
	}

	public void Init(string message, GlobeLocationData location, YesNoCallback callback)
	{
		m_callback = callback;	

		m_report.Init(location);		
		
		UILabel messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform,"MessageLabel");		
		messageLabel.text = message;
	}
	
	void OnYesClicked()
	{
		m_callback(true);
		
		GameObjectUtils.SetActiveRecursively(gameObject, false);	
	}
	
	void OnNoClicked()
	{
		m_callback(false);
		
		GameObjectUtils.SetActiveRecursively(gameObject, false);	
	}	
}
