using UnityEngine;

/// <summary>
/// Loads the icon prefab for the soldier's model and shows only its child for the model level.
/// </summary>
internal class SoldierIconWidget : MonoBehaviour
{
  private GameObject m_icon;

  public SoldierIconWidget()
  {
  }

  public void OnSetSoldier(SoldierData soldier)
  {
    GameObject original = (UnityEngine.Resources.Load("FrontEnd15/SoldierIcons/Soldier" + (object) soldier.GetModelID(), typeof (GameObject))) as GameObject;
    // The old icon is destroyed even when the new prefab cannot be loaded, leaving no icon.
    if ((UnityEngine.Object) this.m_icon != (UnityEngine.Object) null)
      UnityEngine.Object.Destroy((UnityEngine.Object) this.m_icon);
    if ((UnityEngine.Object) original == (UnityEngine.Object) null)
    {
      Debug.LogWarning((object) ("Couldn't find: FrontEnd15/SoldierIcons/Soldier" + (object) soldier.GetModelID()));
    }
    else
    {
      this.m_icon = UnityEngine.Object.Instantiate((UnityEngine.Object) original) as GameObject;
      this.m_icon.transform.parent = this.transform;
      this.m_icon.transform.localPosition = Vector3.back;
      this.m_icon.transform.localRotation = Quaternion.identity;
      this.m_icon.transform.localScale = Vector3.one;
      // Hides every child, then turns on the root and the matching "Level" child; a missing level
      // child throws.
      GameObjectUtils.SetActiveRecursively(this.m_icon, false);
      this.m_icon.SetActive(true);
      this.m_icon.transform.FindChild("Level" + (object) soldier.GetModelLevel()).gameObject.SetActive(true);
    }
  }
}
