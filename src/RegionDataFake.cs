/*
 * Mirrors a region hierarchy on the Transform tree, each node holding a latitude, a longitude and
 * bounds, and moves it to and from eight-column CSV rows. WriteRegionData writes this node's row
 * with its parent's name, then recurses pre-order into children that carry the component.
 * ReadRegionData handles one line per call and routes it to the node that line names: this node, a
 * child found or created by name, or the nearest ancestor that matches the parent column.
 */
using UnityEngine;
using System;
using System.IO;

public class RegionDataFake : MonoBehaviour
{
	public float m_long = 0.0f;
	public float m_lat = 0.0f;

	public float m_minLatBounds = 0.0f;
	public float m_maxLatBounds = 0.0f;
	public float m_minLongBounds = 0.0f;
	public float m_maxLongBounds = 0.0f;
	
	/// <summary>
	/// Column indices of a CSV row, in the order WriteRegionData writes them.
	/// </summary>
	private enum eCsvToken
	{
		REGION = 0,
		PARENT,
		LATITUDE,
		LONGITUDE,

		MIN_LAT,
		MAX_LAT,
		MIN_LONG,
		MAX_LONG,
	};	
	
	int m_id = -1;
	
	public void SetID(int id)
	{
		m_id = id;
	}

	public int GetID()
	{
		return m_id;
	}

	public void WriteRegionData(CSVLogger logger, Transform parent = null)
	{
		string parentName = (parent == null) ? string.Empty : parent.name;
		// do this region
		logger.WriteLine(	transform.name + "," + 
							parentName + "," + 
							this.m_lat + "," + 
							this.m_long + "," +

							this.m_minLatBounds + "," +
							this.m_maxLatBounds + "," +
							this.m_minLongBounds + "," +
							this.m_maxLongBounds);
			
		// do children
		for (int i = 0; i < transform.childCount; ++i)
		{
			RegionDataFake rd = transform.GetChild(i).GetComponent<RegionDataFake>();
			if (rd != null)
			{
				rd.WriteRegionData(logger, transform);
			}
		}
	}
	
	public void ReadRegionData(StreamReader reader, string currentLine = null)
	{
		// A non-null line was already read by another node and routed here.
		if (currentLine == null)
		{
            currentLine = reader.ReadLine();
		}
		
		// we're going to assume that the parent node's row always comes first in the file
        if (currentLine == null)
        {
            // Every handled row starts the next read from inside this call, so nesting grows by
            // one level per row.
            return;
        }
		string[] csvEntry = currentLine.Split(',');
		string parentName;
		if (name == csvEntry[(int)eCsvToken.REGION])
		{
			m_lat = float.Parse(csvEntry[(int)eCsvToken.LATITUDE]);
			m_long = float.Parse(csvEntry[(int)eCsvToken.LONGITUDE]);

			m_minLatBounds = float.Parse(csvEntry[(int)eCsvToken.MIN_LAT]);
			m_maxLatBounds = float.Parse(csvEntry[(int)eCsvToken.MAX_LAT]);
			m_minLongBounds = float.Parse(csvEntry[(int)eCsvToken.MIN_LONG]);
			m_maxLongBounds = float.Parse(csvEntry[(int)eCsvToken.MAX_LONG]);
			
			ReadRegionData(reader);
		}
		else if (name == (parentName = csvEntry[(int)eCsvToken.PARENT]))
		{
			// make the child
			Transform child = transform.FindChild(csvEntry[(int)eCsvToken.REGION]);
			if (child == null)
			{
				GameObject curObject = new GameObject(csvEntry[(int)eCsvToken.REGION]);
				child = curObject.transform;
				child.parent = transform;
			}
			
			RegionDataFake rd = child.GetComponent<RegionDataFake>();
			if (rd == null)
			{
				rd = child.gameObject.AddComponent<RegionDataFake>();
			}
			
			rd.ReadRegionData(reader, currentLine);
		}
		else
		{
			// Example with rows World, Europe under World, France under Europe, Asia under World:
			// France's node gets the Asia row and matches neither branch. It walks up past Europe
			// to World, which creates Asia. If no ancestor matches, the row is dropped and reading
			// stops.
			Transform ancestor = transform.parent;
			while (ancestor != null && ancestor.name != csvEntry[(int)eCsvToken.PARENT])
			{
				ancestor = ancestor.parent;
			}
			if (ancestor != null)
			{
				RegionDataFake rd = ancestor.GetComponent<RegionDataFake>();
				if (rd != null)
				{
					rd.ReadRegionData(reader, currentLine);
				}
			}
		}
	}
}
