/*
 * Shows a static preview of a mission's rewards. If there is no equipment unlock, the unlock panel
 * is hidden and the credit, research and zomberry labels are filled in. Otherwise the reward panel
 * is hidden and the equipment is sent to the unlock panel's children.
 */
using UnityEngine;

internal class MissionRewardsDetailsWidget : MonoBehaviour
{
  public void Init(MissionRewards rewards)
  {
    GameObject unlockState = GameObjectUtils.FindChildGameObject(this.transform, "Unlock_Item");
    if (rewards.m_equipmentUnlock == string.Empty)
    {
      GameObjectUtils.SetActiveRecursively(unlockState, false);
      // Credits are displayed multiplied by 1000, so 3 credits read "+3000".
      this.SetLabel("CreditsLabel", rewards.m_credits * 1000);
      this.SetLabel("ResearchLabel", rewards.m_researchPoints);
      this.SetLabel("R2Label", rewards.m_zomberries);
    }
    else
    {
      GameObjectUtils.SetActiveRecursively(GameObjectUtils.FindChildGameObject(this.transform, "Rewards"), false);
      Equipment equipment = EquipmentDatabase.Instance().FindEquipment(rewards.m_equipmentUnlock);
      GameObjectUtils.SendMessageToChildren(unlockState.transform, "OnSetEquipment", equipment, true);
    }
  }

  private void OnDisable()
  {
    this.StopAllCoroutines();
  }

  private void SetLabel(string labelName, int target)
  {
    UILabel label = GameObjectUtils.GetChildComponent<UILabel>(this.transform, labelName);
    label.text = "+" + target;
  }
}
