/*
 * Shows one soldier's mission outcome and runs the choices that follow it. Init picks the alive,
 * MIA or KIA state from the result's health and whether the team extracted. Alive soldiers can
 * tick their XP into the screen's war points. KIA and MIA soldiers offer paid revive or extract
 * buttons plus abandon. Each path eventually sets m_readyToContinue, which SoldierResultsPanel
 * polls, while IsFinishedAnimating tells that panel when to add the next widget.
 */
using UnityEngine;
using System.Collections;

public class SoldierResultWidget : MonoBehaviour
{
	private UILabel m_name;
	private UILabel m_xp;
	private UISlider m_health;

	private GameObject m_KIAState;
	private GameObject m_MIAState;
	private GameObject m_levelUpState;
	private GameObject m_aliveState;
	
	private GameObject m_reviveParticle;
	
	private GameObject m_healButton;
	
	/// <summary>
	/// Set only in UpdateAlive, so StartXPTicking does nothing for MIA or KIA soldiers.
	/// </summary>
	private bool m_allowXP = false;
	
	/// <summary>
	/// Set by OnStartNextWidget to end the wait early; otherwise IsFinishedAnimating falls back to
	/// the animation state.
	/// </summary>
	private bool m_isFinishedAnimating = false;
	/// <summary>
	/// True at once for alive soldiers. KIA and MIA soldiers only get it after revive, extract or
	/// abandon completes.
	/// </summary>
	private bool m_readyToContinue = false;
	
	private CurrentMissionResults.SoldierResult m_result;
	private ResultsScreen15 m_resultsScreen;
	private ResultsSoldierTrainingScreen m_trainingScreen;
	
	/// <summary>
	/// Health slider units per second: at 0.25, an empty bar fills in four seconds.
	/// </summary>
	public float m_healthSpeed = 0.25f;
	/// <summary>
	/// Seconds taken for the XP count to run from zero to the full award.
	/// </summary>
	public float m_xpTime = 4f;
	
	private void Awake()
	{
		// Children are looked up by fixed names, so renaming them in the prefab breaks these
		// lookups.
		m_name = GameObjectUtils.GetChildComponent<UILabel>(transform,"NameLabel");
		m_xp = GameObjectUtils.GetChildComponent<UILabel>(transform,"XPLabel");

		m_KIAState = GameObjectUtils.FindChildGameObject(transform, "KIAState");
		m_MIAState = GameObjectUtils.FindChildGameObject(transform, "MIAState");
		m_levelUpState = GameObjectUtils.FindChildGameObject(transform, "LevelUp");
		m_aliveState = GameObjectUtils.FindChildGameObject(transform, "AliveState");
		
		m_reviveParticle = GameObjectUtils.FindChildGameObject(transform, "ReviveParticle"); 

		m_healButton = GameObjectUtils.FindChildGameObject(transform, "HealButton");

		m_health = GameObjectUtils.GetChildComponent<UISlider>(transform,"HealthBar");

		// State objects start hidden; Init then shows the one that applies.
		GameObjectUtils.SetActiveRecursively(m_KIAState,false);
		GameObjectUtils.SetActiveRecursively(m_MIAState,false);
		GameObjectUtils.SetActiveRecursively(m_aliveState,false);
		GameObjectUtils.SetActiveRecursively(m_levelUpState,false);
		
		GameObjectUtils.SetActiveRecursively(m_reviveParticle,false);
	}
	
	public void Init(ResultsScreen15 resultsScreen, CurrentMissionResults.SoldierResult result, bool teamExtracted, ResultsSoldierTrainingScreen trainingScreen)
	{
		// The slider starts at the soldier's current health, and the tick coroutines later move it
		// toward the health stored in the result.
		m_name.text = result.m_soldier.GetName();
		m_health.sliderValue = result.m_soldier.GetHealth();
		m_xp.text = string.Empty;
		
		m_result = result;
		m_resultsScreen = resultsScreen;
		m_trainingScreen = trainingScreen;

		// Health above zero with the team extracted shows as alive, health above zero without
		// extraction as MIA, and health of zero or below as KIA.
		if(result.m_health>0.0f)
		{
			if ( teamExtracted )
			{
				UpdateAlive();
			}
			else
			{
				UpdateMIA();
			}

		}
		else
		{
			UpdateKIA();
		}
	}

	public bool IsFinishedAnimating()
	{
		// Reads the legacy animation component. A stopped animation counts as finished even if
		// OnStartNextWidget was never called.
		return m_isFinishedAnimating || !animation.isPlaying;
	}

	public bool IsReadyToContinue()
	{
		return m_readyToContinue;
	}

	public void StartXPTicking()
	{
		if(m_allowXP)
		{
			StartCoroutine(UpdateXPTicking());
		}
	}

