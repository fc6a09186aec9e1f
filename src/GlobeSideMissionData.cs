using UnityEngine;

/// <summary>
/// A side mission (contract) as set up in the inspector: where it is played, how, and what it pays.
/// While active it is offered at one side mission location for a limited time; once the time runs
/// out with no helicopter sent, the offer is withdrawn.
/// </summary>
public class GlobeSideMissionData : MonoBehaviour
{
	public eLocale m_locale = eLocale.CITY;
	public eMode m_mode = eMode.EXTERMINATE;
	public eTimeOfDay m_timeOfDay = eTimeOfDay.DAY;
	/// <summary>
	/// Lowest infection level of the mission; the difficulty curve may raise it.
	/// </summary>
	public float m_infectionLevel = 0.5f;
	public MissionRewards m_rewards = new MissionRewards();
	/// <summary>
	/// The briefing, or its localisation key when localised strings are used.
	/// </summary>
	public string m_description = string.Empty;
	/// <summary>
	/// Game hours the offer stands.
	/// </summary>
	public float m_durationHours = 2.0f;

	private int m_locationID = -1;
	private float m_remainingTime = 0.0f;

	public string GetDescription()
	{
		if( BuildSettings.UseLocalisedStrings() )
		{
			return Localization.instance.Get( m_description );
		}
		return m_description;
	}

	/// <summary>
	/// The location the mission is offered at; -1 while it is not active.
	/// </summary>
	public int GetLocationID()
	{
		return m_locationID;
	}

	/// <summary>
	/// Game seconds left on the offer; below zero once it has run out.
	/// </summary>
	public float GetRemainingTime()
	{
		return m_remainingTime;
	}

	public bool IsActive()
	{
		return m_locationID != -1;
	}

	public void Activate( int locationID )
	{
		m_locationID = locationID;
		m_remainingTime = MathUtils.HoursToSeconds( m_durationHours );
	}

	public void Deactivate()
	{
		m_locationID = -1;
		m_remainingTime = 0.0f;
	}

	/// <summary>
	/// Counts the offer down; it goes below zero once it has run out.
	/// </summary>
	public void ApplyTimeLapse( float dt )
	{
		m_remainingTime -= dt;
	}

	public void SaveState( SaveProfileUtil profile )
	{
		profile.SerialiseValue( "m_locationID", ref m_locationID );
		profile.SerialiseValue( "m_remainingTime", ref m_remainingTime );
	}

	public void LoadState( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_locationID", ref m_locationID );
		profile.SerialiseValue( "m_remainingTime", ref m_remainingTime );
	}
}
