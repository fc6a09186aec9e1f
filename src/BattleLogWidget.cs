/*
 * Runs a single on-screen news ticker that reports globe and roster events, and hosts a small
 * character dialog. When a screen transition starts and the widget is enabled, it caches the
 * location list and starts a coroutine. Each pass of the coroutine checks one location, or one
 * soldier after every 50 location checks, for something to report. A report goes through
 * ShowTickerText, which stamps the clock time, shows the goto button and records one goto target.
 * The coroutine then holds until five seconds after the last message before hiding the ticker.
 * Three lists remember locations already announced, so those messages repeat only after their
 * condition clears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class BattleLogWidget : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance() returns null outside that span.
	/// </summary>
	static BattleLogWidget		g_instance = null;

	/// <summary>
	/// Refreshed on each screen transition while enabled; CheckLocation indexes it by m_locationRR.
	/// </summary>
	List<GlobeLocationData>		m_locations;
	UILabelTicker				m_battleLogTicker;
	UILabel						m_timeLabel;
	GameObject					m_gotoButton;
	/// <summary>
	/// After ShowTickerText at most one of these three targets is non-null, and OnGotoClicked tests
	/// them in this order.
	/// </summary>
	GlobeLocationData			m_gotoLocation;
	SoldierData					m_gotoSoldier;
	HelicopterData				m_gotoHelicopter;
	CharacterDialog				m_characterDialog;

	/// <summary>
	/// Records the direction the button animation was last played, flipped on every click.
	/// </summary>
	bool						m_isShowingButtons;
	bool						m_isEnabled = true;
	/// <summary>
	/// Starts far in the past so the first five-second hold in RoundRobinUpdate passes at once.
	/// </summary>
	float						m_lastShowMessageTime = -1000.0f;

	/// <summary>
	/// Index of the next soldier to check; only CheckSoldiers advances it.
	/// </summary>
	int							m_soldierRR = 0;
	float						m_timeToCheckSoldier = 0.0f;
	/// <summary>
	/// Index of the last location checked; it is advanced before use, so the first check lands on
	/// index 1 and wraps from Count-1 back to 0.
	/// </summary>
	int							m_locationRR = 0;

	/// <summary>
	/// Each list holds locations whose message for one condition has already been shown, so the
	/// message fires once per occurrence.
	/// </summary>
	List<GlobeLocationData>		m_infectionCloseReported = new List<GlobeLocationData>(16);
	List<GlobeLocationData>		m_civiliansEvacuatingReported = new List<GlobeLocationData>(16);
	List<GlobeLocationData>		m_civiliansKilledReported = new List<GlobeLocationData>(16);

	public static BattleLogWidget Instance()
	{
		return(g_instance);
	}

	void Awake()
	{
		m_battleLogTicker = GameObjectUtils.GetChildComponent<UILabelTicker>(transform, "BattleLogLabel");
		m_timeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "TimeLabel");
		m_gotoButton = GameObjectUtils.FindChildGameObject(transform, "ButtonView");
		m_characterDialog = gameObject.GetComponentInChildren<CharacterDialog>();
		GameObjectUtils.SetActiveRecursively(m_characterDialog.gameObject, false);
		g_instance = this;
	}

	void OnDestroy()
	{
		g_instance = null;
	}

	/// <summary>
	/// Clears the ticker and dialog. StopAllCoroutines runs before StartCoroutine so only one
	/// RoundRobinUpdate loop is ever active.
	/// </summary>
	void OnTransitionToScreenStarted()
	{
		HideTicker();
		GameObjectUtils.SetActiveRecursively(m_characterDialog.gameObject, false);

		if(m_isEnabled == true)
		{
			m_locations = GlobeDataController.Instance().GetLocations();
			StopAllCoroutines();
			StartCoroutine(RoundRobinUpdate());
		}
	}

	/// <summary>
	/// Nothing restarts the loop on enable; it resumes only at the next screen transition.
	/// </summary>
	void OnDisable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// m_isEnabled is never set back to true in this class, so this also silences
	/// ShowSmallCharacter and future transitions.
	/// </summary>
	public void Disable()
	{
		StopAllCoroutines();
		m_isEnabled = false;
	}

	/// <summary>
	/// Flips the playback direction of the button animation. If it is idle, time is placed at the
	/// end for reverse or the start for forward, so it plays its full length. If it is mid-play,
	/// only the speed sign changes and it turns back from the current point.
	/// </summary>
	void OnShowClicked()
	{
		AnimationState state = animation["FE_BattleLogButtons"];
		if(m_isShowingButtons == true)
		{
			state.speed = -1.0f;
		}
		else
		{
			state.speed = 1.0f;
		}
		if(animation.isPlaying == false)
		{
			if(state.speed < 0.0f)
			{
				state.time = state.length;
			}
			else
			{
				state.time = 0.0f;
			}
		}
		m_isShowingButtons = !m_isShowingButtons;
		animation.Play("FE_BattleLogButtons");
	}

	IEnumerator RoundRobinUpdate()
	{
		int		locationTurn = 0;
		while(m_isEnabled == true)
		{
			yield return 0;	// Wait a frame to try next check
			
			// Turns 0 to 49 check a location and turn 50 checks a soldier and resets, so the
			// soldier check is one pass in 51.
			if(locationTurn < 50)
			{
				CheckLocation();
				locationTurn++;
			}
			else
			{
				CheckSoldiers();
				locationTurn = 0;
			}

			// Wait for the long amount of time
			while(Time.time - m_lastShowMessageTime < 5.0f)
			{
				yield return 0;	// Wait a frame to try next check
			}
			HideTicker();
		}
	}

	/// <summary>
	/// Checks one soldier per call and returns true only when it shows a message. An available
	/// upgrade takes priority over injury.
	/// </summary>
	bool CheckSoldiers()
	{
		// This returns straight away whenever the current time is before m_timeToCheckSoldier, and
		// reaching the end of the roster pushes that value to float.MaxValue.
		if(Time.time < m_timeToCheckSoldier)
		{
			return(false);
		}

		List<SoldierData> soldiers = SoldierRoster.Instance().m_soldiers;
		if(m_soldierRR >= soldiers.Count)
		{
			m_timeToCheckSoldier = float.MaxValue;
			return(false);
		}

		SoldierData soldier = soldiers[m_soldierRR];
		m_soldierRR++;

		if(soldier.HasAvailableUpgrade() == true)
		{
			if(BuildSettings.UseLocalisedStrings() == true)
			{
				ShowTickerText(string.Format(Localization.instance.Get("TEXT_Soldier_To_Train"), soldier.GetName()), soldier);
			}
			else
			{
				ShowTickerText(soldier.GetName() + " is available to train.", soldier);
			}
			return(true);	// Showed something!
		}
		else if(soldier.GetHealth() < 0.3f && soldier.IsOnMission() == true)
		{
			HelicopterData helicopter = HelicopterDataController.Instance().GetHelicopter(soldier.GetHelicopterID());
			if(BuildSettings.UseLocalisedStrings() == true)
			{
				ShowTickerText(string.Format(Localization.instance.Get("TEXT_Soldier_Seriously_Injured"), soldier.GetName()), helicopter);
			}
			else
			{
				ShowTickerText(soldier.GetName() + " is seriously injured. Medication is available at base.", helicopter);
			}
			return(true);	// Showed something!
		}

		return(false);
	}

	/// <summary>
	/// Checks one location per call and shows at most one message, in this priority: civilians
	/// killed, trapped or evacuating, infection close, then funds. Returns true when something was
	/// shown.
	/// </summary>
	bool CheckLocation()
	{
		m_locationRR++;
		if(m_locationRR >= m_locations.Count)
		{
			m_locationRR = 0;
		}
		GlobeLocationData location = m_locations[m_locationRR];

		if(location.GetInfectionLevel() > 0.01f && location.GetCurrentPopulation() > 0.2f)
		{
			if(m_civiliansKilledReported.Contains(location) == false)
			{
				m_civiliansKilledReported.Add(location);
				if(BuildSettings.UseLocalisedStrings() == true)
				{
					ShowTickerText(string.Format(Localization.instance.Get("TEXT_People_Being_Killed"), location.GetLocationName()), location);
				}
				else
				{
					ShowTickerText("The people of " + location.GetLocationName() + " are being killed...", location);
				}
				return(true);
			}
		}
		else
		{
			// Dropping the entry here lets the killed message fire again if the condition later
			// returns.
			m_civiliansKilledReported.Remove(location);	// Not killed, remove
		}

		if(location.IsEvacuating() == true && location.GetCurrentPopulation() > 0.2f && location.IsInfected() == false)
		{
			// Trapped means every link is infected, for example 3 infected neighbours of 3 links.
			// Unlike the evacuating branch, there is no Contains check, so this shows on every
			// visit while it holds.
			if(location.GetNumInfectedNeighbours() == location.GetNumLinks())
			{
				m_civiliansEvacuatingReported.Add(location);
				if(BuildSettings.UseLocalisedStrings() == true)
				{
					ShowTickerText(string.Format(Localization.instance.Get("TEXT_People_Trapped"), location.GetLocationName()), location);
				}
				else
				{
					ShowTickerText("The people of " + location.GetLocationName() + " are trapped!", location);
				}
				return(true);
			}
			else if(m_civiliansEvacuatingReported.Contains(location) == false)
			{
				m_civiliansEvacuatingReported.Add(location);
				if(BuildSettings.UseLocalisedStrings() == true)
				{
					ShowTickerText(string.Format(Localization.instance.Get("TEXT_City_Evacuating"), location.GetLocationName()), location);
				}
				else
				{
					ShowTickerText(location.GetLocationName() + " is evacuating...", location);
				}
				return(true);
			}
		}
		else
		{
			m_civiliansEvacuatingReported.Remove(location);	// Not evacuating any longer, remove
		}

		if(location.IsInfected() == false)
		{
			// Check for close infection
			if(location.IsProtectionMission() == true || location.IsOutbreakWaiting() == true)
			{
				// True once the highest infection on any incoming link exceeds 0.7.
				bool			nowWithinTwo = (location.GetMaxIncomingLinkInfection() > 0.7f);

				// The message shows when the value first rises above 0.7 and is forgotten when it
				// falls back to 0.7 or below, so it does not repeat each visit.
				if(m_infectionCloseReported.Contains(location) == false)
				{
					if(nowWithinTwo == true)
					{
						m_infectionCloseReported.Add(location);
						if(BuildSettings.UseLocalisedStrings() == true)
						{
							ShowTickerText(string.Format(Localization.instance.Get("TEXT_City_Infection_Close"), location.GetLocationName()), location);
						}
						else
						{
							ShowTickerText("The infection is getting close to  " + location.GetLocationName() + ".", location);
						}
						return(true);
					}
				}
				else
				{
					if(nowWithinTwo == false)
					{
						m_infectionCloseReported.Remove(location);
					}
				}
			}
		}

		// There is no reported list here, so this shows on every visit while payday is ready.
		if(location.IsInfected() == false && location.IsProtectionMission() == true && location.IsPaydayReady() == true)
		{
			if(BuildSettings.UseLocalisedStrings() == true)
			{
				ShowTickerText(string.Format(Localization.instance.Get("TEXT_City_Funds_To_Collect"), location.GetLocationName()), location);
			}
			else
			{
				ShowTickerText(location.GetLocationName() + " has funds to collect.", location);
			}
			return(true);
		}
		return(false);
	}

	/// <summary>
	/// Clears all goto targets so each public overload leaves exactly one set. The local clock is
	/// formatted to two digits, so 9:05 becomes "09:05".
	/// </summary>
	void ShowTickerText(string text)
	{
		System.DateTime timeNow = System.DateTime.Now;
		m_timeLabel.text = string.Format("{0:00}:{1:00}", timeNow.Hour, timeNow.Minute);
		m_battleLogTicker.SetText(text);
		m_gotoLocation = null;
		m_gotoSoldier = null;
		m_gotoHelicopter = null;

		m_lastShowMessageTime = Time.time;
		GameObjectUtils.SetActiveRecursively(m_gotoButton, true);
	}

	public void ShowTickerText(string text, GlobeLocationData location)
	{
		ShowTickerText(text);
		m_gotoLocation = location;
	}

	public void ShowTickerText(string text, SoldierData soldier)
	{
		ShowTickerText(text);
		m_gotoSoldier = soldier;
	}

	public void ShowTickerText(string text, HelicopterData helicopter)
	{
		ShowTickerText(text);
		m_gotoHelicopter = helicopter;
	}

	void HideTicker()
	{
		m_battleLogTicker.SetText(string.Empty);
		m_timeLabel.text = string.Empty;
		m_gotoLocation = null;
		m_gotoSoldier = null;
		m_gotoHelicopter = null;
		GameObjectUtils.SetActiveRecursively(m_gotoButton, false);
	}

	/// <summary>
	/// Locations and helicopters pan the globe; a soldier opens the training screen with that
	/// soldier selected.
	/// </summary>
	void OnGotoClicked()
	{
		if(m_gotoLocation != null)
		{
			GlobeController.Instance().SetTarget(m_gotoLocation.GetCoords(), 0.1f);
		}
		else if(m_gotoSoldier != null)
		{
			FrontEndStateController.Instance().SetSelectedSoldier(m_gotoSoldier);
			FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
		}
		else if(m_gotoHelicopter != null)
		{
			GlobeController.Instance().SetTarget(m_gotoHelicopter.GetCurrentCoords(), 0.1f);
		}
		else
		{
			Debug.LogError("No goto object set");
		}
	}

	/// <summary>
	/// Does nothing when the widget is inactive or disabled. Stamping the time holds off the ticker
	/// loop for five seconds.
	/// </summary>
	public void ShowSmallCharacter(string message, bool tickerText = true, float autoContinueAfterTime = 0.0f)
	{
		if(gameObject.activeInHierarchy == true && m_isEnabled == true)
		{
			GameObjectUtils.SetActiveRecursively(m_characterDialog.gameObject, true);
			m_characterDialog.Init(message, tickerText, autoContinueAfterTime, string.Empty, null);
			m_lastShowMessageTime = Time.time;
		}
	}

	public void ShowSmallCharacterGoto(string message, string gotoText, ContinueCallback callback, bool tickerText = true, float autoContinueAfterTime = 0.0f)
	{
		if(gameObject.activeInHierarchy == true && m_isEnabled == true)
		{
			GameObjectUtils.SetActiveRecursively(m_characterDialog.gameObject, true);
			m_characterDialog.Init(message, tickerText, autoContinueAfterTime, gotoText, callback);
			m_lastShowMessageTime = Time.time;
		}
	}

	public void CloseAll()
	{
		GameObjectUtils.SetActiveRecursively(m_characterDialog.gameObject, false);
	}
}
