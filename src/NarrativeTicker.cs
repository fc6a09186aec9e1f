/*
 * Singleton wrapper around a UILabelTicker that shows narrative text. AddText queues text on the
 * ticker and enables this component, which Awake starts out disabled. This object's collider is
 * used to block input. It is turned off in Awake, and EnableInput switches it to the opposite of
 * its argument.
 */
using UnityEngine;

internal class NarrativeTicker : MonoBehaviour
{
  private static NarrativeTicker g_instance = null;
  private UILabelTicker m_ticker;
  private Collider m_diableInputCollider;

  public NarrativeTicker()
  {
  }

  public static NarrativeTicker Instance()
  {
    return NarrativeTicker.g_instance;
  }

  private void Awake()
  {
    NarrativeTicker.g_instance = this;
    this.m_ticker = this.gameObject.GetComponentInChildren<UILabelTicker>();
    this.m_diableInputCollider = this.collider;
    this.m_diableInputCollider.enabled = false;
    this.enabled = false;
  }

  public bool IsShowingText()
  {
    // The visibility check reads the child ticker's enabled state, not this component's.
    return this.m_ticker.enabled;
  }

  public void AddText(string text)
  {
    this.m_ticker.AddText(text);
    this.enabled = true;
  }

  public void EnableInput(bool toggle)
  {
    // Passing false turns the collider on, so it blocks input. Passing true turns it off.
    this.m_diableInputCollider.enabled = !toggle;
  }
}
