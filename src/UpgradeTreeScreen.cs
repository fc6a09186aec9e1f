/*
 * Shows the selected equipment's info and upgrade tree. SetupScreen runs when a transition to the
 * screen starts. Update also runs it whenever FrontEndStateController's selected equipment differs
 * from the equipment shown, as happens when an equipment node is clicked. Cancel pops the screen.
 */
using UnityEngine;

internal class UpgradeTreeScreen : MonoBehaviour
{
	GameObject 				m_gunInfo;
	UpgradeTreeWidget		m_tree;
	UIPanelRebuilder		m_panelRebuilder;
	Equipment				m_equipment;
	
	void Awake()
	{
		m_gunInfo = GameObjectUtils.FindChildGameObject(transform, "GunInfo");

		m_tree = gameObject.GetComponentInChildren<UpgradeTreeWidget>();

		m_panelRebuilder = gameObject.AddComponent<UIPanelRebuilder>();
	}
	
	void OnTransitionToScreenStarted()
	{
		SetupScreen(FrontEndStateController.Instance().GetSelectedEquipment());
	}
	
	void SetupScreen(Equipment equip)
	{
		m_equipment = equip;

		// Every child under GunInfo receives an OnSetEquipment message with the equipment.
		GameObjectUtils.SendMessageToChildren(m_gunInfo.transform, "OnSetEquipment", equip);

		m_tree.SetEquipment(equip);

		m_panelRebuilder.Rebuild();

		// Inactive children are searched too, and the keeper is reset only when one is found.
		UIPanelKeepOnScreen stupidRopeKeeper = GameObjectUtils.GetComponentInChildrenInactive<UIPanelKeepOnScreen>(transform);
		if (stupidRopeKeeper)
		{
			stupidRopeKeeper.Reset();
		}
	}
	
	void OnCancelClicked()
	{
		FrontEndStateController.Instance().PopScreen();
	}
	
	void Update()
	{
		Equipment g = FrontEndStateController.Instance().GetSelectedEquipment();
		// Reference comparison, so only a different equipment instance triggers a rebuild.
		if (m_equipment != g)
		{
			SetupScreen(g);
		}
	}
}
