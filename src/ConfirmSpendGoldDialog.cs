/*
 * A yes/no dialog for spending gold: it activates itself, pauses the game while open, and reports
 * the player's choice through an optional callback.
 */
using UnityEngine;

public class ConfirmSpendGoldDialog : MonoBehaviour
{
    public delegate void SpendGoldCallback(bool confirmed);
    private SpendGoldCallback m_callback;

    public void Init(SpendGoldCallback callback)
    {
        GameObjectUtils.SetActiveRecursively(gameObject, true);
        m_callback = callback;
        TimeScaleController.Instance().AddPauseRequest(this.gameObject, 0.0f);
    }

    void OnDisable()
    {
        TimeScaleController.Instance().RemovePauseRequest(this.gameObject);
    }

    void OnYesClicked()
    {
        // The dialog is hidden first, which removes the pause through OnDisable, and only then
        // does the callback run.
        GameObjectUtils.SetActiveRecursively(this.gameObject, false);
        if (m_callback != null)
        {
            m_callback(true);
        }

    }

    void OnNoClicked()
    {
        GameObjectUtils.SetActiveRecursively(this.gameObject, false);
        if (m_callback != null)
        {
            m_callback(false);
        }
    }
}
