/*
 * Health-pack button for the HUD. Update polls the pack count and whether the soldier can take a
 * pack, then switches between the available and inactive artwork and shows a gold button when no
 * packs are left. Clicking applies a pack and deducts it from player data. The gold button buys
 * the HEALTH_PACK_1 product through HUDPanelController's confirmation and the gold dialog. The
 * count label is refreshed only on enable and after a use or a purchase.
 */
using UnityEngine;

class HealthPackWidget : MonoBehaviour {
	private UILabel m_numHealthPacksLabel;
	private GameObject m_activeState;
	private GameObject m_inactiveState;
    private GameObject m_goldButton;

	void Awake()
	{
		m_numHealthPacksLabel = GameObjectUtils.GetChildComponent< UILabel >( transform, "NumLabel" );
		
		m_activeState = GameObjectUtils.FindChildGameObject( transform, "FirstAid_Available" );
		m_inactiveState = GameObjectUtils.FindChildGameObject( transform, "FirstAid_Inactive" );
        m_goldButton = GameObjectUtils.FindChildGameObject(transform, "GoldButton");
        UILabel l = m_goldButton.GetComponentInChildren<UILabel>();
        l.text = string.Empty + InAppPurchaseParams.Instance().GetGoldCost(Purchases.eProduct.HEALTH_PACK_1);
	}
	
	void OnEnable()
	{
		UpdateView();
	}
	
	void Update()
	{
        // Skips the frame while no local soldier controller exists, leaving the artwork and button
        // as they were.
        if (LocalSoldierController.Instance() == null)
        {
            return;
        }
        bool outOfPacks = (PlayerData15.Instance().GetNumHealthPacks() <= 0);
        // Example: with 2 packs but CanApplyHealthPack false, canApply is false, so the inactive
        // artwork shows and the gold button stays hidden.
        bool canApply = (!outOfPacks && LocalSoldierController.Instance().CanApplyHealthPack());
        if (m_activeState.activeInHierarchy != canApply)
        {
            GameObjectUtils.SetActiveRecursively(m_activeState, canApply);
        }
        // The inactive artwork is the inverse of canApply, so it is toggled whenever it currently
        // equals canApply.
        if (m_inactiveState.activeInHierarchy == canApply)
        {
            GameObjectUtils.SetActiveRecursively(m_inactiveState, !canApply);
        }
        if (m_goldButton.activeInHierarchy != outOfPacks)
        {
            GameObjectUtils.SetActiveRecursively(m_goldButton, outOfPacks);
        }
	}
	
	private void UpdateView()
	{
		m_numHealthPacksLabel.text = string.Empty + PlayerData15.Instance().GetNumHealthPacks();
	}
	
    void OnClick()
    {
        if (LocalSoldierController.Instance().CanApplyHealthPack())
        {
            PlayerData15.Instance().SpendHealthPack();
            LocalSoldierController.Instance().ApplyHealthPack();
            UpdateView();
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
            int cost = InAppPurchaseParams.Instance().GetGoldCost(Purchases.eProduct.HEALTH_PACK_1);

             if (InGameGoldIAPDialog.Instance().SpendZomberries(cost, "InGame Health Packs"))
             {
        	     // Adds as many packs as the product grants, read from the purchase parameters.
        	     PlayerData15.Instance().AddHealthPacks(InAppPurchaseParams.Instance().GetNumHealthPacks(Purchases.eProduct.HEALTH_PACK_1));
        	     UpdateView();
             }
        }
    }
}
