using System;

/// <summary>
/// Tuning of how a location's population changes, shared by every location
/// (GlobeLocationData.g_populationParams). Rates are shares of the maximum population per game
/// hour. Saved with the tweaks under the name its owner gives.
/// </summary>
[Serializable]
public class PopulationParams
{
    /// <summary>
    /// Growth of a safe location's population back towards its maximum.
    /// </summary>
    public float m_populationGrowthPerHour = 0.02f;

    /// <summary>
    /// Loss per hour at full infection; lower infection loses in proportion.
    /// </summary>
    public float m_populationLossPerHourAtFullInfection = 0.2f;

    /// <summary>
    /// Share moved out per hour while a location is evacuating.
    /// </summary>
    public float m_evacuationPerHour = 0.1f;

    public void SaveToProfile(string name, SaveProfileUtil profile)
    {
        profile.PushPath(name);
        profile.SerialiseValue("m_populationGrowthPerHour", ref m_populationGrowthPerHour);
        profile.SerialiseValue("m_populationLossPerHourAtFullInfection", ref m_populationLossPerHourAtFullInfection);
        profile.SerialiseValue("m_evacuationPerHour", ref m_evacuationPerHour);
        profile.PopPath();
    }

    public void LoadFromProfile(string name, LoadProfileUtil profile)
    {
        profile.PushPath(name);
        profile.SerialiseValue("m_populationGrowthPerHour", ref m_populationGrowthPerHour);
        profile.SerialiseValue("m_populationLossPerHourAtFullInfection", ref m_populationLossPerHourAtFullInfection);
        profile.SerialiseValue("m_evacuationPerHour", ref m_evacuationPerHour);
        profile.PopPath();
    }
}
