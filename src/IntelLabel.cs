/*
 * Each frame, shows the player's current research point count on the UILabel on this same object.
 */
using UnityEngine;

internal class IntelLabel : MonoBehaviour
{
  private UILabel m_label;

  public IntelLabel()
  {
  }

  private void Awake()
  {
    this.m_label = this.gameObject.GetComponent<UILabel>();
  }

  private void Update()
  {
    this.m_label.text = string.Empty + PlayerData15.Instance().GetNumResearchPoints();
  }
}
