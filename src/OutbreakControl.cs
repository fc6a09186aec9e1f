using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Paces outbreaks so the number of attached infections follows a curve over the stage's elapsed
/// time proportion. OnStartScenario clears the queue and adds the start timeline's entries. Every
/// HEAT_CHECK_TIME of lapsed time, OnApplyTimeLapse adds heat from the shortfall between the curve
/// and the current infections while no outbreak runs. Past a heat of 1 it queues a child timeline
/// chosen by score. The earliest queued entry starts once game time passes its start time.
/// </summary>
public class OutbreakControl : MonoBehaviour {

	// tweakable
	
	public float m_desiredInfectionToHeatIncrease			=	0.05f;
	
	/// <summary>
	/// Maps the time proportion to a wanted number of attached infections, which is truncated to
	/// int when read.
	/// </summary>
	public NormalisedAnimationCurve m_stageTimeToMaxAttachedInfectionNodes = new NormalisedAnimationCurve();

	public OutbreakControlTimeline m_startTimeline;

	// serialised
	private List<OutbreakControlTimeline.OutbreakTimelineEntry>	m_outbreakEntries 		= new List<OutbreakControlTimeline.OutbreakTimelineEntry>(64);
	private float m_timeToHeatCheck							=	HEAT_CHECK_TIME;
	private float m_lastOutbreakTime 						= 0;
	private float m_heat 									= 0;
	
	private OutbreakControlTimeline[] m_timelines;
	
	private const float HEAT_CHECK_TIME						=	60;
	
	void Awake() {
		// Includes inactive children. SortTimelines reorders this array in place.
		m_timelines = gameObject.GetComponentsInChildren<OutbreakControlTimeline>(true);
	}
	
	// properties needed for tweaks
	
	void OnSaveTweaks( SaveProfileUtil profile )
	{
		profile.PushPath("OutbreakControl");
		
		m_stageTimeToMaxAttachedInfectionNodes.SaveToProfile("m_stageTimeToMaxAttachedInfectionNodes", profile);
		profile.SerialiseValue("m_desiredInfectionToHeatIncrease",ref m_desiredInfectionToHeatIncrease);
		profile.PopPath();
	}	
	
	void OnLoadTweaks(LoadProfileUtil profile )
	{
		profile.PushPath("OutbreakControl");
		
		m_stageTimeToMaxAttachedInfectionNodes.LoadFromProfile("m_stageTimeToMaxAttachedInfectionNodes", profile);
		profile.SerialiseValue("m_desiredInfectionToHeatIncrease",ref m_desiredInfectionToHeatIncrease);
		profile.PopPath();
	}
	
	void SaveToProfile( SaveProfileUtil profile )
	{
		profile.SerialiseValue("m_outbreakEntries",ref m_outbreakEntries);

		profile.SerialiseValue("m_lastOutbreakTime",ref m_lastOutbreakTime);
		profile.SerialiseValue("m_timeToHeatCheck",ref m_timeToHeatCheck);
		profile.SerialiseValue("m_heat",ref m_heat);
	}
	
	void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_outbreakEntries",ref m_outbreakEntries);
		
