/*
 * PettyData keeps a set of front-end values and flags on one component, reached through the static
 * Instance() once Awake has run. OnResetProfile sets every field back to its declared initial
 * value. OnSaveProfile and OnLoadProfile go over the same twelve fields, with the same keys in the
 * same order, under the "PettyData" path; each key is the field's own name.
 */
using UnityEngine;

/// <summary>
/// Small things the front end remembers for the player: where the globe was left and which hints
/// and reminders have been shown. Saved with the profile under "PettyData".
/// </summary>
public class PettyData : MonoBehaviour
{
    public float m_globeLat = 0.0f;
    public float m_globeLong = 0.0f;
    public float m_globeZoomScale = 1.0f;

    public bool m_playedThroughTutorial = false;
    public bool m_playerHasSeenLittlebirdHelp = false;
    public bool m_playerHasSeenResearchHelp = false;
    public bool m_shownBreakDownInfectionsHint = false;
    public bool m_shownEliteSolderIAPReminder = false;
    public bool m_shownResearchReminder = false;
    public bool m_shownUseAccelerationBarReminder = false;
    public bool m_shownUseAccelerationBarWillRefillHint = false;
    /// <summary>
    /// A count, not a flag; a reset puts it back to 0.
    /// </summary>
    public int m_timesShownAccelerationBarTimeout = 0;

    /// <summary>
    /// Set only by Awake, so Instance() returns null until a PettyData has woken, and the last one
    /// to wake is the one returned.
    /// </summary>
    private static PettyData g_instance = null;

    public static PettyData Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    /// <summary>
    /// These values must stay equal to the field initializers above, so that a reset profile
    /// matches a freshly made component.
    /// </summary>
    private void OnResetProfile()
    {
        m_globeLat = 0.0f;
        m_globeLong = 0.0f;
        m_globeZoomScale = 1.0f;
        m_playedThroughTutorial = false;
        m_playerHasSeenLittlebirdHelp = false;
        m_playerHasSeenResearchHelp = false;
        m_shownBreakDownInfectionsHint = false;
        m_shownEliteSolderIAPReminder = false;
        m_shownResearchReminder = false;
        m_shownUseAccelerationBarReminder = false;
        m_shownUseAccelerationBarWillRefillHint = false;
        m_timesShownAccelerationBarTimeout = 0;
    }

    /// <summary>
    /// Each key string must be the same here and in OnLoadProfile; renaming a field without keeping
    /// its key string would leave the saved value unread.
    /// </summary>
    private void OnSaveProfile(SaveProfileUtil profile)
    {
        // Puts the keys under "PettyData", as PlayerData15 puts its keys under its own name.
        profile.PushPath("PettyData");
        profile.SerialiseValue("m_globeLat", ref m_globeLat);
        profile.SerialiseValue("m_globeLong", ref m_globeLong);
        profile.SerialiseValue("m_globeZoomScale", ref m_globeZoomScale);
        profile.SerialiseValue("m_playedThroughTutorial", ref m_playedThroughTutorial);
        profile.SerialiseValue("m_playerHasSeenLittlebirdHelp", ref m_playerHasSeenLittlebirdHelp);
        profile.SerialiseValue("m_playerHasSeenResearchHelp", ref m_playerHasSeenResearchHelp);
        profile.SerialiseValue("m_shownBreakDownInfectionsHint", ref m_shownBreakDownInfectionsHint);
        profile.SerialiseValue("m_shownEliteSolderIAPReminder", ref m_shownEliteSolderIAPReminder);
        profile.SerialiseValue("m_shownResearchReminder", ref m_shownResearchReminder);
        profile.SerialiseValue("m_shownUseAccelerationBarReminder", ref m_shownUseAccelerationBarReminder);
        profile.SerialiseValue("m_shownUseAccelerationBarWillRefillHint", ref m_shownUseAccelerationBarWillRefillHint);
        profile.SerialiseValue("m_timesShownAccelerationBarTimeout", ref m_timesShownAccelerationBarTimeout);
        // Closes the path opened above; each PushPath in this class is matched by one PopPath
        // before returning.
        profile.PopPath();
    }

    /// <summary>
    /// Uses the same ref calls as saving, with the loading util on the other side.
    /// </summary>
    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.PushPath("PettyData");
        profile.SerialiseValue("m_globeLat", ref m_globeLat);
        profile.SerialiseValue("m_globeLong", ref m_globeLong);
        profile.SerialiseValue("m_globeZoomScale", ref m_globeZoomScale);
        profile.SerialiseValue("m_playedThroughTutorial", ref m_playedThroughTutorial);
        profile.SerialiseValue("m_playerHasSeenLittlebirdHelp", ref m_playerHasSeenLittlebirdHelp);
        profile.SerialiseValue("m_playerHasSeenResearchHelp", ref m_playerHasSeenResearchHelp);
        profile.SerialiseValue("m_shownBreakDownInfectionsHint", ref m_shownBreakDownInfectionsHint);
        profile.SerialiseValue("m_shownEliteSolderIAPReminder", ref m_shownEliteSolderIAPReminder);
        profile.SerialiseValue("m_shownResearchReminder", ref m_shownResearchReminder);
        profile.SerialiseValue("m_shownUseAccelerationBarReminder", ref m_shownUseAccelerationBarReminder);
        profile.SerialiseValue("m_shownUseAccelerationBarWillRefillHint", ref m_shownUseAccelerationBarWillRefillHint);
        profile.SerialiseValue("m_timesShownAccelerationBarTimeout", ref m_timesShownAccelerationBarTimeout);
        profile.PopPath();
    }
}
