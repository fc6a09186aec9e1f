/*
 * Shows a soldier's grenade count and grenade price, and buys one grenade per click when the
 * credits can be spent.
 */
using UnityEngine;

class GrenadeEquipWidget : MonoBehaviour
{
	UILabel m_ammoLabel;
	UILabel m_costLabel;

	SoldierData m_soldier;
	Equipment m_grenadeEquipment;

	void Awake()
	{
		m_ammoLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "AmmoLabel");
		m_costLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CostLabel");
	}

	void OnSetSoldier(SoldierData soldier)
	{
		m_soldier = soldier;
		// The soldier's grenade equipment is cached here and supplies the price for display and
		// purchase.
		m_grenadeEquipment = m_soldier.GetGrenadeEquipment();
		UpdateView();
	}

	void UpdateView()
	{
		m_ammoLabel.text = "" + m_soldier.GetNumGrenades();
		m_costLabel.text = NGUIUtils.GetNiceCredits(m_grenadeEquipment.m_cost);
	}

	void OnBuyClicked()
	{
		// The grenade is added only if SpendCredits reports success; otherwise nothing changes.
		if( GameCurrencyController.Instance().SpendCredits(m_grenadeEquipment.m_cost, "Buy grenade") )
		{
			m_soldier.AddGrenade();
			UpdateView();
		}
	}

}
