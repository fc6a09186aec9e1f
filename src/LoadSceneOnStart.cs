using UnityEngine;
using System.Collections;

/// <summary>
/// Waits m_yieldFrames frames before adding the scene additively. A value of zero or less starts
/// the load on the first frame.
/// </summary>
class LoadSceneOnStart : MonoBehaviour
{	
	public string m_sceneToLoad = string.Empty;
	public int m_yieldFrames = 10;
	
	IEnumerator Start()
	{
		int i=0;
		
		while(i < m_yieldFrames)
		{
			// Each yield of 0 waits one frame.
			yield return 0;
			i++;
		}
		
		Device.ClearShaderCache();
		
		// This is no where near to being fully garunteed to happen on the next update; so any assumptions
		// should be checked off frame rate.
		Application.LoadLevelAdditiveAsync( m_sceneToLoad );
	}
}
