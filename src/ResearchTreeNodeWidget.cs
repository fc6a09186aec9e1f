/*
 * Shows one equipment node on the research tree. The equipment is found in the database by this
 * GameObject's name. Awake binds the icon and name label, finds the four state objects, and points
 * every child button message at this object. OnEnable shows the locked or unlocked state and, when
 * the equipment has a research tree, whether an upgrade is affordable. Clicking the node selects
 * the equipment and pushes the upgrade tree screen.
 */
using UnityEngine;

internal class ResearchTreeNodeWidget : MonoBehaviour
{
	GameObject		m_lockedState;
	GameObject		m_unlockedState;
	GameObject		m_upgradeAvailableState;
	GameObject		m_upgradeUnavailableState;

    Equipment		m_equipment;

    void Awake()
    {
		EquipmentDatabase databse = EquipmentDatabase.Instance();

		// The GameObject's name must match an equipment entry, since it is the only lookup key.
		m_equipment = databse.FindEquipment(name);

		EquipmentIconWidget iconWidget = gameObject.GetComponentInChildren<EquipmentIconWidget>();
		iconWidget.OnSetEquipment(m_equipment);

		m_lockedState = GameObjectUtils.FindChildGameObject(transform, "LockedState");
		m_unlockedState = GameObjectUtils.FindChildGameObject(transform, "UnLockedState");
		m_upgradeAvailableState = GameObjectUtils.FindChildGameObject(transform, "UpgradeAvailableState");
		m_upgradeUnavailableState = GameObjectUtils.FindChildGameObject(transform, "UpgradeUnavailableState");

        UILabel gunNameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "Name");
        gunNameLabel.text = m_equipment.GetNiceName();

        // a hack for changing the target of all the button messages in this tree
        UIButtonMessage[] messages = gameObject.GetComponentsInChildren<UIButtonMessage>(true);
        foreach (UIButtonMessage message in messages)
        {
            message.target = gameObject;
        }
    }

	void OnEnable()
	{
		// The research tree is looked for under the equipment's own children.
		ResearchTree15 tree = m_equipment.GetComponentInChildren<ResearchTree15>();
	
		if (tree != null)
		{
			bool unlocked = m_equipment.IsUnlocked();

			// state
			GameObjectUtils.SetActiveRecursively(m_lockedState, !unlocked);
	        GameObjectUtils.SetActiveRecursively(m_unlockedState, unlocked);

			// Upgrade indicators appear only for unlocked equipment whose tree still has locked
			// items; affordability then picks which one shows.
			if (unlocked && !tree.IsFullyUnlocked())
			{
				bool afforable = tree.IsAnythingAffordable();
				GameObjectUtils.SetActiveRecursively(m_upgradeAvailableState, afforable);
				GameObjectUtils.SetActiveRecursively(m_upgradeUnavailableState, !afforable);
			}
			else
			{
				GameObjectUtils.SetActiveRecursively(m_upgradeAvailableState, false);
				GameObjectUtils.SetActiveRecursively(m_upgradeUnavailableState, false);
			}
		}
		else
		{
			// hide everything
			GameObjectUtils.SetActiveRecursively(m_upgradeAvailableState, false);
			GameObjectUtils.SetActiveRecursively(m_upgradeUnavailableState, false);
		}
	}

	void OnUnlockedClicked()
	{
		// Clicks are ignored while any dialog is open.
		if (!DialogManager.Instance().IsShowing())
		{
			// The selection is set before the push so UpgradeTreeScreen reads this equipment when
			// its transition starts.
			FrontEndStateController.Instance().SetSelectedEquipment(m_equipment);
			FrontEndStateController.Instance().PushScreen("UpgradeTreeScreen");
		}
	}

}
