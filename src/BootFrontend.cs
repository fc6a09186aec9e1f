/*
 * Runs the boot splash sequence. Awake hides the logos, shows the spinner and black panel, blocks
 * UI input, keeps the screen awake and, on Android, registers a Java exception handler. The Start
 * coroutine then waits a few frames and boots the game flow. It shows one or two logos for timed
 * intervals, reveals the loading logo, and waits until the extraction, globe data and globe
 * singletons exist. Finally it fades every child renderer out and destroys itself, and UI input
 * stays ignored until that fade ends.
 */
using System.Collections;
using UnityEngine;

class BootFrontend : MonoBehaviour
{
	public GameObject m_prinetiaLogo;
	public GameObject m_sylaVoLogo;
	public GameObject m_LoadingScreenLogo;
	public GameObject m_LoadingScreenSpinner;
	public GameObject m_blackPanel;
	private UILabel 	m_loadingText;
	/// <summary>
	/// Number of frames Start yields before it calls BootGame; 10 by default.
	/// </summary>
	public int m_yieldFrames = 10;
	
	void Awake()
	{
		Device.ClearShaderCache();
        UICamera.ignoreInput = true;
		// Takes the first UILabel under the spinner, inactive ones included, so the loading text
		// can be relocalised later; the spinner must have at least one label.
		m_loadingText = m_LoadingScreenSpinner.GetComponentsInChildren<UILabel>(true)[0];
		GameObjectUtils.SetActiveRecursively(m_prinetiaLogo, false);
		GameObjectUtils.SetActiveRecursively(m_sylaVoLogo, false);
		GameObjectUtils.SetActiveRecursively(m_LoadingScreenLogo, false);
		GameObjectUtils.SetActiveRecursively(m_LoadingScreenSpinner, true);
		GameObjectUtils.SetActiveRecursively(m_blackPanel, true);
        // -1 is Unity's SleepTimeout.NeverSleep, keeping the screen on while loading.
        Screen.sleepTimeout = -1;
		
		SetupExceptionHandler();
    }
	
	IEnumerator Start()
	{
		// if we don't waint a few frames the getSystemTime/LocalTime can return the wrong value aparently
		int i = 0;
		while(i < m_yieldFrames)
		{
			yield return null;
			i++;
		}
		
		FlowController.Instance().BootGame();
		// Only Android with a Chinese system language takes the two-logo path, showing
		// m_sylaVoLogo first.
		bool chinese = Application.platform == RuntimePlatform.Android && LocaleAndroid.GetLanguageName () == "Chinese";
		GameObjectUtils.SetActiveRecursively(m_prinetiaLogo, !chinese);
		GameObjectUtils.SetActiveRecursively(m_sylaVoLogo, chinese);
		// Both waits measure from the same startTime: on the Chinese path m_sylaVoLogo shows until
		// 2 s and m_prinetiaLogo until 4 s, because the timeout is raised by 2; otherwise
		// m_prinetiaLogo shows for 3 s.
		double timeout = chinese ? 2.0f : 3.0f;
		double startTime = CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe();
		while (CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe() - startTime < timeout)
		{
			yield return null;
		}

		if (chinese)
		{
			timeout += 2.0f;
			GameObjectUtils.SetActiveRecursively(m_prinetiaLogo, true);
			GameObjectUtils.SetActiveRecursively(m_sylaVoLogo, false);
			
			yield return null;
			yield return null;
			
			while (CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe() - startTime < timeout)
			{
				yield return null;
			}

			if (Localization.instance != null)
			{
				// The language is set before the loading string is read, so the label gets the
				// Chinese text.
				Localization.instance.currentLanguage = "Chinese";
			}
			
			m_loadingText.text = Localization.instance.Get("TEXT_Loading_Loading");
		}
		
		GameObjectUtils.SetActiveRecursively(m_LoadingScreenLogo, true);
		GameObjectUtils.SetActiveRecursively(m_blackPanel, false);
		GameObjectUtils.SetActiveRecursively(m_prinetiaLogo, false);
		
		yield return null;
		yield return null;
		
		// Polls once per frame with no timeout, so boot stays here until all three singletons
		// exist.
		while(ExtractionData.Instance() == null || GlobeDataController.Instance() == null || Globe.Instance()==null)
		{
			yield return null;
		}
		
		GameObjectUtils.SetActiveRecursively(m_LoadingScreenSpinner, false);

        // Renderers are collected once and reused by every frame of the fade.
        Renderer[] loading_logo_renderers = gameObject.GetComponentsInChildren<Renderer>();

        float alpha = 1f;
        
		while (alpha > 0f)
		{
            // Alpha drops by 0.5 per second, so the fade from 1 to 0 lasts about 2 seconds;
            // materials without a _Color property keep their colour.
            alpha = Mathf.MoveTowards(alpha, 0f, 0.5f * Time.deltaTime);

            foreach (Renderer renderer in loading_logo_renderers)
            {
                if (renderer.material.HasProperty("_Color"))
                {
                    Color colour = renderer.material.GetColor("_Color");
                    colour.a = alpha;
                    renderer.material.SetColor("_Color", colour);
                }
            }

			yield return null;
		}
		
		UICamera.ignoreInput = false;
		
		Destroy(gameObject);
	}
	
	void SetupExceptionHandler()
	{
		// Only Android sets up the handler; it is passed the device's unique identifier and a
		// final flag that is false for production servers and true otherwise.
		if(JNIUtils.RunningOnAndroid())
		{
			using(AndroidJavaClass exceptionHandlerClass = new AndroidJavaClass("com.prinetia.android.PrineTiaExceptionHandler"))
			{
				if(BuildSettings.UseProductionServers())
				{
					exceptionHandlerClass.CallStatic("SetupHandler", "PRODUCTION_APP_ID", "API_KEY", SystemInfo.deviceUniqueIdentifier, false);
				}
				else
				{
					exceptionHandlerClass.CallStatic("SetupHandler", "DEVELOPMENT_APP_ID", "API_KEY", SystemInfo.deviceUniqueIdentifier, true);
				}
			}
		}
	}
}
