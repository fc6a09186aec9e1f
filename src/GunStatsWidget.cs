/*
 * Shows a gun's name and stats. OnSetEquipment stores the gun and calls UpdateView, which sets the
 * name label and then pairs six stat children of the gun with six widget children of this object.
 * Each pair passes the stat on through an OnSetStat message. UpdateView needs Awake to have found
 * the label and a gun to have been set first.
 */
using System;
using UnityEngine;

internal class GunStatsWidget : MonoBehaviour
{
  private UILabel m_nameLabel;
  private Equipment m_gun;

  public GunStatsWidget()
  {
  }

  private void Awake()
  {
    this.m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "GunNameLabel");
  }

  public void OnSetEquipment(Equipment gun)
  {
    this.m_gun = gun;
    this.UpdateView();
  }

  /// <summary>
  /// Looks up the stat by child name under the gun, and the widget by child name under this object.
  /// If either is missing, that stat is skipped. RequireReceiver makes Unity log an error if the
  /// widget has no OnSetStat handler.
  /// </summary>
  private void InitStatWidget(string statName, string widgetName)
  {
    EquipmentStat childComponent = GameObjectUtils.GetChildComponent<EquipmentStat>(this.m_gun.transform, statName);
    if (childComponent == null)
      return;
    GameObject statWidget = GameObjectUtils.FindChildGameObject(this.transform, widgetName);
    if (statWidget == null)
      return;
    statWidget.SendMessage("OnSetStat", childComponent, SendMessageOptions.RequireReceiver);
  }

  public void UpdateView()
  {
    this.m_nameLabel.text = this.m_gun.GetNiceName();
    this.InitStatWidget("Damage", "DamageBar");
    this.InitStatWidget("Accuracy", "AccuracyBar");
    this.InitStatWidget("Firerate", "FireRateBar");
    this.InitStatWidget("Range", "RangeBar");
    this.InitStatWidget("Ammo", "AmmoStat");
    this.InitStatWidget("StartAmmo", "StartAmmoStat");
  }
}
