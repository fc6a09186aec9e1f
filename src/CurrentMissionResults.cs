/*
 * Collects the outcome of one mission and commits it to the persistent game state. MissionFinished
 * keeps the mode results and the extraction flag. It splits the collected XP across soldiers by
 * damage dealt, builds one result per soldier through AddSoldierResult and logs analytics, while
 * the pickup handlers count collectibles during play. ApplyResults later pushes each soldier
 * result into its SoldierData and reports losses to the roster. It then applies the mode results,
 * closes the location and the CurrentMissionSetup, and ends with Clear, so the list and counters
 * hold data only between mission end and that call.
 */
using UnityEngine;
using System.Collections.Generic;

public class CurrentMissionResults : MonoBehaviour {

    /// <summary>
    /// Per-soldier snapshot taken at mission end; m_health already includes the premium floor
    /// applied in AddSoldierResult, and m_healthLoss is never negative.
    /// </summary>
    [System.Serializable]
    public class SoldierResult
    {
        public SoldierData   m_soldier;
        public float         m_health;
        public float         m_healthLoss;
        public int           m_xp;
        public int           m_numGrenades;
    }

    public ModeResults      m_modeResults;
    /// <summary>
    /// Overwritten by MissionFinished; IsSuccess needs it true as well as a mode result other than
    /// FAILED.
    /// </summary>
    public bool             m_teamExtracted = true;

    public List<SoldierResult> m_soldierResults = new List<SoldierResult>(4);

    /// <summary>
    /// Pickup counters raised by the On...Pickup handlers and zeroed by Clear; they are assigned
    /// from, compared with and cast to plain ints.
    /// </summary>
    private SecureInt m_researchPickups = 0;
    private SecureInt m_creditPickups = 0;
    private SecureInt m_zomberryPickups = 0;
    private SecureInt m_warPointsPickups = 0;

    // Singleton access
    private static CurrentMissionResults g_instance = null;
    /// <summary>
    /// Returns null until some instance has run Awake; if several instances wake, the last one
    /// wins.
    /// </summary>
    public static CurrentMissionResults Instance() { return g_instance; }

    void Awake()
    {
        g_instance = this;
    }

    /// <summary>
    /// Needs MissionFinished (or AddSoldierResult calls) to have filled the soldier list and set
    /// m_modeResults first, and a live CurrentMissionSetup with a valid location.
    /// </summary>
    public void ApplyResults()
    {
        CurrentMissionSetup setup = CurrentMissionSetup.Instance();

        int numAlive = 0;
        foreach (SoldierResult soldierResult in m_soldierResults)
		{
            soldierResult.m_soldier.MissionFinished(soldierResult.m_health);
            soldierResult.m_soldier.SetNumGrenades(soldierResult.m_numGrenades);

            // A negative health, or a premium soldier whose time is up, counts as a loss and goes
            // to the roster; MissionFinished and SetNumGrenades above have already run for that
            // soldier either way.
            if (soldierResult.m_health < 0 || soldierResult.m_soldier.IsPremiumFinished())
            {
                SoldierRoster.Instance().SoldierKilled(soldierResult.m_soldier);
            }
            else
            {
                ++numAlive;
            }
        }

        m_modeResults.ApplyResults(m_teamExtracted);

        GlobeLocationData locationData = setup.GetLocation();
        locationData.MissionFinished();
        // Finish resets the setup's soldiers, infection level, rewards and mission data; Clear
        // then drops this object's soldier results and pickup counts.
        setup.Finish();
        Clear();
    }

    public void Clear()
    {
		m_soldierResults.Clear();

        m_researchPickups = 0;
        m_creditPickups = 0;
        m_zomberryPickups = 0;
        m_warPointsPickups = 0;
    }

