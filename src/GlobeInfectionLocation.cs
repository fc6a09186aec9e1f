/*
 * Shows one globe location's status by turning on one of six child state displays, picked from its
 * GlobeLocationData, plus overlays for a waiting outbreak and an available mission. Awake finds
 * every child object first. OnInit arrives later by SendMessage from GlobeLocation.PostLinkInit
 * and stores the data, seeds the population, starts both widgets and picks the first state. Each
 * public notification recomputes the whole state from the data. In the zompod state the display
 * grows with infection level and a siren coroutine loops while an outbreak is in progress, then
 * fades out. Button clicks hand the data to the front-end controller.
 */
using UnityEngine;
using System.Collections;

public class GlobeInfectionLocation : MonoBehaviour
{
	enum eState
	{
		UNPROTECTED = 0,
		SIGNED_UP,
		PAYDAY,
		INFECTED,
		ZOMPOD,
		INACTIVE,
		NUM_STATES
	};

	enum eZompodState
	{
		ANGRY = 0,
		OUTBREAK,
		NUM_STATES
	};

	private GlobeLocationData m_data;
	/// <summary>
	/// Starts at NUM_STATES, which no real state equals, so the first SetState(eState) call always
	/// runs its activation loop.
	/// </summary>
	private eState m_state = eState.NUM_STATES;

	public float m_maxPopulation = 1.0f;
	public float m_startPopulation = 0.75f;

	/// <summary>
	/// Indexed by eState; SetState(eState) activates the entry whose index matches and deactivates
	/// the rest.
	/// </summary>
	private GameObject[] m_states = new GameObject[(int)eState.NUM_STATES];
	/// <summary>
	/// Slots 0 to 2 are rising infection displays and slot 3 is the dying display, which
	/// SetInfectionState uses for locations not attached to a zompod.
	/// </summary>
	private GameObject[] m_infectionLevels = new GameObject[4];
	private GameObject[] m_infectionState = new GameObject[(int)eZompodState.NUM_STATES];

	private GameObject m_paydayCoin = null;
	private GameObject m_infectedCoin = null;
	private GameObject m_preOutbreakState = null;
	private GameObject m_missionAvailableState = null;

	private GlobeAudioClip m_siren = null;
	/// <summary>
	/// Stops SetZompodState from starting a second UpdateSiren while one is still running.
	/// </summary>
	private bool m_updatingSiren = false;
	private Animation m_zompodAnimation = null;

	//debug
	public static Color[] g_localeDebugColors = null;

	public void Awake()
	{
		// Each state display also has its button messages pointed at this object, so presses
		// inside any state reach the click handlers below.
		SetupState(eState.UNPROTECTED, "Location_Unprotected" );
		SetupState(eState.SIGNED_UP, "Location_Signedup"  );
		SetupState(eState.PAYDAY, "Location_Payday" );
		SetupState(eState.INFECTED, "Location_Infected" );
		SetupState(eState.ZOMPOD, "Location_ZomPod" );
		SetupState(eState.INACTIVE, "Location_Inactive" );

		// The coins sit inside their state displays, so they can only show while PAYDAY or
		// INFECTED is the active state.
		m_paydayCoin = GameObjectUtils.FindChildGameObject(m_states[(int)eState.PAYDAY].transform, "PaydayCoin");
		m_infectedCoin = GameObjectUtils.FindChildGameObject(m_states[(int)eState.INFECTED].transform, "InfectedCoin");
		m_preOutbreakState = GameObjectUtils.FindChildGameObject(transform, "PreOutbreakState");

		Transform zompodDisplay = m_states[(int)eState.ZOMPOD].transform;
		m_infectionState[(int)eZompodState.ANGRY] = GameObjectUtils.FindChildGameObject(zompodDisplay, "AngryState");
		m_infectionState[(int)eZompodState.OUTBREAK] = GameObjectUtils.FindChildGameObject(zompodDisplay, "OutbreakingState");
		m_siren = zompodDisplay.GetComponent<GlobeAudioClip>();

		Transform infectedDisplay = m_states[(int)eState.INFECTED].transform;
		m_infectionLevels[0] = GameObjectUtils.FindChildGameObject(infectedDisplay, "InfectionLevel01");
		m_infectionLevels[1] = GameObjectUtils.FindChildGameObject(infectedDisplay, "InfectionLevel02");
		m_infectionLevels[2] = GameObjectUtils.FindChildGameObject(infectedDisplay, "InfectionLevel03");
		m_infectionLevels[3] = GameObjectUtils.FindChildGameObject(infectedDisplay, "InfectionLevelDying");
		
		m_zompodAnimation = GameObjectUtils.GetChildComponent<Animation>(transform, "ZomPodFE");
		m_zompodAnimation.Play("Idle");
		Transform particleEmitter = GameObjectUtils.FindChildTransform(transform,"PressedParticle");
		particleEmitter.gameObject.SetActive(false);
		
		m_missionAvailableState = GameObjectUtils.FindChildGameObject(transform, "MissionAvailableState");
		// The pre-outbreak overlay starts hidden; SetState shows it once the data reports a
		// waiting outbreak.
		GameObjectUtils.SetActiveRecursively(m_preOutbreakState, false);
	}
	
