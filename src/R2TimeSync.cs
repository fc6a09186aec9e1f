/*
 * Keeps an offset between the device clock and a server clock fetched over HTTP, and exposes the
 * estimated server time in seconds. get_server_time contacts the server only when more than
 * SYNC_TIME_INTERVAL seconds have passed since the last successful sync, or when forced; otherwise
 * it recomputes server time from the stored offset. When the app resumes from pause, all sync
 * state is wiped and SyncFromResume holds a pause request, retrying every two seconds until a sync
 * succeeds. m_isBusy marks a request in flight and lets the coroutines wait for one another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class R2TimeSync : MonoBehaviour
{
    private static R2TimeSync g_instance = null;
	#region Variables
	private const int SYNC_TIME_INTERVAL = 60;
    private int m_lastLocalTs = 0;
    /// <summary>
    /// Server time minus local time from the last successful response. m_lastGoodTsDelta holds the
    /// same value but is not wiped on resume, and it is the fallback when a request fails.
    /// </summary>
    private int m_syncedTsDelta = 0;
    private int m_lastGoodTsDelta = 0;
	private int m_serverTime = 0;
    private bool m_isBusy = false;
    private bool m_isStarted = false;
    private bool m_syncingFromResume = false;
	#endregion

    #region MonoBehaviour Methods
    void Awake()
    {
        g_instance = this;
    }

    void Start()
    {
        SyncTimeWithServer();
        m_isStarted = true;
    }
    #endregion

    #region Public Methods
	public void SyncTimeWithServer()
	{
		// Activates the object and the component first, because a coroutine cannot start on an
		// inactive object.
		this.gameObject.SetActive( true );
		this.enabled = true;

		if (!m_isBusy)
		{
			StartCoroutine( get_server_time(false) );
		}
	}
    
    /// <summary>
    /// Returns 0 before the first sync and right after a resume wipes the state.
    /// </summary>
    public float GetLocalTimeDelta()
    {
        return (float)m_syncedTsDelta;
    }
    #endregion

    #region Public Functions
    public bool IsBusy()
    {
        return m_isBusy;
    }

    public int GetServerTimeInSeconds()
    {
        return m_serverTime;
    }

    public void ForceResyncFromResume()
    {
        OnApplicationPause(false);
    }
    #endregion

    #region Internal and Private Methods
    /// <summary>
    /// Also runs from ForceResyncFromResume with paused set to false. It is ignored before Start
    /// has run and while a resume sync is already in progress.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (!m_syncingFromResume && m_isStarted)
        {
            m_lastLocalTs = 0;
            m_syncedTsDelta = 0;
			m_serverTime = 0;

            // Sync on resume
            if (!paused)
            {
                StartCoroutine(SyncFromResume());
            }
        }
    }

    private IEnumerator SyncFromResume()
    {
        m_syncingFromResume = true;
        var previousDelta = m_syncedTsDelta;

        // Wait for existing sync
        while (m_isBusy)
        {
            yield return 0;
        }

        // A pause request is held from here until a sync succeeds.
        TimeScaleController.Instance().AddPauseRequest(this.gameObject, 0f);

        while (!HasSynced())
        {
            // Wait for existing sync
            while (m_isBusy)
            {
                yield return 0;
            }

            // Sync if we need to
            if (!HasSynced())
            {
				// Forced so the interval check cannot skip the request.
				StartCoroutine(get_server_time(true));
            }

            // Wait for sync
            while (m_isBusy)
            {
                yield return 0;
            }

            // Wait a bit for internet to reappear
            if (!HasSynced())
            {
                // Measured in real time, which keeps advancing even when the time scale is
                // lowered.
                float timeToResume = Time.realtimeSinceStartup + 2.0f;
                while (timeToResume > Time.realtimeSinceStartup)
                {
                    yield return 0;
                }
            }

            yield return 0;
        }

        // If it is different then warn
        if (previousDelta != 0)
        {
            // For example, deltas of 3600 and 3500 differ by 100, which is above the 60-second
            // threshold, so an analytics event is logged.
            if (Mathf.Abs(previousDelta - m_syncedTsDelta) > 60.0f)
            {
                Debug.LogWarning("FUDGE " + Mathf.Abs(previousDelta - m_syncedTsDelta));

                var eventParams = AnalyticsTracker.Instance().GetParamsDictionary();
                eventParams.Add("Previous Delta", previousDelta.ToString());
                eventParams.Add("New Delta", m_syncedTsDelta.ToString());
                AnalyticsTracker.Instance().LogEvent("System And Server Time Delta changed", eventParams);
            }
            else
            {
                Debug.LogWarning("OK " + Mathf.Abs(previousDelta - m_syncedTsDelta));
            }
        }

        TimeScaleController.Instance().RemovePauseRequest(this.gameObject);
        m_syncingFromResume = false;
    }

    public bool HasSynced()
    {
        // Local timestamps are positive, so 0 means no successful sync since start or since the
        // last resume.
        return (m_lastLocalTs > 0);
    }

	private IEnumerator get_server_time(bool forceSync)
	{
	    int localTs = (int)CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe();

        int timeSinceLastCheck = Mathf.Abs(localTs - m_lastLocalTs);

		if(timeSinceLastCheck < 0 
			|| timeSinceLastCheck > SYNC_TIME_INTERVAL
            || forceSync)
		{
			m_isBusy = true;

            // Waits for the settings singleton, which may not exist yet when Start runs.
            while(R2Settings.Instance()==null)
            {
                yield return 0;
            }

			
			string url = R2Settings.Instance().TimeSyncURL();

			HTTP.Request request = new HTTP.Request("GET", url);
			request.AddHeader("X-R2-Developer", R2Settings.Instance().DevToken());
			request.Send();

			while( !request.isDone )
			{
				yield return 0;
			}
			// Cleared before the response is checked, so a failed request also frees the busy
			// flag.
			m_isBusy = false;

			if( request.response == null )
			{
				// On failure the last good offset is applied to the current clock. m_lastLocalTs
				// is left unchanged, so HasSynced keeps its earlier answer.
				m_serverTime = (int)CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe() + m_lastGoodTsDelta;
				yield break;
			}
			if( request.response.status != 200 )
			{
				m_serverTime = (int)CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe() + m_lastGoodTsDelta;
				yield break;
			}
			localTs = (int)CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe();
			// The body is parsed as an integer number of seconds; for example, server 1000 and
			// local 990 give a delta of 10.
			m_syncedTsDelta = int.Parse(request.response.Text) - localTs;
			m_lastGoodTsDelta = m_syncedTsDelta;
			m_lastLocalTs = localTs;
		}
		// Reached when no request was needed or after a success, and uses the stored delta.
		m_serverTime = localTs + m_syncedTsDelta;
	}

    void OnDestroy()
    {
        g_instance = null;
    }
    #endregion

    #region Static Access
    public static R2TimeSync Instance()
    {
        return g_instance;
    }
    #endregion
}
