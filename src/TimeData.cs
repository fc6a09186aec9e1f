using UnityEngine;

/// <summary>
/// The stage clock and the acceleration bar. Game time runs through OnApplyTimeLapse (FETimeManager
/// sends it at GetTimeScale game seconds per real second); a stage lasts m_stageLengthHours of game
/// time, after which doomsday comes. The bar holds 0..1 of acceleration in m_numAccelerationSegments
/// segments: holding it runs the game at m_acceleratedTimeScale and drains it, a full bar lasting
/// m_fullBarSeconds; it recharges by real time, also while the game is off, and a recharged segment
/// becomes usable only once it is complete. Saved with the profile under "TimeData".
/// </summary>
public class TimeData : MonoBehaviour
{
    public float m_stageLengthHours = 24.0f;
    public float m_timeScale = 20.0f;
    public float m_acceleratedTimeScale = 400.0f;

    public int m_numAccelerationSegments = 3;
    public float m_segmentRechargeMinutes = 60.0f;
    public float m_fullBarSeconds = 30.0f;

    private float m_timePassed = 0.0f;
    private float m_totalStageTimePlayed = 0.0f;
    private float m_totalSecondsPlayed = 0.0f;

    /// <summary>
    /// The bar's charge, including a segment still recharging.
    /// </summary>
    private float m_availableAcceleration = 1.0f;

    /// <summary>
    /// The part of the charge that can be used: whole recharged segments, plus what is left of a
    /// segment partly used.
    /// </summary>
    private float m_usableAcceleration = 1.0f;

    /// <summary>
    /// CurrentTime seconds up to which the recharge has been counted. The clock is read every
    /// frame, so its unsafe form is used: the server-corrected time once synced, the device clock
    /// before.
    /// </summary>
    private double m_lastRechargeTime = 0.0;

    private bool m_isUberAccelerating = false;
    private bool m_doomsdayReached = false;

    private static TimeData g_instance = null;

    public static TimeData Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    void Update()
    {
        m_totalSecondsPlayed += Time.deltaTime;

        Recharge();

        if (m_isUberAccelerating)
        {
            float used = Time.deltaTime / m_fullBarSeconds;
            m_usableAcceleration -= used;
            m_availableAcceleration -= used;

            if (m_usableAcceleration <= 0.0f)
            {
                m_availableAcceleration = Mathf.Max(0.0f, m_availableAcceleration - m_usableAcceleration);
                m_usableAcceleration = 0.0f;
                StopUberAcceleration();
            }
        }
    }

    #region Profile
    private void OnResetProfile()
    {
        m_timePassed = 0.0f;
        m_totalStageTimePlayed = 0.0f;
        m_totalSecondsPlayed = 0.0f;
        m_availableAcceleration = 1.0f;
        m_usableAcceleration = 1.0f;
        m_lastRechargeTime = CurrentTime.GetCurrentTimeInSecondsUnsafe();
        m_isUberAccelerating = false;
        m_doomsdayReached = false;
    }

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.PushPath("TimeData");
        profile.SerialiseValue("m_timePassed", ref m_timePassed);
        profile.SerialiseValue("m_totalStageTimePlayed", ref m_totalStageTimePlayed);
        profile.SerialiseValue("m_totalSecondsPlayed", ref m_totalSecondsPlayed);
        profile.SerialiseValue("m_availableAcceleration", ref m_availableAcceleration);
        profile.SerialiseValue("m_usableAcceleration", ref m_usableAcceleration);
        profile.SerialiseValue("m_lastRechargeTime", ref m_lastRechargeTime);
        profile.SerialiseValue("m_doomsdayReached", ref m_doomsdayReached);
        profile.PopPath();
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.PushPath("TimeData");
        profile.SerialiseValue("m_timePassed", ref m_timePassed);
        profile.SerialiseValue("m_totalStageTimePlayed", ref m_totalStageTimePlayed);
        profile.SerialiseValue("m_totalSecondsPlayed", ref m_totalSecondsPlayed);
        profile.SerialiseValue("m_availableAcceleration", ref m_availableAcceleration);
        profile.SerialiseValue("m_usableAcceleration", ref m_usableAcceleration);
        profile.SerialiseValue("m_lastRechargeTime", ref m_lastRechargeTime);
        profile.SerialiseValue("m_doomsdayReached", ref m_doomsdayReached);
        profile.PopPath();

        m_isUberAccelerating = false;

