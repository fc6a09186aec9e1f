using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The tower side of a location where a tower can be built: the tower standing there, if any, and
/// the links its gun can reach. It sits beside the GlobeLocationData on the location's object.
/// </summary>
public class GlobeTowerLocationData : MonoBehaviour
{
	private int m_locationID = -1;
	private GlobeTowerData m_tower = null;
	private List<GlobeLocationLinkData> m_targetLinks = new List<GlobeLocationLinkData>( 4 );

	public void Init( int locationID )
	{
		m_locationID = locationID;
	}

	public int GetLocationID()
	{
		return m_locationID;
	}

	public GlobeTowerData GetTower()
	{
		return m_tower;
	}

	public void SetTower( GlobeTowerData tower )
	{
		m_tower = tower;
	}

	/// <summary>
	/// A link a turret built here can fire along; each link is kept once, however often the globe
	/// scene adds it.
	/// </summary>
	public void AddTowerTargetLink( GlobeLocationLinkData link )
	{
		if( link != null && !m_targetLinks.Contains( link ) )
		{
			m_targetLinks.Add( link );
		}
	}

	public List<GlobeLocationLinkData> GetTargetLinks()
	{
		return m_targetLinks;
	}
}
