/*
 * Creates epicentres at set game hours, in array order. The index of the next entry is saved, so a
 * loaded game does not repeat earlier epicentres.
 */
using UnityEngine;

/// <summary>
/// Controls our epicentre locations
/// </summary>

public class EpicentreControl : MonoBehaviour
{
	[System.Serializable]
	public class EpicentreTimelineEntry
	{
		public StartEpicentreParams m_params		=	new StartEpicentreParams();
		public float m_startHour					= 	0.5f;
	}
	
	public EpicentreTimelineEntry[] m_epicentreStarts;
	private int m_nextStartParamIndex				=	0;
	
	void SaveToProfile( SaveProfileUtil profile )
	{
		profile.SerialiseValue("m_nextStartParamIndex",ref m_nextStartParamIndex);		
	}
	
	void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_nextStartParamIndex",ref m_nextStartParamIndex);			
	}
	
	void OnApplyTimeLapse(float dt)
	{
		if(m_nextStartParamIndex >= m_epicentreStarts.Length) 
		{
			return;	
		}
		
		float hoursPassed = MathUtils.SecondsToHours(TimeData.Instance().GetTimePassed());
		// At most one epicentre is created per call, so an entry whose hour has already passed
		// waits until the entry before it has fired.
		if(hoursPassed > m_epicentreStarts[m_nextStartParamIndex].m_startHour)
		{
			m_epicentreStarts[m_nextStartParamIndex].m_params.CreateEpicentre();
			++m_nextStartParamIndex;	
		}
	}
}
