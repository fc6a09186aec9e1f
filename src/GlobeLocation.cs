/*
 * Gives a globe marker an ID and its shared data record, which GlobeDataController finds or
 * creates from the ID, name, locale and position. Later it forwards that record as "OnInit" to
 * sibling components. GlobeLocationRenderer calls Init on every location in name order, and calls
 * PostLinkInit only after all links are set up.
 */
using UnityEngine;

public class GlobeLocation : MonoBehaviour 
{
	public eLocale m_locale;
	private GlobeLocationData m_data = null;
	private int m_id = -1;

	public void Init(int id)
	{
		m_id = id;
		Vector2 longLat = Globe.Instance().GetLongLatFromLocal( transform.localPosition );
		m_data = GlobeDataController.Instance().FindOrCreateGlobeLocationData( m_id, name, m_locale, longLat, transform.position );
		gameObject.AddComponent<GlobeCulledObject>();
	}

	public void PostLinkInit()
	{
		// Every component on this object with an OnInit method receives the data, for example
		// GlobeInfectionLocation or GlobeSideMissionLocation.
		gameObject.SendMessage( "OnInit", m_data );
	}

	public int GetID()
	{
		return(m_id);
	}

	public GlobeLocationData GetData()
	{
		return(m_data);
	}

	/// <summary>
	/// Kept empty so GlobeLocationRenderer's SendMessage("OnProfileUpdated"), which requires a
	/// receiver, always finds one.
	/// </summary>
	public void OnProfileUpdated()
	{

	}

}
