/*
 * Asks whether to pay Zomberries to fill the acceleration bar; yes fills it only if spending
 * succeeds, and either button hides the dialog.
 */
using UnityEngine;

class FillSpeedUpBarDialog : MonoBehaviour 
{	
	UILabel m_zomberriesLabel;
	
	void Awake()
	{
		m_zomberriesLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform,"ZomberriesLabel");		
		// Awake runs once, so this cost label is set only when the object first wakes.
		m_zomberriesLabel.text = ""+ZomberryParams.Instance().m_fillAccelerationBarCost; 		
	}
	
	public void Init()
	{
	
	}
	
	void OnYesClicked()
	{
		if( GameCurrencyController.Instance().SpendZomberries(ZomberryParams.Instance().m_fillAccelerationBarCost,"Fill Acceleration Bar"))
		{
			TimeData.Instance().FillAccelerationBar();
		}
		
		GameObjectUtils.SetActiveRecursively(this.gameObject, false);	
	}
		
	void OnNoClicked()
	{
		GameObjectUtils.SetActiveRecursively(this.gameObject, false);	
	}	
}
