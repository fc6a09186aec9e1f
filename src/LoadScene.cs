/*
 * Switches scenes by way of EmptyScene. The shader cache is cleared both before leaving the
 * current scene and before loading the requested one.
 */
using UnityEngine;

class LoadScene : MonoBehaviour
{
	string m_sceneToLoad = string.Empty;
	
	static LoadScene g_instance = null;
	public static LoadScene Instance() { return g_instance; }
	void Awake()
	{
		g_instance = this;
	}
	
	public void LoadLevel( string sceneName )
	{
		m_sceneToLoad = sceneName;
		Device.ClearShaderCache();
		Application.LoadLevel("EmptyScene");
	}
	
	void OnLevelWasLoaded(int levelIndex)
	{
		// Only the arrival of EmptyScene triggers a load, so the final scene does not cause
		// another reload.
		if( Application.loadedLevelName == "EmptyScene" )
		{
			Device.ClearShaderCache();
			Application.LoadLevel( m_sceneToLoad );
		}
	}	
}
