/*
 * Plays the extermination result panel. The tentacle animations are scrubbed to show how much of
 * the target remains, burning down from the mission's start percentage to its end percentage while
 * war points count up on the results screen. Awake caches each tentacle's clip state and hides
 * every effect object, and the results screen's OnShow message starts the coroutine. If the end
 * value reaches zero, the explosion plays and the death object lists are swapped. A medal widget
 * is then added and the screen is told the panel is finished.
 */
using UnityEngine;
using System.Collections;

public class ExterminateResultsPanel : MonoBehaviour
{
	public Animation[] m_tenticleAnimations = null;
	public GameObject[] m_burndownParticles = null;
	
	public Animation m_explodeAnimation = null;
	public GameObject[] m_explodeParticles = null;
	public GameObject[] m_enableOnDeath = null;
	public GameObject[] m_disableOnDeath = null;
	
	private AnimationState[] m_tenticleStates = null;

	/// <summary>
	/// Share of the burn-down covered per second, so 0.5 makes the lerp from t 0 to 1 take about
	/// two seconds.
	/// </summary>
	public float m_burnTimeSpeed = 0.5f;
	public string m_explodeAnimationName = "Death";
	public float m_medalDelayTime = 0.5f;
	public float m_timeToDisplayMedals = 2.0f;
	
	//---------------
	void Awake()
	{
		m_tenticleStates = new AnimationState[m_tenticleAnimations.Length];
		for(int i=0; i< m_tenticleAnimations.Length; ++i)
		{
			m_tenticleStates[i] = m_tenticleAnimations[i][m_tenticleAnimations[i].clip.name];
		}
		
		foreach(GameObject particleSystem in m_burndownParticles)
		{
			GameObjectUtils.SetActiveRecursively(particleSystem, false);
		}
		
		foreach(GameObject particleSystem in m_explodeParticles)
		{
			GameObjectUtils.SetActiveRecursively(particleSystem, false);
		}
		
		foreach(GameObject go in m_enableOnDeath)
		{
			GameObjectUtils.SetActiveRecursively(go, false);
		}
	}
	
	//---------------
	void OnShow( ResultsScreen15 resultsScreen )
	{
		StartCoroutine(UpdateBurndown(resultsScreen));
	}
	
	//---------------
	private IEnumerator UpdateBurndown( ResultsScreen15 resultsScreen )
	{
		CurrentMissionResults missionResults = CurrentMissionResults.Instance();
		ExterminationResults exterminateResults = (ExterminationResults)missionResults.m_modeResults;
		
		float startPercentage = exterminateResults.m_startPercentage;
		float resultPercentage = exterminateResults.m_endPercentage;
	
		// If the value fell, the start is raised to at least 0.3 but never below the end, so the
		// display never grows: start 0.1 and end 0.05 burn from 0.3 to 0.05. Otherwise both ends
		// are pinned to the same value and no burn is shown.
		if( resultPercentage < startPercentage )
		{
			startPercentage = Mathf.Max(exterminateResults.m_startPercentage, 0.3f);
			startPercentage = Mathf.Max( startPercentage, resultPercentage);
		}
		else
		{
			startPercentage = Mathf.Max(startPercentage, 0.3f);
			resultPercentage = startPercentage;
		}
		
		// Set initial states
		SetBurndownPercentage(startPercentage);

		yield return new WaitForSeconds(1.0f);
		
		// Turn on particle systems
		if( resultPercentage < startPercentage )
		{
			foreach(GameObject particleSystem in m_burndownParticles)
			{
				GameObjectUtils.SetActiveRecursively(particleSystem, true);
			}
		}
		
		// Lerp the burndown percentage
		int startWarPoints = resultsScreen.GetWarPoints();
		float t = 0;
		// t is capped at 1, so the last frame sets exactly the full m_warPoints on top of the
		// total read before the loop. For example, 200 before and 50 earned gives 225 at t 0.5.
		while( t < 1.0f )
		{
			t = Mathf.MoveTowards(t, 1.0f, m_burnTimeSpeed * Time.deltaTime);
			
			resultsScreen.SetWarPoints( startWarPoints + Mathf.CeilToInt(exterminateResults.m_warPoints * t) );
			SetBurndownPercentage(Mathf.Lerp(startPercentage, resultPercentage, t));
			
			yield return 0;
		}
		
		// Stop particle systems
		foreach(GameObject particleSystem in m_burndownParticles)
		{
			ParticleEmitter[] emitters = particleSystem.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter emitter in emitters)
			{
				emitter.emit = false;
            }
			
			ParticleSystem[] systems = particleSystem.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem system in systems)
			{
				system.Stop();
			}
		}

		// Test if we are dead
		if( resultPercentage < float.Epsilon )
		{
			foreach(GameObject particleSystem in m_explodeParticles)
			{
				GameObjectUtils.SetActiveRecursively(particleSystem, true);
			}

			m_explodeAnimation.Play( m_explodeAnimationName );
			while(m_explodeAnimation.isPlaying)
			{
				yield return 0;
			}

			foreach(GameObject go in m_enableOnDeath)
			{
				GameObjectUtils.SetActiveRecursively(go, true);
			}
			
			foreach(GameObject go in m_disableOnDeath)
			{
				GameObjectUtils.SetActiveRecursively(go, false);
			}
		}
		
		yield return new WaitForSeconds(m_medalDelayTime);
		
		resultsScreen.AddWidget("MissionResultMedal");
		
		yield return new WaitForSeconds( m_timeToDisplayMedals );
		
		resultsScreen.PanelFinished();

		// Need to hide ourselves so that the math isn't wrong when placing the next panel
		GameObjectUtils.SetActiveRecursively(gameObject, false);
	}
	
	//---------------
	private void SetBurndownPercentage( float t )
	{
		for(int i=0; i< m_tenticleAnimations.Length; ++i)
		{
	        m_tenticleAnimations[i].Play();
			// Time uses 1 minus t, so t 1 shows the clip start and t 0 its end; for a 2 s clip, t
			// 0.3 samples 1.4 s. Play, Sample then Stop poses the model at that frame without
			// leaving it running.
			m_tenticleStates[i].time = m_tenticleAnimations[i].clip.length * (1.0f-t);
			m_tenticleAnimations[i].Sample();
			m_tenticleAnimations[i].Stop();
		}
	}
}
