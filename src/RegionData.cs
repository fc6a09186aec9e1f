/*
 * Tree of regions, each with an id, a name, a latitude and a longitude, built and searched by
 * depth-first recursion through child lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class RegionData
{
	public float m_long = 0.0f;
	public float m_lat = 0.0f;
	public int m_id = -1;
	public string m_name = string.Empty;
	
	private List<RegionData> m_children = new List<RegionData>();
	
	public RegionData()
	{
	}
	
	/// <summary>
	/// Adds the region under each matching node that is reached, without searching below a match.
	/// Ids are not checked for duplicates, and nothing is added if no node matches parentId.
	/// </summary>
	public void AddRegion(int id, string name, float lat, float lon, int parentId = -1)
	{
		if (parentId == m_id)
		{
			RegionData regionData = new RegionData();
			regionData.m_id = id;
			regionData.m_name = name;
			regionData.m_lat = lat;
			regionData.m_long = lon;
			
			m_children.Add(regionData);
		}
		else
		{
			foreach (RegionData child in m_children)
			{
				child.AddRegion(id, name, lat, lon, parentId);
			}
		}
	}
	
	/// <summary>
	/// Pre-order search that returns the first node with this id, including this node itself, or
	/// null.
	/// </summary>
	public RegionData FindRegion(int id)
	{
		if (id == m_id)
		{
			return this;
		}

		foreach (RegionData child in m_children)
		{
			RegionData region = child.FindRegion(id);
			if (region != null)
			{
				return region;
			}
		}
		
		return null;
	}
	
	public RegionData GetParentRegion(int id)
	{
		foreach (RegionData child in m_children)
		{
			if (child.m_id == id)
			{
				return this;
			}
		}
		// Direct children are checked before any deeper level. The id of the node called on, or an
		// unknown id, gives null.
		foreach (RegionData child in m_children)
		{
			RegionData region = child.GetParentRegion(id);
			if (region != null)
			{
				return region;
			}
		}
		
		return null;
	}
	
	public int GetChildCount()
	{
		return m_children.Count;
	}

	public RegionData GetChild(int index)
	{
		return m_children[index];
	}
}