    /// <summary>
    /// Stores the outcome, then, for a real mission, derives per-soldier XP and builds both the
    /// soldier results and one analytics event.
    /// </summary>
    public void MissionFinished(ModeResults modeResults, bool teamExtracted)
    {
        m_modeResults = modeResults;
        m_teamExtracted = teamExtracted;

        // Only log analytics if we have a soldier controller for a real mission
        if (LocalSoldierController.Instance() == null)
        {
            return;
        }

        Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
        parameters.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
        parameters.Add("MissionSuccessful", IsSuccess().ToString());
        parameters.Add("TeamExtracted", m_teamExtracted.ToString());
        parameters.Add("ModeResult", m_modeResults.GetResult(CurrentMissionSetup.Instance().IsUnlockMission()).ToString());
        parameters.Add("RewardPercentage", m_modeResults.GetRewardPercentage().ToString());

        ExterminationResults exterminationResults = m_modeResults as ExterminationResults;
        if (exterminationResults != null)
        {
            parameters.Add( "WarPoints", exterminationResults.m_warPoints.ToString());
        }

        RepairResults repairResults = m_modeResults as RepairResults;
        if (repairResults != null)
        {
            parameters.Add( "Repaired", repairResults.m_numRepaired + "/" +repairResults.m_numInstallations);
        }

        RescueResults rescueResults = m_modeResults as RescueResults;
        if (rescueResults != null)
        {
            parameters.Add( "Rescued", rescueResults.m_numSaved + "/" + rescueResults.m_numCivilians);
        }

        LocalSoldierController soldierController = LocalSoldierController.Instance();
        PlayerScore playerScore = PlayerScore.Instance();

        int numSoldiers = LocalSoldierController.Instance().GetNumSoldiers();
        float maxDamageCaused = 0;
        for (int i = 0; i < numSoldiers; ++i)
        {
            LocalPlayer localSoldier = soldierController.GetSoldier(i);
            maxDamageCaused = Mathf.Max(maxDamageCaused, localSoldier.GetTotalDamageCausedToEnemies());
        }

        parameters.Add("MaxDamageCaused", maxDamageCaused.ToString());

        float totalDamageCaused = 0;
        float[] damageForCalculation = new float[numSoldiers];
        for (int i = 0; i < numSoldiers; ++i)
        {
            LocalPlayer localSoldier = soldierController.GetSoldier(i);

            // Each soldier is credited with at least half of the top damage. Example: damages 100
            // and 20 give max 100, shares 100 and 50, total 150.
            damageForCalculation[i] = Mathf.Max(maxDamageCaused * 0.5f, localSoldier.GetTotalDamageCausedToEnemies());
            totalDamageCaused += damageForCalculation[i];
        }

        parameters.Add("TotalDamageCaused", totalDamageCaused.ToString());

        int collectedXP = playerScore.GetCollectedXP();

        Debug.LogWarning( "collectedXP=" + collectedXP + " totalDamageCaused=" + totalDamageCaused );
        parameters.Add( "CollectedXP", collectedXP.ToString() );

        for (int i = 0; i < numSoldiers; ++i)
        {
            LocalPlayer localSoldier = soldierController.GetSoldier(i);
            Health localSoldierHealth = soldierController.GetSoldierHealth(i);
            LocalGrenadeLauncher localGrenadeLauncher = soldierController.GetSoldierGrenades(i);

            int xpEarnt = 0;
            if (totalDamageCaused > 0)
            {
                // Continuing the example with collectedXP 30: ceil(30*100/150)=20 and
                // ceil(30*50/150)=10. Because each share is rounded up, the shares can add up to
                // more than collectedXP, and with zero total damage every soldier gets 0.
                xpEarnt = Mathf.CeilToInt(collectedXP * (damageForCalculation[i] / totalDamageCaused));
            }

            AddSoldierResult(localSoldier.GetSoldierData(), 
				             localSoldierHealth.GetHealth(), 
				             xpEarnt,
				             localGrenadeLauncher.GetAmmo());

            parameters.Add("Soldier_" + (i + 1) + "_Name", localSoldier.GetSoldierData().GetName());
            parameters.Add("Soldier_" + (i + 1) + "_Level", localSoldier.GetSoldierData().GetLevel().ToString());
            parameters.Add("Soldier_" + (i + 1) + "_Health", localSoldierHealth.GetHealth().ToString());
            parameters.Add("Soldier_" + (i + 1) + "_PrimaryWeapon", localSoldier.GetSoldierData().GetPrimaryWeapon());
            parameters.Add("Soldier_" + (i + 1) + "_SecondaryWeapon", localSoldier.GetSoldierData().GetSecondaryWeapon());
            parameters.Add("Soldier_" + (i + 1) + "_XPEarnt", xpEarnt.ToString());
            parameters.Add("Soldier_" + (i + 1) + "_GrenadesRemaining", localGrenadeLauncher.GetAmmo().ToString());
        }

        parameters.Add("ResearchPickups", m_researchPickups.ToString());
        parameters.Add("CreditPickups", m_creditPickups.ToString());
        parameters.Add("GoldPickups", m_zomberryPickups.ToString());
        parameters.Add("WarPointPickups", m_warPointsPickups.ToString());

        AnalyticsTracker.Instance().LogEvent("MissionResults", parameters);

        // Buckets the level's difficulty scale into three labels, e.g. 0.5 gives MEDIUM and
        // exactly 0.6666 is still MEDIUM.
        string difficulty = " EASY";
        float difficultyScale = CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale;
        if (difficultyScale > 0.6666f)
        {
            difficulty = " HARD";
        }
        else if (difficultyScale > 0.33333f)
        {
            difficulty = " MEDIUM";
        }

        if (IsSuccess())
        {
            FlurryBinding.logEvent("MISSION SUCCESS " + CurrentMissionSetup.Instance().GetMode() + difficulty, false);
        }
        else
        {
            FlurryBinding.logEvent("MISSION FAILED " + CurrentMissionSetup.Instance().GetMode() + difficulty, false);
        }
    }

