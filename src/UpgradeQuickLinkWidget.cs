/*
 * A quick-link button that counts pending upgrades. It holds soldiers with an available upgrade
 * and affordable primary or secondary equipment, and rebuilds both lists on signals and screen
 * events. A click opens the first soldier's training screen and/or the first item's gun info.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class UpgradeQuickLinkWidget : MonoBehaviour
{
	private UILabel m_numMessagesLabel = null;

	/// <summary>
	/// Rebuilt by RefreshUnlockables. The capacities only preallocate, and the lists can grow past
	/// them.
	/// </summary>
	private List<SoldierData> m_soldiersWithUpgrades = new List<SoldierData>(32);
	private List<Equipment> m_equipmentWithUpgrades = new List<Equipment>(64);

	private void Awake()
	{
		m_numMessagesLabel = transform.GetChildComponent<UILabel>("MessageCounterLabel");

		// Slots are registered in Awake and removed in OnDestroy, so signals are received for the
		// object's whole lifetime, even while inactive.
		SigslotController.RegisterSlot(this, "OnEquipmentResearched");
		SigslotController.RegisterSlot(this, "OnEquipmentUpgraded");
		SigslotController.RegisterSlot(this, "OnResearchPointsSpent");
		SigslotController.RegisterSlot(this, "OnSoldierLevelledUp");
		SigslotController.RegisterSlot(this, "OnProfileUpdated");
	}

	private void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnEquipmentResearched");
		SigslotController.UnRegisterSlot(this, "OnEquipmentUpgraded");
		SigslotController.UnRegisterSlot(this, "OnResearchPointsSpent");
		SigslotController.UnRegisterSlot(this, "OnSoldierLevelledUp");
		SigslotController.UnRegisterSlot(this, "OnProfileUpdated");
	}

	/// <summary>
	/// Defers the refresh by one frame after research points are spent.
	/// </summary>
	IEnumerator DelayFrameRefreshUnlockables()
	{
		yield return 0;

		RefreshUnlockables();
	}

	private void RefreshUnlockables()
	{
		// get soldiers ready for training
		m_soldiersWithUpgrades.Clear();
		List<SoldierData> soldierRoster = SoldierRoster.Instance().m_soldiers;
		foreach (SoldierData soldier in soldierRoster)
		{
			if ( soldier.HasAvailableUpgrade() )
			{
				m_soldiersWithUpgrades.Add(soldier);
			}
		}

		// get guns ripe for research
		m_equipmentWithUpgrades.Clear();
		// Both calls append to the same list through ref, so primary items come before secondary
		// ones.
		EquipmentDatabase.Instance().GetUpgradableAndAffordableItems(Equipment.eType.PRIMARY, ref m_equipmentWithUpgrades);
		EquipmentDatabase.Instance().GetUpgradableAndAffordableItems(Equipment.eType.SECONDARY, ref m_equipmentWithUpgrades);

		// The badge shows the total, for example 2 soldiers plus 3 guns shows 5.
		m_numMessagesLabel.text = "" + (m_soldiersWithUpgrades.Count + m_equipmentWithUpgrades.Count);
	}
	
	private void OnClick()
	{
		// When both lists are non-empty, both screens are pushed: soldier training first, then gun
		// info.
		if ( m_soldiersWithUpgrades.Count > 0 )
		{
			FrontEndStateController.Instance().SetSelectedSoldier(m_soldiersWithUpgrades[0]);
			FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
		}

		if ( m_equipmentWithUpgrades.Count > 0 )
		{
			FrontEndStateController.Instance().SetSelectedEquipment(m_equipmentWithUpgrades[0]);
			FrontEndStateController.Instance().PushScreen("GunInfoScreen");
		}
	}

	// SIGSLOT BELOW

	private void OnResetScenario()
	{
		RefreshUnlockables();
	}

	private void OnProfileUpdated()
	{
		RefreshUnlockables();
	}

	private void OnResearchPointsSpent(int num)
	{
		// The coroutine is started only while the object is active, since Unity cannot start
		// coroutines on an inactive GameObject.
		if ( gameObject.activeInHierarchy )
		{
			StartCoroutine(DelayFrameRefreshUnlockables());
		}
	}

	private void OnEquipmentResearched(Equipment equipment)
	{
		RefreshUnlockables();
	}

	private void OnEquipmentUpgraded(Equipment equipment)
	{
		RefreshUnlockables();
	}

	private void OnSoldierLevelledUp(SoldierData soldier)
	{
		RefreshUnlockables();
	}

	void OnTransitionToScreenStarted()
	{
		RefreshUnlockables();
	}

	void OnScreenResumed()
	{
		RefreshUnlockables();
	}
}
