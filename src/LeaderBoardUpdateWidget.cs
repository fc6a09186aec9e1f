/*
 * Shows a rotating leaderboard teaser that pops in with an animation and then hides again. Update
 * runs a timer loop on m_nextChange and m_showing. The first hide comes 2 seconds after Awake, and
 * after that the widget stays hidden for 20 seconds and shown for 5. If no leaderboard entry is
 * available, it stays hidden and tries again every 5 seconds. Show plays the animation forward,
 * and Hide plays it backward before disabling the children.
 */
using System;
using System.Collections;
using UnityEngine;

internal class LeaderboardUpdateWidget : MonoBehaviour
{
  /// <summary>
  /// The Time.time deadline for the next show or hide step.
  /// </summary>
  private float m_nextChange = -1f;
  private UILabel m_label;
  private Animation m_animation;
  /// <summary>
  /// Starts as true, so the first deadline from Awake leads to a hide while the children are
  /// already disabled.
  /// </summary>
  private bool m_showing = true;

  public LeaderboardUpdateWidget()
  {
  }

  private void Awake()
  {
    this.m_animation = this.gameObject.GetComponentInChildren<Animation>();
    this.m_label = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "LeaderboardLabel");
    this.m_nextChange = Time.time + 2f;
    GameObjectUtils.EnableChildren(this.transform, false, true);
  }

  private void Update()
  {
    if (this.m_showing)
    {
      if (Time.time <= this.m_nextChange)
        return;
      this.StartCoroutine(this.Hide());
      this.m_nextChange = Time.time + 20f;
      this.m_showing = false;
    }
    else
    {
      if (Time.time <= this.m_nextChange)
        return;
      if (this.SetupText())
      {
        this.Show();
        this.m_showing = true;
      }
      // This runs whether or not text was found, so a failed lookup is tried again 5 seconds
      // later, and a successful show lasts 5 seconds.
      this.m_nextChange = Time.time + 5f;
    }
  }

  private bool SetupText()
  {
    LeaderboardData.RegionLeaderboard boardRandomPlayer = LeaderboardData.Instance().GetRandomPlayerLeadederboard();
    if (boardRandomPlayer != null)
    {
      LeaderboardData.Score playerScore = boardRandomPlayer.m_playerScore;
      // The name is cut at its first comma, or kept whole if it has none. For example, "Smith, J"
      // is shown as "Smith".
      int length = boardRandomPlayer.m_name.IndexOf(',');
      if (length == -1)
        length = boardRandomPlayer.m_name.Length;
      // The rank is increased by one before display, so a rank of 0 is shown as 1 followed by its
      // suffix, then " - " and the name.
      int rank = playerScore.GetRank() + 1;
      this.m_label.text = string.Concat(new object[] { rank, NGUIUtils.GetSuffixForNumber(rank), " - ", boardRandomPlayer.m_name.Substring(0, length) });
      return true;
    }
    return false;
  }

  private void Show()
  {
    GameObjectUtils.EnableChildren(this.transform, true, true);
    AnimationState animationState = this.m_animation["LeaderboardPosition_Widget"];
    animationState.speed = 1f;
    this.m_animation.Play("LeaderboardPosition_Widget");
  }

  private IEnumerator Hide()
  {
    // To reverse the show animation, the clip is played at speed -1 starting from its end time.
    AnimationState state = this.m_animation["LeaderboardPosition_Widget"];
    state.speed = -1f;
    state.time = state.length;
    this.m_animation.Play("LeaderboardPosition_Widget");
    // Waits one frame at a time until the clip stops, then disables the children so that the
    // hidden widget takes no space or input.
    while (this.m_animation.isPlaying)
      yield return 0;
    GameObjectUtils.EnableChildren(this.transform, false, true);
  }

  private void OnClick()
  {
    // Opening the leaderboard screen needs a front-end controller, must not be during the
    // tutorial, and needs a stage to be in progress. Otherwise the click is ignored.
    if (!(FrontEndStateController.Instance() != null) || GameStateDataController.Instance().IsTutorial() || !GameStateDataController.Instance().IsStageInProgress())
      return;
    FrontEndStateController.Instance().TransitionToNewScreen("LeaderboardScreen");
  }
}
