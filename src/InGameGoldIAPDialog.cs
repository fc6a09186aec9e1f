/*
 * Spends the currency returned by PlayerData15.GetNumZomberries when the player has enough.
 * Otherwise it pauses the game and opens a purchase panel, which stays up until OnCloseClicked
 * closes it and lifts the pause.
 */
using UnityEngine;


class InGameGoldIAPDialog : MonoBehaviour {
    GameObject m_purchasePanel;

    private static InGameGoldIAPDialog g_instance = null;
    public static InGameGoldIAPDialog Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        // Last woken instance wins. The panel starts hidden.
        g_instance = this;

        m_purchasePanel = GameObjectUtils.FindChildGameObject(transform, "PurchasePanel");        
        GameObjectUtils.SetActiveRecursively(m_purchasePanel, false);     
    }

    public bool IsShowing()
    {
        return m_purchasePanel.activeInHierarchy;
    }

    public bool SpendZomberries(int zombs, string itemDescription)
    {
        int numZomberries = PlayerData15.Instance().GetNumZomberries();
        // Spending exactly the full balance is allowed.
        if (zombs <= numZomberries)
        {
            PlayerData15.Instance().SpendZomberries(zombs, itemDescription);
            return true;
        }
        else
        {
            // The panel itself keys the pause request, and OnCloseClicked removes it with the same
            // key.
            TimeScaleController.Instance().AddPauseRequest(m_purchasePanel, 0);
            GameObjectUtils.SetActiveRecursively(m_purchasePanel, true);
            m_purchasePanel.BroadcastMessage("OnInit");
            // False tells the caller nothing was spent and the purchase panel is now open.
            return false;
        }
    }	

    public void OnCloseClicked()
    {
		TimeScaleController.Instance().RemovePauseRequest(m_purchasePanel);
        GameObjectUtils.SetActiveRecursively(m_purchasePanel, false);
    }
}
