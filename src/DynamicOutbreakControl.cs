/*
 * Paces random outbreaks so the infections on the globe move toward targets drawn at random.
 * OnStartScenario queues the start timeline and sets the first target. After that, each
 * OnApplyTimeLapse draws a new target when the current one times out. It also builds heat on every
 * check while no outbreak runs, and once heat passes 1 it queues the entries of a child timeline.
 * Queued entries stay sorted by start time, and the earliest one starts once game time passes it.
 * Targets, heat and the queue are saved and loaded with matching keys.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicOutbreakControl : MonoBehaviour
{
	// tweakable
	public float m_desiredInfectionToHeatIncrease			=	0.05f;
	public int m_minNumInfections							= 5;
	public int  m_maxNumInfections							= 25;
	public OutbreakControlTimeline m_startTimeline;
	
	// saved
	private List<OutbreakControlTimeline.OutbreakTimelineEntry>	m_outbreakEntries 		= new List<OutbreakControlTimeline.OutbreakTimelineEntry>(64);
	
	/// <summary>
	/// Counts down lapsed game time. At zero a heat check runs and the timer resets to
	/// HEAT_CHECK_TIME, or to twice that when no timeline scores high enough.
	/// </summary>
	private float m_timeToHeatCheck							=	HEAT_CHECK_TIME;
	private float m_heat 									= 0;

	private float m_timeToNextTarget;
	private float m_lastTargetInfections;
	private float m_lastTargetTime;
	private float m_lastOutbreakTime 						= 0;
	/// <summary>
	/// Infections still wanted beyond those attached or queued. Each queued timeline lowers it, and
	/// it is clamped at zero only when a new target is drawn.
	/// </summary>
	private float m_desiredInfectionToAdd;
	/// <summary>
	/// m_totalAdded and m_numTargetsSet hold the sum and count of every raw target drawn; they
	/// steer later draws back toward the middle of the min-max range.
	/// </summary>
	private float m_totalAdded;
	private int m_numTargetsSet;

	private OutbreakControlTimeline[] m_timelines;
	
	private float m_previousSetInfectionScale				=	0.5f;
	private const float HEAT_CHECK_TIME						=	60;
	
	void Awake()
	{
		// Includes inactive children. SortTimelines reorders this array in place, so an index into
		// it is only meaningful right after sorting.
		m_timelines = gameObject.GetComponentsInChildren<OutbreakControlTimeline>(true);
	}
	
	void OnSaveTweaks( SaveProfileUtil profile )
	{
		profile.PushPath("DynamicOutbreakControl");
		profile.SerialiseValue("m_desiredInfectionToHeatIncrease",ref m_desiredInfectionToHeatIncrease);
		profile.SerialiseValue("m_minNumInfections",ref m_minNumInfections);
		profile.SerialiseValue("m_maxNumInfections",ref m_maxNumInfections);
		profile.PopPath();
	}	
	
	void OnLoadTweaks(LoadProfileUtil profile )
	{
		profile.PushPath("DynamicOutbreakControl");
		profile.SerialiseValue("m_desiredInfectionToHeatIncrease",ref m_desiredInfectionToHeatIncrease);
		profile.SerialiseValue("m_minNumInfections",ref m_minNumInfections);
		profile.SerialiseValue("m_maxNumInfections",ref m_maxNumInfections);
		profile.PopPath();
	}
	
	void SaveToProfile( SaveProfileUtil profile )
	{
		profile.SerialiseValue("m_outbreakEntries",ref m_outbreakEntries);

		profile.SerialiseValue("m_lastOutbreakTime",ref m_lastOutbreakTime);
		profile.SerialiseValue("m_timeToHeatCheck",ref m_timeToHeatCheck);
		profile.SerialiseValue("m_heat",ref m_heat);
		profile.SerialiseValue("m_previousSetInfectionScale",ref m_previousSetInfectionScale);
		profile.SerialiseValue("m_timeToNextTarget",ref m_timeToNextTarget);
		profile.SerialiseValue("m_lastTargetInfections",ref m_lastTargetInfections);
		profile.SerialiseValue("m_lastTargetTime",ref m_lastTargetTime);
		profile.SerialiseValue("m_desiredInfectionToAdd",ref m_desiredInfectionToAdd);
		profile.SerialiseValue("m_totalAdded",ref m_totalAdded);
		profile.SerialiseValue("m_numTargetsSet",ref m_numTargetsSet);


	}
	
	void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_outbreakEntries",ref m_outbreakEntries);
		
		profile.SerialiseValue("m_lastOutbreakTime",ref m_lastOutbreakTime);
		profile.SerialiseValue("m_timeToHeatCheck",ref m_timeToHeatCheck);
		profile.SerialiseValue("m_heat",ref m_heat);
		profile.SerialiseValue("m_previousSetInfectionScale",ref m_previousSetInfectionScale);
		profile.SerialiseValue("m_timeToNextTarget",ref m_timeToNextTarget);
		profile.SerialiseValue("m_lastTargetInfections",ref m_lastTargetInfections);
		profile.SerialiseValue("m_lastTargetTime",ref m_lastTargetTime);
		profile.SerialiseValue("m_desiredInfectionToAdd",ref m_desiredInfectionToAdd);
		profile.SerialiseValue("m_totalAdded",ref m_totalAdded);
		profile.SerialiseValue("m_numTargetsSet",ref m_numTargetsSet);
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

			// The start timeline's total infections become the first target, and
			// DynamicInfectionController supplies the countdown for reaching it.
			m_lastTargetInfections = m_startTimeline.GetInfection();
			m_timeToNextTarget = DynamicInfectionController.Instance().GetTargetTimeForInfection(m_lastTargetInfections);
		}
	}
	
	void OnApplyTimeLapse(float dt)
	{

		m_timeToNextTarget -= dt;
		// A new target is drawn when the countdown ends, or earlier when nothing remains to add
		// and there are neither attached nor queued infections.
		if(m_timeToNextTarget < 0 || ( m_desiredInfectionToAdd < float.Epsilon && GetNumInfectionsOnGlobe() == 0) ) // reached
		{
			// Reports the previous target, what was reached plus what was still wanted, and the
			// time given against the time left, before these values are overwritten.
			DynamicInfectionController.Instance().UpdateTimeForInfectionBucket( m_lastTargetInfections , GlobeDataController.Instance().GetNumAttachedInfections() + m_desiredInfectionToAdd , m_lastTargetTime,m_timeToNextTarget);

			
			
			
			float minInfections = m_minNumInfections;
			float maxInfections = m_maxNumInfections;
			
			// Example with min 5 and max 25: mid is 15. An average of 18 gives delta -3 and a
			// range of 2 to 25, which pulls draws down; an average of 12 gives a range of 5 to 28.
			// The first draw uses the plain range.
			if(m_numTargetsSet > 0)
			{
				float mid = (m_minNumInfections + m_maxNumInfections)*0.5f;
				float avr = m_totalAdded/m_numTargetsSet;
				float delta = mid - avr;  // if delta is -ve then we should be lowering it as the previous values have been too high, which is when the avr > mid
				
				if(avr >mid)
				{
					minInfections += delta;
				}
				else
				{
					maxInfections +=	delta;
				}
			}
			
			
			m_desiredInfectionToAdd = Random.Range(minInfections,maxInfections);
			
			// The whole draw is recorded before existing infections are subtracted, so the average
			// tracks targets rather than additions.
			m_totalAdded += m_desiredInfectionToAdd;
			
			m_desiredInfectionToAdd -= GetNumInfectionsOnGlobe();	// we only want the delta
			m_desiredInfectionToAdd = Mathf.Max(0,m_desiredInfectionToAdd);

			m_lastTargetInfections = m_desiredInfectionToAdd + GetNumInfectionsOnGlobe();
			

				
			m_timeToNextTarget = DynamicInfectionController.Instance().GetTargetTimeForInfection( m_desiredInfectionToAdd + GetNumInfectionsOnGlobe() );
			m_lastTargetTime = m_timeToNextTarget;
			
			m_numTargetsSet ++;			
		}
		
		
		m_timeToHeatCheck -= dt;
		// Checks stop once 0.3 hours or less of game time remain.
		if(m_timeToHeatCheck < 0 && TimeData.Instance().GetTimeRemaining() > MathUtils.HoursToSeconds(0.3f))
		{
			// Passes a third of the wanted infections, truncated: 10 wanted gives 3.
			OutbreakDataController.Instance().SetLinkSpreadByInfectedPotentialOutbreak( (int)(m_desiredInfectionToAdd*0.33f) );
			
			if(OutbreakDataController.Instance().IsOutbreakInProgress() == false)
			{
				m_heat += GetExtraHeat();
			}
				
			m_timeToHeatCheck = HEAT_CHECK_TIME;
			
			if(m_heat > 1)
			{
				// One timeline is picked at random among those within 90% of the best score, and
				// only if the best score exceeds 0.1.
				int possible = SortTimelines( (int)Mathf.Max(1,m_desiredInfectionToAdd) );
				if(m_timelines[0].GetScore() > 0.1f)
				{
					int id = Random.Range(0,possible);
					m_timelines[id].AddToTimeline(ref m_outbreakEntries);
					Debug.LogWarning("ADDING TIMELINE "+m_timelines[id].name+"  desiredDelta="+m_desiredInfectionToAdd);
						
					// This can leave the wanted amount negative until the next target is drawn.
					m_desiredInfectionToAdd -= m_timelines[id].GetInfection();
					m_heat = 0;					
				}
				else
				{
					Debug.LogWarning("NO TIMELINES AVAILABLE");
					// Heat stays above 1, so the later check tries again.
					m_timeToHeatCheck = HEAT_CHECK_TIME*2;
				}
			}
		}
		
		
		float time = TimeData.Instance().GetTimePassed();
		// At most one entry starts per call, and index 0 holds the earliest start.
		if(m_outbreakEntries.Count > 0 && time > m_outbreakEntries[0].m_actualStartTime)
		{
			OutbreakDataController.Instance().StartRandomOutbreak(m_outbreakEntries[0].m_infections);
			m_outbreakEntries.RemoveAt(0);
			m_lastOutbreakTime = time;
		}
			

	}
	
	/// <summary>
	/// Scores every timeline, sorts them best first and returns how many at the front score
	/// strictly above 90% of the best; the result is at least 1. Example: scores 1.0, 0.95 and 0.8
	/// give a cut-off of 0.9 and return 2.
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
	
	/// <summary>
	/// Attached infections plus the infections of queued entries that have not started yet.
	/// </summary>
	int GetNumInfectionsOnGlobe()
	{
		int total = GlobeDataController.Instance().GetNumAttachedInfections();
		foreach(OutbreakControlTimeline.OutbreakTimelineEntry item in m_outbreakEntries)
		{
			total += item.m_infections;
		}
		return total;		
	}
	
	/// <summary>
	/// Heat grows with the wanted amount and shrinks as the globe fills toward m_maxNumInfections.
	/// Example: 10 wanted, 5 on the globe and a max of 25 give 10 × 0.8 × 0.05 = 0.4. Above the
	/// maximum the result is negative, and heat falls.
	/// </summary>
	float GetExtraHeat()
	{
		float infectionsOnGlobe = GetNumInfectionsOnGlobe();
		float infectionRemainingPropToMax = 1-(infectionsOnGlobe/m_maxNumInfections);
		
		return m_desiredInfectionToAdd*infectionRemainingPropToMax*m_desiredInfectionToHeatIncrease;
		
	}
	
	public void DebugPrintTimelineScores()
	{

	}
}
