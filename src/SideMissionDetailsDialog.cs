/*
 * Shows a side mission's location, rewards, briefing and countdown. Init picks between an accept
 * panel and a view-only panel: a callback means the player can accept, and a null callback means
 * view only. Update refreshes the time every frame. Once time has run out and the location's
 * helicopter ID is -1, it switches an acceptable dialog to view-only. Accept and Cancel hide the
 * dialog and report the choice; Continue only hides it.
 */
using UnityEngine;

internal class SideMissionDetailsDialog : MonoBehaviour
{
	/// <summary>
	/// Receives true when the mission is accepted and false when it is cancelled.
	/// </summary>
	public delegate void AcceptMissionCallback(bool accepted);

	AcceptMissionCallback	m_callback;
	GameObject				m_acceptState;
	GameObject				m_viewOnlyState;
	UILabel					m_remainingTimeLabel;
	GlobeSideMissionData	m_mission;
	GlobeLocationData		m_location;

	void Awake()
	{
		m_acceptState = GameObjectUtils.FindChildTransform(transform, "CanAcceptState").gameObject;
		m_viewOnlyState = GameObjectUtils.FindChildTransform(transform, "ViewOnlyState").gameObject;
		m_remainingTimeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "TimeLabel");
	}

	public void Init(GlobeLocationData missionLocation, AcceptMissionCallback callback)
	{
		m_callback = callback;
		m_location = missionLocation;

		UILabel locationLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LocationLabel");
		locationLabel.text = missionLocation.GetLocationName().ToUpper();

		GameObjectUtils.SetActiveRecursively(m_acceptState, m_callback != null);
		GameObjectUtils.SetActiveRecursively(m_viewOnlyState, m_callback == null);
	
		// The mission spec is fetched by the location's side-mission ID.
		m_mission = GlobeSideMissionDataController.Instance().GetMissionSpec(missionLocation.GetSideMissionID());

		MissionRewardsDetailsWidget rewards = gameObject.GetComponentInChildren<MissionRewardsDetailsWidget>();
		rewards.Init(m_mission.m_rewards);
		
        UILabel briefingLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "BriefingLabel");
        briefingLabel.text = m_mission.GetDescription();
	}

	void Update()
	{
		m_remainingTimeLabel.text = NGUIUtils.GetNiceTime(m_mission.GetRemainingTime(), "00:00:00");
		// Only a dialog opened with a callback can switch. It switches once remaining time goes
		// below zero while the helicopter ID is -1.
		if (m_callback != null &&
			m_mission.GetRemainingTime() < 0.0f &&
			m_location.GetHelicopterID() == -1)
		{
			GameObjectUtils.SetActiveRecursively(m_acceptState, false);
			GameObjectUtils.SetActiveRecursively(m_viewOnlyState, true);
		}
	}

	void OnAcceptClicked()
	{
		GameObjectUtils.SetActiveRecursively(gameObject, false);
		// Hides first, then reports acceptance.
		m_callback(true);
	}

	void OnCancelClicked()
	{
		GameObjectUtils.SetActiveRecursively(gameObject, false);
		m_callback(false);
	}

	void OnContinueClicked()
	{
		GameObjectUtils.SetActiveRecursively(gameObject, false);
    }
}
