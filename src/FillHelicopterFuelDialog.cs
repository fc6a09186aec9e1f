/*
 * Asks whether to pay Zomberries to refill the selected helicopter's fuel: Init stores a callback
 * and a location, and a yes click spends the cost, fills the fuel and passes the location back.
 */
using UnityEngine;

class FillHelicopterFuelDialog : MonoBehaviour 
{	
	UILabel m_zomberriesLabel;
	
	HelicopterRefueledCallback m_callback;
	
	GlobeLocationData m_locationData;

	public delegate void HelicopterRefueledCallback(GlobeLocationData locationData);
	
	void Awake()
	{
		m_zomberriesLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform,"ZomberriesLabel");		
		m_zomberriesLabel.text = ""+ZomberryParams.Instance().m_fillHeloicopterFuelCost; 		
	}
	
	public void Init(HelicopterRefueledCallback callback, GlobeLocationData locationData)
	{
		m_callback = callback;
		m_locationData = locationData;	
		
		// Refreshed on each Init so that a cost changed since Awake is shown.
		m_zomberriesLabel.text = ""+ZomberryParams.Instance().m_fillHeloicopterFuelCost; 		
	}
	
	void OnYesClicked()
	{
		HelicopterData helicopter = FrontEndStateController.Instance().GetSelectedHelicopter();
		
		// The && short-circuits, so no Zomberries are spent without a selected helicopter; the
		// dialog hides whichever way this goes.
		if( helicopter != null && GameCurrencyController.Instance().SpendZomberries(ZomberryParams.Instance().m_fillHeloicopterFuelCost,"Fill Helicopter Fuel"))
		{
			helicopter.FillFuel();		
			m_callback(m_locationData);
		}
		
		GameObjectUtils.SetActiveRecursively(this.gameObject, false);	
	}
		
	void OnNoClicked()
	{
		GameObjectUtils.SetActiveRecursively(this.gameObject, false);	
	}	
}
