/*
 * Shows one soldier stat, chosen by m_statType, with its level and an upgrade control.
 * OnSetSoldier gets the stat, forwards it to child widgets through OnSetStat, and refreshes the
 * view, and Update refreshes it again each frame. The upgrade button appears only when the soldier
 * is not training anything and this stat can be upgraded. Otherwise the level bar appears only on
 * the stat currently being trained. A click starts training if the cost is affordable, and
 * otherwise opens the XP boost purchase prompt.
 */
using UnityEngine;

internal class SoldierStatUpgradeWidget : MonoBehaviour
{
  public eSoldierStat m_statType;
  private GameObject m_upgradeButton;
  private UILabel m_xpPointsLabel;
  private UILabel m_levelLabel;
  private SoldierLevelBarWidget m_levelBar;
  private SoldierStat m_stat;
  private SoldierData m_soldier;

  public SoldierStatUpgradeWidget()
  {
  }

  private void Awake()
  {
    this.m_upgradeButton = this.transform.FindChild("UpgradeButton").gameObject;
    this.m_xpPointsLabel = this.m_upgradeButton.GetComponentInChildren<UILabel>();
    this.m_levelBar = this.gameObject.GetComponentInChildren<SoldierLevelBarWidget>();
    this.m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "LevelLabel");
  }

  private void OnSetSoldier(SoldierData soldier)
  {
    this.m_soldier = soldier;
    this.m_stat = this.m_soldier.GetStat(this.m_statType);
    GameObjectUtils.SendMessageToChildren(this.transform, "OnSetStat", this.m_stat, true);
    this.UpdateView();
  }

  private void Update()
  {
    if (!(this.m_stat != null))
      return;
    this.UpdateView();
  }

  private void UpdateView()
  {
    if (BuildSettings.UseLocalisedStrings())
    {
      // The stored level is increased by one for display, so level 0 reads "Lv.1", or the
      // localised abbreviation with 1.
      this.m_levelLabel.text = string.Format(Localization.instance.Get("TEXT_Level_Abbreviation"), this.m_stat.GetLevel() + 1);
    }
    else
    {
      int displayLevel = this.m_stat.GetLevel() + 1;
      this.m_levelLabel.text = "Lv." + displayLevel;
    }
    if (!this.m_soldier.HasStatSelectedForTraining() && this.m_stat.IsUpgradable())
    {
      GameObjectUtils.SetActiveRecursively(this.m_levelBar.gameObject, false);
      GameObjectUtils.SetActiveRecursively(this.m_upgradeButton, true);
      this.m_xpPointsLabel.text = NGUIUtils.GetNiceNumber(this.m_stat.GetUpgradeCost());
    }
    else
    {
      GameObjectUtils.SetActiveRecursively(this.m_upgradeButton, false);
      // The level bar is shown only for the stat the soldier is upgrading, so the other stat rows
      // hide both the button and the bar.
      GameObjectUtils.SetActiveRecursively(this.m_levelBar.gameObject, this.m_soldier.GetUpgradingStat() == this.m_stat.m_type);
    }
  }

  private void OnUpgradeClicked()
  {
    if (this.m_stat.CanAfford())
    {
      this.m_soldier.StartTraining(this.m_stat.m_type, this.m_stat.GetUpgradeCost());
      // Asks the children to refresh their UpdateView right away, rather than waiting for the next
      // frame.
      GameObjectUtils.SendMessageToChildren(this.transform, "UpdateView", this.m_stat, true);
    }
    else
      GameCurrencyController.Instance().ShowConfirmXPBoostPurchase();
  }
}
