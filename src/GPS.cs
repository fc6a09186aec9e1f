/*
 * Singleton component that reads the device position through a native bridge library and keeps the
 * last valid longitude and latitude. RefreshGPS starts the bridge query as a coroutine. Callers
 * poll IsBusy until it clears, then check HasGoodGPS and read GetLastGoodLonLat. The stored
 * position is replaced only by a successful fix that is in range and not (0,0), so a failed
 * refresh leaves the earlier value and flag in place. Awake sets the static instance, so
 * Instance() returns null before then.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class GPS : MonoBehaviour 
{
    enum eStatus
    {
        UNINITIALISED,
        INITIALISING,
        SUCCESSFUL,
        FAILED
    };

    [DllImport("javabridge")]
    private static extern void GpsStart();

    [DllImport("javabridge")]
    private static extern void GpsStop();

    [DllImport("javabridge")]
    private static extern bool GpsHasFinished();

    [DllImport("javabridge")]
    private static extern bool GpsWasSuccessful();

    [DllImport("javabridge")]
    private static extern double GpsGetLongitude();

    [DllImport("javabridge")]
    private static extern double GpsGetLatitude();


    private eStatus m_status;
    /// <summary>
    /// Holds (float.MinValue, float.MinValue) until a valid fix arrives, with x as longitude and y
    /// as latitude.
    /// </summary>
    private Vector2 m_lastGoodGPS = Vector2.one * float.MinValue;
    private bool m_hasGoodGPS = false;
    private float m_meterAccuracy = 100.0f;

    public void RefreshGPS()
    {
        
        // A call made while a query is running is ignored, so this method never starts a second
        // bridge query on top of one in flight.
        if (m_status != eStatus.INITIALISING)
        {
            StartCoroutine(QueryGPS_Android());
        }
    }

    private IEnumerator QueryGPS_Android()
    {
        m_status = eStatus.INITIALISING;
        GpsStart();
        while (!GpsHasFinished())
        {
            // Polls the native side once per frame until it reports completion.
            yield return 0;
        }
        // Leaving INITIALISING here is what releases IsBusy for pollers such as GPSController.
        m_status = GpsWasSuccessful() ? eStatus.SUCCESSFUL : eStatus.FAILED;
        if (m_status == eStatus.SUCCESSFUL)
        {
            float lon = (float)GpsGetLongitude();
            float lat = (float)GpsGetLatitude();

            // Rejects longitude outside -180..180 and latitude outside -90..90, and also drops the
            // exact (0,0) pair.
            if (lon >= -180.0f && lon <= 180.0f && lat >= -90.0f && lat <= 90.0f)
            {
                if (lon != 0.0f || lat != 0.0f)
                {
                    m_lastGoodGPS.x = (float)GpsGetLongitude();
                    m_lastGoodGPS.y = (float)GpsGetLatitude();
                    m_hasGoodGPS = true;
                }
            }
        }

        // Stops the native query whether or not the fix was accepted.
        GpsStop();
    }

    private IEnumerator QueryGPS_Unity()
    {
        if (!Input.location.isEnabledByUser)
        {
            Debug.Log("GPS: gps services are disabled");
            m_status = eStatus.FAILED;
            yield break;
        }

        m_status = eStatus.INITIALISING;
        Input.location.Start(m_meterAccuracy);

        int maxWait = 20;
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            --maxWait;
        }

        if (maxWait < 1)
        {
            Debug.LogWarning("GPS: init timed out with status: " + Input.location.status);
            m_status = eStatus.FAILED;
        }
        else if (Input.location.status == LocationServiceStatus.Failed)
        {
            Debug.LogWarning("GPS: unable to determine device location");
            m_status = eStatus.FAILED;
        }
        else
        {
            m_lastGoodGPS.x = Input.location.lastData.longitude;
            m_lastGoodGPS.y = Input.location.lastData.latitude;
            m_hasGoodGPS = true;
            m_status = eStatus.SUCCESSFUL;
        }

        Input.location.Stop();
    }

    public bool IsBusy()
    {
        return m_status == eStatus.INITIALISING;
    }

    public bool HasGoodGPS()
    {
        return m_hasGoodGPS;
    }

    public Vector2 GetLastGoodLonLat()
    {
        return m_lastGoodGPS;
    }

    void Awake()
    {
        g_instance = this;
    }

    private static GPS g_instance = null;
    public static GPS Instance() { return g_instance; }

}
