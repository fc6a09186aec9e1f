/*
 * HUD button for one of the local player's two guns, with m_isPrimary choosing which. Each frame,
 * Update reads ammo, clip size, arming and reloading from the current player's PlayerGunManager
 * and chooses one of three child buttons: selected, not selected or out of ammo. eState remembers
 * which button is shown, so the hierarchy is toggled only on a change. Clicking the not-selected
 * button arms this gun, reload asks LocalSoldierController to reload, and the gold button refills
 * this gun's ammo after confirmation and a successful spend.
 */
using UnityEngine;

class WeaponWidget : MonoBehaviour
{
    private GameObject m_notSelectedButton;
    private GameObject m_outOfAmmoButton;
    private GameObject m_selectedButton;

    private UILabel m_ammoLabel;
    private UILabel m_nameLabel;
    
    private LocalPlayer m_currentPlayer;
    private PlayerGunManager m_gunManager;

    /// <summary>
    /// Public, so it is set per instance in the inspector; it decides which gun's getters, arm call
    /// and refill this widget uses.
    /// </summary>
    public bool m_isPrimary = true;

    private eState m_state;
    private enum eState
    {
        /// <summary>
        /// Matches no shown button, so the first Update always runs one of the state transitions.
        /// </summary>
        INITIALISE,
        NOT_SELECTED,
        OUT_OF_AMMO,
        SELECTED
    }

    void Awake()
    {
        m_notSelectedButton = transform.FindChild("NotSelectedButton").gameObject;
        m_outOfAmmoButton = transform.FindChild("OutOfAmmoButton").gameObject;
        m_selectedButton = transform.FindChild("SelectedButton").gameObject;
        m_ammoLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "AmmoLabel");
        m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");

        // The label named GoldButton shows the ammo refill cost in gold.
        UILabel l = GameObjectUtils.GetChildComponent<UILabel>(transform, "GoldButton");
        l.text = string.Empty + ZomberryParams.Instance().m_goldForAmmoRefill;

        GameObjectUtils.SetActiveRecursively(m_notSelectedButton, true);
        GameObjectUtils.SetActiveRecursively(m_outOfAmmoButton, false);
        GameObjectUtils.SetActiveRecursively(m_selectedButton, false);
        m_state = eState.INITIALISE;

        m_currentPlayer = LocalPlayer.Instance();
        // Takes the first gun manager under the player, inactive ones included; indexing [0] needs
        // at least one to exist.
        m_gunManager = m_currentPlayer.GetComponentsInChildren<PlayerGunManager>(true)[0];

