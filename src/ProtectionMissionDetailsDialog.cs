/*
 * Presents a protection mission for one location before it is played. Init shows the upper-cased
 * location name and hides the unlock item. It then writes each reward with a "+" prefix and picks
 * one of three briefings from the location's infection and zom pod state. Update rewrites the
 * remaining-time label every frame from the location's protection-mission time. Continue only
 * hides the dialog and reports nothing back.
 */
using UnityEngine;

internal class ProtectionMissionDetailsDialog : MonoBehaviour
{
	GlobeLocationData m_location;
	UILabel m_remainingTimeLabel;

	void Awake()
	{
		// Cached here because Update reads it every frame.
		m_remainingTimeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "TimeLabel");
	}

	public void Init(GlobeLocationData missionLocation)
	{
		m_location = missionLocation;

		UILabel locationLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LocationLabel");
		locationLabel.text = missionLocation.GetLocationName().ToUpper();
		
		GlobeProtectionMissionData missionData = GlobeProtectionMissionDataController.Instance().GetMissionSpec(missionLocation.GetProtectionMissionSpecIndex());

		GameObject unlockInfo = GameObjectUtils.FindChildGameObject(transform, "Unlock_Item");
		GameObjectUtils.SetActiveRecursively(unlockInfo, false);

		UILabel researchLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "ResearchLabel");
		researchLabel.text = "+" + missionData.m_numResearchPoints;

		UILabel pointsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "PointsLabel");
		// Points and credits pass through GetNiceNumber, while research points and zomberries are
		// written as raw numbers.
		pointsLabel.text = "+" + NGUIUtils.GetNiceNumber(WarPointParams.Instance().m_warpointsPerProtectionMission);

		UILabel creditsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CreditsLabel");
		// Credits are shown multiplied by 1000; a spec with 2 credits displays "+2000".
		creditsLabel.text = "+" + NGUIUtils.GetNiceNumber(missionData.m_numCredits * 1000);

		UILabel r2Label = GameObjectUtils.GetChildComponent<UILabel>(transform, "R2Label");
		r2Label.text = "+" + missionData.m_numZomberries;

		UILabel briefingLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "BriefingLabel");
		// There are three briefings: infected and attached to a zom pod, infected only, or not
		// infected. Each case uses a localisation key when localised strings are enabled, and
		// built-in English text otherwise.
		if (missionLocation.IsInfected())
		{
            if (missionLocation.IsAttachedToZomPod())
            {
                if (BuildSettings.UseLocalisedStrings())
                {
                    briefingLabel.text = Localization.instance.Get("TEXT_Protection_Zompod");
                }
                else
                {
                    briefingLabel.text = "Exterminate the infection and keep it free for the contacted time.";
                }
            }
            else
            {
                if (BuildSettings.UseLocalisedStrings())
                {
                    briefingLabel.text = Localization.instance.Get("TEXT_Protection_Infected");
                }
                else
                {
				    briefingLabel.text = "Clean the city from infection and keep it free for the contacted time.";
                }
            }
		}
        else
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                briefingLabel.text = Localization.instance.Get("TEXT_Protection_Uninfected");
            }
            else
            {
                briefingLabel.text = "Keep it free from infection for the contacted time.";
            }
        }

		// Calling Update directly fills the time label at once instead of waiting for the next
		// frame.
		Update();
	}

	void Update()
	{
		m_remainingTimeLabel.text = NGUIUtils.GetNiceTime(m_location.GetProtectionMissionTime(), "00:00:00");
	}

	void OnContinueClicked()
	{
        // Only hides the dialog; no callback is involved.
        GameObjectUtils.SetActiveRecursively(gameObject, false);
    }
}
