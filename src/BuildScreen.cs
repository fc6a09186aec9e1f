/*
 * Lets the player sell an outpost tower from the build screen, along with its helicopter when one
 * is attached. Selecting an outpost node, or a helicopter that is at base, leads to
 * TrySellOutpost. That method prices the sale, stores the price and tower in fields, and opens a
 * yes/no dialog. OnConfirmSellOutpost later reads those fields to remove the helicopter and tower,
 * award the credits and reload the mission screen. Tower buy buttons on the globe are on only
 * while this screen is fully shown, and during the tutorial nothing is offered for sale.
 */
using UnityEngine;

class BuildScreen : MonoBehaviour
{
    /// <summary>
    /// Price quoted in the confirm dialog, kept so the confirm callback awards the same amount that
    /// was shown.
    /// </summary>
    private int m_salePrice;
    /// <summary>
    /// Tower waiting for confirmation; set by TrySellOutpost, then read and cleared by
    /// OnConfirmSellOutpost.
    /// </summary>
    private GlobeOutPostTowerData m_outpostData;

    void OnTransitionToScreenFinished()
    {
        // Buy buttons become active only after the transition in ends, and they are switched off
        // as soon as a transition away starts.
        GlobeTowerRenderer.Instance().TurnOnTowerBuyButtons();
    }


    void OnTransitionAwayFromScreenStarted()
    {
        GlobeTowerRenderer.Instance().TurnOffTowerBuyButtons();
    }


    void OnExitClicked()
    {
        FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
    }


    void OnHelicopterSelected(HelicopterData helicopterData)
    {
        // a helicopter has been selected - check it's at its base - if so we can sell it.
        if(helicopterData.IsAtBase())
        {
            // Selling goes through the helicopter's outpost location, so the same checks and
            // dialog apply as when the node itself is selected.
            GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(helicopterData.GetOutpostLocationID());
            TrySellOutpost(locationData);
        }
    }


    void OnOutpostNodeSelected(GlobeLocationData locationData)
    {
        TrySellOutpost(locationData);
    }

    void TrySellOutpost(GlobeLocationData locationData)
    {
        // find the tower on this node to validate it is OK to sell
        GlobeTowerLocationData towerLocationData = locationData.GetComponent<GlobeTowerLocationData>();
        // The selected node must carry a GlobeTowerLocationData whose tower has a
        // GlobeOutPostTowerData component.
        GlobeOutPostTowerData towerData = towerLocationData.GetTower().GetComponent<GlobeOutPostTowerData>();

        // In the tutorial no dialog is shown and no sale is stored, so selecting a node does
        // nothing.
        if (!GameStateDataController.Instance().IsTutorial())
        {
            // check if we have a helicopter here... if yes see if it's at base.
            if (towerData.GetHelicopter() != null)
            {
                HelicopterData helicopterData = towerData.GetHelicopter();
                if (helicopterData.IsAtBase())
                {
                    // Show confirm sell outpost AND helicopter dialog
                    Equipment equipment = EquipmentDatabase.Instance().FindEquipment(helicopterData.GetEquipmentID());

                    // The combined price is the helicopter equipment's selling price plus the
                    // tower's, e.g. 300 + 200 gives 500, which is both shown and later awarded.
                    m_salePrice = equipment.GetSellingPrice();
                    m_salePrice += towerData.GetSellingPrice();
                    m_outpostData = towerData;

                    // With localised text, the formatted credits fill the string's placeholder;
                    // otherwise a fixed English message is built.
                    if (BuildSettings.UseLocalisedStrings())
                    {
                        DialogManager.Instance().ShowYesNo(string.Format(Localization.instance.Get("TEXT_Sell_Heli_Tower"), NGUIUtils.GetNiceCredits(m_salePrice)), Localization.instance.Get("TEXT_Confirm_Yes"), Localization.instance.Get("TEXT_Confirm_No"), OnConfirmSellOutpost);
                    }
                    else
                    {
                        DialogManager.Instance().ShowYesNo("Sell the helicopter and tower for $" + NGUIUtils.GetNiceCredits(m_salePrice) + "?\n\nThe soldiers will be returned to HQ.", "YES", "NO", OnConfirmSellOutpost);
                    }
                }
                else
                {
                    // can't sell - helicopter not at base
                    if (BuildSettings.UseLocalisedStrings())
                    {
                        DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Heli_Cant_Sell"), false);
                    }
                    else
                    {
                        DialogManager.Instance().ShowCharacter("The helicopter needs to be at the outpost before you can sell it.", false);
                    }
                    // Returns before m_salePrice and m_outpostData are set, so no new sale is
                    // prepared.
                    return;
                }
            }
            else
            {
                // With no helicopter attached, only the tower's own price is offered.
                m_salePrice = towerData.GetSellingPrice();
                m_outpostData = towerData;

                if (BuildSettings.UseLocalisedStrings())
                {
                    DialogManager.Instance().ShowYesNo(string.Format(Localization.instance.Get("TEXT_Sell_Outpost"), NGUIUtils.GetNiceCredits(m_salePrice)), Localization.instance.Get("TEXT_Confirm_Yes"), Localization.instance.Get("TEXT_Confirm_No"), OnConfirmSellOutpost);
                }
                else
                {
                    DialogManager.Instance().ShowYesNo("Sell this outpost for $" + NGUIUtils.GetNiceCredits(m_salePrice) + "?", "YES", "NO", OnConfirmSellOutpost);
                }
            }
        }
    }

    /// <summary>
    /// Callback from the yes/no dialog; it depends on m_outpostData and m_salePrice having been set
    /// by TrySellOutpost before the dialog opened.
    /// </summary>
    void OnConfirmSellOutpost(bool yes)
    {
        if (yes)
        {
            // delete helicopter... if it exists
            if (m_outpostData.GetHelicopter() != null)
            {
                HelicopterDataController.Instance().RemoveHelicopter(m_outpostData.GetHelicopter());
            }
            // delete tower
            TowerLocationDataController.Instance().RemoveTower(m_outpostData.GetLocationID());
            // Give player money
            PlayerData15.Instance().AwardCredits(m_salePrice);
            // re-render screen
            FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
        }
        // Cleared after either answer, so no pending sale is left behind.
        m_outpostData = null;
    }

    void OnBuyTowerNodeSelected(GlobeLocationData locationData)
    {
        // The purchase screen is pushed rather than transitioned to, and the selected location is
        // not passed on.
        FrontEndStateController.Instance().PushScreen("TowerPurchaseScreen");
    }
}
