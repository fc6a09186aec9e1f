/*
 * Keeps a soldier's health bar in step with the soldier every frame once OnSetSoldier has supplied
 * one. The slider shows the health value. While health is below 1.0, a zomberry button appears
 * whose heal cost is based on the soldier's level and on whether the soldier is at base or HQ or
 * elsewhere. While the soldier is healing, a label shows the time left. OnZomberriesPaidForHealth
 * finishes healing at once.
 */
using System;
using UnityEngine;

internal class SoldierHealthBarWidget : MonoBehaviour
{
  private UILabel m_HealthETALabel;
  private UISlider m_HealthSlider;
  private ZomberriesButton m_zomberriesButton;
  private SoldierData m_soldier;

  public SoldierHealthBarWidget()
  {
  }

  private void Awake()
  {
    this.m_HealthSlider = this.gameObject.GetComponentInChildren<UISlider>();
    this.m_HealthETALabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "HealthETALabel");
    this.m_zomberriesButton = this.gameObject.GetComponentInChildren<ZomberriesButton>();
  }

  private void OnSetSoldier(SoldierData soldier)
  {
    this.m_soldier = soldier;
  }

  private void Update()
  {
    if (!(this.m_soldier != null))
      return;
    this.m_HealthSlider.sliderValue = this.m_soldier.GetHealth();
    // Health below 1.0 counts as injured. At exactly 1.0 the heal button is hidden.
    if (this.m_soldier.GetHealth() < 1.0)
    {
      GameObjectUtils.SetActiveRecursively(this.m_zomberriesButton.gameObject, true);
      // The cost and analytics label depend on location. Being at base or HQ uses the base heal
      // cost, and anywhere else uses the helicopter cost.
      if (this.m_soldier.IsAtBaseOrHQ())
        this.m_zomberriesButton.SetNumZomberriesNeeded(ZomberryParams.Instance().GetHealSoldierAtBaseCost(this.m_soldier.GetLevel()), "Heal Soldier At Base");
      else
        this.m_zomberriesButton.SetNumZomberriesNeeded(ZomberryParams.Instance().GetHealSoldierOnHelicopterCost(this.m_soldier.GetLevel()), "Heal Soldier On Helicopter");
    }
    else
    {
      GameObjectUtils.SetActiveRecursively(this.m_zomberriesButton.gameObject, false);
    }
    if (this.m_soldier.IsHealing())
    {
      GameObjectUtils.SetActiveRecursively(this.m_HealthETALabel.gameObject, true);
      this.m_HealthETALabel.text = NGUIUtils.GetNiceTime(this.m_soldier.GetTimeToHeal(), string.Empty);
    }
    else
    {
      GameObjectUtils.SetActiveRecursively(this.m_HealthETALabel.gameObject, false);
    }
  }

  private void OnZomberriesPaidForHealth()
  {
    this.m_soldier.InstantFinishHealing();
  }
}
