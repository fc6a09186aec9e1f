/*
 * Swaps in a soldier's icon prefab when OnSetSoldier is received. The prefab is loaded from
 * Resources by model ID, and any previous icon is destroyed first. If no prefab is found, a
 * warning is logged and no icon is left. Otherwise the icon is parented here, and everything is
 * deactivated except the root and the child named after the soldier's model level.
 */
using UnityEngine;

internal class SoldierIconWidget : MonoBehaviour
{
  private GameObject m_icon;

  public SoldierIconWidget()
  {
  }

  public void OnSetSoldier(SoldierData soldier)
  {
    GameObject iconPrefab = UnityEngine.Resources.Load("FrontEnd15/SoldierIcons/Soldier" + soldier.GetModelID(), typeof (GameObject)) as GameObject;
    if (this.m_icon != null)
      UnityEngine.Object.Destroy(this.m_icon);
    if (iconPrefab == null)
    {
      Debug.LogWarning("Couldn't find: FrontEnd15/SoldierIcons/Soldier" + soldier.GetModelID());
    }
    else
    {
      this.m_icon = UnityEngine.Object.Instantiate(iconPrefab) as GameObject;
      this.m_icon.transform.parent = this.transform;
      // Vector3.back places the icon one unit toward the camera on the local z axis.
      this.m_icon.transform.localPosition = Vector3.back;
      this.m_icon.transform.localRotation = Quaternion.identity;
      this.m_icon.transform.localScale = Vector3.one;
      // Deactivates the whole icon and then reactivates only the root, so that just the matching
      // Level child below is shown.
      GameObjectUtils.SetActiveRecursively(this.m_icon, false);
      this.m_icon.SetActive(true);
      this.m_icon.transform.FindChild("Level" + soldier.GetModelLevel()).gameObject.SetActive(true);
    }
  }
}
