/*
 * Drives one row of the helicopter picker. SetHelicopter stores the helicopter and its equipment,
 * fills the stats widget, decides whether the row can be bought and computes a sort score.
 * UpdateView then chooses between the credit buy button, the premium price widgets and the locked
 * widgets, and Update re-runs it while the purchasable flag disagrees with what EquipmentDatabase
 * reports as owned. The click handlers buy with premium currency or credits, or ask for
 * confirmation when the selected outpost already has a helicopter. All successful paths end in
 * CreateHelicopter, which builds the helicopter on the outpost and moves to the next screen.
 */
using System.Collections.Generic;
using UnityEngine;

class HelicopterSelectListItem : MonoBehaviour
{	
	private HelicopterData m_helicopter;
	private Equipment m_equipment;
	private UILabel m_nameLabel;
	private UILabel m_cost;
	private HelicopterStatsWidget m_statsWidget;
	private GameObject m_buyButton;
	private GameObject m_lockedWidgets;
	private GameObject m_unlockedWidgets;
	private GameObject m_premiumWidgets;
	/// <summary>
	/// True only when the item is neither currently installed nor locked; set in SetHelicopter and
	/// read by UpdateView and Update.
	/// </summary>
	private bool m_isPurchasable;
	/// <summary>
	/// Reset in SetHelicopter, then raised for locked rows there and for purchasable rows in
	/// UpdateView.
	/// </summary>
	private int m_sortScore;
		
