/*
 * Holds the front-end screen objects set in the inspector, as a singleton. Both GetScreen
 * overloads scan m_screens in order. Each returns the first screen carrying the requested
 * component, looked up by generic type or by type-name string, or null when none matches.
 */
using UnityEngine;

public class FrontEndScreens : MonoBehaviour 
{		
	public GameObject[]		m_screens;

	private static FrontEndScreens	g_instance = null;

	void Awake()
	{
		g_instance = this;
	}

	public T GetScreen<T>() where T : Component 
	{		
		foreach (GameObject screen in m_screens)
		{
			T component = screen.GetComponent<T>();
			if (component)
			{
				return component;
			}
		}
		return null;
	}
	
	public GameObject GetScreen( string typeName )
	{		
		foreach (GameObject screen in m_screens)
		{
			Component component = screen.GetComponent( typeName );
			if ((bool)component)
			{
				return screen;
			}
		}
		return null;
	}

	// -------- singleton instance --------
	public static FrontEndScreens Instance()
	{
		return g_instance;
	}
	// -------- singleton instance --------
}
