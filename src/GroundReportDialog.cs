/*
 * Wraps a GroundReportWidget: Init passes the location to it, and the continue click hides the
 * dialog.
 */
using UnityEngine;

class GroundReportDialog : MonoBehaviour 
{	
	GroundReportWidget m_report;
	
	void Awake()
	{
		m_report = gameObject.GetComponentInChildren<GroundReportWidget>();	
	}
	
	public void Init(GlobeLocationData location)
	{
		m_report.Init(location);
	}

	
	void OnContinueClicked()
	{		
		GameObjectUtils.SetActiveRecursively(gameObject, false);	
	}	
}
