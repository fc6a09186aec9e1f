using UnityEngine;

/// <summary>
/// One stat's bar (a gun's DamageBar, AccuracyBar, FireRateBar, RangeBar or AmmoStat, or a soldier
/// stat's bar): its slider shows the stat's level out of the stat's max level. A soldier stat's bar
/// follows the stat while it is shown, as training raises it.
/// </summary>
internal class StatBarWidget : MonoBehaviour
{
	private UISlider m_levelSlider;
	private SoldierStat m_soldierStat;

	private void Awake()
	{
		m_levelSlider = gameObject.GetComponentInChildren<UISlider>();
	}

	private void OnSetStat(EquipmentStat stat)
	{
		m_levelSlider.sliderValue = Mathf.InverseLerp(0.0f, stat.GetMaxLevel(), stat.GetLevel());
	}

	private void OnSetStat(SoldierStat stat)
	{
		m_soldierStat = stat;
		Update();
	}

	private void Update()
	{
		if (m_soldierStat != null)
		{
			m_levelSlider.sliderValue = m_soldierStat.GetNormalisedLevel();
		}
	}
}
