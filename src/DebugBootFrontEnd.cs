/*
 * In the Windows editor, when no FlowController exists and the scene is neither BootFrontEnd nor
 * ResultsScreen15, reloads BootFrontEnd and flags it so OnDestroy logs a warning; otherwise it
 * destroys itself at once.
 */
using UnityEngine;

class DebugBootFrontEnd : MonoBehaviour
{
	private bool m_debugLoading = false;

    void Awake()
    {
        if(FlowController.Instance() == null
			&& Application.loadedLevelName != "BootFrontEnd"
			&& Application.loadedLevelName != "ResultsScreen15"
			&& Application.platform == RuntimePlatform.WindowsEditor)
        {
			Debug.LogWarning("DEBUG BOOT FRONTEND");
			Application.LoadLevel("BootFrontEnd");
			m_debugLoading = true;
		}
		else
		{
			Destroy(gameObject);
		}
    }
	
	void OnDestroy()
	{
		if(m_debugLoading)
		{
			Debug.LogWarning("IGNORE ALL ERROR MESSAGES BEFORE THIS");
		}
	}
}
