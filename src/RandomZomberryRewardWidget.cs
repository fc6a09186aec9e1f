/*
 * Singleton popup that announces a random zomberry bonus. Show activates it, sets the count label
 * and a 5 second close time, and plays a music cue. The reward is granted in Update when the popup
 * closes, which happens either after 5 seconds or on the first left mouse press. Awake starts the
 * popup deactivated.
 */
using UnityEngine;

internal class RandomZomberryRewardWidget : MonoBehaviour
{
  private static RandomZomberryRewardWidget g_instance = null;
  private float m_closeTime;
  /// <summary>
  /// The amount to grant when the popup closes. Calling Show again before then replaces it.
  /// </summary>
  private int m_numToReward = 1;
  private UILabel m_rewardLabel;

  public RandomZomberryRewardWidget()
  {
  }

  public static RandomZomberryRewardWidget Instance()
  {
    return RandomZomberryRewardWidget.g_instance;
  }

  private void Awake()
  {
    RandomZomberryRewardWidget.g_instance = this;
    this.m_rewardLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "BonusLabel");
    GameObjectUtils.SetActiveRecursively(this.gameObject, false);
  }

  public void Show(int num)
  {
    GameObjectUtils.SetActiveRecursively(this.gameObject, true);
    this.m_closeTime = Time.time + 5f;
    this.m_rewardLabel.text = num + "x";
    this.m_numToReward = num;
    MusicManager.Instance().OnRandomGoldReward();
  }

  public bool IsShowing()
  {
    return this.gameObject.activeInHierarchy;
  }

  private void Update()
  {
    // Any left mouse press closes the popup early, even one that is outside it. In both cases the
    // award comes before the hide.
    if (!Input.GetMouseButtonDown(0) && Time.time <= this.m_closeTime)
      return;
    PlayerData15.Instance().AwardZomberries(this.m_numToReward, "Random Bonus");
    GameObjectUtils.SetActiveRecursively(this.gameObject, false);
  }
}
