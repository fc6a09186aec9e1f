using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;

/* MonoBehaviour that owns the BI system.
 * Must be attached to a GameObject somewhere on the initial scene.
 */
public class R2BIAds : MonoBehaviour {
    /// <summary>
    /// Guards every native call, so log and shutdown are skipped until startup has run.
    /// </summary>
    private bool m_biInitialised = false;

    /*
 * Initialise the bi system with the premade unity JNI native methods.
 * 
 * Pass in the app token, the app id,  dev token, whether its on staging or production
 */
    [DllImport("javabridge")]
    private static extern void biStartup(string APP_TOKEN, string APP_UID, string DEV_TOKEN, bool useStaging, float lat, float lon);
    

    [DllImport("javabridge")]
    private static extern void biShutdown();

    /*
	 * Make BI Log call resets session timeout in the BI API
	 * Basicaly we call this to let it know the user is interacting with the game.
	 */
    [DllImport("javabridge")]
    private static extern void biDoLog();

    private IEnumerator Start() {
        if(JNIUtils.RunningOnAndroid()) {    
            
            // Startup takes a location, so wait until GPS has passed its uninitialised and
            // initialising states.
            while(GPSController.Instance() == null || GPSController.Instance().GetStatus() == GPSController.eStatus.UNINITIALISED || GPSController.Instance().GetStatus() == GPSController.eStatus.INITIALISING ) {
                yield return 0;    
            }
            
            // The staging flag is the inverse of the production switch. The y component is passed
            // as lat and x as lon.
            biStartup(R2Settings.Instance().GameToken(), R2Settings.Instance().AppUid(), R2Settings.Instance().DevToken(), !BuildSettings.UseProductionServers(), GPSController.Instance().GetLonLat().y, GPSController.Instance().GetLonLat().x);     
			m_biInitialised = true;
        }
    }

    void OnLevelWasLoaded(int levelIndex) {
        //Don't call OnLevelLoaded in EmptyScene becuase BI and Energy are still initializing
    	if(Application.loadedLevelName != "EmptyScene") {
	        if(JNIUtils.RunningOnAndroid()  && m_biInitialised) {
	         	biDoLog();   
	        }
   	 	}
	}
    void OnApplicationQuit () {
	    if(JNIUtils.RunningOnAndroid() && m_biInitialised) {
	      biShutdown();
		}
    }
    

}