	/// <summary>
	/// Counts XP up over m_xpTime and adds the current count to the war point total captured when
	/// ticking began. Only at the end does it award the XP to the soldier.
	/// </summary>
	private IEnumerator UpdateXPTicking()
	{
		int startWarPoints = m_resultsScreen.GetWarPoints();

		float fraction = 0.0f;
		// Stops just short of 1 to avoid overshooting; the exact final XP and war points are
		// written after the loop. E.g. 4 s at 60 fps is about 240 frames.
		while(fraction < 0.99f)
		{
			// CeilToInt rounds partial XP up: 150 XP at fraction 0.5 shows 75, and at 0.501 shows
			// 76.
			int xp = Mathf.CeilToInt(m_result.m_xp * fraction);

			m_resultsScreen.SetWarPoints(startWarPoints + xp);
			m_xp.text = NGUIUtils.GetNiceNumber(xp);

			fraction += Time.deltaTime / m_xpTime;
			
			yield return 0;
		}
		
		m_resultsScreen.SetWarPoints(startWarPoints + m_result.m_xp);
		m_xp.text = NGUIUtils.GetNiceNumber(m_result.m_xp);

		//award the xp
		m_result.m_soldier.AwardXP(m_result.m_xp);
		// The level-up button appears only once the XP has been awarded and an upgrade is
		// available.
		if(m_result.m_soldier.HasAvailableUpgrade())
		{
			GameObjectUtils.SetActiveRecursively(m_levelUpState,true);
		}
	}

	private void OnLevelUpClicked()
	{
		// SoldierResultsPanel pauses while this training popup is active.
		m_trainingScreen.Show(m_result.m_soldier);
		GameObjectUtils.SetActiveRecursively(m_levelUpState,false);
	}

	public void StartHealthTicking()
	{
		StartCoroutine(UpdateHealthTicking());
	}
	
	public void OnStartNextWidget()
	{
		m_isFinishedAnimating = true;
	}

	/// <summary>
	/// Moves the bar toward the result's health, but also ends once the bar reads zero. That covers
	/// abandoning, where the target is -1.
	/// </summary>
	private IEnumerator UpdateHealthTicking()
	{
		while (!Mathf.Approximately(m_health.sliderValue, m_result.m_health)&& !Mathf.Approximately(m_health.sliderValue, 0.0f))
		{
			m_health.sliderValue = Mathf.MoveTowards(m_health.sliderValue, m_result.m_health, m_healthSpeed * Time.deltaTime);
			yield return 0;
		}

		// Heal is offered only to survivors below 90% health: 0.5 shows the button, 0.95 does not.
		// The cost comes from the soldier's level.
		if(m_result.m_health>0.0f && m_result.m_health < 0.9f)
		{
			GameObjectUtils.SetActiveRecursively(m_healButton,true);
				
			ZomberriesButton zombButton = m_healButton.GetComponentInChildren<ZomberriesButton>();
			zombButton.SetNumZomberriesNeeded( ZomberryParams.Instance().GetHealSoldierOnHelicopterCost(m_result.m_soldier.GetLevel()),
				"Heal Soldier On Results Screen");
		}
	}	

	private void UpdateAlive()
	{
		m_health.sliderValue = m_result.m_soldier.GetHealth();
		m_allowXP = true;

		GameObjectUtils.SetActiveRecursively(m_KIAState,false);
		GameObjectUtils.SetActiveRecursively(m_MIAState,false);
		GameObjectUtils.SetActiveRecursively(m_aliveState,true);
		GameObjectUtils.SetActiveRecursively(m_healButton,false);

		m_xp.text = "0";

		// Alive soldiers need no choice, so they are ready at once.
		m_readyToContinue = true;
	}

	/// <summary>
	/// Leaves m_readyToContinue false until the player revives or abandons the soldier.
	/// </summary>
	private void UpdateKIA()
	{
		m_health.sliderValue = m_result.m_soldier.GetHealth();

		GameObjectUtils.SetActiveRecursively(m_KIAState,true);
		GameObjectUtils.SetActiveRecursively(m_MIAState,false);
		GameObjectUtils.SetActiveRecursively(m_aliveState,false);
		
		if(BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_Critical");
		}
		else
		{
			m_xp.text = "CRITICAL";
		}
		
		// The revive price depends on the soldier's level.
		ZomberriesButton zombButton = m_KIAState.GetComponentInChildren<ZomberriesButton>();
		zombButton.SetNumZomberriesNeeded( ZomberryParams.Instance().GetKilledSoldierCost(m_result.m_soldier.GetLevel()),
			"Revive Soldier");
	}

	/// <summary>
	/// Leaves m_readyToContinue false until the player extracts or abandons the soldier, and uses
	/// the same cost function as KIA.
	/// </summary>
	private void UpdateMIA()
	{
		m_health.sliderValue = m_result.m_soldier.GetHealth();
		
		GameObjectUtils.SetActiveRecursively(m_KIAState,false);
		GameObjectUtils.SetActiveRecursively(m_MIAState,true);
		GameObjectUtils.SetActiveRecursively(m_aliveState,false);

		if(BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_MissingInAction");
		}
		else
		{
			m_xp.text = "MIA";
		}
		
		ZomberriesButton zombButton = m_MIAState.GetComponentInChildren<ZomberriesButton>();
		zombButton.SetNumZomberriesNeeded( ZomberryParams.Instance().GetKilledSoldierCost(m_result.m_soldier.GetLevel()),
			"Extract Soldier");
	}

