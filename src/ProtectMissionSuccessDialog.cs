/*
 * Shows the rewards for a completed protection mission and pays them out. Init fills in the
 * location name, hides the unlock item, and calls CountUp. CountUp starts a ticker from zero for
 * each reward label and, in the same call, awards the matching points, credits, research points
 * and zomberries to the player. It then marks the mission finished. Continue hides the dialog and
 * then runs the stored callback if one was given.
 */
using UnityEngine;

internal class ProtectMissionSuccessDialog : MonoBehaviour
{
	public float m_countUpTime = 3.0f;

	ContinueCallback m_callback;

	public void Init(GlobeLocationData location, ContinueCallback callback)
	{
		// The mission spec is looked up by the location's protection-mission spec index, not by
		// the location itself.
		GlobeProtectionMissionData missionData = GlobeProtectionMissionDataController.Instance().GetMissionSpec(location.GetProtectionMissionSpecIndex());

		m_callback = callback;
		
		UILabel locationLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LocationLabel");
		locationLabel.text = location.GetLocationName();

		GameObject unlockInfo = GameObjectUtils.FindChildGameObject(transform, "Unlock_Item");
		GameObjectUtils.SetActiveRecursively(unlockInfo, false);

		CountUp(location, missionData);
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}
	
	UILabelNumberTicker	StartTicker(string labelName, int target)
	{
        UILabelNumberTicker ticker = GameObjectUtils.GetChildComponent<UILabelNumberTicker>(transform, labelName);
        // Each ticker animates its label from 0 up to the target value.
        ticker.Go(0, target);
        return ticker;
	}

	void CountUp(GlobeLocationData location, GlobeProtectionMissionData missionData)
	{
		StartTicker("PointsLabel", WarPointParams.Instance().m_warpointsPerProtectionMission);
		PlayerData15.Instance().AwardPoints(WarPointParams.Instance().m_warpointsPerProtectionMission);

        // The label shows m_numCredits times 1000, while AwardCredits gets the raw count; 3
        // credits display as 3000.
        StartTicker("CreditsLabel", missionData.m_numCredits * 1000);
        PlayerData15.Instance().AwardCredits(missionData.m_numCredits);

		StartTicker("ResearchLabel", missionData.m_numResearchPoints);
		PlayerData15.Instance().AwardResearchPoints(missionData.m_numResearchPoints);

		StartTicker("R2Label", missionData.m_numZomberries);
		PlayerData15.Instance().AwardZomberries(missionData.m_numZomberries, "Protection Mission");

		// Called only after all four awards have been made.
		missionData.MissionFinished(location);
	}

	void OnContinueClicked()
	{
		// The dialog is hidden before the callback runs; a null callback just closes it.
		GameObjectUtils.SetActiveRecursively(gameObject, false);

		if (m_callback != null)
		{
			m_callback();
		}
	}
}
