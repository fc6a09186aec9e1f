/*
 * Holds the location, mode, squad and rewards chosen for the next mission and turns them into a
 * LevelSpec on the same GameObject. Soldiers and the enemy progression range must be set before
 * Init, because Init runs SetupLevelSpec at once and that reads both. CurrentMissionResults reads
 * the mode, rewards and level spec during play, and calls Finish after results are applied.
 */
using UnityEngine;
using System.Collections.Generic;

// Manages data that is used only for a single mission. It is created before entering the mission, and destroyed after mission finish
public class CurrentMissionSetup : MonoBehaviour
{
    public MissionRewards         m_rewards;

    private List<SoldierData>     m_soldiers = new List<SoldierData>(4);

    /// <summary>
    /// Also used as the lerp factor for enemy progression; Finish sets it to -1.
    /// </summary>
    private float                 m_infectionLevel = 1.0f;

    private int                   m_locationID = -1;
    private int                   m_helicopterID = -1;
    private eMode                 m_mode = eMode.EXTERMINATE;
    private GameObject            m_missionData;
    private eLocale               m_locale;
    private eTimeOfDay            m_time;
    private MissionSpec           m_missionSpec;
    private float                 m_minEnemyProgression;
    private float                 m_maxEnemyProgression = 1.0f;

    public int   m_numSoldiersForMaxSquadPower = 2;
    public float m_weaponCostForMaxFirepower = 40f;
    public float m_firepowerEffectRatio = 0.5f;
    public float m_maxHealthLoss = 1.0f;
    public float m_minHealthLoss = 0.2f;
    public int m_minXPPerLevel = 100;
    public int m_maxXPPerLevel = 1000;

    // Singleton access
    private static CurrentMissionSetup g_instance = null;
    public static CurrentMissionSetup Instance() { return g_instance; }

    void Awake()
    {
        g_instance = this;
    }

    /// <summary>
    /// Stores every argument and then builds the level spec, so the spec reflects the soldiers and
    /// progression range present at this moment.
    /// </summary>
    public void Init( int locationID, 
                      int helicopterID,
                      eLocale locale,
                      eMode mode,
                      eTimeOfDay time,
                      MissionSpec missionSpec,
                      float infectionLevel, 
                      GameObject missionData,
                      MissionRewards rewards )
    {
        m_mode = mode;
        m_locale = locale;
        m_locationID = locationID;
        m_missionSpec = missionSpec;
        m_time = time;
        m_infectionLevel = infectionLevel;
        m_helicopterID = helicopterID;
        m_rewards = rewards;
        m_missionData = missionData;
        SetupLevelSpec();
    }

    public void SetEnemyProgression( float minEnemyProgression, float maxEnemyProgression ) 
    {
        m_minEnemyProgression = minEnemyProgression;
        m_maxEnemyProgression = maxEnemyProgression;
    }

    public void SetInfectionLevel(float level)
    {
        m_infectionLevel = level;
    }

    public bool IsUnlockMission()
    {
        // False with no rewards object, which is the case after Finish.
        return m_rewards != null && m_rewards.IsUnlockMission();
    }

    public eMode GetMode()
    {
        return m_mode;
    }

    public float GetInfectionLevel()
    {
        return m_infectionLevel;
    }

    public GlobeLocationData GetLocation()
    {
        // Looks the location up by stored ID, which stays -1 until Init sets it.
        return GlobeDataController.Instance().GetLocationData(m_locationID);
    }

    public eLocale GetLocale()
    {
        return m_locale;
    }

    public int GetHeloicopterID()
    {
        return m_helicopterID;
    }

    public void AddSoldier( SoldierData soldier )
    {
        m_soldiers.Add(soldier);
    }

    public int GetNumSoldiers()
    {
        return m_soldiers.Count;
    }

    public SoldierData GetSoldier( int i )
    {
        // Index must be within 0..GetNumSoldiers()-1.
        return m_soldiers[i];
    }

	public GameObject GetMissionData()
    {
        return m_missionData;
    }
    
    /// <summary>
    /// Only resets the mission results; nothing else is simulated here.
    /// </summary>
    public void Simulate()
    {
        CurrentMissionResults results = CurrentMissionResults.Instance();
        results.Clear();
    }

	/// <summary>
	/// Leaves mode, locale, time and location ID in place; only the squad, rewards, mission data
	/// and infection level are reset.
	/// </summary>
	public void Finish()
	{
		m_soldiers.Clear();
		m_infectionLevel = -1;	
        m_rewards = null;
        m_missionData = null;
	}

    public LevelSpec GetLevelSpec()
    {
        // Fetched fresh on each call from this GameObject.
        return this.gameObject.GetComponent<LevelSpec>();
    }

    // Applies the mission spec and infection level to the current level spec
    private void SetupLevelSpec()
    {
        LevelSpec levelSpec = this.gameObject.GetComponent<LevelSpec>();

        float difficulty = InGameProgressionData.Instance().GetDifficulty();
        // Squad size adds extra difficulty through a tuning curve before clamping, e.g. base 0.8
        // plus 0.3 gives 1.1, clamped to 1.0.
        difficulty += DifficultySettings.Instance().m_numSoldiersToExtraDifficulty.Evaluate(m_soldiers.Count);
        difficulty = Mathf.Clamp01(difficulty);

        // Enemy progression is interpolated by infection level, e.g. range 0.2..1.0 at infection
        // 0.5 gives 0.6.
        m_missionSpec.SetupLevelSpec(ref levelSpec, Mathf.Lerp( m_minEnemyProgression, m_maxEnemyProgression, m_infectionLevel ), difficulty, m_infectionLevel );
        // Lets other components on this GameObject adjust the spec before the mission-specific
        // mods run.
        this.gameObject.SendMessage("UpdateLevelSpec", levelSpec);
        
        // Mods found under the mission data run last among the adjusters, so their changes
        // override the earlier ones.
        if (m_missionData != null)
        {
            LevelSpecMod[] levelSpecMods = m_missionData.GetComponentsInChildren<LevelSpecMod>();
            foreach (LevelSpecMod mod in levelSpecMods)
            {
                mod.UpdateLevelSpec(levelSpec);
            }
        }

        levelSpec.m_localeName = LocaleHelper.GetLocaleSceneName(m_locale, m_mode, m_time);
    }
}
