/*
 * Models a pot of free gold that grows with elapsed time and is shared out as random rewards,
 * pickups, side mission and protection mission rewards. OnApplyTimeLapse counts time down, and
 * when the countdown passes zero SampleCurve reads a cumulative reward curve and adds the growth
 * to the pot. The pot is then split into the counters that the Get... methods draw down.
 * OnZomberriesRewarded, registered with SigslotController in Start, takes awarded gold back out of
 * the pot. With m_useConstantValues set, the pot neither grows nor shrinks and rewards follow
 * fixed counts instead.
 */
using UnityEngine;
using System;

public class ZomberryPot : MonoBehaviour
{
	private const int MINUTES_BETWEEN_SAMPLES = 5;
	/// <summary>
	/// Five minutes expressed in seconds, i.e. 300.
	/// </summary>
	private const float TIME_BETWEEN_SAMPLES = MINUTES_BETWEEN_SAMPLES * 60.0f;

    /// <summary>
    /// Switches every reward method to the fixed-count behaviour and freezes the pot.
    /// </summary>
    public bool m_useConstantValues;
    private float m_zomberryPot;
    private float m_nextSampleTime;
    private float m_sampleTime;
    private float m_previouslySampled;
    private int m_numForSideMissions;
    private int m_numForProtectionMissions;
    private int m_numForPickups;
    /// <summary>
    /// A float because 20% of the pot is added to it on each sample, so fractions build up between
    /// draws.
    /// </summary>
    private float m_numForRandomRewards;

    public int m_numMissionsPerPickup = 1;
    /// <summary>
    /// Countdown lengths used by GetNumForRandomReward in constant mode, stepped through in order
    /// and held at the last entry.
    /// </summary>
    public int[] m_numUgradesPerRandomReward = new int[] { 3, 10, 15, 20 };
    private SecureInt m_randomRewardIndex = 0;
    private SecureInt m_numUpgradesToRandomReward = 0;

    public NormalisedAnimationCurve m_zomberryReward = new NormalisedAnimationCurve();
    public float m_minIncrease = 1.0f;
    public int m_minRewardForSideMission = 5;
    public int m_maxRewardForSideMission = 10;
    public int m_minRewardForProtectionMission = 5;
    public int m_maxRewardForProtectionMission = 10;
    public int m_maxNumForRandomReward = 2;
    public int m_maxNumForPickups = 3;

    // Singleton access
    private static ZomberryPot g_instance = null;
    public static ZomberryPot Instance() { return g_instance; }

    void Awake()
    {
        g_instance = this;
    }

	void Start()
	{
		// Hooks OnZomberriesRewarded up to the signal of that name.
		SigslotController.RegisterSlot(this, "OnZomberriesRewarded");
	}

    #region Serialisation /////////////////////////////

    private void OnSaveTweaks(SaveProfileUtil profile)
    {
        profile.PushPath("ZomberryPot");

        profile.SerialiseValue("m_minIncrease", ref m_minIncrease);
        profile.SerialiseValue("m_minRewardForSideMission", ref m_minRewardForSideMission);
        profile.SerialiseValue("m_maxRewardForSideMission", ref m_maxRewardForSideMission);
        profile.SerialiseValue("m_minRewardForProtectionMission", ref m_minRewardForProtectionMission);
        profile.SerialiseValue("m_maxRewardForProtectionMission", ref m_maxRewardForProtectionMission);
        profile.SerialiseValue("m_maxNumForRandomReward", ref m_maxNumForRandomReward);
        profile.SerialiseValue("m_maxNumForPickups", ref m_maxNumForPickups);
        m_zomberryReward.SaveToProfile("m_zomberryReward", profile);

        profile.SerialiseValue("m_useConstantValues", ref m_useConstantValues);
        profile.SerialiseValue("m_numMissionsPerPickup", ref m_numMissionsPerPickup);
        profile.SerialiseValue("m_numUgradesPerRandomReward", ref m_numUgradesPerRandomReward);

        profile.PopPath();
    }
    private void OnLoadTweaks(LoadProfileUtil profile)
    {
        profile.PushPath("ZomberryPot");

        profile.SerialiseValue("m_minIncrease", ref m_minIncrease);
        profile.SerialiseValue("m_minRewardForSideMission", ref m_minRewardForSideMission);
        profile.SerialiseValue("m_maxRewardForSideMission", ref m_maxRewardForSideMission);
        profile.SerialiseValue("m_minRewardForProtectionMission", ref m_minRewardForProtectionMission);
        profile.SerialiseValue("m_maxRewardForProtectionMission", ref m_maxRewardForProtectionMission);
        profile.SerialiseValue("m_maxNumForRandomReward", ref m_maxNumForRandomReward);
        profile.SerialiseValue("m_maxNumForPickups", ref m_maxNumForPickups);
        m_zomberryReward.LoadFromProfile("m_zomberryReward", profile);

        profile.SerialiseValue("m_useConstantValues", ref m_useConstantValues);
        profile.SerialiseValue("m_numMissionsPerPickup", ref m_numMissionsPerPickup);
        profile.SerialiseValue("m_numUgradesPerRandomReward", ref m_numUgradesPerRandomReward);

        profile.PopPath();
    }
	