        // The time away from the game recharges the bar at once.
        Recharge();
    }
    #endregion

    #region Stage clock
    private void OnStartScenario()
    {
        m_timePassed = 0.0f;
        m_doomsdayReached = false;
    }

    /// <summary>
    /// Game time passes; reaching the end of the stage stops acceleration and signals OnDoomsday
    /// once.
    /// </summary>
    private void OnApplyTimeLapse(float dt)
    {
        m_timePassed += dt;
        m_totalStageTimePlayed += dt;

        if (!m_doomsdayReached && GetTimeRemaining() <= 0.0f)
        {
            m_doomsdayReached = true;
            StopUberAcceleration();
            SigslotController.SendSignal("OnDoomsday");
        }
    }

    /// <summary>
    /// Game seconds since the stage started.
    /// </summary>
    public float GetTimePassed()
    {
        return m_timePassed;
    }

    /// <summary>
    /// Game seconds left until doomsday, never below 0.
    /// </summary>
    public float GetTimeRemaining()
    {
        return Mathf.Max(0.0f, GetStageLength() - m_timePassed);
    }

    /// <summary>
    /// How far through the stage the clock is, 0..1.
    /// </summary>
    public float GetTimeProportion()
    {
        return Mathf.Clamp01(m_timePassed / GetStageLength());
    }

    /// <summary>
    /// Game seconds per real second.
    /// </summary>
    public float GetTimeScale()
    {
        return m_isUberAccelerating ? m_acceleratedTimeScale : m_timeScale;
    }

    /// <summary>
    /// Game seconds played in all stages of this profile.
    /// </summary>
    public float GetTotalStageTimePlayed()
    {
        return m_totalStageTimePlayed;
    }

    /// <summary>
    /// Whole minutes this profile has been played (paused time does not count).
    /// </summary>
    public int GetTotalMinutesPlayed()
    {
        return Mathf.FloorToInt(m_totalSecondsPlayed / 60.0f);
    }

    private float GetStageLength()
    {
        return m_stageLengthHours * 60.0f * 60.0f;
    }
    #endregion

    #region Acceleration bar
    public float GetAvailableTimeAcceleration()
    {
        return m_availableAcceleration;
    }

    public float GetVisualTimeAcceleration()
    {
        return m_usableAcceleration;
    }

    public bool IsTimeAccelerationAvailable()
    {
        return m_usableAcceleration > 0.001f;
    }

    public bool IsAccelerating()
    {
        return m_isUberAccelerating;
    }

    /// <summary>
    /// Starts the hold-to-accelerate, if any of the bar can be used.
    /// </summary>
    public void StartUberAcceleration()
    {
        if (IsTimeAccelerationAvailable() && !m_doomsdayReached)
        {
            m_isUberAccelerating = true;
        }
    }

    public void StopUberAcceleration()
    {
        m_isUberAccelerating = false;
    }

    /// <summary>
    /// Stops any acceleration, as when a mission starts. The hold-to-accelerate is the only kind.
    /// </summary>
    public void StopTimeAcceleration()
    {
        StopUberAcceleration();
    }

    public void FillAccelerationBar()
    {
        m_availableAcceleration = 1.0f;
        m_usableAcceleration = 1.0f;
        m_lastRechargeTime = CurrentTime.GetCurrentTimeInSecondsUnsafe();
    }

    /// <summary>
    /// Real seconds until the next segment can be used; 0 when the bar is full.
    /// </summary>
    public float GetTimeToReplenish()
    {
        if (m_availableAcceleration >= 1.0f)
        {
            return 0.0f;
        }

        float segments = m_numAccelerationSegments;
        float nextSegment = (Mathf.Floor(m_availableAcceleration * segments + 0.0001f) + 1.0f) / segments;
        return (nextSegment - m_availableAcceleration) * GetFullRechargeSeconds();
    }

    /// <summary>
    /// Tells the notifications when the next segment and the whole bar will be recharged.
    /// </summary>
    public void SetupNotifications()
    {
        if (NotificationManager.Instance() == null || m_availableAcceleration >= 1.0f)
        {
            return;
        }

        NotificationManager.Instance().SetBarSegmentRefillTime(GetTimeToReplenish());
        NotificationManager.Instance().SetBarCompletelyFullTime((1.0f - m_availableAcceleration) * GetFullRechargeSeconds());
    }

    private float GetFullRechargeSeconds()
    {
        return m_numAccelerationSegments * m_segmentRechargeMinutes * 60.0f;
    }

    /// <summary>
    /// Adds the charge for the real time since the last count, and makes complete segments usable.
    /// </summary>
    private void Recharge()
    {
        double now = CurrentTime.GetCurrentTimeInSecondsUnsafe();

        if (m_lastRechargeTime <= 0.0 || now < m_lastRechargeTime)
        {
            m_lastRechargeTime = now;
            return;
        }

        float elapsed = (float)(now - m_lastRechargeTime);
        m_lastRechargeTime = now;

        m_availableAcceleration = Mathf.Min(1.0f, m_availableAcceleration + elapsed / GetFullRechargeSeconds());

        float segments = m_numAccelerationSegments;
        float wholeSegments = Mathf.Floor(m_availableAcceleration * segments + 0.0001f) / segments;
        m_usableAcceleration = Mathf.Min(m_availableAcceleration, Mathf.Max(m_usableAcceleration, wholeSegments));
    }
    #endregion
}
