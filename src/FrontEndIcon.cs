/*
 * Shows one of several icon meshes on this object by copying the mesh, material and scale from a
 * named icon. Awake adds this object's own filter and renderer. It then collects the collection
 * object and its direct children, but only those that carry a MeshRenderer. SwitchToIcon copies
 * from the first collected icon whose name matches, and changes nothing when no name matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrontEndIcon : MonoBehaviour 
{	
	public GameObject	m_iconCollection;

	private MeshFilter	m_meshFilter;
	private MeshRenderer	m_meshRenderer;
	private List<GameObject> m_icons = new List<GameObject>();

	public void Awake()
	{
		m_meshFilter = gameObject.AddComponent<MeshFilter>();
		m_meshRenderer = gameObject.AddComponent<MeshRenderer>();

		if((bool)m_iconCollection)
		{
			// add the parent
			if( m_iconCollection.GetComponent<MeshRenderer>() != null)
			{
				m_icons.Add(m_iconCollection);
			}

			// add all the children
			for(int i = 0; i < m_iconCollection.transform.childCount; ++i)
			{
				if( m_iconCollection.transform.GetChild( i ).GetComponent<MeshRenderer>() != null)
				{
					m_icons.Add(m_iconCollection.transform.GetChild( i ).gameObject);
				}
			}
		}

	}

	// swap object name for icon
	public void SwitchToIcon(string name)
	{
		foreach(GameObject icon in m_icons)
		{
			if(icon.name == name)
			{
				m_meshFilter.mesh = icon.GetComponent<MeshFilter>().mesh;
				// The icon's world scale becomes this object's local scale, so the sizes agree
				// only if this object's parent is unscaled.
				transform.localScale = icon.transform.lossyScale;
				m_meshRenderer.material =  icon.GetComponent<MeshRenderer>().material;
				return;
			}
		}
	}
}
