/*
 * Logs m_eventName through AnalyticsTracker each time the object is re-enabled. The shared
 * parameter set gets the current stage and total minutes played added.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogEventOnEnable : MonoBehaviour
{
	public string m_eventName = string.Empty;
	private bool m_hasStarted;
	
	private void OnEnable ()
	{
		// The first OnEnable, at initial activation, only sets the flag.
		if (m_hasStarted)
		{
			Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
			parameters.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
			parameters.Add("TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed());
			AnalyticsTracker.Instance().LogEvent(m_eventName, parameters);
		}
		
		m_hasStarted = true;
	}
}
