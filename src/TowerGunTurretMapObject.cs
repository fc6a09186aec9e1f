/*
 * Drives a gun turret tower model from its GlobeGunTurretTowerData. OnInit stores the data and
 * shows the damaged or repaired look. Update aims at the attack node, switches firing effects,
 * sound and animations with the attacking flag, and poses the ammo gauge at the ammo fraction. A
 * click on the build screen outside the tutorial asks for confirmation before removing the tower.
 */
using UnityEngine;

public class TowerGunTurretMapObject : MonoBehaviour
{
	public GameObject m_damageState						= null;
	public GameObject[] m_attackingGOs					= null;
	public Animation[] m_attackingAnimations			= null;
	public Animation m_ammoAnimation					= null;
	private AnimationState m_ammoAnimationState			= null;
	private GlobeAudioClipWithRandomisedParams m_fireAudio = null;

	private GlobeTowerData m_towerData 					= null;
	private GlobeGunTurretTowerData m_turretData 		= null;

	private Transform m_turretTransform					= null;
	private float	m_ammoScale							= -1.0f;

	private void Awake()
	{
		m_turretTransform = GameObjectUtils.FindChildTransform(transform, "Turret");
		// Each turret starts at a random yaw until it first aims.
		m_turretTransform.localRotation = Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0);
		// The ammo animation must hold a clip named AmmoCountdown.
		m_ammoAnimationState = m_ammoAnimation["AmmoCountdown"];
		m_fireAudio = gameObject.GetComponent<GlobeAudioClipWithRandomisedParams>();
		
	}

	void OnEnable()
	{
		foreach(Animation anim in m_attackingAnimations)
		{
			// Attack animations play once per Play call, and Update restarts them while attacking.
			anim.wrapMode = WrapMode.Once;
			anim.Stop();
		}
         foreach (GameObject attackGO in m_attackingGOs)
         {
             GameObjectUtils.SetActiveRecursively(attackGO, false);
         }
	}

	private void OnInit(GlobeTowerData data)
	{
		m_towerData = data;
		m_turretData = data.GetComponent<GlobeGunTurretTowerData>();

		if (m_turretData.IsDamaged())
		{
			OnTowerDamaged();
		}
		else
		{
			OnTowerRepaired();
		}
	}

	public GlobeTowerData GetData()
	{
		return m_towerData;
	}

	private void Update()
	{
		InfectionNodeData attackNode = m_turretData.GetAttackNode();
		// Aiming follows whether an attack node exists, while the firing effects below follow
		// IsAttacking separately.
		bool isAttacking = attackNode != null;

		if (isAttacking)
		{
			Vector3 attackPosition = attackNode.GetCurrentPosition();
			m_turretTransform.rotation = Quaternion.LookRotation(attackPosition - transform.position, transform.up);
		}
		
		if (m_turretData.IsAttacking())
		{
			foreach(GameObject attackGO in m_attackingGOs)
			{
				if (attackGO.activeInHierarchy == false)
				{
					GameObjectUtils.SetActiveRecursively(attackGO, true);
				}
			}
			
			if( m_fireAudio.IsPlaying() == false )
			{
				m_fireAudio.PlayOneShot();
			}
			
			foreach(Animation anim in m_attackingAnimations)
			{
				if (anim.isPlaying == false)
				{
					anim.Play();
				}
			}
		}
		else
		{
			foreach(GameObject attackGO in m_attackingGOs)
			{
				if (attackGO.activeInHierarchy)
				{
					GameObjectUtils.SetActiveRecursively(attackGO, false);
				}
			}
		}
		
		if (m_ammoScale != m_turretData.GetAmmoStateScale())
		{
			m_ammoScale = m_turretData.GetAmmoStateScale();
			// The gauge is posed by sampling the clip at that fraction of its length, then
			// disabling the animation so it holds still. For example, 0.5 on a 2 second clip
			// samples 1 second.
			m_ammoAnimationState.time = m_ammoAnimation.clip.length * m_ammoScale;
			m_ammoAnimation.enabled = true;
			m_ammoAnimation.Sample();
			m_ammoAnimation.enabled = false;
		}
	}

	private void OnTowerDamaged()
	{
		if (m_damageState != null)
		{
			GameObjectUtils.SetActiveRecursively(m_damageState, true);
		}

		GameObjectUtils.SetActiveRecursively(m_ammoAnimation.gameObject, false);
	}

	private void OnTowerRepaired()
	{
		if (m_damageState != null)
		{
			GameObjectUtils.SetActiveRecursively(m_damageState, false);
		}

		GameObjectUtils.SetActiveRecursively(m_ammoAnimation.gameObject, true);
		// Resetting to -1 makes the next Update re-sample the gauge on the re-enabled ammo object.
		m_ammoScale = -1.0f;
	}

	private void OnClick()
	{
		if(FrontEndStateController.Instance().IsAtScreen("BuildScreen") 
			&& GameStateDataController.Instance().IsTutorial() == false)
		{
			if( BuildSettings.UseLocalisedStrings() )
			{
				DialogManager.Instance().ShowYesNo( Localization.instance.Get("TEXT_Destroy_Turret"),
					                                  Localization.instance.Get("TEXT_Confirm_Yes"),
					                                  Localization.instance.Get("TEXT_Confirm_No"), ConfimDestroyTurret);
			}
			else
			{
				DialogManager.Instance().ShowYesNo( "Destroy this turret?", "YES", "NO", ConfimDestroyTurret);
			}
		}
	}

	private void ConfimDestroyTurret(bool confirm)
	{
		if (confirm)
		{
			// The tower is removed by its location ID.
			TowerLocationDataController.Instance().RemoveTower(m_towerData.GetLocationID());
		}
	}
}
