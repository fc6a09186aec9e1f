/*
 * In the Windows editor with no FlowController, Start loads DebugLoadLevel and OnDestroy later
 * logs a warning; otherwise the object destroys itself immediately.
 */
using UnityEngine;

class DebugBootMission : MonoBehaviour
{
	private bool m_debugLoading = false;
	
    void Start()
    {
        if(FlowController.Instance() == null && Application.platform == RuntimePlatform.WindowsEditor)
        {
			m_debugLoading = true;
            Application.LoadLevel("DebugLoadLevel");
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