	private void OnDisable()
	{
		// Deactivating the object stops its coroutines, so the flag is cleared here to let
		// SetZompodState start a new siren later.
		m_updatingSiren = false;
	}

	private void SetupState(eState state, string name)
	{
		GameObject stateGO = GameObjectUtils.FindChildTransform(transform, name).gameObject;

		SetMessageTarget(stateGO);
		m_states[(int)state] = stateGO;
	}

	/// <summary>
	/// Must run before any notification handler, because SetState dereferences m_data. It ends with
	/// OnInfectionUpdated so the first display is chosen as soon as the data exists.
	/// </summary>
	private void OnInit(GlobeLocationData data)
	{
		m_data = data;
		m_data.SetPopulation(m_maxPopulation, m_startPopulation);

		PaydayWidget paydayWidget= GameObjectUtils.GetComponentInChildrenInactive< PaydayWidget >(transform);
		paydayWidget.Init( data );
		GlobeLocationPopulationWidget populationWidget = GameObjectUtils.GetComponentInChildrenInactive<GlobeLocationPopulationWidget >(transform);
		populationWidget.Init( data );
		OnInfectionUpdated();
	}
	
	private void SetMessageTarget(GameObject buttonGO)
	{
		UIButtonMessage button = buttonGO.GetComponentInChildren<UIButtonMessage>();
		if( button != null )
		{
			button.target = gameObject;
		}		
	}

	/// <summary>
	/// Every notification below does the same full recomputation, so the order in which they arrive
	/// doesn't matter.
	/// </summary>
	public void OnProfileUpdated()
	{
		SetState();
	}

	public void OnInfectionUpdated()
	{
		SetState();
	}

	public void OnInfectionMissionUpdated()
	{
		SetState();
	}

	public void OnLocationSignedUp()
	{
		SetState();
	}

	public void OnLocationPaydayReady()
	{
		SetState();
	}

	/// <summary>
	/// Priority order: zompod, then infected, then a protection mission (PAYDAY if payday is ready,
	/// otherwise SIGNED_UP), else UNPROTECTED; INACTIVE is never chosen here. For example, an
	/// infected location that also has a protection mission shows INFECTED with the infected coin
	/// visible.
	/// </summary>
	private void SetState()
	{
		if( m_data.IsZompod() == true )
		{
			SetState(eState.ZOMPOD);
			GameObjectUtils.SetActiveRecursively( m_missionAvailableState, true );

			SetZompodState(m_data.GetInfectionLevel());
		}
		else if( m_data.IsInfected() == true )
		{
			SetState(eState.INFECTED);
			GameObjectUtils.SetActiveRecursively( m_missionAvailableState, m_data.IsMissionAvailable() && m_data.IsAttachedToZomPod() );
			GameObjectUtils.SetActiveRecursively( m_infectedCoin, m_data.IsProtectionMission() );

			SetInfectionState();
		}
		else
		{
			GameObjectUtils.SetActiveRecursively( m_missionAvailableState, false );
			if( m_data.IsProtectionMission() == true )
			{
				if( m_data.IsPaydayReady() == true )
				{
					SetState(eState.PAYDAY);
				}
				else
				{
					SetState(eState.SIGNED_UP);
				}
			}
			else
			{
				SetState(eState.UNPROTECTED);
			}
		}

		// Toggles the overlay only when its visibility differs from the data, so the recursive
		// SetActive doesn't run on every update.
		if( m_data.IsOutbreakWaiting() != m_preOutbreakState.activeInHierarchy )
		{
			GameObjectUtils.SetActiveRecursively(m_preOutbreakState, m_data.IsOutbreakWaiting());
		}
	}

	private void SetState(eState currentState)
	{
		// Leaves the displays alone when the state hasn't changed.
		if( m_state != currentState )
		{
			m_state = currentState;
			for( int i = 0; i < (int)eState.NUM_STATES; i++ )
			{
				GameObjectUtils.SetActiveRecursively(m_states[i], (i == (int)m_state));
			}
		}
	}
	
	private void ToggleInfectionState(eZompodState state, bool toggle)
	{
		if(m_infectionState[(int)state].activeInHierarchy != toggle)
		{
			GameObjectUtils.SetActiveRecursively(m_infectionState[(int)state], toggle );
		}
	}

