/*
 * Shows one node of an upgrade tree for a Researchable. Init hides the node when there is no item
 * to research. If the item is equipment, it shows that item's icon and name. Otherwise it shows
 * only the stat icon whose child name matches the item's name. Init also swaps in the locked and
 * unlocked objects for the branch it took. Update polls the research state, and SetState toggles
 * the owned, locked and unlocked objects. Clicking an equipment node changes the selected
 * equipment.
 */
using UnityEngine;

internal class UpgradeTreeNodeWidget : MonoBehaviour
{
    /// <summary>
    /// Public, but Init overwrites it with the researchable passed in.
    /// </summary>
    public Researchable		m_reserachable;

    GameObject				m_lockedState;
    GameObject				m_unlockedState;
	GameObject				m_ownedState;

    GameObject				m_statIcons;
	GameObject				m_equipmentIcon;
	UILabel					m_gunIconNameLabel;

    Equipment				m_equipment;

    Researchable.eState 	m_state;

	void Awake()
	{
		// The Awake values of m_lockedState and m_unlockedState are defaults; Init replaces them
		// with objects under the equipment icon or the stat grid.
		m_lockedState = GameObjectUtils.FindChildGameObject(transform, "LockedState");
        m_unlockedState = GameObjectUtils.FindChildGameObject(transform, "UnLockedState");
        m_ownedState = GameObjectUtils.FindChildGameObject(transform, "OwnedState");
        m_statIcons = GameObjectUtils.FindChildGameObject(transform, "StatIcons");
        m_equipmentIcon = GameObjectUtils.FindChildGameObject(transform, "EquipmentIcon");

        m_gunIconNameLabel = GameObjectUtils.GetChildComponent<UILabel>(m_equipmentIcon.transform, "Name");
	}
	
	public void Init(Researchable researchable)
	{
		m_reserachable = researchable;

        if (m_reserachable.m_itemToResearch == null)
        {
            // The node is deactivated, so Update no longer runs and nothing else is set up.
            GameObjectUtils.SetActiveRecursively(gameObject, false);
            return;
        }

        ResearchableWidget widget = gameObject.GetComponentInChildren<ResearchableWidget>();
        // The child ResearchableWidget gets the same researchable, so it handles the cost and
        // progress display.
        widget.Init(m_reserachable);

		// No Equipment component on the item means it is a stat upgrade and takes the other
		// branch.
		m_equipment = researchable.m_itemToResearch.GetComponent<Equipment>();

		if (m_equipment != null)
		{
            GameObjectUtils.SetActiveRecursively(m_statIcons, false);

            EquipmentIconWidget iconWidget = m_equipmentIcon.GetComponentInChildren<EquipmentIconWidget>();
			iconWidget.OnSetEquipment(m_equipment);
            m_gunIconNameLabel.text = m_equipment.GetNiceName();

            // locked and unlocked states for the icon
            m_lockedState = GameObjectUtils.FindChildGameObject(m_equipmentIcon.transform, "LockedState");
            m_unlockedState = GameObjectUtils.FindChildGameObject(m_equipmentIcon.transform, "UnLockedState");
        }
		else
		{
            GameObjectUtils.SetActiveRecursively(m_equipmentIcon, false);

            // setup stats icons
            Transform gridTrans = m_statIcons.transform;
            for (int i = 0; i < gridTrans.childCount; ++i)
            {
                Transform child = gridTrans.GetChild(i);
                // Case-insensitive match: a child named "Speed" is shown for an item named
                // "speed", and all other stat icons are hidden.
                GameObjectUtils.SetActiveRecursively(child.gameObject,
                    string.Compare(child.name, m_reserachable.m_itemToResearch.name, true) == 0);
            }

            // In the stat branch only the locked state is replaced; m_unlockedState keeps whatever
            // Awake found.
            m_lockedState = GameObjectUtils.FindChildGameObject(gridTrans, "LockedState");
		}

        SetState(m_reserachable.GetState());
        Update();
	}

    void Update()
    {
        Researchable.eState state = m_reserachable.GetState();
        if (state != m_state)
        {
            SetState(state);
        }
    }

    void SetState(Researchable.eState state)
    {
        m_state = state;

        // UNLOCKED shows both the owned and the unlocked objects; LOCKED shows only the locked
        // one.
        GameObjectUtils.SetActiveRecursively(m_ownedState, m_state == Researchable.eState.UNLOCKED);
        GameObjectUtils.SetActiveRecursively(m_lockedState, m_state == Researchable.eState.LOCKED);

        // Unity's bool conversion skips a missing or destroyed unlocked object.
        if (m_unlockedState)
        {
            GameObjectUtils.SetActiveRecursively(m_unlockedState, m_state == Researchable.eState.UNLOCKED);
        }
    }

    void OnUnlockedClicked()
    {
		// Stat nodes change nothing. For equipment nodes, UpgradeTreeScreen.Update sees the new
		// selection and rebuilds.
		if (m_equipment)
		{
			FrontEndStateController.Instance().SetSelectedEquipment(m_equipment);
		}
	}
}
