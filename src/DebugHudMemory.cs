/*
 * Shows Android memory figures on screen. Start fetches the ActivityManager from the current Unity
 * activity and allocates one MemoryInfo, but only when running on Android. OnGUI then refills that
 * same object on each GUI pass and prints available memory, the low-memory threshold and the
 * low-memory flag. Off Android both fields stay null and nothing is drawn.
 */
using UnityEngine;

public class DebugHudMemory : MonoBehaviour
{
	AndroidJavaObject m_activityManager;
	AndroidJavaObject m_memoryInfo;
	
	void Start()
	{
		if( JNIUtils.RunningOnAndroid() )
		{
			AndroidJavaClass actClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			// The using block disposes the activity proxy once the service has been fetched. The
			// ActivityManager reference is kept.
			using( AndroidJavaObject actObj = actClass.GetStatic<AndroidJavaObject>("currentActivity") )
			{
				m_activityManager = actObj.Call<AndroidJavaObject>( "getSystemService", "activity" );
				if (m_activityManager != null)
				{
				    m_memoryInfo = new AndroidJavaObject( "android.app.ActivityManager$MemoryInfo" );
				}
			}
		}
	}
	
	void OnGUI()
	{
		if (m_activityManager != null && m_memoryInfo != null)
		{
		    {
		        // getMemoryInfo fills the passed object in place, so the Get calls below read this
		        // pass's values.
		        m_activityManager.Call( "getMemoryInfo", m_memoryInfo );
	
		        long availMem = m_memoryInfo.Get<long>( "availMem" );
		        bool lowMemory = m_memoryInfo.Get<bool>( "lowMemory" );
		        long threshold = m_memoryInfo.Get<long>( "threshold" );
					
				GUI.color = Color.white; 
			    GUILayout.Label( string.Format( "avail: {0}\t\tthreshold: {1}\t\tlow: {2}", NGUIUtils.GetNiceNumber(availMem), NGUIUtils.GetNiceNumber(threshold), lowMemory) );
		    }
		}
	}
}
