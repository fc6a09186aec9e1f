/*
 * Takes the player through two location choices, the leaderboard location and then the campaign
 * location, with eState choosing the texts and visible buttons. Each SetState method stores the
 * result in PlayerLocationData, sets labels, toggles the five buttons and the spinner, and stops
 * running coroutines. The two searching states then start UpdateSearching, which waits while
 * GPSController is initialising and moves to the real or fallback state. Continue moves from
 * leaderboard to campaign, and from a campaign state marks DONE and leaves for the tutorial, the
 * story or stage select. Campaign fallbacks come from m_fallbackLocations, set in the Inspector.
 */
using System;
using System.Collections;
using UnityEngine;


 class LocationSearchScreen : MonoBehaviour
{
       /// <summary>
       /// Fallback place used when GPS fails or the player asks for a random one; a non-empty
       /// TextID replaces its plain name when localised strings are on.
       /// </summary>
       [Serializable]
    public class GlobeStartLocation
    {
        public float m_lat = 50.824f;
        public float m_long = -0.137f;

        public string m_locationName = "Brighton";
        public string m_locationNameTextID = String.Empty;

        public string m_funName = "PrineTia Office";
        public string m_funNameTextID = String.Empty;
    }


    /// <summary>
    /// The LEADERBOARD states come first and Continue moves to the CAMPAIGN ones; DONE makes
    /// further Continue presses do nothing.
    /// </summary>
    enum eState
    {
        INVALID,
        LEADERBOARD_LOCATION_REAL,
        LEADERBOARD_LOCATION_FAKE,
        LEADERBOARD_SEARCHING,
        CAMPAIGN_LOCATION_REAL,
        CAMPAIGN_LOCATION_FAKE,
        CAMPAIGN_SEARCHING,
        DONE
    }

    
  
    UILabel      m_stateTextLabel = null;
    UILabel      m_messageLabel = null;
    UILabelTicker      m_currentLocationLabel = null;

    GameObject   m_cancelButton = null;
    GameObject   m_continueButton = null;
    GameObject   m_cautionContinueButton = null;
    GameObject   m_refreshButton = null;
    GameObject   m_randomButton = null;
    GameObject   m_spinner = null;

    eState       m_state = eState.INVALID;

    /// <summary>
    /// Needs at least one entry: SetStateCampaignFake indexes it with the int form of
    /// Random.Range(0, Length), which yields 0 to Length-1.
    /// </summary>
    public GlobeStartLocation[] m_fallbackLocations = new GlobeStartLocation[1];

    /// <summary>
    /// Fallback picked by the last SetStateCampaignFake call; only read inside it.
    /// </summary>
    int          m_fakeLocationIndex = 0;

