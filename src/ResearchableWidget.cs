/*
 * Shows a Researchable in one of two panels. The researchable panel shows the point cost and a
 * research button. The researching panel shows a progress slider, an ETA and a zomberries finish
 * button. Init binds the researchable, writes the cost, and syncs the state. Update then polls the
 * state each frame, swaps panels when it changes, and refreshes progress while research runs.
 * Paying zomberries logs an analytics event and finishes research at once.
 */
using UnityEngine;

internal class ResearchableWidget : MonoBehaviour
{
    Researchable			m_reserachable;

	GameObject				m_researchableState;
	GameObject				m_researchingState;
	UILabel					m_pointsLabel;
	UILabel					m_levelETALabel;
	UISlider				m_levelSlider;
    ZomberriesButton		m_zomberriesButton;

    /// <summary>
    /// Holds the state last shown, so Update only toggles panels when the researchable's state
    /// actually changes.
    /// </summary>
    Researchable.eState 	m_state;

    void Awake()
    {
		m_researchableState = GameObjectUtils.FindChildGameObject(transform, "ResearchableState");
		m_researchingState = GameObjectUtils.FindChildGameObject(transform, "ResearchingState");
		// The slider, ETA label and zomberries button are all looked up under the researching
		// panel, and the cost label under the researchable panel.
		m_levelSlider = m_researchingState.GetComponentInChildren<UISlider>();
		m_levelETALabel = GameObjectUtils.GetChildComponent<UILabel>(m_researchingState.transform, "LevelETALabel");
		m_zomberriesButton = m_researchingState.GetComponentInChildren<ZomberriesButton>();
		m_pointsLabel = GameObjectUtils.GetChildComponent<UILabel>(m_researchableState.transform, "RPLabel");
	}

    public void Init(Researchable researchable)
    {
		m_reserachable = researchable;

		// Concatenation with an empty string turns the integer cost into label text.
		m_pointsLabel.text = string.Empty + m_reserachable.m_researchPoints;

		// SetState is forced here because m_state starts at the enum default, which could equal
		// the real state and hide a needed toggle.
		SetState(m_reserachable.GetState());
		Update();
	}

    void Update()
    {
        Researchable.eState state = m_reserachable.GetState();
        if (state != m_state)
        {
            SetState(state);
        }

        if (m_state == Researchable.eState.RESEARCHING)
        {
            m_levelSlider.sliderValue = m_reserachable.GetUpgradeTimePercentage();
            // The zomberries cost is refreshed every frame, so it follows the shrinking remaining
            // time.
            m_zomberriesButton.SetNumZomberriesNeeded(m_reserachable.GetNumZomberriesToFinish(), "Finish Research");
            m_levelETALabel.text = NGUIUtils.GetNiceTime(m_reserachable.GetRemainingTime(), string.Empty);
        }
    }

    void OnZomberriesPaidForUpgrade()
    {
        // log analtics 
        System.Collections.Generic.Dictionary<string, string> dict = AnalyticsTracker.Instance().GetParamsDictionary();
        // Builds the analytics parameters from current stage, play time, item name and unlock
        // number before the research is finished.
        dict.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
        dict.Add("TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString());
        dict.Add("StageTimeInHours", MathUtils.SecondsToHours(TimeData.Instance().GetTotalStageTimePlayed()).ToString());
        dict.Add("Item", m_reserachable.GetItemName());
        dict.Add("UnlockNumber", m_reserachable.GetResearchableNumber().ToString());
        AnalyticsTracker.Instance().LogEvent("GoldPaidForResearch", dict);

        m_reserachable.InstantFinish(false);
    }
	void OnResearchClicked()
	{
		// Equal counts as affordable: a cost of 50 with 50 points starts research; otherwise the
		// research-point purchase prompt opens.
		if (m_reserachable.m_researchPoints <= PlayerData15.Instance().GetNumResearchPoints())
		{
			// spend
			PlayerData15.Instance().SpendResearchPoints(m_reserachable);
	
			m_reserachable.StartResearch();
		}
		else
		{
			GameCurrencyController.Instance().ShowConfirmResearchPointPurchase();
		}
	}
	
	void SetState(Researchable.eState state)
    {
        m_state = state;

        // Any state other than RESEARCHABLE or RESEARCHING hides both panels.
        GameObjectUtils.SetActiveRecursively(m_researchableState, m_state == Researchable.eState.RESEARCHABLE);
        GameObjectUtils.SetActiveRecursively(m_researchingState, m_state == Researchable.eState.RESEARCHING);
    }
}
