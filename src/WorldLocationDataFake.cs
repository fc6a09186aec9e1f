/*
 * Singleton that also runs in the editor. It indexes each RegionDataFake under this object by an
 * integer id and loads or saves the hierarchy as CSV. Awake derives each id from a name hash,
 * prefixed by "parent." when the parent also carries a RegionDataFake. GetRegion recomputes that
 * hash from names, looks up a raw id, or finds the nearest region by position. Reading and writing
 * go through the RegionDataFake on this object, which acts as the root.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[ExecuteInEditMode]
public class WorldLocationDataFake : MonoBehaviour 
{
	/// <summary>
	/// Dictionary.Add in Awake throws if two regions hash to the same id, such as two children with
	/// the same name under one parent.
	/// </summary>
	Dictionary<int, RegionDataFake> m_regions = new Dictionary<int, RegionDataFake>(256);
	
	static private WorldLocationDataFake g_instance = null;
	
	static public WorldLocationDataFake Instance()
	{
		return g_instance;
	}
	
	// Use this for initialization
	void Awake ()
	{
		g_instance = this;
		
		RegionDataFake[] regions = gameObject.GetComponentsInChildren<RegionDataFake>();
		foreach (RegionDataFake region in regions)
		{
			int id;
			if (region.transform.parent != null && region.transform.parent.GetComponent<RegionDataFake>() != null)
			{
				// A region named France under Europe gets the hash of "Europe.France". A region
				// whose parent has no RegionDataFake hashes only its own name.
				id = (region.transform.parent.name + "." + region.name).GetHashCode();
			}
			else
			{
				id = region.name.GetHashCode();
			}
			region.SetID(id);
			m_regions.Add(id, region);
		}
	}
	
	public RegionDataFake GetRegion(string parentName, string regionName)
	{
		int id;
		if (parentName.Length > 0)
		{
			id = (parentName + "." + regionName).GetHashCode();
		}
		else
		{
			id = regionName.GetHashCode();
		}
		// The indexer throws when the name pair is unknown, unlike GetRegion(int), which returns
		// null.
		RegionDataFake r = m_regions[id];
		return r;
	}
	
	public RegionDataFake GetRegion(int id)
	{
		RegionDataFake r;
		if (m_regions.TryGetValue(id, out r))
		{
			return r;
		}
		
		return null;
	}
	
	public RegionDataFake GetRegion(float longitude, float latitude)
	{
		Vector2 location = new Vector2(latitude, longitude);
		RegionDataFake closestRegion = null;
		float shortestDist = float.MaxValue;
		// Uses plain squared distance on the raw latitude and longitude values, with no
		// wrap-around. Returns null if no regions are indexed.
		foreach(RegionDataFake r in m_regions.Values)
		{
			Vector2 regionLocation = new Vector2(r.m_lat, r.m_long);
			float dist = (regionLocation - location).SqrMagnitude();
			if (dist < shortestDist)
			{
				shortestDist = dist;
				closestRegion = r;
			}
		}
		return closestRegion;
	}
	
	static Transform GetTransform()
	{
		return g_instance.transform;
	}
	
	public static void WriteRegions(CSVLogger logger)
	{
		RegionDataFake root = (g_instance.transform != null) ? g_instance.transform.GetComponent<RegionDataFake>() : null;
		if (root != null)
		{
			logger.WriteLine("REGION,PARENT,LATITUDE,LONGITUDE,MIN LAT,MAX LAT,MIN LONG,MAX LONG");
			root.WriteRegionData(logger);
		}
		else
		{
			Debug.LogWarning("Editor hasn't called update yet - cannot write region file");
		}
	}
	
	public static void ReadRegions(StreamReader reader)
	{
		Transform transform = GetTransform();
		if (transform != null)
		{
			// Skips the header row that WriteRegions writes.
			reader.ReadLine();
			
			RegionDataFake worldRegionDataFake = transform.GetComponent<RegionDataFake>();
			
			if (worldRegionDataFake == null)
			{
				worldRegionDataFake = transform.gameObject.AddComponent<RegionDataFake>();
			}
			else
			{
				// Existing children are destroyed, last first, so that the file rebuilds the
				// hierarchy. DestroyImmediate is used because this also runs in edit mode, where
				// Destroy is not allowed.
				for (int i = transform.childCount - 1; i >= 0; --i)
				{
					DestroyImmediate(transform.GetChild(i).gameObject);
				}
			}
			// The first data row is expected to be this object's own row, so the rows after it are
			// routed from here.
			worldRegionDataFake.ReadRegionData(reader);
		}
		else
		{
			Debug.LogWarning("Editor hasn't called update yet - cannot read region file");
		}		
	}
}
