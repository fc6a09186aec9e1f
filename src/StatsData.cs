/*
 * Keeps profile-wide counters that game code bumps through the On… methods, each adding one or a
 * given amount. Per-gun kills live in two lists kept the same length, where the name at an index
 * owns the count at that index. OnResetProfile zeroes everything, and OnSaveProfile and
 * OnLoadProfile pass each field with the same keys under one pushed path, so the saved and loaded
 * data match.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Running totals of what the player has done in missions: kills by cause, soldiers escorted and
/// weapon installations fixed. Saved with the profile under "StatsData".
/// </summary>
public class StatsData : MonoBehaviour
{
    private int m_numEnemiesKilled = 0;
    private int m_numGrenadeKills = 0;
    private int m_numExplosionKills = 0;
    private int m_numMissileDroneKills = 0;
    private int m_numDroidKills = 0;
    private int m_numDefectantHits = 0;
    private int m_numSoldiersEscorted = 0;
    private int m_numWeaponsInstallationsFixed = 0;

    /// <summary>
    /// Kills per gun, as two lists in step: gun names and their kill counts.
    /// </summary>
    private List<string> m_gunNames = new List<string>();
    private List<int> m_gunKills = new List<int>();

    /// <summary>
    /// Set by Awake, so Instance returns the component that woke last, or null before any has.
    /// </summary>
    private static StatsData g_instance = null;

    public static StatsData Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    public void OnEnemyKilled()
    {
        ++m_numEnemiesKilled;
    }

    public void OnGunKill(string gunName)
    {
        // A linear search by name, with case and spelling counting as different guns.
        int index = m_gunNames.IndexOf(gunName);
        // The first kill with a new name appends the name and a zero count together, so both lists
        // grow in step. For example, a first "Rifle" kill with empty lists gives index 0, and the
        // count becomes 1.
        if (index < 0)
        {
            m_gunNames.Add(gunName);
            m_gunKills.Add(0);
            index = m_gunNames.Count - 1;
        }

        ++m_gunKills[index];
    }

    /// <summary>
    /// The number passed is added as it stands, so one grenade that kills 3 adds 3.
    /// </summary>
    public void OnGrenadeKill(int numKilled)
    {
        m_numGrenadeKills += numKilled;
    }

    public void OnExplosionKill(int numKilled)
    {
        m_numExplosionKills += numKilled;
    }

    public void OnMissileDroneKill(int numKilled)
    {
        m_numMissileDroneKills += numKilled;
    }

    public void OnDroidKill()
    {
        ++m_numDroidKills;
    }

    public void OnDefectantHit()
    {
        ++m_numDefectantHits;
    }

    public void OnSoldiersEscorted(int numEscorted)
    {
        m_numSoldiersEscorted += numEscorted;
    }

    public void OnWeaponsInstallationFixed()
    {
        ++m_numWeaponsInstallationsFixed;
    }

    private void OnResetProfile()
    {
        m_numEnemiesKilled = 0;
        m_numGrenadeKills = 0;
        m_numExplosionKills = 0;
        m_numMissileDroneKills = 0;
        m_numDroidKills = 0;
        m_numDefectantHits = 0;
        m_numSoldiersEscorted = 0;
        m_numWeaponsInstallationsFixed = 0;
        // New lists rather than Clear, and both are replaced together so their lengths still
        // match.
        m_gunNames = new List<string>();
        m_gunKills = new List<int>();
    }

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        // Every PushPath needs its PopPath, or the fields saved after this one would be nested
        // under "StatsData".
        profile.PushPath("StatsData");
        profile.SerialiseValue("m_numEnemiesKilled", ref m_numEnemiesKilled);
        profile.SerialiseValue("m_numGrenadeKills", ref m_numGrenadeKills);
        profile.SerialiseValue("m_numExplosionKills", ref m_numExplosionKills);
        profile.SerialiseValue("m_numMissileDroneKills", ref m_numMissileDroneKills);
        profile.SerialiseValue("m_numDroidKills", ref m_numDroidKills);
        profile.SerialiseValue("m_numDefectantHits", ref m_numDefectantHits);
        profile.SerialiseValue("m_numSoldiersEscorted", ref m_numSoldiersEscorted);
        profile.SerialiseValue("m_numWeaponsInstallationsFixed", ref m_numWeaponsInstallationsFixed);
        profile.SerialiseValue("m_gunNames", ref m_gunNames);
        profile.SerialiseValue("m_gunKills", ref m_gunKills);
        profile.PopPath();
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        // The keys and order mirror OnSaveProfile. The two gun lists are read back together so a
        // name and its count keep the same index.
        profile.PushPath("StatsData");
        profile.SerialiseValue("m_numEnemiesKilled", ref m_numEnemiesKilled);
        profile.SerialiseValue("m_numGrenadeKills", ref m_numGrenadeKills);
        profile.SerialiseValue("m_numExplosionKills", ref m_numExplosionKills);
        profile.SerialiseValue("m_numMissileDroneKills", ref m_numMissileDroneKills);
        profile.SerialiseValue("m_numDroidKills", ref m_numDroidKills);
        profile.SerialiseValue("m_numDefectantHits", ref m_numDefectantHits);
        profile.SerialiseValue("m_numSoldiersEscorted", ref m_numSoldiersEscorted);
        profile.SerialiseValue("m_numWeaponsInstallationsFixed", ref m_numWeaponsInstallationsFixed);
        profile.SerialiseValue("m_gunNames", ref m_gunNames);
        profile.SerialiseValue("m_gunKills", ref m_gunKills);
        profile.PopPath();
    }
}
