using UnityEngine;

/// <summary>
/// Learns how much game time to allow for the globe to reach a number of infections. Infection
/// counts fall into buckets of m_bucketSize; each bucket has a time, starting from
/// m_startBucketTimes. When DynamicOutbreakControl moves to a new target it reports how the last
/// one went: a player who cleared the globe early, or held the infections below the target, makes
/// that bucket's time shorter (outbreaks come faster); one who fell behind makes it longer. The
/// learnt times are saved with the profile under "DynamicInfectionController".
/// </summary>
public class DynamicInfectionController : MonoBehaviour
{
    public float m_bucketSize = 5.0f;

    /// <summary>
    /// Game seconds allowed per bucket at the start of a profile; the last also serves every
    /// higher count.
    /// </summary>
    public float[] m_startBucketTimes = new float[] { 3600.0f, 5400.0f, 7200.0f, 9000.0f, 10800.0f };

    /// <summary>
    /// Share of each report that goes into a bucket's time.
    /// </summary>
    public float m_learnRate = 0.25f;

    public float m_minBucketTime = 600.0f;
    public float m_maxBucketTime = 21600.0f;

    private float[] m_bucketTimes = new float[0];

    private static DynamicInfectionController g_instance = null;

    public static DynamicInfectionController Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
        m_bucketTimes = (float[])m_startBucketTimes.Clone();
    }

    /// <summary>
    /// Game seconds to allow for the globe to reach the number of infections.
    /// </summary>
    public float GetTargetTimeForInfection(float numInfections)
    {
        if (m_bucketTimes.Length == 0)
        {
            return m_minBucketTime;
        }

        return m_bucketTimes[GetBucket(numInfections)];
    }

    /// <summary>
    /// The last target was numTargetInfections within targetTime; now numInfectionsReached are on
    /// the globe or on their way, with timeLeft of the target time unused (below 0 when overrun).
    /// The time the target would have needed at the pace seen moves the bucket's time.
    /// </summary>
    public void UpdateTimeForInfectionBucket(float numTargetInfections, float numInfectionsReached, float targetTime, float timeLeft)
    {
        if (m_bucketTimes.Length == 0 || numTargetInfections <= 0.0f)
        {
            return;
        }

        float timeTaken = targetTime - Mathf.Max(0.0f, timeLeft);
        if (timeTaken <= 0.0f)
        {
            return;
        }

        float pace = Mathf.Clamp(numInfectionsReached / numTargetInfections, 0.5f, 2.0f);
        float observedTime = timeTaken * pace;

        int bucket = GetBucket(numTargetInfections);
        float newTime = Mathf.Lerp(m_bucketTimes[bucket], observedTime, m_learnRate);
        m_bucketTimes[bucket] = Mathf.Clamp(newTime, m_minBucketTime, m_maxBucketTime);
    }

    private int GetBucket(float numInfections)
    {
        int bucket = Mathf.FloorToInt(numInfections / Mathf.Max(1.0f, m_bucketSize));
        return Mathf.Clamp(bucket, 0, m_bucketTimes.Length - 1);
    }

    private void OnResetProfile()
    {
        m_bucketTimes = (float[])m_startBucketTimes.Clone();
    }

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.PushPath("DynamicInfectionController");
        profile.SerialiseValue("m_bucketTimes", ref m_bucketTimes);
        profile.PopPath();
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.PushPath("DynamicInfectionController");
        profile.SerialiseValue("m_bucketTimes", ref m_bucketTimes);
        profile.PopPath();

        // A profile from a build with fewer buckets keeps the start times of the new ones.
        if (m_bucketTimes.Length < m_startBucketTimes.Length)
        {
            float[] bucketTimes = (float[])m_startBucketTimes.Clone();
            System.Array.Copy(m_bucketTimes, bucketTimes, m_bucketTimes.Length);
            m_bucketTimes = bucketTimes;
        }
    }
}
