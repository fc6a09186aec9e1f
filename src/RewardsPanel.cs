/*
 * When the results screen sends OnShow, builds the mission rewards scaled by the mode's reward
 * percentage. It passes them to the MissionRewardsWidget along with whether the mission passed,
 * and polls until that widget finishes. It then hides the panel and tells the results screen it is
 * done.
 */
using UnityEngine;
using System.Collections;

public class RewardsPanel : MonoBehaviour
{
	public float m_warPointsTime = 2f;
	
	private void OnShow(ResultsScreen15 resultsScreen)
	{
		StartCoroutine(ShowResults(resultsScreen));
	}

	private IEnumerator ShowResults(ResultsScreen15 resultsScreen)
	{
		MissionRewardsWidget rewardsWidget = gameObject.GetComponent<MissionRewardsWidget>();

		ModeResults modeResults = CurrentMissionResults.Instance().m_modeResults;
		float rewardPercentage = modeResults.GetRewardPercentage();
		
		// Without configured rewards, rewards stays null and the mission is judged as a non-unlock
		// mission when deciding pass or fail.
		MissionRewards rewards = null;
		bool isUnlockMission = false;
		if(CurrentMissionSetup.Instance().m_rewards!=null)
		{
			rewards = new MissionRewards(CurrentMissionSetup.Instance().m_rewards, rewardPercentage);
			isUnlockMission = rewards.IsUnlockMission();
		}

		// The last argument is true for any result other than FAILED.
		rewardsWidget.Go(resultsScreen, rewards, modeResults.GetResult(isUnlockMission)!=eModeResult.FAILED );
		while(!rewardsWidget.IsFinished())
		{
			yield return 0;
		}

		GameObjectUtils.SetActiveRecursively(gameObject,false);

		resultsScreen.PanelFinished();
	}
}
