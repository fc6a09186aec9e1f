/*
 * Activates the screen named in m_firstScreenType when enabled, then deactivates itself,
 * persisting across scene loads. HasJustStarted matches a screen name only while this object is
 * still active.
 */
using UnityEngine;
using System.Xml.Serialization;

public class FrontEndFlow : MonoBehaviour
{
	private static FrontEndFlow	g_instance = null;
	public string				m_firstScreenType;

	void Awake()
	{
		// singleton
		g_instance = this;		
		DontDestroyOnLoad( gameObject ); // Keep this object forever
	}

	void OnEnable()
	{
		if(m_firstScreenType == null)
		{
			return;
		}
		GameObject screen = FrontEndScreens.Instance().GetScreen( m_firstScreenType );
		if (screen != null)
		{
			screen.SetActive( true );
		}
		// After this, HasJustStarted returns false for every name.
		gameObject.SetActive( false );
	}

	public bool HasJustStarted( string typeName )
	{
		if (gameObject.activeInHierarchy && m_firstScreenType == typeName)
		{
			return true;
		}
		return false;
	}

	public static FrontEndFlow Instance()
	{
		return g_instance;
	}
}
