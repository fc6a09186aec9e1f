/*
 * Singleton that settles on one longitude/latitude for the app by running a device GPS query
 * (Android only) alongside IP geolocation through GeoIP. Start launches both coroutines in the
 * same frame. A GPS fix overwrites an IP result whenever it arrives, and an IP result never
 * replaces a finished GPS fix. FAILED is set only by the last source to finish, and only while
 * neither has produced a position. With m_useFakeGPS set, the configured coordinates are used and
 * no query runs. Callers read GetStatus or GetSuccessful, then GetLonLat.
 */
using UnityEngine;
using System.Collections;

public class GPSController : MonoBehaviour 
{	
    public bool m_useFakeGPS = false;
    public Vector2 m_FakeLonLat = new Vector2(-74.0064f, 40.7142f);

    public enum eStatus
    {
        UNINITIALISED,
        INITIALISING,
        FAILED,
        SUCCESSFUL_IP,
        SUCCESSFUL_GPS,
    };

    private eStatus m_status;
    private Vector2 m_lonLat = new Vector2(-0.137192f, 50.8242f);
    private bool m_gpsBusy;
    private bool m_ipBusy; 

	void Start () 
	{

        g_instance = this;

        if (m_useFakeGPS)
        {
            m_lonLat = m_FakeLonLat;
            m_status = eStatus.SUCCESSFUL_GPS;
            return;
        }

        m_status = eStatus.INITIALISING;
        // Marked busy before either coroutine runs, so a GPS failure that ends before the IP
        // lookup starts cannot set FAILED by itself.
        m_ipBusy = true;

        if (JNIUtils.RunningOnAndroid())
        {
            StartCoroutine(FindLocationFromGPS());
        }

        StartCoroutine(FindLocationFromIP());
	}
	
    IEnumerator FindLocationFromGPS()
    {
        m_gpsBusy = true;
        GPS.Instance().RefreshGPS();
        while (GPS.Instance().IsBusy())
        {
            yield return 0;
        }

        if (GPS.Instance().HasGoodGPS())
        {
            m_lonLat = GPS.Instance().GetLastGoodLonLat();
            m_status = eStatus.SUCCESSFUL_GPS;
        }
        else if (!m_ipBusy && m_status == eStatus.INITIALISING)
        {
            m_status = eStatus.FAILED;
        }
        
        m_gpsBusy = false;
    }

    IEnumerator FindLocationFromIP()
    {
        // GeoIP publishes its instance only after its own external-IP request ends, so this waits
        // for that first.
        while (GeoIP.Instance() == null)
        {
            yield return 0;
        }

        m_ipBusy = true;
        GeoIP.Instance().Lookup_HostIP();
        while (GeoIP.Instance().IsBusy())
        {
            yield return 0;
        }

        if (GeoIP.Instance().HasGoodLonLat() == false || GeoIP.Instance().GetLastGoodLonLat() == Vector2.zero)
        {
            GeoIP.Instance().Lookup_IPInfoDB();
            while (GeoIP.Instance().IsBusy())
            {
                yield return 0;
            }
        }

        if (GeoIP.Instance().HasGoodLonLat())
        {
            // An IP result is written while GPS is still running or when GPS has not succeeded, so
            // a later GPS fix can still replace it.
            if (m_gpsBusy || m_status != eStatus.SUCCESSFUL_GPS)
            {
                m_lonLat = GeoIP.Instance().GetLastGoodLonLat();
                m_status = eStatus.SUCCESSFUL_IP;
            }
        }
        else if(!m_gpsBusy && m_status == eStatus.INITIALISING)
        {
            m_status = eStatus.FAILED;
        }
        
        m_ipBusy = false;
    }

    public eStatus GetStatus()
    {
        return m_status;
    }

    public bool GetSuccessful()
    {
        return m_status == eStatus.SUCCESSFUL_GPS || m_status == eStatus.SUCCESSFUL_IP;
    }

    public Vector2 GetLonLat()
    {
        return m_lonLat;
    }

    private static GPSController g_instance = null;
    public static GPSController Instance() { return g_instance; }

}