    void Awake()
    {
        m_stateTextLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "StateTextLabel");
        m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel");
        m_currentLocationLabel = GameObjectUtils.GetChildComponent<UILabelTicker>(transform, "CurrentLocationLabel");
        m_cancelButton = GameObjectUtils.FindChildGameObject(transform, "CancelButton");
        m_continueButton = GameObjectUtils.FindChildGameObject(transform, "ContinueButton");
        m_cautionContinueButton = GameObjectUtils.FindChildGameObject(transform, "CautionContinueButton");
        m_refreshButton = GameObjectUtils.FindChildGameObject(transform, "RefreshButton");
        m_randomButton = GameObjectUtils.FindChildGameObject(transform, "RandomButton");
        m_spinner = GameObjectUtils.FindChildGameObject(transform, "Spinner");
    }


    /// <summary>
    /// A GPS fix from earlier skips searching.
    /// </summary>
    void OnTransitionToScreenStarted()
    {
        GlobeController.Instance().AutoSpin();

        if(GPSController.Instance().GetSuccessful() == true)
        {
            SetStateLeaderboardReal();
        }
        else
        {
            SetStateLeaderboardSearching();
        }
    }

    /// <summary>
    /// GetLonLat holds longitude in x and latitude in y; GetLocality takes latitude first,
    /// SetLeaderboardLocation longitude first.
    /// </summary>
    void SetStateLeaderboardReal()
    {
        string locationName = LocaleAndroid.GetLocality(GPSController.Instance().GetLonLat().y, GPSController.Instance().GetLonLat().x);
        PlayerLocationData.Instance().SetLeaderboardLocation(GPSController.Instance().GetLonLat().x, GPSController.Instance().GetLonLat().y, locationName);

        if(BuildSettings.UseLocalisedStrings())
        {
            m_stateTextLabel.text = Localization.instance.Get("TEXT_Leaderboard_Location");
        }
        else
        {
            m_stateTextLabel.text = "LEADERBOARD LOCATION";
        }
        m_state = eState.LEADERBOARD_LOCATION_REAL;

        if(BuildSettings.UseLocalisedStrings())
        {
            m_messageLabel.text = string.Format(Localization.instance.Get("TEXT_Scores_Posted_In"), locationName);
        }
        else
        {
            m_messageLabel.text = "Your scores will be posted in " + locationName;
        }

        // A found name ticks in at 60 chars per second; searching texts use 20.
        m_currentLocationLabel.m_charsPerSecond = 60;
        m_currentLocationLabel.SetText(locationName);

        // Once a real leaderboard location is known, only Continue and Refresh are offered.
        GameObjectUtils.SetActiveRecursively(m_cancelButton, false);
        GameObjectUtils.SetActiveRecursively(m_continueButton, true);
        GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, false);
        GameObjectUtils.SetActiveRecursively(m_refreshButton, true);
        GameObjectUtils.SetActiveRecursively(m_randomButton, false);
        GameObjectUtils.SetActiveRecursively(m_spinner, false);

        // Stops any running search so it cannot later overwrite this state.
        StopAllCoroutines();
    }


    /// <summary>
    /// Leaves the leaderboard location invalid; only the caution Continue and Refresh are shown.
    /// </summary>
    void SetStateLeaderboardFake()
    {
        PlayerLocationData.Instance().SetLeaderboardLocationInvalid();

        if(BuildSettings.UseLocalisedStrings())
        {
            m_stateTextLabel.text = Localization.instance.Get("TEXT_Leaderboard_Location");
        }
        else
        {
            m_stateTextLabel.text = "LEADERBOARD LOCATION";
        }
        m_state = eState.LEADERBOARD_LOCATION_FAKE;

        if(BuildSettings.UseLocalisedStrings())
        {
            m_messageLabel.text = Localization.instance.Get("TEXT_Scores_No_GPS");
        }
        else
        {
            m_messageLabel.text = "We failed to find your GPS location. If you turn on GPS, we can tailor your experience to your location and allow you to set scores on the Leaderboards.";
        }

        m_currentLocationLabel.m_charsPerSecond = 60;

        if(BuildSettings.UseLocalisedStrings())
        {
            m_currentLocationLabel.SetText(Localization.instance.Get("TEXT_Location_Not_Found"));
        }
        else
        {
            m_currentLocationLabel.SetText("NO LOCATION FOUND");
        }

        GameObjectUtils.SetActiveRecursively(m_cancelButton, false);
        GameObjectUtils.SetActiveRecursively(m_continueButton, false);
        GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, true);
        GameObjectUtils.SetActiveRecursively(m_refreshButton, true);
        GameObjectUtils.SetActiveRecursively(m_randomButton, false);
        GameObjectUtils.SetActiveRecursively(m_spinner, false);

        StopAllCoroutines();
    }


    void SetStateLeaderboardSearching()
    {
        // The old leaderboard location is cleared before searching, so cancelling never keeps it.
        PlayerLocationData.Instance().SetLeaderboardLocationInvalid();
            
        m_state = eState.LEADERBOARD_SEARCHING;

        if(BuildSettings.UseLocalisedStrings())
        {
            m_messageLabel.text = Localization.instance.Get("TEXT_Scores_Searching_GPS");
        }
        else
        {
            m_messageLabel.text = "We are using your GPS to find you a Leaderboard location to compete in.";
        }

        m_currentLocationLabel.m_charsPerSecond = 20;

        if(BuildSettings.UseLocalisedStrings())
        {
            m_currentLocationLabel.SetText(Localization.instance.Get ("TEXT_Location_Searching"));
        }
        else
        {
            m_currentLocationLabel.SetText("Searching...");
        }

        // Only Cancel is offered while searching; UpdateSearching turns the spinner on.
        GameObjectUtils.SetActiveRecursively(m_cancelButton, true);
        GameObjectUtils.SetActiveRecursively(m_continueButton, false);
        GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, false);
        GameObjectUtils.SetActiveRecursively(m_refreshButton, false);
        GameObjectUtils.SetActiveRecursively(m_randomButton, false);
        GameObjectUtils.SetActiveRecursively(m_spinner, false);

        // Stopping first keeps two searches from running together.
        StopAllCoroutines();
        StartCoroutine(UpdateSearching());
    }


    void SetStateCampaignReal()
    {
        // Same coordinate order as the leaderboard path, stored as the campaign location instead.
        string locationName = LocaleAndroid.GetLocality(GPSController.Instance().GetLonLat().y, GPSController.Instance().GetLonLat().x);
        PlayerLocationData.Instance().SetCampaignLocation(GPSController.Instance().GetLonLat().x, GPSController.Instance().GetLonLat().y, locationName);

        if(BuildSettings.UseLocalisedStrings())
        {
            m_stateTextLabel.text = Localization.instance.Get("TEXT_Campaign_Location");
        }
        else
        {
            m_stateTextLabel.text = "CAMPAIGN LOCATION";
        }
        m_state = eState.CAMPAIGN_LOCATION_REAL;

        if(BuildSettings.UseLocalisedStrings())
        {
            m_messageLabel.text = string.Format(Localization.instance.Get("TEXT_Experience_Around"), locationName);
        }
        else
        {
            m_messageLabel.text = "Your experience will be tailored around " + locationName;
        }

        m_currentLocationLabel.m_charsPerSecond = 60;
        m_currentLocationLabel.SetText(locationName);

        GameObjectUtils.SetActiveRecursively(m_cancelButton, false);
        GameObjectUtils.SetActiveRecursively(m_continueButton, true);
        GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, false);
        GameObjectUtils.SetActiveRecursively(m_refreshButton, true);
        // Random lets the player trade the GPS place for a fallback.
        GameObjectUtils.SetActiveRecursively(m_randomButton, true);
        GameObjectUtils.SetActiveRecursively(m_spinner, false);

        StopAllCoroutines();
    }


    /// <summary>
    /// userCancelled is true for Cancel and Random and picks the message naming the place; false
    /// gives the GPS-failure message. Each call rolls a new fallback, so with one entry Random
    /// always gives the same place.
    /// </summary>
    void SetStateCampaignFake(bool userCancelled)
    {
        m_fakeLocationIndex = UnityEngine.Random.Range(0, m_fallbackLocations.Length);
        string locationName = m_fallbackLocations[m_fakeLocationIndex].m_locationName;

        // Localised name only when a text ID is set; otherwise the plain name stays.
        if(BuildSettings.UseLocalisedStrings() && !string.IsNullOrEmpty(m_fallbackLocations[m_fakeLocationIndex].m_locationNameTextID))
        {
            locationName = Localization.instance.Get(m_fallbackLocations[m_fakeLocationIndex].m_locationNameTextID);
        }

        // Fallback coordinates follow the GPS order, longitude first.
        PlayerLocationData.Instance().SetCampaignLocation(m_fallbackLocations[m_fakeLocationIndex].m_long, m_fallbackLocations[m_fakeLocationIndex].m_lat, locationName);

        if(BuildSettings.UseLocalisedStrings())
        {
            m_stateTextLabel.text = Localization.instance.Get("TEXT_Campaign_Location");
        }
        else
        {
            m_stateTextLabel.text = "CAMPAIGN LOCATION";
        }

        m_state = eState.CAMPAIGN_LOCATION_FAKE;

        if(userCancelled)
        {
            if(BuildSettings.UseLocalisedStrings())
            {
                m_messageLabel.text = string.Format(Localization.instance.Get("TEXT_Experience_Around"), locationName);
            }
            else
            {
                m_messageLabel.text = "Your experience will be tailored around " + locationName;
            }
        }
        else
        {
            if(BuildSettings.UseLocalisedStrings())
            {
                m_messageLabel.text = Localization.instance.Get("TEXT_Experience_No_GPS");
            }
            else
            {
                m_messageLabel.text = "We failed to find your GPS location. If you turn on GPS, we can tailor your experience to your location.";
            }
        }

        m_currentLocationLabel.m_charsPerSecond = 60;

        // The ticker shows the fun name, or its localised text, while the message above uses the
        // location name.
        if(BuildSettings.UseLocalisedStrings() && !String.IsNullOrEmpty(m_fallbackLocations[m_fakeLocationIndex].m_funNameTextID))
        {
            m_currentLocationLabel.SetText(Localization.instance.Get(m_fallbackLocations[m_fakeLocationIndex].m_funNameTextID));
        }
        else
        {
            m_currentLocationLabel.SetText(m_fallbackLocations[m_fakeLocationIndex].m_funName);
        }

        GameObjectUtils.SetActiveRecursively(m_cancelButton, false);
        GameObjectUtils.SetActiveRecursively(m_continueButton, true);
        GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, false);
        GameObjectUtils.SetActiveRecursively(m_refreshButton, true);
        GameObjectUtils.SetActiveRecursively(m_randomButton, true);
        GameObjectUtils.SetActiveRecursively(m_spinner, false);

        StopAllCoroutines();
    }


    /// <summary>
    /// Unlike the leaderboard search, the stored campaign location is not cleared here and stays
    /// until a new state writes it.
    /// </summary>
    void SetStateCampaignSearching()
    {
        m_state = eState.CAMPAIGN_SEARCHING;

        if(BuildSettings.UseLocalisedStrings())
        {
            m_messageLabel.text = Localization.instance.Get("TEXT_Experience_Searching_GPS");
        }
        else
        {
            m_messageLabel.text = "We are using your GPS to find your location to tailor your experience around.";
        }

        m_currentLocationLabel.m_charsPerSecond = 20;

        if(BuildSettings.UseLocalisedStrings())
        {
            m_currentLocationLabel.SetText(Localization.instance.Get("TEXT_Location_Searching"));
        }
        else
        {
            m_currentLocationLabel.SetText("Searching...");
        }

        GameObjectUtils.SetActiveRecursively(m_cancelButton, true);
        GameObjectUtils.SetActiveRecursively(m_continueButton, false);
        GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, false);
        GameObjectUtils.SetActiveRecursively(m_refreshButton, false);
        GameObjectUtils.SetActiveRecursively(m_randomButton, false);
        GameObjectUtils.SetActiveRecursively(m_spinner, false);

        StopAllCoroutines();
        StartCoroutine(UpdateSearching());
    }


    /// <summary>
    /// Turns the spinner on and, every 7 s once the ticker has shown all its text, restarts the
    /// searching text so it animates again. The loop ends only when the GPS status leaves
    /// INITIALISING; the current searching state then picks the outcome. A status that is neither
    /// successful nor FAILED changes nothing and the searching layout stays.
    /// </summary>
    IEnumerator UpdateSearching()
    {
        GameObjectUtils.SetActiveRecursively(m_spinner, true);

        float refreshTextTime = Time.time + 7;

        while(GPSController.Instance().GetStatus() == GPSController.eStatus.INITIALISING)
        {
            if(m_currentLocationLabel.AllTextDisplayed() == true && Time.time > refreshTextTime)
            {
                if(BuildSettings.UseLocalisedStrings())
                {
                    m_currentLocationLabel.SetText(Localization.instance.Get("TEXT_Location_Searching"));
                }
                else
                {
                    m_currentLocationLabel.SetText("Searching...");
                }
                refreshTextTime = Time.time + 7;
            }

            yield return 0;
        }

        // Both checks run, but only one can match: the leaderboard setters never set a CAMPAIGN
        // state.
        if(m_state == eState.LEADERBOARD_SEARCHING)
        {
            if(GPSController.Instance().GetSuccessful() == true)
            {
                SetStateLeaderboardReal();
            }
            else if(GPSController.Instance().GetStatus() == GPSController.eStatus.FAILED)
            {
                SetStateLeaderboardFake();
            }
        }

        if(m_state == eState.CAMPAIGN_SEARCHING)
        {
            if(GPSController.Instance().GetSuccessful() == true)
            {
                SetStateCampaignReal();
            }
            else if(GPSController.Instance().GetStatus() == GPSController.eStatus.FAILED)
            {
                SetStateCampaignFake(false);
            }
        }
    }


    /// <summary>
    /// Refresh searches again for the current stage; in a searching or DONE state it does nothing.
    /// </summary>
    void OnRefreshClicked()
    {
        if(m_state == eState.LEADERBOARD_LOCATION_REAL || m_state == eState.LEADERBOARD_LOCATION_FAKE)
        {
            SetStateLeaderboardSearching();
        }
        else if(m_state == eState.CAMPAIGN_LOCATION_FAKE || m_state == eState.CAMPAIGN_LOCATION_REAL)
        {
            SetStateCampaignSearching();
        }
    }


    /// <summary>
    /// Cancelling gives up on GPS: the leaderboard location becomes invalid, the campaign one a
    /// random fallback.
    /// </summary>
    void OnCancelClicked()
    {
        if(m_state == eState.LEADERBOARD_SEARCHING)
        {
            SetStateLeaderboardFake();
        }
        else if(m_state == eState.CAMPAIGN_SEARCHING)
        {
            SetStateCampaignFake(true);
        }
    }


    /// <summary>
    /// From a leaderboard state Continue moves to the campaign choice, using GPS only if the
    /// leaderboard location was real. Any state except those and DONE finishes the screen, so DONE
    /// makes repeat presses do nothing.
    /// </summary>
    void OnContinueClicked()
    {
        if(m_state == eState.LEADERBOARD_LOCATION_REAL)
        {
            SetStateCampaignReal();
        }
        else if(m_state == eState.LEADERBOARD_LOCATION_FAKE)
        {
            SetStateCampaignFake(false);
        }
        else if(m_state == eState.DONE)
        {
            // do nothing
        }
        else
        {
            // Change to DONE state
            m_state = eState.DONE;

            // The condition holds when the unlocked stage index is 0 and IsMarketingBuild returns
            // false; such players load stage 0 before moving on, others go to stage select.
            if(GameStateDataController.Instance().GetUnlockedStageIndex() == 0 && !BuildSettings.IsMarketingBuild() == true)
            {
                // With the flag set, the tutorial is broadcast and the mission screen opened;
                // otherwise the pre-mission story plays.
                if(PettyData.Instance().m_playedThroughTutorial == true)
                {
                    // Go straight to the tutorial
                    // must load the stage first!
                    ExtractionData.Instance().LoadNewStage(0);
                    GameStateDataController.Instance().BroadcastMessage("OnStartMetaGameTutorial");
                    FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
                }
                else
                {
                    ExtractionData.Instance().LoadNewStage(0);
                    FlowController.Instance().LoadPreMissionStory();
                }
            }
            else
            {
                // Go to stage selector
                FrontEndStateController.Instance().TransitionToNewScreen("StageSelectScreen");
            }
        }
    }


    /// <summary>
    /// Rerolls the fallback and shows the message naming the place, as Cancel does.
    /// </summary>
    void OnRandomClicked()
    {
        SetStateCampaignFake(true);
    }
}
