/*
 * Shows the local soldier's grenade count and turns touch input into grenade throws. A press takes
 * an available launcher, dragging previews the trajectory at the pointer's XZ-plane position, and
 * releasing throws there. Update polls the count every frame and rewrites the label and gold
 * button only when the count changes. At zero grenades a gold button appears; clicking it asks
 * HUDPanelController for confirmation, and a confirmed and successful gold spend refills grenades.
 */
using UnityEngine;

class GrenadeWidget : MonoBehaviour
{
    private UILabel m_ammo;
    private GameObject m_goldButton;

    /// <summary>
    /// Set from GetAvailableLauncher on each press-down; while it is null, dragging and releasing
    /// do nothing.
    /// </summary>
    private LocalGrenadeLauncher m_launcher;
    /// <summary>
    /// Starts at -1 so the first Update always refreshes the label and the gold button.
    /// </summary>
    private int m_numGrenades = -1;

    void Start()
    {
        m_ammo = GameObjectUtils.GetChildComponent<UILabel>(transform, "AmmoLabel");
        m_ammo.text = string.Empty + LocalSoldierController.Instance().GetNumGrenades();
        m_goldButton = GameObjectUtils.FindChildGameObject(transform, "GoldButton");

        UILabel l = m_goldButton.GetComponentInChildren<UILabel>();
        l.text = string.Empty + ZomberryParams.Instance().m_goldForGrenadesRefill;

        // Hidden here; the first Update shows it again if the count is already zero, because
        // m_numGrenades starts at -1 and forces a refresh.
        GameObjectUtils.SetActiveRecursively(m_goldButton, false);
    }

    void Update()
    {
        int numGrenades = LocalSoldierController.Instance().GetNumGrenades();
        if (m_numGrenades != numGrenades)
        {
            m_numGrenades = numGrenades;
            m_ammo.text = string.Empty + m_numGrenades;

            // render the gold button?
            bool outOfGrenades = (m_numGrenades == 0);
            // Toggled only when the current state differs from the wanted one, so
            // SetActiveRecursively does not run on every count change.
            if (m_goldButton.activeInHierarchy != outOfGrenades)
            {
                GameObjectUtils.SetActiveRecursively(m_goldButton, outOfGrenades);
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (m_launcher != null)
        {
            // Don't show the trajectory if our soldier dies!
            if (UICamera.currentTouch.current != gameObject)
            {
                m_launcher.SetVisible(true);
                m_launcher.UpdateTrajectory(InputUtils.GetScreenPositionOnXZPlane(Input.mousePosition));
            }
            else
            {
                // The touch is still over this widget, so the trajectory preview is hidden.
                m_launcher.SetVisible(false);
            }
        }
    }

    void OnPress(bool down)
    {
        if (down)
        {
            m_launcher = LocalSoldierController.Instance().GetAvailableLauncher();
        }
        else
        {
            if (m_launcher != null)
            {
                // Don't throw the grenade if our soldier dies!
                if (UICamera.currentTouch.current != gameObject)
                {
                    m_launcher.ShootGrenade(InputUtils.GetScreenPositionOnXZPlane(Input.mousePosition));
                    // The label is refreshed at once instead of waiting for the next Update to
                    // notice the new count.
                    m_ammo.text = string.Empty + LocalSoldierController.Instance().GetNumGrenades();
                }
            }
        }
    }

    private void OnGoldClicked()
    {
        HUDPanelController.Instance().SpendGold(OnGoldSpendConfirmed);
    }

    private void OnGoldSpendConfirmed(bool confirmed)
    {
        if (confirmed)
        {
            int cost = ZomberryParams.Instance().m_goldForGrenadesRefill;

            // Grenades are refilled only if the spend succeeds; a declined confirmation or a
            // failed spend leaves the count unchanged.
            if (InGameGoldIAPDialog.Instance().SpendZomberries(cost, "Grenade Refill"))
            {
                LocalSoldierController.Instance().RefillGrenades();
            }
        }
    }
}