	/// <summary>
	/// Locked and Unlocked may be absent, since later code null-checks them; the other cached
	/// references are used without checks.
	/// </summary>
	private void Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		m_statsWidget = gameObject.GetComponentInChildren<HelicopterStatsWidget>();
		m_buyButton = GameObjectUtils.FindChildTransform(transform, "BuyButton").gameObject;
		m_cost = GameObjectUtils.GetChildComponent<UILabel>(transform, "CostLabel");
		m_lockedWidgets = GameObjectUtils.FindChildGameObject(transform, "Locked");
		m_unlockedWidgets = GameObjectUtils.FindChildGameObject(transform, "Unlocked");
		m_premiumWidgets = GameObjectUtils.FindChildGameObject(transform, "Premium");
	}
		
	/// <summary>
	/// Relies on the references cached in Awake. Either currentlyInstalled or locked clears the
	/// purchasable flag.
	/// </summary>
	public void SetHelicopter(HelicopterData helicopter, Equipment equipment, bool currentlyInstalled, bool locked)
	{
		m_helicopter = helicopter;
		m_equipment = equipment;
		
		GameObjectUtils.SendMessageToChildren(transform, "OnSetEquipment", m_equipment, true);
		
		m_statsWidget.OnSetHelicopter(m_helicopter);
		
		m_isPurchasable = !currentlyInstalled && !locked;
		
		if (m_lockedWidgets != null)
			GameObjectUtils.SetActiveRecursively(m_lockedWidgets, locked);
		if (m_unlockedWidgets != null)
			GameObjectUtils.SetActiveRecursively(m_unlockedWidgets, !locked);
		
		m_sortScore = 0;
		
		// A locked row gets a large base plus its credit cost, so cost 500 gives 10000500 and
		// locked rows outscore typical purchasable ones.
		if (locked)
			m_sortScore += 10000000 + m_equipment.m_cost;
		
		UpdateView();
	}
		
	public int GetSortScore()
	{
		return m_sortScore;
	}
	
	private void Update()
	{
		// Redraws whenever the purchasable flag and the ownership reported for this equipment
		// disagree.
		if (m_isPurchasable != EquipmentDatabase.Instance().IsOwned(m_equipment)) {
			UpdateView();
		}
	}
	
	private void UpdateView()
	{
		m_nameLabel.text = m_helicopter.GetNiceName();
		
		if (m_isPurchasable)
		{
			GameObjectUtils.SetActiveRecursively(m_buyButton, true);
			// The premium price is looked up by equipment name, and any value above zero selects
			// the premium branch below.
			int price = ZomberryParams.Instance().GetEquipmentCost(m_equipment.name);
			// An item with zero premium price and zero credit cost is given a nonzero price, so it
			// takes the premium branch.
			if (price == 0 && m_equipment.m_cost == 0) {
				price = 123;
			}
			
			GameObjectUtils.SetActiveRecursively(m_premiumWidgets, price > 0);
			
			if (price > 0)
			{
				GameObjectUtils.SetActiveRecursively(m_buyButton, false);
				
				UILabel priceLabel = m_premiumWidgets.GetComponentInChildren<UILabel>();
				priceLabel.text = "" + price;
				
				// During the tutorial the premium widgets are hidden and the locked widgets are
				// shown in their place.
				if (GameStateDataController.Instance().IsTutorial()) 
				{
					GameObjectUtils.SetActiveRecursively(m_premiumWidgets, false);
					
					if (m_lockedWidgets != null) 
					{
						GameObjectUtils.SetActiveRecursively(m_lockedWidgets, true);
					}
				}
			}
			else
			{
				// Credit-priced items show their formatted cost; zero-cost items show an assign
				// label instead.
				if (m_equipment.m_cost > 0)
				{
					m_cost.text = NGUIUtils.GetNiceCredits(m_equipment.m_cost);
				}
				else 
				{
					if (BuildSettings.UseLocalisedStrings())
					{
						m_cost.text = Localization.instance.Get("TEXT_Assign_Soldier");
					}
					else
					{
						m_cost.text = "ASSIGN";
					}
				}
			}
			
			// For example, credit cost 500 with price 0 adds 500, while price 5 adds 500 + 5000 =
			// 5500, so premium rows score above credit rows.
			m_sortScore += m_equipment.m_cost + 1000 * price;
		}
		else
		{
			GameObjectUtils.SetActiveRecursively(m_buyButton, false);
		}
	}
	
	/// <summary>
	/// Charges the premium price. Only if SpendZomberries succeeds does it build the helicopter and
	/// log HelicopterBought with stage, minutes played, location, item name and credit cost.
	/// </summary>
	private void OnGoldClicked()
	{
		int price = ZomberryParams.Instance().GetEquipmentCost(m_equipment.name);
		if (GameCurrencyController.Instance().SpendZomberries(price, m_equipment.m_niceName))
		{
			GlobeOutPostTowerData outpost = FrontEndStateController.Instance().GetSelectedTower().GetComponent<GlobeOutPostTowerData>();
			CreateHelicopter(outpost);
			
			Dictionary<string, string> eventParams = AnalyticsTracker.Instance().GetParamsDictionary();
			eventParams.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
			eventParams.Add("TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString());
			eventParams.Add("Location", outpost.GetLocationID().ToString());
			
			eventParams.Add("Item", m_equipment.name);
			eventParams.Add("CostInCredits", m_equipment.m_cost.ToString());
			
			AnalyticsTracker.Instance().LogEvent("HelicopterBought", eventParams);
		}
	}
	
	private void OnBuyClicked()
	{
		GlobeOutPostTowerData outpost = FrontEndStateController.Instance().GetSelectedTower().GetComponent<GlobeOutPostTowerData>();
		if (outpost.GetHelicopter() != null) // Replacing
		{
			Equipment oldEquipment = EquipmentDatabase.Instance().FindEquipment(m_helicopter.GetEquipmentID());
			int sellPrice = oldEquipment.GetSellingPrice();
			// The trade is allowed when credits plus the sell price cover the new cost. With 300
			// credits, sell price 200 and cost 600, 500 < 600, so the credit purchase prompt opens
			// instead of the confirm dialog.
			if (PlayerData15.Instance().GetNumCredits() + sellPrice < m_equipment.m_cost)
			{
				GameCurrencyController.Instance().ShowConfirmCreditsPurchase();
			}
			else
			{
				if (BuildSettings.UseLocalisedStrings()) 
				{
					DialogManager.Instance().ShowYesNo(string.Format(Localization.instance.Get("TEXT_Replace_Heli"), NGUIUtils.GetNiceCredits(sellPrice)), 
						Localization.instance.Get("TEXT_Confirm_Yes"), 
						Localization.instance.Get("TEXT_Confirm_No"), 
						OnConfirmDestroyHelicopter);
				}
				else
				{
					DialogManager.Instance().ShowYesNo(
						"Are you sure you want to replace the current helicopter for $" + NGUIUtils.GetNiceCredits(sellPrice) + "?",
						"Yes", 
						"No", 
						OnConfirmDestroyHelicopter);
				}
			}
		}
		else // If no helicopter is present
		{
			// Only a successful credit spend builds the helicopter and logs the same event as the
			// premium path.
			if (GameCurrencyController.Instance().SpendCredits(m_equipment.m_cost, m_equipment.m_niceName))
			{
				CreateHelicopter(outpost);
				
				Dictionary<string, string> eventParams = AnalyticsTracker.Instance().GetParamsDictionary();
				eventParams.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
				eventParams.Add("TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString());
				eventParams.Add("Location", outpost.GetLocationID().ToString());
				
				eventParams.Add("Item", m_equipment.name);
				eventParams.Add("CostInCredits", m_equipment.m_cost.ToString());
				
				AnalyticsTracker.Instance().LogEvent("HelicopterBought", eventParams);
			}
		}
	}
	
	/// <summary>
	/// Callback of the yes/no dialog. On yes it charges the full credit cost and builds the
	/// helicopter; a no answer or a failed spend pops the screen instead.
	/// </summary>
	private void OnConfirmDestroyHelicopter(bool yes)
	{
		if (yes && GameCurrencyController.Instance().SpendCredits(m_equipment.m_cost, "Replaced helicopter"))
		{
			GlobeOutPostTowerData outpost = FrontEndStateController.Instance().GetSelectedTower().GetComponent<GlobeOutPostTowerData>();
			CreateHelicopter(outpost);
			return;
		}
		
		FrontEndStateController.Instance().PopScreen();
	}
	
	/// <summary>
	/// The new helicopter is marked as selected before the transition, so the next screen can read
	/// it. Helicopters with seats go to squad selection, and the rest go to outpost control.
	/// </summary>
	private void CreateHelicopter(GlobeOutPostTowerData outpost)
	{
		HelicopterData heli = outpost.CreateHelicopter(m_equipment);
		FrontEndStateController.Instance().SetSelectedHelicopter(heli);
			
		if (heli.m_capacity > 0) 
		{
			FrontEndStateController.Instance().TransitionToNewScreen("SquadSelectScreen");
		}
		else 
		{
			FrontEndStateController.Instance().TransitionToNewScreen("OutPostControlScreen");
		}
	}
	
	private void OnHelpClicked()
	{
		// Rapier rows show no dialog; every other model shows the contracts hint, localised when
		// the build uses localised strings.
		if (m_helicopter.m_modelName == "Rapier")
		{
			return;
		}
		else if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowContinue(Localization.instance.Get("TEXT_Aircraft_Available_In_Contracts"), null);
		}
		else
		{
			DialogManager.Instance().ShowContinue("Play contract missions to unlock this aircraft.", null);
		}
	}
}
