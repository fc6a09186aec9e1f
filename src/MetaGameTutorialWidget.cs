/*
 * Singleton host for the front-end tutorial overlay. Show instantiates the prefab as a child and
 * sends the exit button's message back to this object. It saves and then mutes the sfx volume and
 * turns off FETimeManager. OnExitClicked, which is reached by the button or by ForceClose,
 * restores both of those and destroys the overlay. When the exit is disabled, a coroutine keeps
 * the button hidden until the tutorial animation has played to its end.
 */
using System;
using UnityEngine;

internal class MetaGameTutorialWidget : MonoBehaviour
{
  public GameObject m_metaTutorialPrefab;
  /// <summary>
  /// Set in Awake and cleared in OnDestroy, so Instance returns null once this object is gone.
  /// </summary>
  private static MetaGameTutorialWidget g_instance;
  private GameObject m_exitButton;
  private GameObject m_tutorialGO;
  /// <summary>
  /// Holds the sfx volume from before Show, so that OnExitClicked can put it back.
  /// </summary>
  private float m_sfxVolume = 1f;

  public MetaGameTutorialWidget()
  {
  }

  public static MetaGameTutorialWidget Instance()
  {
    return MetaGameTutorialWidget.g_instance;
  }

  private void Awake()
  {
    MetaGameTutorialWidget.g_instance = this;
  }

  private void OnDestroy()
  {
    MetaGameTutorialWidget.g_instance = null;
  }

  public void Show(bool disableExit)
  {
    this.m_tutorialGO = UnityEngine.Object.Instantiate(this.m_metaTutorialPrefab) as GameObject;
    this.m_tutorialGO.transform.parent = this.transform;
    this.m_tutorialGO.transform.localPosition = Vector3.zero;
    this.m_tutorialGO.transform.localScale = Vector3.one;
    this.m_exitButton = GameObjectUtils.FindChildGameObject(this.m_tutorialGO.transform, "Exit_Button");
    UIButtonMessage buttonMessage = this.m_exitButton.GetComponent<UIButtonMessage>();
    // Sends the exit button's message to this object, which is where the OnExitClicked handler
    // lives.
    buttonMessage.target = this.gameObject;
    if (disableExit)
    {
      GameObjectUtils.SetActiveRecursively(this.m_exitButton, false);
      this.StartCoroutine(this.EnableExitButton());
    }
    this.m_sfxVolume = PlayerPreferences.Instance().m_sfxVolume;
    PlayerPreferences.Instance().m_sfxVolume = 0.0f;
    FETimeManager.Instance().enabled = false;
  }

  public bool IsShowing()
  {
    // Reports whether an overlay exists. It becomes false as soon as OnExitClicked clears the
    // reference.
    return this.m_tutorialGO != null;
  }

  public void ForceClose()
  {
    this.OnExitClicked();
  }

  private void OnExitClicked()
  {
    PlayerPreferences.Instance().m_sfxVolume = this.m_sfxVolume;
    FETimeManager.Instance().enabled = true;
    // Stops EnableExitButton before the overlay it polls is destroyed.
    this.StopAllCoroutines();
    UnityEngine.Object.Destroy(this.m_tutorialGO);
    this.m_tutorialGO = null;
  }

  private System.Collections.IEnumerator EnableExitButton()
  {
    Animation anim = GameObjectUtils.GetChildComponent<Animation>(this.m_tutorialGO.transform, "TutorialAnimation");
    AnimationState tutorialState = anim["Tutorial_FE_01"];
    // Polls every frame until the Tutorial_FE_01 clip's time reaches its length.
    while (tutorialState.time < tutorialState.length)
      yield return 0;
    GameObjectUtils.SetActiveRecursively(this.m_exitButton, true);
  }
}
