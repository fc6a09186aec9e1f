/*
 * Singleton pause button. A click opens the pause dialog through DialogManager, but only while the
 * button is active in the hierarchy. SetButtonEnabled shows or hides the whole object recursively,
 * and only when the requested state differs from the current one.
 */
using UnityEngine;

internal class OverlayPauseButton : MonoBehaviour
{
  private static OverlayPauseButton g_instance = null;

  public OverlayPauseButton()
  {
  }

  public static OverlayPauseButton Instance()
  {
    return OverlayPauseButton.g_instance;
  }

  private void Awake()
  {
    OverlayPauseButton.g_instance = this;
    this.SetButtonEnabled(true);
  }

  private void OnClick()
  {
    if (!this.gameObject.activeInHierarchy)
      return;
    DialogManager.Instance().ShowPause();
  }

  public void SetButtonEnabled(bool state)
  {
    if (this.gameObject.activeInHierarchy == state)
      return;
    GameObjectUtils.SetActiveRecursively(this.gameObject, state);
  }
}
