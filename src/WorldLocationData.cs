/*
 * Scene singleton that owns a RegionData tree. The first region added becomes the root, whatever
 * its parentId. Later regions go under their parentId, and any id already present is ignored.
 */
using UnityEngine;

public class WorldLocationData : MonoBehaviour 
{
	RegionData m_rootRegion = null;
	
	static private WorldLocationData g_instance = null;
	
	// Use this for initialization
	void Awake ()
	{
		g_instance = this;
	}

	/// <summary>
	/// Coordinates that are not given default to latitude 50 and longitude 0.
	/// </summary>
	public void AddRegion(int id, string name, float lat=50.0f, float lon=0.0f, int parentId=-1)
	{
		RegionData region = GetRegion(id);
		if (region == null)
		{
			if (m_rootRegion == null)
			{
				m_rootRegion = new RegionData();
				m_rootRegion.m_id = id;
				m_rootRegion.m_name = name;
				m_rootRegion.m_lat = lat;
				m_rootRegion.m_long = lon;
			}
			else
			{
				m_rootRegion.AddRegion(id, name, lat, lon, parentId);
			}
		}
	}
	
	public RegionData GetRegion(int id)
	{
		if (m_rootRegion == null)
		{
			return null;
		}
		return m_rootRegion.FindRegion(id);
	}
	
	public RegionData GetRootRegion()
	{
		return m_rootRegion;
	}
	
	public RegionData GetParentRegion(int id)
	{
		// The root has no parent, so its id returns null, just as an unknown id does.
		if (m_rootRegion == null || m_rootRegion.m_id == id)
		{
			return null;
		}
		return m_rootRegion.GetParentRegion(id);
	}
	
	public static WorldLocationData Instance()
	{
		return g_instance;
	}
}
