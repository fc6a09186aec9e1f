/*
 * Keeps two places for the player, each a longitude, latitude and name: the campaign location and
 * the leaderboard location, which also carries a flag saying whether it is known. The setters
 * write them and the profile messages reset, save and load them. Save and load go through the same
 * keys under the same path.
 */
using UnityEngine;

/// <summary>
/// Where the player is: the campaign location (the base the globe campaign starts from) and the
/// location given to the leaderboards, which may be unknown. Longitude and latitude are in degrees.
/// Saved with the profile under "PlayerLocationData".
/// </summary>
public class PlayerLocationData : MonoBehaviour
{
    private float m_campaignLong = 0.0f;
    private float m_campaignLat = 0.0f;
    private string m_campaignLocationName = string.Empty;

    private float m_leaderboardLong = 0.0f;
    private float m_leaderboardLat = 0.0f;
    private string m_leaderboardLocationName = string.Empty;
    /// <summary>
    /// Only SetLeaderboardLocation sets this. SetLeaderboardLocationInvalid and a profile reset
    /// clear it.
    /// </summary>
    private bool m_leaderboardLocationValid = false;

    private static PlayerLocationData g_instance = null;

    public static PlayerLocationData Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        // Instance() returns null until an Awake has run. If more than one of these awakes, the
        // last one is the instance.
        g_instance = this;
    }

    public void SetCampaignLocation(float longitude, float latitude, string locationName)
    {
        m_campaignLong = longitude;
        m_campaignLat = latitude;
        // A null name is stored as an empty string, so the name reads back the same way as after a
        // reset.
        m_campaignLocationName = locationName ?? string.Empty;
    }

    public float GetCampaignLong()
    {
        return m_campaignLong;
    }

    public float GetCampaignLat()
    {
        return m_campaignLat;
    }

    public string GetCampaignLocationName()
    {
        return m_campaignLocationName;
    }

    public void SetLeaderboardLocation(float longitude, float latitude, string locationName)
    {
        m_leaderboardLong = longitude;
        m_leaderboardLat = latitude;
        m_leaderboardLocationName = locationName ?? string.Empty;
        // Setting a location always marks it known, even when the name given is null or empty.
        m_leaderboardLocationValid = true;
    }

    /// <summary>
    /// The leaderboard location is not known (no fix yet, or a made-up one is in use).
    /// </summary>
    public void SetLeaderboardLocationInvalid()
    {
        // Only the flag is cleared. The last coordinates and name stay in place and are still
        // saved with the flag.
        m_leaderboardLocationValid = false;
    }

    private void OnResetProfile()
    {
        // Zero longitude and latitude are the starting values here, not a place that has been set.
        m_campaignLong = 0.0f;
        m_campaignLat = 0.0f;
        m_campaignLocationName = string.Empty;
        m_leaderboardLong = 0.0f;
        m_leaderboardLat = 0.0f;
        m_leaderboardLocationName = string.Empty;
        m_leaderboardLocationValid = false;
    }

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.PushPath("PlayerLocationData");
        profile.SerialiseValue("m_campaignLong", ref m_campaignLong);
        profile.SerialiseValue("m_campaignLat", ref m_campaignLat);
        profile.SerialiseValue("m_campaignLocationName", ref m_campaignLocationName);
        profile.SerialiseValue("m_leaderboardLong", ref m_leaderboardLong);
        profile.SerialiseValue("m_leaderboardLat", ref m_leaderboardLat);
        profile.SerialiseValue("m_leaderboardLocationName", ref m_leaderboardLocationName);
        profile.SerialiseValue("m_leaderboardLocationValid", ref m_leaderboardLocationValid);
        profile.PopPath();
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.PushPath("PlayerLocationData");
        // These keys mirror OnSaveProfile. A value added to or renamed in one method must change
        // in the other, or it will not load.
        profile.SerialiseValue("m_campaignLong", ref m_campaignLong);
        profile.SerialiseValue("m_campaignLat", ref m_campaignLat);
        profile.SerialiseValue("m_campaignLocationName", ref m_campaignLocationName);
        profile.SerialiseValue("m_leaderboardLong", ref m_leaderboardLong);
        profile.SerialiseValue("m_leaderboardLat", ref m_leaderboardLat);
        profile.SerialiseValue("m_leaderboardLocationName", ref m_leaderboardLocationName);
        profile.SerialiseValue("m_leaderboardLocationValid", ref m_leaderboardLocationValid);
        profile.PopPath();
    }
}