		profile.SerialiseValue("m_lastOutbreakTime",ref m_lastOutbreakTime);
		profile.SerialiseValue("m_timeToHeatCheck",ref m_timeToHeatCheck);
		profile.SerialiseValue("m_heat",ref m_heat);
	}
	
	void OnStartScenario()
	{
		m_lastOutbreakTime = 0;
		m_timeToHeatCheck = HEAT_CHECK_TIME;
		m_heat = 0;
		
		m_outbreakEntries.Clear();
		
		if(m_startTimeline != null)
		{
			m_startTimeline.AddToTimeline(ref m_outbreakEntries);
			Debug.LogWarning("ADDING TIMELINE "+m_startTimeline.name,m_startTimeline);
		}
	}
	
	void OnApplyTimeLapse(float dt)
	{
		m_timeToHeatCheck -= dt;
		// No checks run once 0.3 hours or less of game time remain.
		if(m_timeToHeatCheck < 0 && TimeData.Instance().GetTimeRemaining() > MathUtils.HoursToSeconds(0.3f))
		{
			OutbreakDataController outbreakControl = OutbreakDataController.Instance();
			
			int extraDesiredInfections = GetNumExtraDesiredInfections();
			// Uses integer division, so a shortfall of 7 gives 3.
			outbreakControl.SetLinkSpreadByInfectedPotentialOutbreak( extraDesiredInfections/2 );
			
			if(outbreakControl.IsOutbreakInProgress() == false)
			{
				// Example: a shortfall of 6 with the default 0.05 adds 0.3 per check, so heat
				// passes 1 on the fourth check with no outbreak running.
				m_heat += extraDesiredInfections*m_desiredInfectionToHeatIncrease;
			}
				
			m_timeToHeatCheck = HEAT_CHECK_TIME;
			
			if(m_heat > 1)
			{
				// The shortfall may be 0 here if heat was built earlier, and Score treats any
				// wanted count below 1 as 1.
				int possible = SortTimelines(extraDesiredInfections);
				// A timeline is queued only when the best score beats 0.1, and it is picked at
				// random among those within 90% of the best.
				if(m_timelines[0].GetScore() > 0.1f)
				{
					int id = Random.Range(0,possible);
					m_timelines[id].AddToTimeline(ref m_outbreakEntries);
					Debug.LogWarning("ADDING TIMELINE "+m_timelines[id].name+"  desiredDelta="+extraDesiredInfections);
					
					m_heat = 0;					
				}
				else
				{
					// no timelines available
					Debug.LogWarning("NO TIMELINES AVAILABLE");
					// Heat is left above 1, so the check after the doubled wait tries again.
					m_timeToHeatCheck = HEAT_CHECK_TIME*2;
				}
			}
		}
		
		
		float time = TimeData.Instance().GetTimePassed();
		// One entry starts per call. AddToTimeline keeps the list sorted, so index 0 is the
		// earliest.
		if(m_outbreakEntries.Count > 0 && time > m_outbreakEntries[0].m_actualStartTime)
		{
			OutbreakDataController.Instance().StartRandomOutbreak(m_outbreakEntries[0].m_infections);
			m_outbreakEntries.RemoveAt(0);
			m_lastOutbreakTime = time;
		}
			
		
	}

	/// <summary>
	/// Scores all timelines, sorts them best first in place and returns how many at the front score
	/// strictly above 90% of the best, at least 1. Example: scores 1.0, 0.95 and 0.9 return 2,
	/// because 0.9 is not above the cut-off.
	/// </summary>
	int SortTimelines(int infections)
	{
		float timeScale = TimeData.Instance().GetTimeProportion();
		foreach(OutbreakControlTimeline timeline in m_timelines)
		{
			timeline.Score(infections,timeScale);
		}
		
		System.Array.Sort(m_timelines,OutbreakControlTimeline.Sort);
		
		int possible = 1;
		float minScore = m_timelines[0].GetScore()*0.9f;
		while(possible < m_timelines.Length && m_timelines[possible].GetScore() > minScore)
		{
			possible ++;
		}

		return possible;
	}
	
	int GetNumExtraDesiredInfections()
	{
		
		float timeProportion = TimeData.Instance().GetTimeProportion();
		// Example: a curve value of 20, with 6 infections in queued entries and 8 attached, gives
		// 6. A negative shortfall is returned as 0.
		int desiredInfection = (int) m_stageTimeToMaxAttachedInfectionNodes.Evaluate(timeProportion); 
		
		// account for ones being done
		foreach(OutbreakControlTimeline.OutbreakTimelineEntry item in m_outbreakEntries)
		{
			desiredInfection -= item.m_infections;
		}
		
		int currentInfection = GlobeDataController.Instance().GetNumAttachedInfections();
		
		int extraDesiredInfections = desiredInfection - currentInfection;
		
		return Mathf.Max(0,extraDesiredInfections);
	}
	
	public void DebugPrintTimelineScores()
	{
		// Calls SortTimelines, so logging also overwrites the scores and reorders m_timelines.
		float timeScale = TimeData.Instance().GetTimeProportion();
		int extraDesiredInfections = GetNumExtraDesiredInfections();
		int infections = GlobeDataController.Instance().GetNumAttachedInfections();
		
		Debug.Log("infections="+infections+" desiredInfections="+extraDesiredInfections+" timeScale="+timeScale);
		
		int possible = SortTimelines(extraDesiredInfections);
		for(int i = 0;i < m_timelines.Length;i++)
		{
			string str = string.Empty;
			// The first possible entries are the ones a heat check could pick.
			if( i < possible)
			{
				str = "AVAILABLE "+m_timelines[i].name + " Score="+m_timelines[i].GetScore();
			}
			else
			{
				str = m_timelines[i].name + " Score="+m_timelines[i].GetScore();
			}
			
			str = str + " infections="+m_timelines[i].m_scoreFromInfection.Evaluate( infections );
			str = str + " timeScale="+m_timelines[i].m_scoreFromTime.Evaluate(timeScale);
			str = str + " used="+m_timelines[i].m_scoreFromTimesUsed.Evaluate( m_timelines[i].GetNumTimesUsed());
			
			Debug.Log(str);
		}
	}
	
	
}
