/*
 * One row in the weapon selection list. Init binds a soldier and a gun, picks the slot from the
 * gun's type, sets up the research widget for researchable guns, and broadcasts the gun to
 * children before UpdateView fills labels and stat bars. UpdateView chooses between an owned
 * state, with buy or equip buttons depending on whether the soldier owns the gun, and a research
 * state. Buying spends credits, records the purchase, equips the gun, pops the screen and logs an
 * analytics event; the upgrades button opens the upgrade tree for this gun.
 */
using UnityEngine;

internal class WeaponSelectItem : MonoBehaviour
{
	private UILabel m_nameLabel;
	private GameObject m_equipButton;
	private GameObject m_buyButton;
	private UILabel m_costLabel;
	private GameObject m_researchState;
	private GameObject m_ownedState;
	private GameObject m_upgradeButton;
	
	private Equipment m_gun;
	private SoldierData m_soldier;
	/// <summary>
	/// Derived from the gun type in Init; any non-primary gun goes to the secondary slot.
	/// </summary>
	private bool m_isPrimary = true;

	private void Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "GunNameLabel");
		m_equipButton = GameObjectUtils.FindChildTransform(transform, "EquipButton").gameObject;
		m_buyButton = GameObjectUtils.FindChildTransform(transform, "BuyButton").gameObject;
		m_costLabel = GameObjectUtils.GetChildComponent<UILabel>(m_buyButton.transform, "CostLabel");
		m_researchState = GameObjectUtils.FindChildTransform(transform, "ResearchState").gameObject;
		m_ownedState = GameObjectUtils.FindChildTransform(transform, "OwnedState").gameObject;
		// The upgrade button sits inside the owned state, so it is visible only when the gun is
		// owned.
		m_upgradeButton = GameObjectUtils.FindChildGameObject(m_ownedState.transform, "UpgradeButton");
	}

	public void Init(SoldierData soldier, Equipment gun)
	{
		m_soldier = soldier;
		m_gun = gun;
		m_isPrimary = gun.m_type == Equipment.eType.PRIMARY;
		if( gun.IsResearchable() )
		{
			ResearchableWidget researchableWidget = m_researchState.GetComponentInChildren<ResearchableWidget>();
			researchableWidget.Init(gun.GetResearchable());

		}
		GameObjectUtils.SendMessageToChildren(transform, "OnSetEquipment", m_gun, true);
		UpdateView();
	}

	private void InitStatWidget(string statName, string widgetName)
	{
		// The stat is a child component of the gun named like the stat. RequireReceiver makes
		// Unity log an error if the widget has no OnSetStat handler.
		EquipmentStat stat = GameObjectUtils.GetChildComponent<EquipmentStat>(m_gun.transform, statName);
		GameObject widget = GameObjectUtils.FindChildTransform(transform, widgetName).gameObject;
		widget.SendMessage("OnSetStat", stat, SendMessageOptions.RequireReceiver);
	}

	public void UpdateView()
	{
		m_nameLabel.text = m_gun.GetNiceName();
		m_costLabel.text = NGUIUtils.GetNiceCredits(m_gun.m_cost);
		InitStatWidget("Damage", "DamageBar");
		InitStatWidget("Accuracy", "AccuracyBar");
		InitStatWidget("Firerate", "FireRateBar");
		InitStatWidget("Range", "RangeBar");
		InitStatWidget("Ammo", "AmmoStat");

		// A gun counts as owned if the equipment database owns it or this soldier does.
		bool isOwned = EquipmentDatabase.Instance().IsOwned(m_gun) || m_soldier.IsEquipmentOwned(m_gun.name);

		if( isOwned )
		{
			GameObjectUtils.SetActiveRecursively(m_researchState, false);
			if( m_ownedState.activeInHierarchy == false )
				GameObjectUtils.SetActiveRecursively(m_ownedState, true);
			if( m_soldier != null )
			{
				// If the soldier owns the gun, buy is hidden and equip shows only when the gun is
				// not already in this slot. If the gun is owned only in the database, buy is
				// offered instead.
				if( m_soldier.IsEquipmentOwned(m_gun.name) )
				{
					GameObjectUtils.SetActiveRecursively(m_buyButton, false);
					GameObjectUtils.SetActiveRecursively(m_equipButton, m_soldier.GetWeapon(m_isPrimary) != m_gun.name);
				}
				else
				{
					GameObjectUtils.SetActiveRecursively(m_buyButton, true);
					GameObjectUtils.SetActiveRecursively(m_equipButton, false);
				}
			}
			else
			{
				GameObjectUtils.SetActiveRecursively(m_buyButton, false);
				GameObjectUtils.SetActiveRecursively(m_equipButton, false);
			}

		}
		else
		{
			GameObjectUtils.SetActiveRecursively(m_ownedState, false);
			if( m_researchState.activeInHierarchy == false )
				GameObjectUtils.SetActiveRecursively(m_researchState, true);
		}

		ResearchTree15 researchTree = m_gun.GetComponentInChildren<ResearchTree15>();
		// A fully unlocked research tree leaves nothing to upgrade, so the button is hidden;
		// otherwise its state is left unchanged.
		if( researchTree != null && researchTree.IsFullyUnlocked() )
		{
			GameObjectUtils.SetActiveRecursively(m_upgradeButton, false);
		}
	}

	/// <summary>
	/// The score is the negated cost, so WeaponSelectList's descending sort puts cheaper guns
	/// first: cost 500 scores -500 and ranks ahead of cost 800 at -800.
	/// </summary>
	public int ScoreWeapon()
	{
		int score = 0;

		score -= m_gun.m_cost;
		return score;
	}

	private void OnEquipClicked()
	{
		m_soldier.SetWeapon(m_gun.name, m_isPrimary);
		FrontEndStateController.Instance().PopScreen();
	}

	private void OnBuyClicked()
	{
		// Every step below runs only after SpendCredits succeeds; a failed spend changes nothing.
		if( GameCurrencyController.Instance().SpendCredits(m_gun.m_cost, "Buy " + m_gun.name) )
		{
			m_soldier.BuyWeapon(m_gun.name);
			OnEquipClicked();

			// Dictionary.Add throws if the tracker's parameter dictionary already holds any of
			// these five keys.
			System.Collections.Generic.Dictionary<string, string> dictionary = AnalyticsTracker.Instance().GetParamsDictionary();
			dictionary.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
			dictionary.Add("TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed());
			dictionary.Add("StageTimeInHours", "" + MathUtils.SecondsToHours(TimeData.Instance().GetTotalStageTimePlayed()));
			dictionary.Add("Equipment", m_gun.name);
			dictionary.Add("CostInCredits", m_gun.m_cost.ToString());
			AnalyticsTracker.Instance().LogEvent("WeaponBought", dictionary);
		}
	}

	private void OnUpgradesClicked()
	{
		// The gun is stored as the selected equipment before the upgrade tree screen is pushed.
		FrontEndStateController.Instance().SetSelectedEquipment(m_gun);

		FrontEndStateController.Instance().PushScreen("UpgradeTreeScreen");
	}

}
