/*
 * Runs the first-launch name prompt. A click, a new touch or a ten-second timeout opens text
 * entry; the name is checked locally and then registered through R2User. Success creates the
 * profile and starts a new game. Update copies the entry text into a label every frame.
 * OnNameEntered sends valid names to RegisterUserName with OnNameVerified as the callback, which
 * either starts loading or shows why the name was refused. m_loading stops the entry from
 * reopening once profile creation starts.
 */
using UnityEngine;
using System.Collections.Generic;

class ProfileSelectPopup : MonoBehaviour
{
    private FrontEndTextEntryPopup m_nameEntry;
    private UILabel m_nameEntryLabel;
    private UILabel m_promptLabel;
    private R2User m_r2User;
    private GameObject m_flashingIcon;
    /// <summary>
    /// Counts down from ten seconds and is set to -1 after the first opening, so the timeout fires
    /// at most once.
    /// </summary>
    private float m_autoPressTimer = 10.0f;
    private string m_enteredName = string.Empty;
    private bool m_loading;
    
    private void Awake()
    {
        m_nameEntry = gameObject.GetComponentInChildren<FrontEndTextEntryPopup>();
        m_nameEntryLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameEntryLabel");
        m_promptLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "PromptLabel");
        m_r2User = gameObject.AddComponent<R2User>();
        m_flashingIcon = GameObjectUtils.FindChildGameObject(transform, "FlashingIcon");
        SetPromptLabel(false, false);
        m_loading = false;
    }

    private void Update()
    {
        m_nameEntryLabel.text = m_nameEntry.GetText();

        float lastAutoPressTime = m_autoPressTimer;
        m_autoPressTimer -= Time.deltaTime;
        // True only on the frame the timer crosses zero. Example: 0.01 minus a delta of 0.02 gives
        // -0.01 while the previous value was positive.
        bool autoPressTimerHit = lastAutoPressTime > 0.0f && m_autoPressTimer <= 0.0f;

        // Any new press also opens entry; ShowNameEntry ignores it while entry is open, a
        // registration is pending or loading has begun.
        if (autoPressTimerHit || Input.GetMouseButtonDown(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            ShowNameEntry();
            m_autoPressTimer = -1.0f;
        }
    }

    /// <summary>
    /// Empty names fail. When the profile language is not English, every non-empty name passes. In
    /// English a name needs at least one letter or digit, so "--" fails and "a-" passes.
    /// </summary>
    private bool IsValidName(string name)
    {
        if (name.Length == 0 || name == string.Empty)
        {
            return false;
        }

        if (ProfileManager.Instance().GetLanguage() != "English")
        {
            return true;
        }

        for (int i = 0; i < name.Length; ++i)
        {
            if (char.IsLetterOrDigit(name[i]))
            {
                return true;
            }
        }
        return false;
    }

    private void OnNameEntered(string name)
    {
        if (IsValidName(name))
        {
            m_enteredName = name;
            m_r2User.RegisterUserName(name, OnNameVerified);
        }
        else
        {
            SetPromptLabel(false, false);
            m_nameEntryLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// On success the entered name becomes profile 0, analytics record the install and a session,
    /// the new game loads and the inventory is read from the server. On failure the prompt shows
    /// taken or too rude; any other status shows the plain enter-name prompt.
    /// </summary>
    private void OnNameVerified(R2User.eStatus status)
    {
        if (status == R2User.eStatus.SUCCESS)
        {
            m_loading = true;
            ProfileManager.Instance().CreateProfile(0, m_enteredName);
            AnalyticsTracker.Instance().NewInstall();
            AnalyticsTracker.Instance().StartSession();
            Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
            AnalyticsTracker.Instance().LogEvent("NewPlayerName", paramsDictionary);

            FlowController.Instance().LoadNewGame();

            if (AntiPiracy.IsPirateCopy()) 
            {
                FlurryBinding.logEvent("PIRATE COPY INSTALLED", false);
            }
            else 
            {
                FlurryBinding.logEvent("GENUINE COPY INSTALLED", false);
            }
        
            PlayerInventory.Instance().ReadFromServer();
        }
        else
        {
            SetPromptLabel(status == R2User.eStatus.NAME_TAKEN, status == R2User.eStatus.NAME_TOO_RUDE);
            m_nameEntryLabel.text = string.Empty;
        }
    }

    private void ShowNameEntry()
    {
        if (m_loading == false && m_nameEntry.enabled == false && m_r2User.IsBusy() == false)
        {
            m_nameEntry.Enter(OnNameEntered);
        }
    }

    /// <summary>
    /// The taken message wins if both flags are set. The flashing icon is shown only with the plain
    /// prompt. Text comes from Localization when the build uses localized strings, and from English
    /// literals otherwise.
    /// </summary>
    private void SetPromptLabel(bool dupeName, bool rudeName)
    {
        if (dupeName)
        {
            GameObjectUtils.SetActiveRecursively(m_flashingIcon, false);
            if (BuildSettings.UseLocalisedStrings())
            {
                m_promptLabel.text = Localization.instance.Get("TEXT_PlayerName_Taken");
            }
            else
            {
                m_promptLabel.text = "Player name is taken, please enter a different name";
            }
        } 
        else if (rudeName)
        {
            GameObjectUtils.SetActiveRecursively(m_flashingIcon, false);
            if (BuildSettings.UseLocalisedStrings())
            {
                m_promptLabel.text = Localization.instance.Get("TEXT_PlayerName_Not_Allowed");
            }
            else
            {
                m_promptLabel.text = "Name not allowed, please enter a different name";
            }
        }
        else
        {
            GameObjectUtils.SetActiveRecursively(m_flashingIcon, true);
            if (BuildSettings.UseLocalisedStrings())
            {
                m_promptLabel.text = Localization.instance.Get("TEXT_PlayerName_Enter");
            }
            else
            {
                m_promptLabel.text = "Please enter your name";
            }
        }
    }
}
