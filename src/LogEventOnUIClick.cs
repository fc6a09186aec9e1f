/*
 * Logs m_eventName through AnalyticsTracker on every click message. The shared parameter
 * dictionary gets the current stage index and total minutes played added.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogEventOnUIClick : MonoBehaviour
{	
	public string m_eventName = string.Empty;
	
	private void OnClick ()
	{
		Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
		parameters.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
		parameters.Add("TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed());
		AnalyticsTracker.Instance().LogEvent(m_eventName, parameters);
	}
}
