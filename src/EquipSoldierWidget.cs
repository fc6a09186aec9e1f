/*
 * Shows one soldier's name, level and health on a widget. Awake caches the child label and slider
 * references. Init then stores the soldier, sends OnSetSoldier to child objects and fills the
 * view, so Init must run after Awake.
 */
using UnityEngine;

internal class EquipSoldierWidget : MonoBehaviour
{
	private SoldierData m_soldier;
	private UILabel m_nameLabel;
	private UILabel m_levelLabel;
	private UISlider m_HealthSlider;

	private void Awake()
	{
		m_nameLabel = FindLabel("NameLabel");
		m_levelLabel = FindLabel("LevelLabel");
		m_HealthSlider = GameObjectUtils.GetChildComponent<UISlider>(base.transform, "HealthBar");
	}

	private UILabel FindLabel(string name)
	{
		return base.transform.FindChild(name).GetComponentInChildren<UILabel>();
	}

	public void Init(SoldierData soldier)
	{
		m_soldier = soldier;
		GameObjectUtils.SendMessageToChildren(base.transform, "OnSetSoldier", soldier, true);
		UpdateView();
	}

	private void UpdateView()
	{
		m_nameLabel.text = m_soldier.GetName();
		m_levelLabel.text = m_soldier.GetLevel().ToString();
		m_HealthSlider.sliderValue = m_soldier.GetHealth();
	}
}
