/*
 * Shows a character message with a Continue button and an optional Goto button that runs a
 * caller-supplied callback. Init sets the text and the auto-close delay; the text appears either
 * at once or through a UILabelTicker that reveals it over time. Update counts the delay down and
 * keeps the buttons hidden until the ticker has shown all the text. Continue, Goto, fast-forward
 * and the delay running out all close the dialog by deactivating its object.
 */
using UnityEngine;

class CharacterDialog : MonoBehaviour
{
    
    private GameObject m_continueButton;
    private GameObject m_gotoButton;
    private UILabel m_messageLabel;
    private UILabel m_gotoButtonLabel;

    private UILabelTicker m_messageTicker;
    /// <summary>
    /// Seconds left before the dialog closes itself; zero or less means it waits for the player.
    /// </summary>
    private float m_delayBeforeContinue;

    private ContinueCallback m_gotoCallback;

    void Awake()
    {
        m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel");
        m_continueButton = GameObjectUtils.FindChildGameObject(transform, "ContinueButton");
        m_gotoButton = GameObjectUtils.FindChildGameObject(transform, "GotoButton");
        m_gotoButtonLabel = m_gotoButton.GetComponentInChildren<UILabel>();
    }

    public void Init(string message, bool tickerText, float autoContinueAfterTime, string gotoButtonText, ContinueCallback callback)
    {
        if (tickerText == true)
        {
            // The ticker component is added only once and is reused by later Init calls.
            if (m_messageTicker == null)
            {
                m_messageTicker = m_messageLabel.gameObject.AddComponent<UILabelTicker>();
                m_messageTicker.Setup(m_messageLabel);
            }
            m_messageTicker.SetText(message);
            m_messageTicker.enabled = true;
            // A non-positive auto-continue time gives the ticker float.MaxValue instead.
            m_messageTicker.m_disableAfterSeconds = (autoContinueAfterTime > 0.0f) ? autoContinueAfterTime : float.MaxValue;
            m_delayBeforeContinue = Mathf.Min(float.Epsilon, autoContinueAfterTime);
        }
        else
        {
            m_messageLabel.text = message;
            if (m_messageTicker != null)
            {
                m_messageTicker.enabled = false;
            }
            m_delayBeforeContinue = autoContinueAfterTime;
        }

        m_gotoCallback = callback;
        // The Goto button is shown only when a callback is supplied.
        GameObjectUtils.SetActiveRecursively(m_gotoButton, m_gotoCallback != null);
        m_gotoButtonLabel.text = gotoButtonText;
    }

    void OnContinueClicked()
    {
        GameObjectUtils.SetActiveRecursively(this.gameObject, false);
    }

    void OnGotoClicked()
    {
        m_gotoCallback();
        GameObjectUtils.SetActiveRecursively(this.gameObject, false);
    }

    void Update()
    {

        if (m_delayBeforeContinue > 0.0f)
        {
            // The countdown runs only when no enabled ticker is present, so the delay starts after
            // the reveal finishes.
            if (m_messageTicker == null || m_messageTicker.enabled == false)
            {
                m_delayBeforeContinue -= Time.deltaTime;
                if (m_delayBeforeContinue <= 0.0f)
                {
                    OnContinueClicked();
                    return;
                }
            }
        }

        bool showButtons = true;

        // hide and show buttons as ticker starts and completes self
        if (m_messageTicker != null && m_messageTicker.enabled == true && !m_messageTicker.AllTextDisplayed())
            showButtons = false;

        // Buttons are toggled only when the Continue button's state differs from the wanted one,
        // so they are not re-activated every frame.
        if (m_continueButton.activeInHierarchy != showButtons)
        {
            GameObjectUtils.SetActiveRecursively(m_continueButton, showButtons);
            GameObjectUtils.SetActiveRecursively(m_gotoButton, showButtons && m_gotoCallback!=null);
        }
    }

    void OnFastForward()
    {
        if (m_messageTicker)
        {
            if (m_messageTicker.AllTextDisplayed())
            {
                OnContinueClicked();
            }
            else
            {
                // The first press speeds up the reveal; once all the text is showing, another
                // press closes the dialog. Without a ticker, this method does nothing.
                m_messageTicker.FastForward(20.0f);
            }
        }
    }
}