	private void OnResetProfile()
	{
		m_zomberryPot = 0;
		m_sampleTime = 0;
		m_nextSampleTime = 0;
		m_previouslySampled = 0;
		m_numForSideMissions = 0;
		m_numForProtectionMissions = 0;
		m_numForPickups = 0;
		m_numForRandomRewards = 0;
        m_randomRewardIndex = 0;
        // Starts the constant-mode countdown at the first entry, so the array must not be empty.
        m_numUpgradesToRandomReward = m_numUgradesPerRandomReward[0];
	}

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.SerialiseValue("m_zomberryPot", ref m_zomberryPot);
        profile.SerialiseValue("m_sampleTime", ref m_sampleTime);
        profile.SerialiseValue("m_nextSampleTime", ref m_nextSampleTime);
        profile.SerialiseValue("m_previouslySampled", ref m_previouslySampled);
        profile.SerialiseValue("m_numForSideMissions", ref m_numForSideMissions);
        profile.SerialiseValue("m_numForProtectionMissions", ref m_numForProtectionMissions);
        profile.SerialiseValue("m_numForPickups", ref m_numForPickups);
        // The key ends in F, unlike the field name; saving and loading must keep using the same
        // string.
        profile.SerialiseValue("m_numForRandomRewardsF", ref m_numForRandomRewards);
        profile.SerialiseValue("m_randomRewardIndex", ref m_randomRewardIndex);
        profile.SerialiseValue("m_numUpgradesToRandomReward", ref m_numUpgradesToRandomReward);
    }
    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.SerialiseValue("m_zomberryPot", ref m_zomberryPot);
        profile.SerialiseValue("m_sampleTime", ref m_sampleTime);
        profile.SerialiseValue("m_nextSampleTime", ref m_nextSampleTime);
        profile.SerialiseValue("m_previouslySampled", ref m_previouslySampled);
        profile.SerialiseValue("m_numForSideMissions", ref m_numForSideMissions);
        profile.SerialiseValue("m_numForProtectionMissions", ref m_numForProtectionMissions);
        profile.SerialiseValue("m_numForPickups", ref m_numForPickups);
        profile.SerialiseValue("m_numForRandomRewardsF", ref m_numForRandomRewards);
        profile.SerialiseValue("m_randomRewardIndex", ref m_randomRewardIndex);
        profile.SerialiseValue("m_numUpgradesToRandomReward", ref m_numUpgradesToRandomReward);
    }
    #endregion

    /// <summary>
    /// The tutorial leaves all pot state untouched.
    /// </summary>
    private void OnApplyTimeLapse(float dt)
    {
		if(GameStateDataController.Instance().IsTutorial())
		{
			return;
		}
		
        // Constant mode keeps side and protection counters at zero and skips sampling entirely.
        if (m_useConstantValues)
        {
            // other presets always setup rewards....
            m_numForSideMissions = 0;
            m_numForProtectionMissions = 0;
            return;
        }

        m_nextSampleTime -= dt;
        // At most one sample is taken per call, and SampleCurve resets the countdown to a full 300
        // seconds, so any overshoot past zero is dropped.
        if( m_nextSampleTime < 0 )
        {
            m_zomberryPot += SampleCurve();

            // Splits the pot. Example: pot 10 and prior random count 1.5 give min(10,1.5,2)=1.5.
            // The remainder 8.5 adds 1.7 to it, giving 3.2, and (int)6.8 gives 6 pickups.
            float current = Mathf.Max(m_zomberryPot, 0);
            m_numForRandomRewards = Mathf.Min(current, m_numForRandomRewards, 2.0f);
            current -= Mathf.Max(m_numForRandomRewards, 0); // may be negative
            m_numForRandomRewards += current * 0.2f;
            m_numForPickups = (int)(current * 0.8f);
            // Side and protection counters are always zeroed here, so their reward methods return
            // 0 while their minimums are positive.
            m_numForSideMissions = 0;
            m_numForProtectionMissions = 0;
        }
    }

    /// <summary>
    /// The curve is cumulative, so the growth is the difference from the last reading, floored at
    /// m_minIncrease. Example: readings 4.0 then 4.2 with a floor of 1 return 1.
    /// </summary>
    private float SampleCurve()
    {
        float v = m_zomberryReward.Evaluate(MathUtils.SecondsToHours(m_sampleTime));
        float increase = v - m_previouslySampled;
        m_previouslySampled = v;
        m_sampleTime += TIME_BETWEEN_SAMPLES;
        m_nextSampleTime = TIME_BETWEEN_SAMPLES;
        return Mathf.Max( increase, m_minIncrease );
    }

    // take gold from the pot when it gets awarded
    private void OnZomberriesRewarded(int num)
    {
        // Constant mode leaves the pot size unchanged on spending.
        if (m_useConstantValues)
        {
            // in this mode, the pot size never shrinks, it always serves the purpose of more gold for longer offline times
            return;
        }
        m_zomberryPot -= num;

		// Logs an event whenever more gold was awarded than the pot held.
		if(m_zomberryPot < 0)
		{
			// more gold spent than in the pot, log an event
			FlurryBinding.logEvent("FOUL PLAY GOLD POT", false);
		}
    }

    public int GetSideMissionReward()
    {
        if (m_numForSideMissions < m_minRewardForSideMission)
        {
            return 0;
        }

        // The int Range excludes its upper bound. Example: min 5, count 8 and max 10 yield 5, 6 or
        // 7, which is then taken off the counter.
        int amount = UnityEngine.Random.Range(m_minRewardForSideMission, Mathf.Min(m_numForSideMissions, m_maxRewardForSideMission));
        m_numForSideMissions -= amount;
        return amount;
    }

    public int GetProtectionMissionReward()
    {
        if (m_numForProtectionMissions < m_minRewardForProtectionMission)
        {
            return 0;
        }

        // Same draw as GetSideMissionReward, using the protection mission limits and counter.
        int amount = UnityEngine.Random.Range(m_minRewardForProtectionMission, Mathf.Min(m_numForProtectionMissions, m_maxRewardForProtectionMission));
        m_numForProtectionMissions -= amount;
        return amount;
    }

    public int GetNumForRandomReward()
    {
        if (m_useConstantValues)
        {
            m_numUpgradesToRandomReward--; // one extermination
            if (m_numUpgradesToRandomReward < 0)
            {
                // Once the countdown drops below zero, the index moves on to the next threshold,
                // capped at the last one, and a new countdown of num to num+4 starts. With
                // defaults, the fourth call after a reset returns 1, then the countdown becomes
                // 10..14.
                m_randomRewardIndex = Mathf.Min(m_randomRewardIndex + 1, m_numUgradesPerRandomReward.Length - 1);
                int num = m_numUgradesPerRandomReward[m_randomRewardIndex];
                m_numUpgradesToRandomReward = UnityEngine.Random.Range(num, num + 5); // wait a bit before next reward,...
                return 1; // we are ready to reward one forced upgrades 
            }
            return 0;
        }
        else
        {
            // Hands out the whole part, capped at m_maxNumForRandomReward, and then removes
            // exactly 1 from the float. Example: 3.2 with cap 2 returns 2 and leaves 2.2; the
            // counter can go below zero.
            int num = Mathf.Clamp((int)m_numForRandomRewards, 0, m_maxNumForRandomReward);
            m_numForRandomRewards--;
            return num;
        }
    }

    public int GetPickupReward()
    {
        if (m_useConstantValues)
        {
            if (m_numMissionsPerPickup <= 0)
            {
                return 0;
            }
            // Grants one pickup on every mission count divisible by m_numMissionsPerPickup; the
            // check above keeps the modulo away from zero.
            return InGameProgressionData.Instance().GetNumMissionsPlayed() % m_numMissionsPerPickup == 0 ? 1 : 0;
        }
        else
        {
            if (m_numForPickups <= 0)
            {
                return 0;
            }
            // Hands out between 1 and a random cap drawn from 1 up to m_maxNumForPickups-1, never
            // more than remain. Example: 6 left with a cap of 2 returns 2 and leaves 4.
            int num = Mathf.Clamp(m_numForPickups, 1, UnityEngine.Random.Range(1, m_maxNumForPickups));
            m_numForPickups -= num;
            return num;
        }
    }

    public float GetPotSize()
    {
        return m_zomberryPot;
    }

    public float GetLastSampleSize()
    {
        return m_previouslySampled;
    }

    public void WriteValues( CSVLogger logger )
    {
        // Writes the reward curve to the logger under the given title and axis labels, at scale
        // 1.0.
        m_zomberryReward.WriteValues( logger, "Free Gold Rewards", "Hour", "Total Rewarded", 1.0f );
    }

    // just for simulation purposes
    public void DebugSetSampleTime( float hours )
    {
        m_sampleTime = MathUtils.HoursToSeconds(hours);
        // Syncs the previous reading to the new time, so the next sample measures growth from this
        // point and not from zero.
        m_previouslySampled = m_zomberryReward.Evaluate(MathUtils.SecondsToHours(m_sampleTime));
    }
}
