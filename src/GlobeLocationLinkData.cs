using UnityEngine;

/// <summary>
/// The state of one link between two locations. The infection creeps along the link from either
/// end: the spread from A is how far, from 0 to 1, the infected line reaches from location A
/// towards B, and the spread from B the same from the other end. A link is fully infected once
/// the two lines meet or one of them reaches the far end.
/// </summary>
public class GlobeLocationLinkData
{
	private int m_id = -1;
	private string m_name = string.Empty;
	private int m_locationAID = -1;
	private int m_locationBID = -1;

	private float m_spreadFromA = 0.0f;
	private float m_spreadFromB = 0.0f;
	private bool m_isDoomsdayProtected = false;

	public GlobeLocationLinkData( int id, string name, int locationAID, int locationBID )
	{
		m_id = id;
		m_name = name;
		m_locationAID = locationAID;
		m_locationBID = locationBID;
	}

	public int GetID()
	{
		return m_id;
	}

	public string GetName()
	{
		return m_name;
	}

	public int GetLocationAID()
	{
		return m_locationAID;
	}

	public int GetLocationBID()
	{
		return m_locationBID;
	}

	public bool Connects( int locationAID, int locationBID )
	{
		return ( m_locationAID == locationAID && m_locationBID == locationBID ) || ( m_locationAID == locationBID && m_locationBID == locationAID );
	}

	/// <summary>
	/// The location at the other end from the given one.
	/// </summary>
	public int GetOtherLocationID( int locationID )
	{
		return ( locationID == m_locationAID ) ? m_locationBID : m_locationAID;
	}

	public float GetSpreadFromA()
	{
		return m_spreadFromA;
	}

	public float GetSpreadFromB()
	{
		return m_spreadFromB;
	}

	/// <summary>
	/// How far the infected line reaches from the given end.
	/// </summary>
	public float GetSpreadFrom( int locationID )
	{
		return ( locationID == m_locationAID ) ? m_spreadFromA : m_spreadFromB;
	}

	/// <summary>
	/// How far the infected line reaches towards the given end, from the other one.
	/// </summary>
	public float GetSpreadTowards( int locationID )
	{
		return ( locationID == m_locationAID ) ? m_spreadFromB : m_spreadFromA;
	}

	public bool IsFullyInfected()
	{
		return m_spreadFromA + m_spreadFromB >= 1.0f;
	}

	/// <summary>
	/// Lengthens the line from the given end, never past the point where it meets the line from
	/// the other end. Returns true when this made the link fully infected.
	/// </summary>
	public bool AddSpreadFrom( int locationID, float spread )
	{
		bool wasFullyInfected = IsFullyInfected();

		if( locationID == m_locationAID )
		{
			m_spreadFromA = Mathf.Min( m_spreadFromA + spread, 1.0f - m_spreadFromB );
		}
		else
		{
			m_spreadFromB = Mathf.Min( m_spreadFromB + spread, 1.0f - m_spreadFromA );
		}

		SigslotController.SendSignal( "OnLinkInfectionUpdated", this );

		if( !wasFullyInfected && IsFullyInfected() )
		{
			SigslotController.SendSignal( "OnLinkFullyInfected", this );
			return true;
		}

		return false;
	}

	/// <summary>
	/// Takes back the line from the given end, as when the location there is cleared of infection.
	/// </summary>
	public void ClearSpreadFrom( int locationID )
	{
		if( GetSpreadFrom( locationID ) <= 0.0f )
		{
			return;
		}

		if( locationID == m_locationAID )
		{
			m_spreadFromA = 0.0f;
		}
		else
		{
			m_spreadFromB = 0.0f;
		}

		SigslotController.SendSignal( "OnLinkInfectionUpdated", this );
	}

	public bool IsDoomsdayProtected()
	{
		return m_isDoomsdayProtected;
	}

	/// <summary>
	/// A protected link carries no more infection; its lines are cleared.
	/// </summary>
	public void SetDoomsdayProtected()
	{
		m_isDoomsdayProtected = true;
		m_spreadFromA = 0.0f;
		m_spreadFromB = 0.0f;
		SigslotController.SendSignal( "OnLinkInfectionUpdated", this );
	}

	public void ResetState()
	{
		m_spreadFromA = 0.0f;
		m_spreadFromB = 0.0f;
		m_isDoomsdayProtected = false;
	}

	public void SaveState( SaveProfileUtil profile )
	{
		profile.SerialiseValue( "m_spreadFromA", ref m_spreadFromA );
		profile.SerialiseValue( "m_spreadFromB", ref m_spreadFromB );
		profile.SerialiseValue( "m_isDoomsdayProtected", ref m_isDoomsdayProtected );
	}

	public void LoadState( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_spreadFromA", ref m_spreadFromA );
		profile.SerialiseValue( "m_spreadFromB", ref m_spreadFromB );
		profile.SerialiseValue( "m_isDoomsdayProtected", ref m_isDoomsdayProtected );
	}
}
