/*
 * Keeps a soldier's training bar up to date every frame once OnSetSoldier has supplied a soldier.
 * The slider shows the training percentage. While a stat is selected for training, a zomberry
 * button offers to finish the training and a label shows the time remaining.
 * OnZomberriesPaidForTraining finishes training at once.
 */
using UnityEngine;

internal class SoldierLevelBarWidget : MonoBehaviour
{
  private UILabel m_levelETALabel;
  private UISlider m_levelSlider;
  private ZomberriesButton m_zomberriesButton;
  private SoldierData m_soldier;

  public SoldierLevelBarWidget()
  {
  }

  private void Awake()
  {
    this.m_levelSlider = this.gameObject.GetComponentInChildren<UISlider>();
    this.m_levelETALabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "LevelETALabel");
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
    this.m_levelSlider.sliderValue = this.m_soldier.GetTrainingPercentage();
    // The ETA label is written only while training, and it is not hidden afterward, so the last
    // value stays on it.
    if (this.m_soldier.HasStatSelectedForTraining())
    {
      GameObjectUtils.SetActiveRecursively(this.m_zomberriesButton.gameObject, true);
      this.m_zomberriesButton.SetNumZomberriesNeeded(this.m_soldier.GetNumZomberriesToFinishTraining(), "Finish Training");
      this.m_levelETALabel.text = NGUIUtils.GetNiceTime(this.m_soldier.GetRemainingTrainingTime(), string.Empty);
    }
    else
    {
      GameObjectUtils.SetActiveRecursively(this.m_zomberriesButton.gameObject, false);
    }
  }

  private void OnZomberriesPaidForTraining()
  {
    this.m_soldier.InstantFinishTraining();
  }
}
