using System;

/// <summary>
/// Tuning of outbreaks, shared by every location (GlobeLocationData.g_outbreakParams): how strongly
/// an outbreak starts and how infected a zompod gets. Saved with the tweaks under the name its
/// owner gives.
/// </summary>
[Serializable]
public class OutbreakParams
{
    /// <summary>
    /// Infection level a location starts its outbreak with.
    /// </summary>
    public float m_outbreakStartInfection = 0.25f;

    /// <summary>
    /// Infection level at which a location counts as a zompod.
    /// </summary>
    public float m_zompodInfectionLevel = 1.0f;

    public void SaveToProfile(string name, SaveProfileUtil profile)
    {
        profile.PushPath(name);
        profile.SerialiseValue("m_outbreakStartInfection", ref m_outbreakStartInfection);
        profile.SerialiseValue("m_zompodInfectionLevel", ref m_zompodInfectionLevel);
        profile.PopPath();
    }

    public void LoadFromProfile(string name, LoadProfileUtil profile)
    {
        profile.PushPath(name);
        profile.SerialiseValue("m_outbreakStartInfection", ref m_outbreakStartInfection);
        profile.SerialiseValue("m_zompodInfectionLevel", ref m_zompodInfectionLevel);
        profile.PopPath();
    }
}
