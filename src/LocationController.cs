/*
 * Singleton that reads one position from Unity's location service at start, and again on
 * RefreshLocation or ForceFindLocation. FindGpsLocation waits up to about 20 seconds for the
 * service to start. It then stores latitude and longitude and sets SUCCESSFULL, or else sets
 * FAILED. Callers poll GetStatus before reading the values. With m_continuous set, the service
 * keeps running after a fix.
 */
using UnityEngine;
using System.Collections;

public class LocationController : MonoBehaviour 
{	
	public enum eStatus
	{
		UNINITIALISED = 0,
		INITIALISING,
		SUCCESSFULL,
		FAILED
	};
	
	public bool m_continuous = false;	
	private float m_latitude = 0.0f;
	private float m_longitude = 0.0f;	
	private eStatus m_status = eStatus.UNINITIALISED;
    
	
	void Start () 
	{
		g_instance = this;
        StartCoroutine(FindGpsLocation(false));
	}
	
	IEnumerator FindGpsLocation(bool force)
	{
        // force skips only the user-permission check, and the service can still fail or time out
        // below.
        if(!Input.location.isEnabledByUser && !force)
        {
			m_status = eStatus.FAILED;
			yield break;
        }
		
		m_status = eStatus.INITIALISING;
		Input.location.Start(2000.0f);
	
	    int maxWait = 20;
	    while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0) 
		{
	        yield return new WaitForSeconds(1);
	        --maxWait;
	    }
	
	    // maxWait reaches 0 only after 20 one-second waits with the service still initialising.
	    if (maxWait < 1) 
		{
	        Debug.LogWarning("LocationController - init timed out with status: " + Input.location.status);
			m_status = eStatus.FAILED;
	        yield break;
	    }
	    
	    if (Input.location.status == LocationServiceStatus.Failed) 
		{
	        Debug.LogWarning("LocationController - unable to determine device location");
			m_status = eStatus.FAILED;
	        yield break;
	    }
	    else
		{
            if(Application.isEditor)
            {
                // Inside the editor a fixed position is used instead of the service data.
                m_latitude = 37.235f;
                m_longitude = -115.812f;
            }
            else
            {
				Debug.Log("LocationController - found location: " + Input.location.lastData.latitude + " " + Input.location.lastData.longitude + " " +
                     Input.location.lastData.altitude + " " + Input.location.lastData.horizontalAccuracy + " " + Input.location.lastData.verticalAccuracy + " " + Input.location.lastData.timestamp);
				m_latitude = Input.location.lastData.latitude;
				m_longitude = Input.location.lastData.longitude;
            }
			m_status = eStatus.SUCCESSFULL;
			
			if(!m_continuous)			
			{
				Input.location.Stop();
			}
	    }		
	}

    public void ForceFindLocation()
    {
        StartCoroutine(FindGpsLocation(true));
    }

	public void RefreshLocation()
	{
		if(m_status != eStatus.INITIALISING)
		{
            m_status = eStatus.INITIALISING;
			// Stops any running search on this component, including one started by
			// ForceFindLocation, before starting a fresh one. The whole step is skipped while
			// INITIALISING.
			StopAllCoroutines();
	        StartCoroutine(FindGpsLocation(false));
		}
	}
	
	public float GetLatitude()
	{
		return m_latitude;
	}
	
	public float GetLongitude()
	{
		return m_longitude;
	}
	
	public eStatus GetStatus()
	{
		return m_status;
	}
	

    private static LocationController g_instance = null;
    public static LocationController Instance() { return g_instance; }

}