	private void OnReviveClicked()
	{
		// Sets the result to full health before the bar animation starts.
		m_result.m_health = 1.0f;
		GameObjectUtils.SetActiveRecursively(m_reviveParticle,true);

		// Hides the choice buttons, so only one decision can be made per soldier.
		DisableKIAButtons();
		StartCoroutine(UpdateReviving());

		// The analytics event name includes the soldier's level.
		FlurryBinding.logEvent("Solder Revived " + m_result.m_soldier.GetLevel(), false);
	}
	
	private IEnumerator UpdateReviving()
	{
		m_result.m_soldier.ReviveSoldier();
		
		if(BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_Reviving");
		}
		else
		{
			m_xp.text = "REVIVING";
		}
		
		// Fills at m_healthSpeed, then snaps to exactly 1 because the last step can overshoot.
		while(m_health.sliderValue < 1.0f)
		{
			m_health.sliderValue += m_healthSpeed * Time.deltaTime;
			yield return 0;
		}
		
		m_health.sliderValue = 1.0f;
		
		if(BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_Revived");
		}
		else
		{
			m_xp.text = "REVIVED";
		}
		
		m_readyToContinue = true;
	}

	private void OnAbandonClicked()
	{
		// A negative health marks the soldier dead; UpdateHealthTicking then drains the bar until
		// it reads zero.
		m_result.m_health = -1.0f;
		
		StartHealthTicking();

		if(BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_KilledInAction");
		}
		else
		{
			m_xp.text = "KIA";
		}
		
		// Ready immediately, without waiting for the shrink animation to finish.
		m_readyToContinue = true;

		DisableKIAButtons();
		StartCoroutine(UpdateAbandon());

		FlurryBinding.logEvent("Solder Abandoned " + m_result.m_soldier.GetLevel(), false);
	}
	
	/// <summary>
	/// Shrinks the y scale by 10% per frame plus a small time-based amount until it falls below
	/// 0.05, then zeroes the whole scale. From y = 1 that takes under 30 frames.
	/// </summary>
	private IEnumerator UpdateAbandon()
	{
		yield return new WaitForSeconds(0.25f);
		
		Vector3 scale = transform.localScale;
		
		while(scale.y>0.05f)
		{
			scale.y *= 0.9f;
			scale.y -= 0.05f* Time.deltaTime;
			transform.localScale = scale;
			
			yield return 0;
		}
		
		transform.localScale = Vector3.zero;
	}

	private void OnHealClicked()
	{
		// Heals to full; UpdateHealing hides the heal button as its first step.
		m_result.m_health = 1.0f;

		StartCoroutine(UpdateHealing());
	}

	private IEnumerator UpdateHealing()
	{
		GameObjectUtils.SetActiveRecursively(m_healButton,false);
		
		while (m_health.sliderValue < 1.0f)
		{
			m_health.sliderValue += m_healthSpeed * Time.deltaTime;
			yield return 0;
		}

		m_health.sliderValue = 1.0f;
		
		m_readyToContinue = true;
	}

	private void OnExtractClicked()
	{
		// Leaves the result's health unchanged, so the bar refills only to the health recorded in
		// the result.
		DisableKIAButtons();
		StartCoroutine(UpdateExtracting());

		FlurryBinding.logEvent("Solder Extracted " + m_result.m_soldier.GetLevel(), false);
	}
	
	private IEnumerator UpdateExtracting()
	{
		if(BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_Extracting");
		}
		else
		{
			m_xp.text = "EXTRACTING";
		}

		// If the bar is already at or above the target, the loop is skipped and extraction
		// completes at once.
		while(m_health.sliderValue < m_result.m_health)
		{
			m_health.sliderValue = Mathf.MoveTowards( m_health.sliderValue,m_result.m_health, m_healthSpeed * Time.deltaTime );
			yield return 0;
		}
		
		if(BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_Extracted");
		}
		else
		{
			m_xp.text = "EXTRACTED";
		}
		
		m_readyToContinue = true;
	}

	/// <summary>
	/// Hides the choice buttons in both the KIA and MIA states, whichever is showing.
	/// </summary>
	private void DisableKIAButtons()
	{
		GameObject reviveButton = GameObjectUtils.FindChildGameObject( m_KIAState.transform, "ReviveButton");
		GameObject abandonButton = GameObjectUtils.FindChildGameObject( m_KIAState.transform, "AbandonButton");

		GameObjectUtils.SetActiveRecursively(reviveButton, false);
		GameObjectUtils.SetActiveRecursively(abandonButton, false);

		reviveButton = GameObjectUtils.FindChildGameObject( m_MIAState.transform, "ExtractButton");
		abandonButton = GameObjectUtils.FindChildGameObject( m_MIAState.transform, "AbandonButton");
		
		GameObjectUtils.SetActiveRecursively(reviveButton, false);
		GameObjectUtils.SetActiveRecursively(abandonButton, false);
	}
}