        if (m_isPrimary)
        {
            m_nameLabel.text = m_gunManager.GetPrimaryName();
        }
        else
        {
            m_nameLabel.text = m_gunManager.GetSecondaryName();
        }
    }

    void Update()
    {
        // When LocalPlayer.Instance() returns a different player, the gun manager and name label
        // are fetched again.
        if (m_currentPlayer != LocalPlayer.Instance())
        {
            m_currentPlayer =  LocalPlayer.Instance();
            m_gunManager = m_currentPlayer.GetComponentsInChildren<PlayerGunManager>(true)[0];
            if (m_isPrimary)
            {
                m_nameLabel.text = m_gunManager.GetPrimaryName();
            }
            else
            {
                m_nameLabel.text = m_gunManager.GetSecondaryName();
            }
        }
        if (m_gunManager == null)
        {
            return;
        }
        int ammo = 0;
        int clipSize = 0;
        int spareAmmo = 0;
        bool armed = false;
        bool reloading = false;
        if (m_isPrimary)
        {
            ammo = m_gunManager.GetPrimaryAmmo();
            clipSize = m_gunManager.GetPrimaryClipSize();
            spareAmmo = m_gunManager.GetPrimarySpareAmmo();
            armed = m_gunManager.IsPrimaryArmed();
            reloading = m_gunManager.IsPrimaryReloading();
        }
        else
        {
            ammo = m_gunManager.GetSecondaryAmmo();
            clipSize = m_gunManager.GetSecondaryClipSize();
            spareAmmo = m_gunManager.GetSecondarySpareAmmo();
            // The secondary counts as armed whenever the primary is not.
            armed = !m_gunManager.IsPrimaryArmed();
            reloading = m_gunManager.IsSecondaryReloading();
        }

        // Running out of ammo overrides arming: ammo 0 with 0 spare shows the out-of-ammo button
        // either way, while ammo 0 with 12 spare on an armed gun shows selected with 0/12.
        if (armed)
        {
            if ((spareAmmo + ammo) > 0)
            {
                UpdateSelected(ammo, spareAmmo, reloading);
            }
            else
            {
                UpdateOutOfAmmo();
            }
        }
        else
        {
            if ((spareAmmo + ammo) > 0)
            {
                UpdateNotSelected(ammo, spareAmmo, reloading);
            }
            else
            {
                UpdateOutOfAmmo();
            }
        }

        // Turns red when the total left is below one clip: a clip of 30 with 10 loaded and 15
        // spare gives 25 < 30, so the label is red.
        if ((spareAmmo + ammo) < clipSize)
        {
            m_ammoLabel.color = Color.red;
        }
        else
        {
            m_ammoLabel.color = Color.white;
        }
    }

    private void UpdateSelected(int ammo, int spareAmmo, bool reloading)
    {
        if (m_state != eState.SELECTED)
        {
            m_state = eState.SELECTED;
            GameObjectUtils.SetActiveRecursively(m_notSelectedButton, false);
            GameObjectUtils.SetActiveRecursively(m_outOfAmmoButton, false);
            GameObjectUtils.SetActiveRecursively(m_selectedButton, true);
        }
        // The selected state refreshes the ammo text every frame, outside the state-change check.
        UpdateAmmoText(ammo, spareAmmo, reloading);
    }

    private void UpdateNotSelected(int ammo, int spareAmmo, bool reloading)
    {
        if (m_state != eState.NOT_SELECTED)
        {
            m_state = eState.NOT_SELECTED;
            GameObjectUtils.SetActiveRecursively(m_notSelectedButton, true);
            GameObjectUtils.SetActiveRecursively(m_outOfAmmoButton, false);
            GameObjectUtils.SetActiveRecursively(m_selectedButton, false);
            UpdateAmmoText(ammo, spareAmmo, reloading);
        }
    }

    private void UpdateOutOfAmmo()
    { 
        if (m_state != eState.OUT_OF_AMMO)
        {
            m_state = eState.OUT_OF_AMMO;
            GameObjectUtils.SetActiveRecursively(m_notSelectedButton, false);
            GameObjectUtils.SetActiveRecursively(m_outOfAmmoButton, true);
            GameObjectUtils.SetActiveRecursively(m_selectedButton, false);
            // Uses localized text when the build asks for it, otherwise the literal fallback.
            if (BuildSettings.UseLocalisedStrings())
            {
                m_ammoLabel.text = Localization.instance.Get("TEXT_No_Ammo");
            }
            else
            {
                m_ammoLabel.text = "NO AMMO";
            }
        }
    }

    void OnNotSelectedClicked()
    {
        if (m_isPrimary)
        {
            m_gunManager.ArmPrimary();
        }
        else
        {
            m_gunManager.ArmSecondary();
        }
    }

    private void UpdateAmmoText(int ammo, int spareAmmo, bool reloading)
    {
        if (!reloading)
        {
            // Shown as loaded/spare, for example 7/21; while reloading the count is replaced by
            // RELOAD.
            m_ammoLabel.text = ammo + "/" + spareAmmo;
        }
        else
        {
            m_ammoLabel.text = "RELOAD";
        }
    }

    void OnReloadClicked()
    {
        LocalSoldierController.Instance().Reload();
    }

    void OnGoldClicked()
    {
        HUDPanelController.Instance().SpendGold(OnGoldSpendConfirmed);
    }

    void OnGoldSpendConfirmed(bool confirmed)
    {
        if (confirmed)
        {
            if (InGameGoldIAPDialog.Instance().SpendZomberries(ZomberryParams.Instance().m_goldForAmmoRefill, "Ammo Refill"))
            {
                // Refills only this widget's gun, and only after the gold spend succeeds.
                LocalSoldierController.Instance().RefillAmmo( m_isPrimary );
            }

        }
    }
}
