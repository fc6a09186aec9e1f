/*
 * Runs the leaderboard screen. On entry it saves the globe view and requests the root region's
 * board; when LeaderboardData's callback arrives, LeaderboardUpdated fills the score rows, globe
 * blips, child-region list and title. SetCurrentRegion clears everything shown, and only the
 * callback rebuilds it. m_currentPlayer and m_timeToCycle are shared by SetHighlightedPlayer, the
 * UpdateView coroutine and row clicks, so the highlight steps through the blips until a click
 * holds it longer. Leaving restores the saved view and stops the cycling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class LeaderboardScreen : MonoBehaviour
{
    /// <summary>
    /// Null until a response maps to a known region; Update checks it before looking for a parent.
    /// </summary>
    RegionData m_currentRegion = null;

    /// <summary>
    /// Globe view saved at transition start so OnTransitionAwayFromScreenStarted can return the
    /// camera to it.
    /// </summary>
    float m_latOnEnter = 0;
    float m_longOnEnter = 0;
    float m_zoomOnEnter = 0;

	SelectableLocationWidget  m_locationList = null;
	GameObject        m_parentButton  = null;
	/// <summary>
	/// Score per row, indexed like m_playerScoreButtons; a null entry makes SetHighlightedPlayer
	/// aim at the region centre.
	/// </summary>
	LeaderboardData.Score[] m_shownScores = new LeaderboardData.Score[10];

	PlayerScoreButton[]       m_playerScoreButtons = null;
    GameObject        m_updatingDialog = null;
    UILabel           m_titleLabel = null;

    /// <summary>
    /// Highlighted row, or -1 when none, so SetHighlightedPlayer skips un-highlighting.
    /// </summary>
    int m_currentPlayer = -1;
	/// <summary>
	/// Seconds before UpdateView advances the highlight.
	/// </summary>
	float m_timeToCycle = 0;


	void Awake()
    {
		m_parentButton             = GameObjectUtils.FindChildTransform(transform, "ParentButton").gameObject;
        m_locationList             = gameObject.GetComponentInChildren<SelectableLocationWidget>();
        m_updatingDialog           = GameObjectUtils.FindChildGameObject(transform, "UpdatingDialogue");

        Transform playerLabels     = GameObjectUtils.FindChildTransform(transform, "PlayerLabels");
        m_playerScoreButtons       = playerLabels.GetComponentsInChildren<PlayerScoreButton>();
        m_titleLabel               = GameObjectUtils.GetChildComponent<UILabel>(transform, "TitleLabel");

		// Row index must match display order, so names must sort that way: a name ending in 10
		// sorts before one ending in 2 unless padded.
		Array.Sort(m_playerScoreButtons, SortPlayerButtons);

		DisablePlayerLabels();
	}


	int SortPlayerButtons(PlayerScoreButton a, PlayerScoreButton b)
	{
		return a.name.CompareTo(b.name);
	}


	void DisablePlayerLabels()
	{
		foreach(PlayerScoreButton playerScore in m_playerScoreButtons)
		{
			GameObjectUtils.SetActiveRecursively(playerScore.gameObject, false);
		}
	}


	/// <summary>
	/// The board is still requested without a network; the dialog is only a notice.
	/// </summary>
	void OnTransitionToScreenFinished()
	{
		SetCurrentRegion(WorldLocationData.Instance().GetRootRegion());
        StartCoroutine("UpdateView");

		if(!HttpUtils.HasNetworkConnection())
		{
			if(BuildSettings.UseLocalisedStrings())
			{
				DialogManager.Instance().ShowContinue(Localization.instance.Get("TEXT_Leaderboard_Error"), null);
			}
			else
			{
				DialogManager.Instance().ShowContinue("There was a problem contacting the leaderboards. Please check your Internet connection.", null);
			}
		}
	}


	/// <summary>
	/// StopCoroutine by name works here because UpdateView was started with its string name.
	/// </summary>
	void OnTransitionAwayFromScreenFinished()
	{
		LeaderboardGlobeRenderer.Instance().Clear();
        StopCoroutine("UpdateView");	
	}


	/// <summary>
	/// Pre-sets the updating dialog's scale to 1.5 for HideUpdatingDialog to shrink.
	/// </summary>
	void OnTransitionToScreenStarted()
	{
		m_longOnEnter = GlobeController.Instance().GetLong();
		m_latOnEnter = GlobeController.Instance().GetLat();
		m_zoomOnEnter = GlobeController.Instance().GetZoomScale();

		GlobeController.Instance().HideGrid();
		GlobeController.Instance().AutoSpin();

		LeaderboardData.Instance().RefreshPlayerRegions();

		m_updatingDialog.transform.localScale = Vector3.one * 1.5f;
	}


	void OnTransitionAwayFromScreenStarted()
	{
		GlobeController.Instance().SetTargetZoomScale(m_zoomOnEnter);
		GlobeController.Instance().SetTarget(m_longOnEnter, m_latOnEnter, 0.1f);
	}


	void OnBackClicked()
	{
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
	}


	/// <summary>
	/// Clears at once; rebuilding waits for LeaderboardUpdated.
	/// </summary>
	public void SetCurrentRegion(RegionData region)
	{
		m_locationList.Clear();
		GameObjectUtils.SetActiveRecursively(m_parentButton, false);
		DisablePlayerLabels();
		LeaderboardGlobeRenderer.Instance().Clear();

		LeaderboardData.Instance().RequestLeaderboard(region, LeaderboardUpdated);
	}


	void LeaderboardUpdated(LeaderboardData.RegionLeaderboard leaderboard)
	{
        // Late responses for a hidden screen are dropped, as StartCoroutine cannot run on an
        // inactive object.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StartCoroutine(HideUpdatingDialog());

		// Prevents un-highlighting a row from the previous board.
		m_currentPlayer = -1;

		m_currentRegion = WorldLocationData.Instance().GetRegion(leaderboard.m_id);
        if (m_currentRegion == null)
        {
            Debug.LogWarning("LeaderboardUpdated for unknown region: " + leaderboard.m_id);
            return;
        }

		// Clears every slot so a shorter board leaves no stale scores.
		for(int i=0; i<m_shownScores.Length; ++i)
		{
			m_shownScores[i] = null;
		}
			
		for(int i=0; i<leaderboard.m_scores.Count; ++i)
		{
			m_shownScores[i] = leaderboard.m_scores[i];
		}

		LeaderboardGlobeRenderer.Instance().ShowLeaderboard(leaderboard);

		// E.g. 4 scores and 10 buttons fill rows 0-3.
		int numScoresUsed = Mathf.Min(leaderboard.m_scores.Count, m_playerScoreButtons.Length);

		bool playerIsInScores = false;
		for(int i=0;i<numScoresUsed; i++)
		{
			GameObjectUtils.SetActiveRecursively(m_playerScoreButtons[i].gameObject, true);

			bool isPlayerScore = (leaderboard.m_scores[i].GetPlayerToken() == R2Settings.Instance().PlayerToken());
			m_playerScoreButtons[i].Init(i, leaderboard.m_scores[i], isPlayerScore);

			playerIsInScores |= (isPlayerScore == true);

		}

		// The player's own score goes in the next free row, or the last when full: 4 scores put it
		// in row 4; 10 scores and 10 buttons overwrite row 9.
		if(playerIsInScores == false)
		{
			LeaderboardData.Score playerScore = LeaderboardData.Instance().GetPlayersScore(leaderboard);

			if(playerScore != null)
			{
				int lastScoreIndex = Mathf.Min(numScoresUsed, m_playerScoreButtons.Length - 1);

				GameObjectUtils.SetActiveRecursively(m_playerScoreButtons[lastScoreIndex].gameObject, true);
				m_playerScoreButtons[lastScoreIndex].Init(lastScoreIndex, playerScore, true);

				m_shownScores[lastScoreIndex] = playerScore;
			}
		}

		// Top row first, with 6 s before cycling starts.
		SetHighlightedPlayer(0, 6.0f);
		GlobeController.Instance().SetTargetZoomScale(0);

		m_locationList.Clear();
		for(int i=0; i<m_currentRegion.GetChildCount(); i++)
		{
			RegionData childRegion = m_currentRegion.GetChild(i);
			m_locationList.Add(childRegion, LeaderboardData.Instance().IsPlayerInRegion(childRegion.m_id));
		}

		// Has parent?
		RegionData parent = WorldLocationData.Instance().GetParentRegion(m_currentRegion.m_id);
		if(parent != null)
		{
			GameObjectUtils.SetActiveRecursively(m_parentButton, true);
			m_titleLabel.text = m_currentRegion.m_name;
		}
		else   // Root
		{
			GameObjectUtils.SetActiveRecursively(m_parentButton, false);

			if(BuildSettings.UseLocalisedStrings())
			{
				m_titleLabel.text = Localization.instance.Get ("TEXT_Leaderboard_Global");
			}
			else
			{
				m_titleLabel.text = "Global";
			}
			GlobeController.Instance().PlayerSpin(0);
		}
	}


    /// <summary>
    /// Shrinks Y by 7 per second, from 1.5 in about 0.21 s, then deactivates the dialog.
    /// </summary>
    IEnumerator HideUpdatingDialog()
    {
        Vector3 scale = m_updatingDialog.transform.localScale;
        while(scale.y > 0)
        {
            scale.y -= Time.deltaTime * 7.0f;
            m_updatingDialog.transform.localScale = scale;
            yield return 0;
        }

        GameObjectUtils.SetActiveRecursively(m_updatingDialog, false);
    }


	/// <summary>
	/// At the root no parent exists, so the click does nothing.
	/// </summary>
	void OnParentClicked()
	{
		RegionData parent = WorldLocationData.Instance().GetParentRegion(m_currentRegion.m_id);
		if(parent != null)
		{
			SetCurrentRegion(parent);
		}
	}


    /// <summary>
    /// Each frame with blips, counts down and then highlights the next index, wrapping: with 3
    /// blips it goes 0,1,2,0, 4 s apart. Also sends the index and zoom to SetFOVScale.
    /// </summary>
    IEnumerator UpdateView()
    {
		m_currentPlayer = -1;
		m_timeToCycle = 0.0f;
        while(true)
        {
            int numScores = LeaderboardGlobeRenderer.Instance().GetNumScores();

            if(numScores > 0)
            {
                m_timeToCycle -= Time.deltaTime;
                if(m_timeToCycle < 0.0f)
				{
					int nextPlayerIndex = m_currentPlayer + 1;
					if(nextPlayerIndex >= numScores)
					{
						nextPlayerIndex = 0;
					}

					SetHighlightedPlayer(nextPlayerIndex, 4.0f);
				}

                LeaderboardGlobeRenderer.Instance().SetFOVScale(m_currentPlayer, GlobeController.Instance().GetZoomScale());
            }

            yield return 0;
        }
    }


	/// <summary>
	/// Hides the old blip only if that index still has one, then aims the globe at the score's
	/// coordinates or the region centre. The delay is 6 s after a load, 4 s while cycling, 10 s
	/// after a click.
	/// </summary>
	void SetHighlightedPlayer(int playerIndex, float timeToStartCycle)
	{
		int numBlips = LeaderboardGlobeRenderer.Instance().GetNumScores();
		if(m_currentPlayer != -1)
		{
			if(m_currentPlayer < numBlips)
			{
				LeaderboardGlobeRenderer.Instance().HideBlip(m_currentPlayer);
			}
			m_playerScoreButtons[m_currentPlayer].ToggleBackground(false);
		}

		m_currentPlayer = playerIndex;

		if(m_currentPlayer < numBlips)
		{
			LeaderboardGlobeRenderer.Instance().ShowBlip(m_currentPlayer);
		}
		m_playerScoreButtons[m_currentPlayer].ToggleBackground(true);

		LeaderboardData.Score score = m_shownScores[m_currentPlayer];

		if(score != null && score.HasLongLat() == true)
		{
			GlobeController.Instance().SetTarget(score.GetLong(), score.GetLat(), 0.05f);
		}
		else
		{
			GlobeController.Instance().SetTarget(m_currentRegion.m_long, m_currentRegion.m_lat, 0.05f);
		}

		m_timeToCycle = timeToStartCycle;
	}


	public void OnPlayerScoreClicked(int playerIndex)
	{
		SetHighlightedPlayer(playerIndex, 10.0f);
	}


    void Update()
    {
        // Escape is ignored while a request is busy; it goes up a level, or at the root or before
        // any board leaves for the mission screen.
        if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(m_currentRegion != null)
			{
				if(LeaderboardData.Instance().IsBusy())
				{
					return;
				}

				RegionData parent = WorldLocationData.Instance().GetParentRegion(m_currentRegion.m_id);
				if(parent != null)
				{
					SetCurrentRegion(parent);
					return;
				}
			}

			OnBackClicked();
		}
    }
}		
