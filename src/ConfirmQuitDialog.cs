/*
 * Asks the player to confirm saving and quitting, and pauses the game while the dialog is shown.
 * On yes, it waits three frames, then up to ten seconds for pending inventory transactions. It
 * then saves the profile and waits for saving to finish before quitting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfirmQuitDialog : MonoBehaviour
{
    private UILabel m_messageLabel;

    void Awake()
    {
        m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel");
    }

    public void Init()
    {
        if (!BuildSettings.UseLocalisedStrings())
        {
            m_messageLabel.text = "Are you sure you want to save and quit?";
        }
        else
        {
            m_messageLabel.text = Localization.instance.Get("TEXT_Confirm_Quit");
        }

        // The pause request is keyed to this object and removed in OnDisable, so however the
        // dialog closes, time resumes.
        TimeScaleController.Instance().AddPauseRequest(this.gameObject, 0.0f);
    }

    void OnDisable()
    {
        TimeScaleController.Instance().RemovePauseRequest(this.gameObject);
    }

    void OnYesClicked()
    {
        StartCoroutine(QuitGame());
    }

    void OnNoClicked()
    {
        GameObjectUtils.SetActiveRecursively(this.gameObject, false);
    }

    IEnumerator QuitGame()
    {
        // wait a few frames so that any outstanding analytics can be processed

        for(int i=0; i < 3; ++i)
        {
            yield return 0;
        }

        // while waiting for transactions to complete
        float timeout = Time.realtimeSinceStartup + 10.0f;
        // Real time is used for the ten-second limit; after it, the save goes ahead even if
        // transactions are still waiting.
        while (PlayerInventory.Instance().IsTransactionsWaiting() && Time.realtimeSinceStartup < timeout)
        {
            yield return 0;
        }

        ProfileManager.Instance().Save(false);

        while (ProfileManager.Instance().IsSaving())
        {
            yield return 0;
        }
        Application.Quit();
    }
}
