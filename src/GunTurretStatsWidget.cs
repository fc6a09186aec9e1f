/*
 * Finds a turret's equipment and reads its gun-turret data from the tower data prefab, then shows
 * firepower on a slider and clip size on a label. If the prefab has no such data, the whole widget
 * is hidden instead.
 */
using UnityEngine;

internal class GunTurretStatsWidget : MonoBehaviour
{
	private GlobeGunTurretTowerData m_towerData;

	private TowerEquipment m_towerEquipment;

	private UISlider m_firepower;

	private UILabel m_ammo;

	private void Awake()
	{
		m_firepower = GameObjectUtils.GetChildComponent<UISlider>(base.transform, "Firepower");
		m_ammo = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "AmmoLabel");
	}

	public void OnSetEquipmentID(string id)
	{
		OnSetEquipment(EquipmentDatabase.Instance().FindEquipment(id));
	}

	public void OnSetEquipment(Equipment equipment)
	{
		m_towerEquipment = equipment.GetComponent<TowerEquipment>();
		m_towerData = m_towerEquipment.m_towerDataPrefab.GetComponent<GlobeGunTurretTowerData>();
		if (m_towerData == null)
		{
			GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		}
		else
		{
			UpdateView();
		}
	}

	private void UpdateView()
	{
		// Firepower is damage divided by recoil time, mapped from 0.04–0.6 onto 0–1 with clamping.
		// For example, damage 0.3 over 1 second of recoil gives (0.3−0.04)/0.56 ≈ 0.46.
		m_firepower.sliderValue = Mathf.InverseLerp(0.04f, 0.6f, m_towerData.m_damage / m_towerData.m_recoilTime);
		m_ammo.text = string.Empty + m_towerData.m_ammoClipSize;
	}
}