	/// <summary>
	/// Thresholds are level &gt; 0.6 for the angry overlay, &gt; 0.7 for the Attack animation and
	/// &gt; 0.8 for the outbreak overlay; an outbreak in progress forces Attack and the outbreak
	/// overlay at any level. At 0.75 the result is Attack with the angry overlay on and the
	/// outbreak overlay off.
	/// </summary>
	private void SetZompodState(float infectionLevel)
	{
		if( infectionLevel > 0.7f || m_data.IsOutbreakInProgress() )
		{
			m_zompodAnimation.CrossFade("Attack");
		}
		else
		{
			m_zompodAnimation.CrossFade("Idle");
		}

		ToggleInfectionState(eZompodState.OUTBREAK, (infectionLevel > 0.8f || m_data.IsOutbreakInProgress()));
		ToggleInfectionState(eZompodState.ANGRY, (infectionLevel > 0.6f));

		GameObject zompodDisplay = m_states[(int)eState.ZOMPOD];
		// The target scale runs from 0.75 at level 0 to 2.0 at level 1. Lerp by Time.deltaTime
		// closes only part of the gap per call, about 1.6% at 60 fps, so the display eases toward
		// the target over repeated calls rather than jumping.
		float scale = 0.75f + (m_data.GetInfectionLevel() * 1.25f);
		zompodDisplay.transform.localScale = Vector3.Lerp(
			zompodDisplay.transform.localScale, Vector3.one * scale, Time.deltaTime);
		
		if(!m_updatingSiren && m_data.IsOutbreakInProgress())
		{
			StartCoroutine(UpdateSiren());
		}
	}
	
	/// <summary>
	/// While the outbreak lasts, the siren is restarted each frame in which it is silent and its
	/// object is active. Afterward the volume falls by 0.2 per second, so from 1.0 the fade takes
	/// about five seconds, and then the siren stops and the flag clears.
	/// </summary>
	private IEnumerator UpdateSiren()
	{
		m_updatingSiren = true;
		
		while(m_data.IsOutbreakInProgress())
		{
			if(!m_siren.IsPlaying() && m_siren.gameObject.activeInHierarchy)
			{
				m_siren.PlayLooped();
				m_siren.m_baseVolume = 1.0f;
			}
			yield return 0;
		}
		
		while(m_siren.m_baseVolume > 0.0f)
		{
			m_siren.m_baseVolume -= 0.2f * Time.deltaTime;
			yield return 0;
		}
		
		m_siren.Stop();
		m_updatingSiren = false;
	}

	/// <summary>
	/// When attached, the level is scaled by 2.9 and truncated: 0.3 gives 0, 0.5 gives 1, and 0.7
	/// or 1.0 give 2, so slot 3 (dying) is used only for unattached locations. The shown display
	/// then scales from 0.5 to 1.0 with infection.
	/// </summary>
	private void SetInfectionState()
	{
		int targetLevel;
		if(m_data.IsAttachedToZomPod())
		{
			targetLevel = (int) (m_data.GetInfectionLevel() * 2.9f);
		}
		else
		{
			targetLevel = (m_infectionLevels.Length-1);
		}

		for( int i = 0; i < m_infectionLevels.Length; i++ )
		{
			bool showState = (targetLevel == i);
			if(m_infectionLevels[i].activeInHierarchy != showState)
			{
				GameObjectUtils.SetActiveRecursively(m_infectionLevels[i], showState);
			}
		}

		float scale = 0.5f + (m_data.GetInfectionLevel() * 0.5f);
		m_infectionLevels[targetLevel].transform.localScale = Vector3.one*scale;
	}

	private void OnInfectedClicked()
	{
		FrontEndStateController.Instance().OnInfectedNodeSelected(m_data);
	}

	private void OnProtectedClicked()
	{
		FrontEndStateController.Instance().OnProtectedNodeSelected(m_data);
	}

	private void OnLocationNodeClicked()
	{
		FrontEndStateController.Instance().SendCurrentScreenMessage("OnLocationNodeSelected",m_data);
	}

	/// <summary>
	/// Static, so it is shared by every location: while one payday is being processed, clicks on
	/// any location do nothing.
	/// </summary>
	static bool g_paydayProcessing = false;

	private void OnPaydayClicked()
	{
		// Payday is only accepted on these three screens; clicks anywhere else are ignored.
		if( FrontEndStateController.Instance().IsAtScreen("MissionScreen") || FrontEndStateController.Instance().IsAtScreen("OutPostControlScreen") || FrontEndStateController.Instance().IsAtScreen("BuildScreen") )	//Should only allow payday anywhere in the base or in an outpost.
		{
			StartCoroutine(ShowSuccessDialog());
		}
	}

	/// <summary>
	/// Hides the coin and sets the shared flag at once, waits half a second, then shows the success
	/// dialog. The flag clears right after the dialog call returns, so repeat clicks are blocked
	/// only during the wait.
	/// </summary>
	private IEnumerator ShowSuccessDialog()
	{
		if( g_paydayProcessing == false )
		{
			MusicManager.Instance().OnPayday();

			GameObjectUtils.SetActiveRecursively( m_paydayCoin, false );
			g_paydayProcessing = true;

			yield return new WaitForSeconds( 0.5f );

			DialogManager.Instance().ShowProtectionMissionSuccess( m_data, null);


			g_paydayProcessing = false;
		}
	}

	/// <summary>
	/// Editor debug aid that draws a sphere coloured by this location's locale index; it needs a
	/// GlobeLocation on the same object and a colour table long enough for that index.
	/// </summary>
	private void OnDrawGizmos()
	{
		if( g_localeDebugColors != null )
		{
			GlobeLocation location = gameObject.GetComponent<GlobeLocation>();
			Gizmos.color = g_localeDebugColors[(int)location.m_locale];
			Gizmos.DrawSphere( transform.position, 100.0f );
		}
	}
}
