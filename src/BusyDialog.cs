using UnityEngine;
using System.Collections;


/// <summary>
/// Busy dialog controller. Displays a busy dialog until an asynchronous operation has completed.
/// If the operation is successful for a specified time of time. Otherwise reports an error.
/// </summary>
class BusyDialog : MonoBehaviour 
{
    private UILabel m_label;
    private GameObject m_successPopup;
    private GameObject m_busyDialog;

    private static BusyDialog g_instance = null;
    void Awake()
    {
        g_instance = this;
        m_label = GameObjectUtils.GetChildComponent<UILabel>(transform, "BusyDialog");
        m_busyDialog = GameObjectUtils.FindChildGameObject(transform, "BusyDialog");
        m_successPopup = GameObjectUtils.FindChildGameObject(transform, "IAPTransactionSuccess");
        GameObjectUtils.SetActiveRecursively(gameObject, false);
    }

    public void StartBeingBusy(string message)
    {
        GameObjectUtils.SetActiveRecursively(gameObject, true);
        GameObjectUtils.SetActiveRecursively(m_successPopup, false);

        m_label.text = message;

        // Closes on its own after 30 real seconds, unaffected by time scale pauses, even if
        // EndBeingBusy is never called.
        StartCoroutine(CloseAfterTimeout(30.0f));
    }

    /// <summary>
    /// Ends the busy. If a message is supplied then we leave the dialog open for a short time so the player can read the message.
    /// </summary>
    /// <param name='message'>
    /// If null or empty then the dialog automatically closes. Otherwise this message is shown until the dialog times out.
    /// </param>
    /// <param name='success'>
    /// If true then display a large success animation to the user instead of the dialog.
    /// </param>
    public void EndBeingBusy(string message, bool success)
    {
		// An empty message closes at once; otherwise the message stays up for two real seconds.
		if (!string.IsNullOrEmpty(message))
		{
            GameObjectUtils.SetActiveRecursively(gameObject, true);
            GameObjectUtils.SetActiveRecursively(m_successPopup, false);
			StartCoroutine(ShowMessage(message, success));
		}
		else
		{
			GameObjectUtils.SetActiveRecursively(gameObject, false);
		}
    }

	IEnumerator ShowMessage(string message, bool success)
	{
		m_label.text = message;

        if (success == true)
        {
            GameObjectUtils.SetActiveRecursively(m_busyDialog, false);
            GameObjectUtils.SetActiveRecursively(m_successPopup, true);
        }

		// Real time is used so the message still times out while the game is paused.
		float timeout = Time.realtimeSinceStartup + 2.0f;
		while(Time.realtimeSinceStartup < timeout)
		{
			yield return 0;
		}

		GameObjectUtils.SetActiveRecursively(gameObject, false);
	}

	IEnumerator CloseAfterTimeout(float timeout)
	{
        float realtimeout = Time.realtimeSinceStartup + timeout;
		while(Time.realtimeSinceStartup < realtimeout)
		{
			yield return 0;
		}

		GameObjectUtils.SetActiveRecursively(gameObject, false);
	}

    public static BusyDialog Instance()
    {
        return g_instance;
    }
}
