/*
 * Turns an animation curve into timed outbreak entries and scores itself for selection. Keys at
 * odd indices mark outbreaks: a key's time in hours opens a start window, the next key's time
 * closes it, and its value, truncated, is the infection count. Awake totals those counts and the
 * curve's length. AddToTimeline appends one randomly timed entry per outbreak and re-sorts the
 * shared list, while Score and Sort let the controllers rank timelines.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutbreakControlTimeline : MonoBehaviour
{
	[System.Serializable]
	public class OutbreakTimelineEntry
	{
		public float m_actualStartTime								=	0;
		
		public float m_minStartTime									=	0;
		public float m_maxStartTime									=	0;
		public int m_infections										=	0;
	}
	public AnimationCurve m_outbreakTimeLineCurve				=	new AnimationCurve();


	
	public NormalisedAnimationCurve m_scoreFromInfection = new NormalisedAnimationCurve();
	public NormalisedAnimationCurve m_scoreFromTime = new NormalisedAnimationCurve();
	public NormalisedAnimationCurve m_scoreFromTimesUsed = new NormalisedAnimationCurve();	
	
	private int m_infection																	=	0;	
	private float m_score																	=	0f;
	private int m_timesUsed																	=	0;
	
	private float m_secondsDuration;
	void Awake() {
		Keyframe[] keys = m_outbreakTimeLineCurve.keys;
		m_secondsDuration = MathUtils.HoursToSeconds( keys[keys.Length-1].time );  // this will always be the actual length ( as the last is made to be zero)
		
		m_infection = 0;
		// Example: keys (0,0), (1,3), (2,0), (4,5) and (5,0) give outbreaks of 3 and 5, so
		// m_infection is 8 and the duration is 5 hours.
		for(int i = 1; i < keys.Length-1; i+=2)
		{
			Keyframe node = keys[i];
			int numInfection = (int)node.value;
			
			m_infection += numInfection;
		}

	}
	
	
	void SaveToProfile( SaveProfileUtil profile )
	{
		// The use count is keyed by the GameObject's name, so timelines that share a name share
		// one key.
		profile.PushPath(name);

		profile.SerialiseValue("m_timesUsed",ref m_timesUsed);

		profile.PopPath();
	}
	
	void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.PushPath(name);

		profile.SerialiseValue("m_timesUsed",ref m_timesUsed);

		profile.PopPath();
	}


	
	public float AddToTimeline(ref List<OutbreakTimelineEntry> outbreakEntries)
	{
		Keyframe[] keys = m_outbreakTimeLineCurve.keys;
		float timeNow = TimeData.Instance().GetTimePassed();
		
		for(int i = 1; i < keys.Length-1; i+=2)
		{
			Keyframe node = keys[i];
			Keyframe node2 = keys[i+1];	// use to calculate the end time
			
			OutbreakTimelineEntry newEntry = new OutbreakTimelineEntry();
			// Windows are offsets from the current game time: a key at 1 hour followed by one at 2
			// hours allows a start 1 to 2 hours from now.
			newEntry.m_minStartTime = MathUtils.HoursToSeconds(node.time) + timeNow;
			newEntry.m_maxStartTime = MathUtils.HoursToSeconds(node2.time) + timeNow;
			newEntry.m_actualStartTime = Random.Range(newEntry.m_minStartTime,newEntry.m_maxStartTime);
		
			
			newEntry.m_infections = (int)node.value;
			
			
			outbreakEntries.Add(newEntry);
		}
		
		outbreakEntries.Sort(delegate (OutbreakTimelineEntry a, OutbreakTimelineEntry b) {	// just in case of overlapping ones etc
								
				if(a.m_actualStartTime < b.m_actualStartTime) 
					return -1;
				else if (a.m_actualStartTime > b.m_actualStartTime) 
					return 1;

				return 0;
			} );		
		
		// Returns the game time at which this timeline's curve ends.
		m_timesUsed ++;
		return timeNow + m_secondsDuration;
	}

	
	public void Score(int desiredInfections,float timeScale)
	{
		// Adds the infection-ratio term to the use term, then scales by the time term. For
		// example, 8 infections against 10 wanted evaluates the infection curve at 0.8.
		m_score = m_scoreFromInfection.Evaluate(m_infection / Mathf.Max(1,(float)desiredInfections));
		m_score += m_scoreFromTimesUsed.Evaluate(m_timesUsed);
		m_score *= m_scoreFromTime.Evaluate(timeScale);
	}
	
	public float GetScore()
	{
		return m_score;
	}
	
	public int GetNumTimesUsed()
	{
		return m_timesUsed;
	}
	
	public int GetInfection()
	{
		return m_infection;
	}
	
	/// <summary>
	/// Orders by descending score, and equal scores compare as 0.
	/// </summary>
	public static int Sort(OutbreakControlTimeline a, OutbreakControlTimeline b)
	{
		if(a.m_score > b.m_score)
		{
			return -1;
		}
		else if(a.m_score < b.m_score)
		{
			return 1;
		}
		return 0;
	
	}
}
