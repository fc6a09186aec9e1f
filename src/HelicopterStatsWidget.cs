/*
 * Fills the capacity, firepower, fuel and speed displays for one helicopter. OnSetHelicopter
 * stores the helicopter and refreshes every field, and Update keeps the fuel slider current each
 * frame.
 */
using UnityEngine;

class HelicopterStatsWidget : MonoBehaviour
{
	private HelicopterData m_helicopter;
	
	private UILabel m_capacityLabel;
	
	private UISlider m_maxFirepower;
	private UISlider m_currentFirepower;
	private UISlider m_fuelSlider;
	private UISlider m_maxFuelSlider;
	private UISlider m_speedSlider;

	private void Awake()
	{
		m_capacityLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CapacityLabel");
		m_maxFirepower = GameObjectUtils.GetChildComponent<UISlider>(transform, "MaxFirepowerSlider");
		m_currentFirepower = GameObjectUtils.GetChildComponent<UISlider>(transform, "CurrentFirepowerSlider");
		m_fuelSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "FuelSlider");
		m_maxFuelSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "MaxFuelSlider");
		m_speedSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "Speed");
	}
	
	public void OnSetHelicopter(HelicopterData helicopter)
	{
		m_helicopter = helicopter;
		
		UpdateView();
	}
	
	private void UpdateView()
	{
		// If the helicopter is a purchasable helicopter, show max stats.
		if (m_helicopter.GetID() == -1)
		{
			// In this branch max firepower is zeroed and the maximum value is drawn on the
			// current-firepower slider instead.
			m_capacityLabel.text = "" + m_helicopter.m_capacity;
			
			m_maxFirepower.sliderValue = 0.0f;
			m_currentFirepower.sliderValue = m_helicopter.GetMaxFirepower();
			m_speedSlider.sliderValue = CalcSpeedStat();
		}
		// If the helicopter is already owned, show the current stats.
		else
		{
			// Owned helicopters show seats in use, so 2 soldiers on a 4-seat helicopter reads 2/4.
			int numSoldiersOnHeli = SoldierRoster.Instance().GetNumSoldiersOnHelicopter(m_helicopter.GetID());
			
			m_capacityLabel.text = numSoldiersOnHeli + "/" + m_helicopter.m_capacity;
			
			m_maxFirepower.sliderValue = m_helicopter.GetMaxFirepower();
			m_currentFirepower.sliderValue = m_helicopter.GetFirepower();
			m_speedSlider.sliderValue = CalcSpeedStat();
		}
		
		
		
		m_maxFuelSlider.sliderValue = m_helicopter.m_maxFuel;
		// FuelSlider may be missing, so it is null-checked here and in Update; the other sliders
		// are used unchecked.
		if (m_fuelSlider != null)
			m_fuelSlider.sliderValue = m_helicopter.GetFuel();
	}
	
	private float CalcSpeedStat()
	{
		// Maps speed 20..85 onto 0..1, clamped: 52.5 gives 0.5, 10 gives 0 and 100 gives 1.
		return Mathf.InverseLerp(20.0f, 85.0f, m_helicopter.m_speed);
	}
	
	private void Update()
	{
		// m_helicopter stays null until OnSetHelicopter runs, hence this check.
		if (m_fuelSlider != null && m_helicopter != null) 
		{			
			m_fuelSlider.sliderValue = m_helicopter.GetFuel();
		}
	}	
}
