using System;

/// <summary>
/// Tuning of how infection grows in a location and spreads along its links, shared by every
/// location (GlobeLocationData.g_infectionParams). Rates are per game hour, levels 0..1. Saved
/// with the tweaks under the name its owner gives.
/// </summary>
[Serializable]
public class InfectionParams
{
    /// <summary>
    /// Rise of an infected location's infection level per hour.
    /// </summary>
    public float m_infectionGrowthPerHour = 0.1f;

    /// <summary>
    /// Level from which an infected location starts spreading along its links.
    /// </summary>
    public float m_infectionLevelToSpread = 0.5f;

    /// <summary>
    /// Share of a link an infection travels per hour.
    /// </summary>
    public float m_linkSpreadPerHour = 0.25f;

    public void SaveToProfile(string name, SaveProfileUtil profile)
    {
        profile.PushPath(name);
        profile.SerialiseValue("m_infectionGrowthPerHour", ref m_infectionGrowthPerHour);
        profile.SerialiseValue("m_infectionLevelToSpread", ref m_infectionLevelToSpread);
        profile.SerialiseValue("m_linkSpreadPerHour", ref m_linkSpreadPerHour);
        profile.PopPath();
    }

    public void LoadFromProfile(string name, LoadProfileUtil profile)
    {
        profile.PushPath(name);
        profile.SerialiseValue("m_infectionGrowthPerHour", ref m_infectionGrowthPerHour);
        profile.SerialiseValue("m_infectionLevelToSpread", ref m_infectionLevelToSpread);
        profile.SerialiseValue("m_linkSpreadPerHour", ref m_linkSpreadPerHour);
        profile.PopPath();
    }
}
