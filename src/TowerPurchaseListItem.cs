/*
 * One entry in a tower purchase list. Init stores the tower equipment, broadcasts it to this
 * object and its children, shows the locked or unlocked widget group, and fills the name, cost and
 * build time labels. The help button explains how locked towers are unlocked.
 */
using UnityEngine;

internal class TowerPurchaseListItem : MonoBehaviour 
{
	private Equipment m_equipment;
	private TowerEquipment m_towerEquipment;
	private GameObject m_lockedWidgets;
	private GameObject m_unlockedWidgets;
	private UILabel m_nameLabel;
	private UILabel m_buildTime;
	private UILabel m_cost;

	private void Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		m_cost = GameObjectUtils.GetChildComponent<UILabel>(transform, "CostLabel");
		m_buildTime = GameObjectUtils.GetChildComponent<UILabel>(transform, "BuildTimeLabel");
		m_lockedWidgets = GameObjectUtils.FindChildGameObject(transform, "Locked");
		m_unlockedWidgets = GameObjectUtils.FindChildGameObject(transform, "Unlocked");
	}

	public void Init(Equipment tower, bool locked)
	{
		m_equipment = tower;
		// The tower must carry a TowerEquipment component, which supplies the build time.
		m_towerEquipment = tower.GetComponent<TowerEquipment>();

		// Components on this object and on its children both receive the equipment.
		gameObject.SendMessage("OnSetEquipment", m_equipment);
		GameObjectUtils.SendMessageToChildren(transform, "OnSetEquipment", m_equipment, true);

		// Either group may be absent; whichever groups exist are shown or hidden to match the
		// locked flag.
		if( m_lockedWidgets != null )
			GameObjectUtils.SetActiveRecursively(m_lockedWidgets, locked);
		if( m_unlockedWidgets != null )
			GameObjectUtils.SetActiveRecursively(m_unlockedWidgets, !locked);
		UpdateView();
	}

	private void UpdateView()
	{
		m_nameLabel.text = m_equipment.GetNiceName();
		m_cost.text = NGUIUtils.GetNiceCredits(m_equipment.m_cost);
		// Build time is stored in minutes and converted to seconds before formatting.
		m_buildTime.text = NGUIUtils.GetNiceTime(MathUtils.MinutesToSeconds(m_towerEquipment.m_minutesToBuild), "00:00:00");

	}
	#region messages
	private void OnHelpClicked()
	{
		// Uses the localised text when the build enables it, and a fixed English message
		// otherwise.
		if( BuildSettings.UseLocalisedStrings() )
			DialogManager.Instance().ShowContinue(Localization.instance.Get("TEXT_Installation_Available_In_Contracts"), null);
		else
			DialogManager.Instance().ShowContinue("Play contract missions to unlock this installation.", null);
	}	
	#endregion
}
