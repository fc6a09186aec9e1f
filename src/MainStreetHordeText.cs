/*
 * Each time the object is enabled, fills a ticker label with a multi-line intro briefing that
 * includes the campaign location name. The lines come from localisation keys or from built-in
 * English text, depending on the build setting.
 */
using UnityEngine;

public class MainStreetHordeText : MonoBehaviour
{
    private UILabelTicker m_text;

    private void OnEnable()
    {
        m_text = gameObject.GetComponent<UILabelTicker>();

        // Clears text left from a previous enable before the lines are appended with AddText.
        m_text.SetText(string.Empty);

        // These placeholder values stay in use when the profile or location singletons return
        // null.
        string playerName = "PlayerName";
        if (ProfileManager.Instance() != null)
        {
            playerName = ProfileManager.Instance().GetPlayerName();
        }

        string locationName = "LocationName";
        if (PlayerLocationData.Instance() != null)
        {
            locationName = PlayerLocationData.Instance().GetCampaignLocationName();
        }

        if (BuildSettings.UseLocalisedStrings())
        {
            m_text.SetText(string.Format(Localization.instance.Get("TEXT_MainStreet_Intro_1"), string.Empty));
            m_text.AddText(Localization.instance.Get("TEXT_MainStreet_Intro_2"));
            // The location name fills the format placeholder of the third localised line.
            m_text.AddText(string.Format(Localization.instance.Get("TEXT_MainStreet_Intro_3"), locationName));
            m_text.AddText(Localization.instance.Get("TEXT_MainStreet_Intro_4"));
            m_text.AddText(Localization.instance.Get("TEXT_MainStreet_Intro_5"));
        }
        else
        {
            m_text.SetText("Welcome General \"" + playerName + "\"");
            m_text.AddText("As head of Blackhorne Industries, the world's leading Military Contractor, there is a situation that requires your immediate attention.");
            m_text.AddText("At 0430 PST yesterday, there were reports of rioting on the streets of " + locationName + ".");
            m_text.AddText("Police responded, but they were soon overwhelmed.");
            m_text.AddText("The violence they faced was incomprehensible, it was like the gates of hell had opened.");
        }
    }
}
