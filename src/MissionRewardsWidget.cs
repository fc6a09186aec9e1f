/*
 * Runs the animated rewards sequence on the results screen. It is started with Go and polled with
 * IsFinished. The UpdateWidget coroutine first checks each pickup count against the level's
 * limits. It then works out the totals, starts a number ticker for each one, and awards the
 * currencies and war points at the same time. Once every ticker has stopped it waits 2 seconds,
 * then shows any equipment unlock and waits another 6 seconds. After that IsFinished becomes true.
 * Disabling the object stops the coroutine, and in that case IsFinished is never set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class MissionRewardsWidget : MonoBehaviour
{
  /// <summary>
  /// These are the totals actually awarded. Credits are stored in the units passed to AwardCredits,
  /// not in the units displayed.
  /// </summary>
  private int m_warPoints;
  private int m_credits;
  private int m_researchPoints;
  private int m_zomberries;
  private bool m_isFinished;

  public MissionRewardsWidget()
  {
  }

  /// <summary>
  /// Each call starts another coroutine, and the coroutines all write the same totals.
  /// </summary>
  public void Go(ResultsScreen15 resultsScreen, MissionRewards rewards, bool unlockHit)
  {
    this.StartCoroutine(this.UpdateWidget(resultsScreen, rewards, unlockHit));
  }

  private void OnDisable()
  {
    this.StopAllCoroutines();
  }

  /// <summary>
  /// Returns null if the named label has no ticker, and in that case no counting starts.
  /// </summary>
  private UILabelNumberTicker StartTicker(string labelName, int target)
  {
    UILabelNumberTicker ticker = GameObjectUtils.GetChildComponent<UILabelNumberTicker>(this.transform, labelName);
    if (ticker != null)
      ticker.Go(0, target);
    return ticker;
  }

  private IEnumerator UpdateWidget(ResultsScreen15 resultsScreen, MissionRewards rewards, bool unlockHit)
  {
    GameObject unlockState = GameObjectUtils.FindChildGameObject(this.transform, "Unlock_Item");
    GameObject rewardsState = GameObjectUtils.FindChildGameObject(this.transform, "Rewards");
    CurrentMissionResults missionResults = CurrentMissionResults.Instance();
    CurrentMissionSetup missionSetup = CurrentMissionSetup.Instance();
    LevelSpec levelSpec = missionSetup.GetLevelSpec();
    bool hacked = false;
    // Each pickup type is capped by the level's pickup count for that type. Finding more than that
    // zeroes every reward.
    int maxWarPoints = levelSpec.GetNumPickups(LevelSpec.ePickupType.WAR_POINTS);
    if (missionResults.GetWarPointPickupsFound() > maxWarPoints)
    {
      Debug.LogError("HACK Detected");
      hacked = true;
    }
    int maxCredits = levelSpec.GetNumPickups(LevelSpec.ePickupType.CREDITS);
    if (missionResults.GetCreditPickupsFound() > maxCredits)
    {
      Debug.LogError("HACK Detected");
      hacked = true;
    }
    // Research can also come from intel droppers, so those are added to the limit. For example, 3
    // research pickups and 2 droppers allow 5.
    int maxResearchPoints = levelSpec.GetNumPickups(LevelSpec.ePickupType.RESEARCH_POINTS) + levelSpec.m_numIntelDroppers;
    if (missionResults.GetResearchPickupsFound() > maxResearchPoints)
    {
      Debug.LogError("HACK Detected");
      hacked = true;
    }
    int maxZomberries = levelSpec.GetNumPickups(LevelSpec.ePickupType.ZOMBERRY);
    if (missionResults.GetZomberryPickupsFound() > maxZomberries)
    {
      Debug.LogError("HACK Detected");
      hacked = true;
    }
    if (hacked)
    {
      // When the limits are exceeded, every total is zeroed, so the block below that awards
      // rewards is skipped. The counts found and the limits are logged to analytics instead.
      this.m_warPoints = 0;
      this.m_credits = 0;
      this.m_researchPoints = 0;
      this.m_zomberries = 0;
      Dictionary<string, string> eventParams = AnalyticsTracker.Instance().GetParamsDictionary();
      eventParams.Add("WarPointsFound", string.Empty + missionResults.GetWarPointPickupsFound());
      eventParams.Add("MaxWarPoints", string.Empty + maxWarPoints);
      eventParams.Add("ResearchPointsFound", string.Empty + missionResults.GetResearchPickupsFound());
      eventParams.Add("MaxResearchPoints", string.Empty + maxResearchPoints);
      eventParams.Add("CreditsFound", string.Empty + missionResults.GetCreditPickupsFound());
      eventParams.Add("MaxCredits", string.Empty + maxCredits);
      eventParams.Add("GoldFound", string.Empty + missionResults.GetZomberryPickupsFound());
      eventParams.Add("MaxGlod", string.Empty + maxZomberries);
      AnalyticsTracker.Instance().LogEvent("Pickups Hacked", eventParams);
    }
    else
    {
      this.m_warPoints = missionResults.GetWarPointsFromPickups();
      this.m_credits = missionResults.GetCreditsFromPickups();
      this.m_researchPoints = missionResults.GetResearchPointsFromPickups();
      this.m_zomberries = missionResults.GetZomberriesFromPickups();
      // Mission rewards add to the pickup totals, but not to war points.
      if (rewards != null)
      {
        this.m_credits += rewards.m_credits;
        this.m_researchPoints += rewards.m_researchPoints;
        this.m_zomberries += rewards.m_zomberries;
      }
    }
    // The counting stage runs only if something is awarded. Otherwise the code goes straight to
    // the unlock check.
    if (this.m_warPoints > 0 || this.m_credits > 0 || this.m_researchPoints > 0 || this.m_zomberries > 0)
    {
      UILabelNumberTicker[] tickers = new UILabelNumberTicker[4];
      GameObjectUtils.SetActiveRecursively(unlockState, false);
      tickers[0] = this.StartTicker("PointsLabel", this.m_warPoints);
      resultsScreen.AddWarPoints(this.m_warPoints);
      // Credits count up to 1000 times their value, for example 2 credits show 2000, but
      // AwardCredits receives the raw value of 2.
      tickers[1] = this.StartTicker("CreditsLabel", this.m_credits * 1000);
      if (this.m_credits > 0)
        PlayerData15.Instance().AwardCredits(this.m_credits);
      tickers[2] = this.StartTicker("ResearchLabel", this.m_researchPoints);
      if (this.m_researchPoints > 0)
        PlayerData15.Instance().AwardResearchPoints(this.m_researchPoints);
      tickers[3] = this.StartTicker("R2Label", this.m_zomberries);
      if (this.m_zomberries > 0)
        PlayerData15.Instance().AwardZomberries(this.m_zomberries, "Mission Rewards");
      // Waits one frame at a time until none of the four tickers is still counting, then holds for
      // 2 more seconds.
      while (this.IsTickerActive(tickers))
        yield return 0;
      yield return new WaitForSeconds(2f);
    }
    // An empty m_equipmentUnlock means there is no unlock, so the rewards panel stays on screen.
    if (rewards != null && rewards.m_equipmentUnlock != string.Empty)
    {
      GameObjectUtils.SetActiveRecursively(rewardsState, false);
      GameObjectUtils.SetActiveRecursively(unlockState, true);
      Equipment equipment = EquipmentDatabase.Instance().FindEquipment(rewards.m_equipmentUnlock);
      GameObjectUtils.SendMessageToChildren(unlockState.transform, "OnSetEquipment", equipment, true);
      // When unlockHit is true, the equipment is made owned and the locked label is hidden.
      // Otherwise the unlocked label is hidden and ownership is not changed.
      if (unlockHit)
      {
        GameObject lockedLabel = GameObjectUtils.FindChildGameObject(this.transform, "LockedLabel");
        GameObjectUtils.SetActiveRecursively(lockedLabel, false);
        EquipmentDatabase.Instance().MakeOwned(equipment);
      }
      else
      {
        GameObject unlockedLabel = GameObjectUtils.FindChildGameObject(this.transform, "UnlockedLabel");
        GameObjectUtils.SetActiveRecursively(unlockedLabel, false);
      }
      yield return new WaitForSeconds(6f);
    }
    // Set only when the whole sequence finishes, after the final wait when there is an unlock.
    this.m_isFinished = true;
  }

  private bool IsTickerActive(UILabelNumberTicker[] tickers)
  {
    foreach (UILabelNumberTicker labelNumberTicker in tickers)
    {
      if (labelNumberTicker.IsUpdating())
        return true;
    }
    return false;
  }

  public bool IsFinished()
  {
    return this.m_isFinished;
  }
}
