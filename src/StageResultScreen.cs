/*
 * Shows the end-of-stage results. OnTransitionToScreenStarted hides every results panel, counts
 * all cities and the saved ones, works out an adjusted population-saved fraction and notes the
 * starting war points. ShowResults then reveals the city tally and the population panel in turn,
 * animating their tickers. It awards war points for each part from StageRewards, with both awards
 * based on the starting points. Finally it logs analytics, marks the stage complete and moves to
 * stage select. AddWarPoints keeps the shown running total and the stored player points in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class StageResultScreen : MonoBehaviour
{
	private int m_saved = 5;

	private int m_citiesToSave = 10;

	private GameObject m_cashBackGO;

	private GameObject m_globalResultsGO;

	private GameObject m_missionResultMedalGO;

	private GameObject m_populationResultsGO;

	private GameObject m_timeBonusGO;

	private GameObject m_warPointsGO;

	private UILabelNumberTicker m_warPointsTicker;

	private StageRewards m_stageRewards;

	private float m_populationSaved;

	private int m_warPoints;

	private int m_startWarPoints;

	private void Awake()
	{
		m_cashBackGO = GameObjectUtils.FindChildGameObject(base.transform, "CashBack");
		m_globalResultsGO = GameObjectUtils.FindChildGameObject(base.transform, "GlobalResults");
		m_missionResultMedalGO = GameObjectUtils.FindChildGameObject(base.transform, "MissionResultMedal");
		m_populationResultsGO = GameObjectUtils.FindChildGameObject(base.transform, "PopulationResult");
		m_timeBonusGO = GameObjectUtils.FindChildGameObject(base.transform, "TimeBonus");
		m_warPointsGO = GameObjectUtils.FindChildGameObject(base.transform, "WarPoints");
		m_warPointsTicker = m_warPointsGO.GetComponentInChildren<UILabelNumberTicker>();
	}

	private void OnTransitionToScreenStarted()
	{
		MusicManager.Instance().OnSuccessfullMission();
		DialogManager.Instance().CloseAll();
		// The true argument includes inactive children, and at least one StageRewards must exist
		// because element 0 is taken.
		m_stageRewards = GameStateDataController.Instance().GetComponentsInChildren<StageRewards>(true)[0];
		GameObjectUtils.SetActiveRecursively(m_cashBackGO, false);
		GameObjectUtils.SetActiveRecursively(m_globalResultsGO, false);
		GameObjectUtils.SetActiveRecursively(m_populationResultsGO, false);
		GameObjectUtils.SetActiveRecursively(m_missionResultMedalGO, false);
		GameObjectUtils.SetActiveRecursively(m_timeBonusGO, false);
		GameObjectUtils.SetActiveRecursively(m_warPointsGO, false);
		// The counts are recalculated from scratch on every entry, replacing the field defaults.
		m_citiesToSave = 0;
		m_saved = 0;
		List<GlobeLocationData> locations = GlobeDataController.Instance().GetLocations();
		foreach (GlobeLocationData location in locations)
		{
			if (location.GetLocationType() == GlobeLocationData.eLocationType.CITY)
			{
				if (location.IsSaved())
				{
					m_saved++;
				}
				m_citiesToSave++;
			}
		}
		// Fraction of the starting global population still alive.
		m_populationSaved = GlobeDataController.Instance().GetGlobalPopulation() / GlobeDataController.Instance().GetGlobalStartPopulation();
		// Subtracts the smaller of 1−p² and 0.1p. For example, p=0.5 becomes 0.45, p=0.98 becomes
		// about 0.94, and p=1 stays 1.
		m_populationSaved -= Mathf.Min(1f - m_populationSaved * m_populationSaved, m_populationSaved * 0.1f);
		m_populationSaved = Mathf.Clamp01(m_populationSaved);
		m_warPoints = PlayerData15.Instance().GetPoints();
		// Both awards are based on this snapshot, so the city award does not change how the
		// population award is priced.
		m_startWarPoints = m_warPoints;
	}

	private void OnTransitionToScreenFinished()
	{
		StartCoroutine(ShowResults());
	}

	/// <summary>
	/// The ticker runs from the current running total to total + points over the given time. For
	/// example, 100 plus 50 ticks from 100 to 150, and the next award starts at 150.
	/// </summary>
	private void AddWarPoints(int points, float time)
	{
		m_warPointsTicker.m_time = time;
		m_warPointsTicker.Go(m_warPoints, m_warPoints + points);
		m_warPoints += points;
		PlayerData15.Instance().AwardPoints(points);
	}

	private IEnumerator ShowResults()
	{
		GameObjectUtils.SetActiveRecursively(m_globalResultsGO, true);
		UILabelNumberTicker resultsTicker = GameObjectUtils.GetChildComponent<UILabelNumberTicker>(m_globalResultsGO.transform, "ResultsLabel");
		resultsTicker.Set("0/" + m_citiesToSave);
		yield return new WaitForSeconds(2f);
		GameObjectUtils.SetActiveRecursively(m_warPointsGO, true);
		resultsTicker.m_postText = "/" + m_citiesToSave;
		// The ticker starts at 0 when no city was saved and at 1 otherwise.
		resultsTicker.Go(Mathf.Min(1, m_saved), m_saved);
		// The saved share is passed as a fraction; for example, 3 of 10 cities gives 0.3.
		int pointsForCitiesSaved = m_stageRewards.GetPointsForCities((float)m_saved / (float)m_citiesToSave, m_startWarPoints);
		AddWarPoints(pointsForCitiesSaved, resultsTicker.m_time);
		while (resultsTicker.IsUpdating())
		{
			yield return 0;
		}
		yield return new WaitForSeconds(2f);
		GameObjectUtils.SetActiveRecursively(m_populationResultsGO, true);
		UISlider populationSlider = m_populationResultsGO.GetComponentInChildren<UISlider>();
		UILabelNumberTicker populationPercentageTicker = m_populationResultsGO.GetComponentInChildren<UILabelNumberTicker>();
		// The percentage is truncated, so a fraction of 0.456 shows as 45.
		int populationPercentage = (int)(m_populationSaved * 100f);
		populationPercentageTicker.Go(0, populationPercentage);
		int pointsForPopulationSaved = m_stageRewards.GetPointsForPopulation(m_populationSaved, m_startWarPoints);
		AddWarPoints(pointsForPopulationSaved, populationPercentageTicker.m_time);
		while (populationPercentageTicker.IsUpdating())
		{
			// The slider fills in step with the ticker's progress toward the final fraction.
			populationSlider.sliderValue = m_populationSaved * populationPercentageTicker.GetFraction();
			yield return 0;
		}
		yield return new WaitForSeconds(2f);
		GameObjectUtils.SetActiveRecursively(m_globalResultsGO, false);
		GameObjectUtils.SetActiveRecursively(m_populationResultsGO, false);
		GameObjectUtils.SetActiveRecursively(m_warPointsGO, false);
		Dictionary<string, string> paramsDict = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDict.Add("CurrentStage", string.Empty + GameStateDataController.Instance().GetCurrentStageIndex());
		paramsDict.Add("TimeInMinutes", string.Empty + TimeData.Instance().GetTotalMinutesPlayed());
		paramsDict.Add("StageTimeInHours", string.Empty + MathUtils.SecondsToHours(TimeData.Instance().GetTotalStageTimePlayed()));
		paramsDict.Add("CitiesSaved", m_saved + "/" + m_citiesToSave);
		// Only the city award is logged; the population award is not.
		paramsDict.Add("PointsAwarded", pointsForCitiesSaved.ToString());
		AnalyticsTracker.Instance().LogEvent("StageResults", paramsDict);
		FlurryBinding.logEvent("STAGE COMPLETE " + GameStateDataController.Instance().GetCurrentStageIndex(), false);
		ExtractionData.Instance().StageComplete();
		FrontEndStateController.Instance().TransitionToNewScreen("StageSelectScreen");
	}

	private int GetCreditsForResources()
	{
		// Adds up the resource value held by helicopters and by towers.
		return HelicopterDataController.Instance().GetTotalResourceValue() + TowerLocationDataController.Instance().GetTotalResourceValue();
	}
}
