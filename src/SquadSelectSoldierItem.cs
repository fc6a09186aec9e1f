/*
 * One soldier row on the squad selection list. Init stores the soldier, a helicopter that may be
 * null and a sort score, passes the soldier to child components and draws the row. UpdateView
 * picks the assigned or unassigned state. It shows assign or unassign only while the helicopter is
 * at base, and assign only while the list has not reported the helicopter full. The list sets that
 * flag through the OnHelicopterFull and OnHelicopterHasSpace messages. The click handlers change
 * the soldier's assignment and then redraw.
 */
using UnityEngine;

internal class SquadSelectSoldierItem : MonoBehaviour
{
	private SoldierData m_soldier;

	private HelicopterData m_helicopter;

	private UILabel m_nameLabel;

	private UILabel m_levelLabel;

	private UILabel m_statusLabel;

	private GameObject m_assignButton;

	private GameObject m_unassignButton;

	private GameObject m_assignedState;

	private GameObject m_unassignedState;

	/// <summary>
	/// Starts false and changes only through the list's full or has-space messages.
	/// </summary>
	private bool m_helicopterFull;

	/// <summary>
	/// Set once in Init from the list's score and read back through GetOrderScore.
	/// </summary>
	private int m_orderScore;

	private void Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "NameLabel");
		m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "LevelLabel");
		m_statusLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "StatusLabel");
		m_assignButton = GameObjectUtils.FindChildTransform(base.transform, "AssignButton").gameObject;
		m_unassignButton = GameObjectUtils.FindChildTransform(base.transform, "UnassignButton").gameObject;
		m_assignedState = GameObjectUtils.FindChildTransform(base.transform, "AssignedState").gameObject;
		m_unassignedState = GameObjectUtils.FindChildTransform(base.transform, "UnassignedState").gameObject;
	}

	private void OnScreenResumed()
	{
		UpdateView();
	}

	public void Init(SoldierData soldier, HelicopterData helicopter, int score)
	{
		m_orderScore = score;
		m_soldier = soldier;
		// The soldier is sent to child components before the helicopter is stored or the view
		// drawn.
		GameObjectUtils.SendMessageToChildren(base.transform, "OnSetSoldier", m_soldier, true);
		m_helicopter = helicopter;
		UpdateView();
	}

	public int GetOrderScore()
	{
		return m_orderScore;
	}

	public void UpdateView()
	{
		m_nameLabel.text = m_soldier.GetName();
		// Stored levels count from zero, so level 0 is shown as "1".
		m_levelLabel.text = (m_soldier.GetLevel() + 1).ToString();
		m_statusLabel.text = m_soldier.GetDisplayState();
		if (m_helicopter != null)
		{
			if (!m_soldier.IsAssignedToHelicopter(m_helicopter.GetID()))
			{
				GameObjectUtils.SetActiveRecursively(m_unassignedState, true);
				GameObjectUtils.SetActiveRecursively(m_assignedState, false);
				GameObjectUtils.SetActiveRecursively(m_assignButton, m_helicopter.IsAtBase() && !m_helicopterFull);
				GameObjectUtils.SetActiveRecursively(m_unassignButton, false);
			}
			else
			{
				GameObjectUtils.SetActiveRecursively(m_unassignedState, false);
				GameObjectUtils.SetActiveRecursively(m_assignedState, true);
				GameObjectUtils.SetActiveRecursively(m_assignButton, false);
				GameObjectUtils.SetActiveRecursively(m_unassignButton, m_helicopter.IsAtBase());
			}
		}
		else
		{
			GameObjectUtils.SetActiveRecursively(m_unassignedState, true);
			GameObjectUtils.SetActiveRecursively(m_assignedState, false);
			GameObjectUtils.SetActiveRecursively(m_assignButton, false);
			GameObjectUtils.SetActiveRecursively(m_unassignButton, false);
		}
	}

	private void OnAssignClicked()
	{
		// Runs only when the assign button was visible, which needs a non-null helicopter. Tying
		// the soldier to the helicopter's outpost matters because the list shows only soldiers
		// whose outpost is -1 or the selected tower's location.
		m_soldier.SetOutpost(m_helicopter.GetOutpostLocationID());
		m_soldier.AssignToHelicopter(m_helicopter.GetID());
		UpdateView();
	}

	private void OnUnassignClicked()
	{
		// Only the helicopter link is removed; the outpost set when assigning is left as it is.
		m_soldier.RemoveFromHelicopter();
		UpdateView();
	}

	private void OnTrainingClicked()
	{
		FrontEndStateController.Instance().SetSelectedSoldier(m_soldier);
		FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
	}

	private void OnHelicopterFull()
	{
		m_helicopterFull = true;
		UpdateView();
	}

	private void OnHelicopterHasSpace()
	{
		m_helicopterFull = false;
		UpdateView();
	}
}
