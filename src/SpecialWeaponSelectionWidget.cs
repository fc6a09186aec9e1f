/*
 * Edits one helicopter special weapon slot, which Init fixes. UpdateView shows the weapon's name
 * and sets up a child PlusMinusWidget, or shows "None" and hides the counter when the slot is
 * empty. A confirmed weapon choice puts that weapon in the slot with a count of 1. Count changes
 * arrive through OnNumChanged, which is PlusMinusWidget's default message name, and are written to
 * the slot.
 */
using UnityEngine;

internal class SpecialWeaponSelectionWidget : MonoBehaviour
{
  /// <summary>
  /// -1 until Init gives the slot index. UpdateView must not run before Init.
  /// </summary>
  private int m_slot = -1;
  private UILabel m_label;
  private PlusMinusWidget m_numWidget;
  private HelicopterData m_helicopter;

  public SpecialWeaponSelectionWidget()
  {
  }

  private void Awake()
  {
    this.m_label = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "WeaponNameLabel");
    this.m_numWidget = this.gameObject.GetComponentInChildren<PlusMinusWidget>();
  }

  public void Init(HelicopterData helicopter, int slot)
  {
    this.m_helicopter = helicopter;
    this.m_slot = slot;
    this.UpdateView();
  }

  public void UpdateView()
  {
    Equipment specialWeapon = this.m_helicopter.GetSpecialWeapon(this.m_slot);
    if (specialWeapon != null)
    {
      this.m_label.text = specialWeapon.GetNiceName();
      GameObjectUtils.SetActiveRecursively(this.m_numWidget.gameObject, true);
      int numSpecialWeaponsArmed = this.m_helicopter.GetNumSpecialWeaponsArmed(this.m_slot);
      // The counter's maximum is the number of weapons currently armed. For example, 3 armed
      // allows choices from 0 to 3 but never more than 3.
      this.m_numWidget.Init(numSpecialWeaponsArmed, 0, numSpecialWeaponsArmed);
    }
    else
    {
      if (BuildSettings.UseLocalisedStrings())
        this.m_label.text = Localization.instance.Get("TEXT_Selection_None");
      else
        this.m_label.text = "None";
      GameObjectUtils.SetActiveRecursively(this.m_numWidget.gameObject, false);
    }
  }

  private void OnGunClicked()
  {
  }

  private void OnWeaponSelected(bool confirmed, string selected)
  {
    // A cancelled selection leaves the slot and its count as they were.
    if (!confirmed)
      return;
    this.m_helicopter.SetSpecialWeaponSlot(this.m_slot, selected);
    this.m_helicopter.SetNumSpecialWeaponsInSlot(this.m_slot, 1);
    this.UpdateView();
  }

  private void OnNumChanged(int num)
  {
    this.m_helicopter.SetNumSpecialWeaponsInSlot(this.m_slot, num);
  }
}