    /// <summary>
    /// Premium soldiers are floored at 0.75 health and revived if dead, before the loss is
    /// measured.
    /// </summary>
    public void AddSoldierResult( SoldierData soldier, float newHealth, int gainedXP, int numGrenades )
    {
        SoldierResult soldierResult = new SoldierResult();
        if (soldier.IsPremium())
        {
            newHealth = Mathf.Max(0.75f,newHealth);
            if (soldier.IsDead())
            {
                soldier.ReviveSoldier();
                soldier.SetHealth(newHealth);
            }
        }
        soldierResult.m_soldier = soldier;
        soldierResult.m_health = newHealth;
        // Read after any revive above, so it compares against the soldier's health as it stands
        // now. Example: 1.0 current and 0.4 new give 0.6, and a gain clamps to 0.
        soldierResult.m_healthLoss = Mathf.Max(soldier.GetHealth() - newHealth, 0.0f);
        soldierResult.m_xp = gainedXP;
        soldierResult.m_numGrenades = numGrenades;

        m_soldierResults.Add(soldierResult);
    }

    public bool IsSuccess()
    {
        // Both conditions must hold; an extracted team with a FAILED mode result is still a
        // failure.
        return m_teamExtracted && (m_modeResults.GetResult(CurrentMissionSetup.Instance().IsUnlockMission()) != eModeResult.FAILED);
    }

    /// <summary>
    /// Sum of the clamped per-soldier losses; 0 when the list is empty.
    /// </summary>
    public float GetSoldierHealthLoss()
    {
        float healthLoss = 0;
        for (int i = 0; i < m_soldierResults.Count; ++i )
        {
            healthLoss += m_soldierResults[i].m_healthLoss;
        }

        return healthLoss;
    }

    public bool HasPickedUpReward()
    {
        return m_creditPickups > 0 || m_zomberryPickups > 0 || m_researchPickups > 0 || m_warPointsPickups > 0;
    }

    public int GetNumSoldiers()
    {
        return m_soldierResults.Count;
    }

    public void OnCreditsPickup()
    {
        ++m_creditPickups;
    }

    public void OnZomberryPickup()
    {
        ++m_zomberryPickups;
    }

    public void OnResearchPickup()
    {
        ++m_researchPickups;
    }

    public void OnWarPointsPickup()
    {
        ++m_warPointsPickups;
    }


    public int GetCreditPickupsFound()
    {
        return m_creditPickups;
    }

    public int GetZomberryPickupsFound()
    {
        return m_zomberryPickups;
    }

    public int GetResearchPickupsFound()
    {
        return m_researchPickups;
    }

    public int GetWarPointPickupsFound()
    {
        return m_warPointsPickups;
    }

    /// <summary>
    /// Converts the counted credit pickups to credits using the per-pickup amount from
    /// MetaGameParams, e.g. 3 pickups at 50 each give 150.
    /// </summary>
    public int GetCreditsFromPickups()
    {
        return (int)m_creditPickups * MetaGameParams.Instance().m_creditsPerPickup;
    }

    public int GetResearchPointsFromPickups()
    {
        return (int)m_researchPickups * ResearchPot.Instance().m_researchPointsPerPickup;
    }

    public int GetWarPointsFromPickups()
    {
        return (int)m_warPointsPickups * WarPointParams.Instance().m_warPointsPerPickup;
    }

    /// <summary>
    /// Zomberries map one to one, so the count itself is the amount.
    /// </summary>
    public int GetZomberriesFromPickups()
    {
        return m_zomberryPickups;
    }
}
