/*
 * Drives a player-held automatic gun. The spec component holds tuning values. LocalAutomaticGun
 * copies those values into a GunAmmo it adds at Awake. Each frame it decides whether to fire at
 * the PlayerState target, leads and scatters the aim point, spawns bullets through the
 * BulletManager and draws a laser sight. GunAmmo owns the clip and spare counts and runs reloads
 * as a countdown in its own Update, topping up the clip only when the timer expires. Hits come
 * back through OnBulletHitCallback, which applies damage and reports kills to the owning object by
 * SendMessage.
 */
using UnityEngine;


/// <summary>
/// Logs an error against its game object as soon as it wakes and does nothing else.
/// </summary>
class AutomaticGunAccuracyRenderer : MonoBehaviour {
	void Awake () {
		Debug.LogError("DEV: deprecated", gameObject);
	}
}




/// <summary>
/// Inspector-tuned values for one gun. LocalAutomaticGun reads them in Awake and again whenever its
/// ApplySpec runs, so changes made at runtime take effect only through ApplySpec.
/// </summary>
class AutomaticGunSpec : MonoBehaviour {


	public float	m_range = 30.0f;
	public float	m_damage = 0.25f;
	public int		m_clipSize = 30;
	public int		m_bulletsUsedPerFire = 1;
	public float	m_bulletSprayRange = 0.5f;
	public int		m_shotgunSprayBullets = 0;
	public float	m_skillShotThreshold = 0.1f;
	public float	m_bulletSpeed = 20.0f;
	public float	m_knockBackForce = 5.0f;
    /// <summary>
    /// Seconds to wait after each shot, used in order and then repeated; with { 0.25 } the gun
    /// fires every quarter second while the target stays valid.
    /// </summary>
    public float[]  m_firePattern = new float[] { 0.25f };
	/// <summary>
	/// Every Nth shot skips the sideways spray; with 3, shots 3, 6, 9 and so on land on the led aim
	/// point.
	/// </summary>
	public int		m_bulletsFiredToForceAccurateShot = 3;
	public int		m_startAmmo = 200;
	public int		m_ammoPickupValue = 40;
	public float	m_reloadTime = 3.0f;
	public float	m_manualReloadTime = 1.0f;
	public float	m_headShotDamageFactor = 5.0f;
	public int		m_xpForSkillShot = 25;
	public bool     m_replayAudioOnEveryShot = false;

}

/// <summary>
/// Clip and spare ammo for one gun. A reload only sets a timer; rounds move from spare into the
/// clip in Update once the timer runs out, and disabling the component cancels the reload.
/// </summary>
class GunAmmo : MonoBehaviour {
	public int		m_clipSize = 0;
	public int		m_startAmmo = 0;
	public int		m_ammoPickupValue = 0;
	public int		m_bulletsUsedPerFire = 0;
	public float 	m_autoReloadTime = 1.0f;
	public float 	m_manualReloadTime = 1.0f;
	SecureInt		m_ammo = 0;
	SecureInt		m_spareAmmoRemaining = 0;
	bool            m_reloading = false;
	float			m_reloadTime = 0;
	
	void OnEnable() {
		
		// Coming back active with an empty clip, for example after a weapon switch cancelled a
		// reload in OnDisable, restarts a manual-length reload if spare ammo exists.
		if ( m_ammo == 0 && (int)m_spareAmmoRemaining > 0 ) {
			AudioManager.Instance().PlayManualReload( m_manualReloadTime );
			Reload( m_manualReloadTime );
		}
	}
		
	void OnDisable() {
		m_reloading = false;
	}

	/// <summary>
	/// Fills the clip from the starting total; clip 30 and start 200 give 30 loaded and 170 spare.
	/// </summary>
	public void ApplySpec() {
		m_ammo = m_clipSize;
		m_spareAmmoRemaining = m_startAmmo - m_clipSize;
	}
	
	public int GetAmmo() {
		return m_ammo;
	}
	
	public int GetSpareAmmoRemaining() {
		return m_spareAmmoRemaining;
	}

	public int GetStartAmmo() {
		return m_startAmmo;
	}
	
	
	public bool IsReloading() {
		return m_reloading;
	}
	public bool IsOutOfAmmo() {
		return m_ammo == 0 && m_spareAmmoRemaining == 0;
	}

	public void RemoveAllAmmo() {
		m_spareAmmoRemaining = 0;
		m_ammo = 0;
	}

	public void ManualReload() {
		// Ignored with no spare ammo or a full clip; calling it during a reload restarts the timer
		// at the manual reload length.
		if ( (int)m_spareAmmoRemaining > 0 && m_ammo < m_clipSize ) {
			AudioManager.Instance().PlayManualReload( m_manualReloadTime );
			Reload( m_manualReloadTime );
		}
	}
	
	void AutoReload() {
		AudioManager.Instance().PlayAutoReload( m_autoReloadTime );
		Reload( m_autoReloadTime );
	}

	void Reload(float time) {
		m_reloading   = true;
		m_reloadTime	= time;
	}
	
	
	/// <summary>
	/// The reload starts before the spare count grows, but the transfer waits for Update, so it
	/// sees the new rounds. Only the armed gun reloads from fully empty; the other gun just gains
	/// spare ammo. One pickup with value 40 adds 40 spare rounds.
	/// </summary>
	public void OnPickupAmmo( int numPickedUp, bool isArmed ) {
		if ( m_ammo == 0 && m_spareAmmoRemaining == 0 && isArmed) {
			AudioManager.Instance().PlayManualReload( m_manualReloadTime );
			Reload( m_manualReloadTime );
		}
		
		m_spareAmmoRemaining += numPickedUp * m_ammoPickupValue;
	}

	/// <summary>
	/// Adds straight into the clip without checking clip size or spare ammo, and ends any running
	/// reload.
	/// </summary>
	public void AddAmmoIntoClip(int ammo){
		m_ammo += ammo;	
		m_reloading = false;
	}
	
	/// <summary>
	/// Fills the clip without drawing on spare ammo, and raises spare to at least start minus clip
	/// without ever lowering it.
	/// </summary>
	public void RefillAmmo() {
		m_ammo = m_clipSize;
		m_spareAmmoRemaining = Mathf.Max( m_spareAmmoRemaining , m_startAmmo - m_clipSize );
	}
	
	public void FireShot() {
		// Random.Range on ints excludes the upper bound, so each shot uses 1 to
		// m_bulletsUsedPerFire rounds; with 1 it always uses exactly 1. The next line then clamps
		// the count at zero.
		m_ammo -= Random.Range( 1, m_bulletsUsedPerFire + 1);
		m_ammo = Mathf.Max(m_ammo, 0);
		if ( m_ammo == 0 && m_spareAmmoRemaining > 0 ) {
			AutoReload();
		}
	}
	

	void Update() {
		if ( m_reloading ) {
			m_reloadTime -= Time.deltaTime;
			if ( m_reloadTime < 0 ) {
				m_reloading = false;
				// Moves as much as fits: a clip of 30 holding 0 with 5 spare takes 5, and with 100
				// spare it takes 30.
				SecureInt transferAmount = Mathf.Min( m_spareAmmoRemaining, m_clipSize - m_ammo );
				m_ammo += (int)transferAmount;
				m_spareAmmoRemaining -= (int)transferAmount;
			}
		}
	}
}



/// <summary>
/// Per-frame firing controller for a player's gun. It needs PlayerState and CanBeAttackedByEnemy
/// somewhere among its parents, and a BulletManager and Muzzle among its children.
/// </summary>
class LocalAutomaticGun : MonoBehaviour {
	
	AutomaticGunSpec 	m_spec;
	BulletManager 		m_effect;
	Muzzle				m_muzzle;

	public bool			m_isHandGun = false;

	GunAmmo				m_gunAmmo;
	/// <summary>
	/// Counts down after each shot; once it passes zero the fire pattern starts again from its
	/// first entry.
	/// </summary>
	float				m_resetRecoilIndexTimer = 0;
	int					m_bulletsToNextForcedAccurateShot;
	
	CanBeAttackedByEnemy m_canBeAttackedByEnemyBehaviour;
	GameObject			m_owningGameObject;
	
	PlayerState			m_playerState;

	AudioSource			m_fireAudioSource;
	
	LineRenderer		m_sightLineRenderer;
	
	
	public float		m_laserPointerIdleLength		= 1.0f;
	public float		m_laserPointerIdleWidth		    = 0.05f;
	public float		m_laserPointerNormalWidth		= 0.05f;
	
	float				m_currentRecoil;
    int                 m_recoilIndex;
    /// <summary>
    /// SetupGunAmmoFromSpec raises this to the longest pattern step plus one second, never below 2.
    /// The reset timer adds one more second, giving 3 seconds for the default pattern.
    /// </summary>
    float               m_maxRecoilTime = 2.0f;
	void Awake () {
		m_spec = transform.gameObject.GetComponent<AutomaticGunSpec> ();
		m_effect = transform.gameObject.GetComponentInChildren<BulletManager>();
		// After re-parenting under the world grid, the bullet effect's transform no longer moves
		// with the gun.
		m_effect.transform.parent = WorldGrid.Instance().transform;
		m_muzzle = transform.gameObject.GetComponentInChildren<Muzzle>();
		
		AudioSource[] audioSources = transform.gameObject.GetComponents<AudioSource>();
		// The first AudioSource on the object is used as the firing sound, so at least one must
		// exist.
		m_fireAudioSource = audioSources[0];
		
		m_sightLineRenderer = transform.gameObject.GetComponentInChildren(typeof(LineRenderer)) as LineRenderer;
		if ( m_sightLineRenderer == null ) {
			m_sightLineRenderer = transform.gameObject.AddComponent(typeof(LineRenderer)) as LineRenderer;
		}
		
		m_sightLineRenderer.useWorldSpace = true;

		// Added here at runtime; PlayerGunManager later finds GunAmmo and PlayerGunBase on the gun
		// object through GetComponent.
		m_gunAmmo = gameObject.AddComponent( typeof(GunAmmo) ) as GunAmmo;
		SetupGunAmmoFromSpec();

		PlayerGunBase playerGunBase = gameObject.AddComponent( typeof(PlayerGunBase) ) as PlayerGunBase;
		playerGunBase.m_isHandGun = m_isHandGun;
		playerGunBase.m_skillShotThreshold = m_spec.m_skillShotThreshold;
	}
	private void SetupGunAmmoFromSpec() {
		m_gunAmmo.m_autoReloadTime = m_spec.m_reloadTime;
		m_gunAmmo.m_manualReloadTime = m_spec.m_manualReloadTime;
		m_gunAmmo.m_clipSize = m_spec.m_clipSize;
		m_gunAmmo.m_startAmmo = m_spec.m_startAmmo;
		m_gunAmmo.m_ammoPickupValue = m_spec.m_ammoPickupValue;
		m_gunAmmo.m_bulletsUsedPerFire = m_spec.m_bulletsUsedPerFire;
		m_gunAmmo.ApplySpec();
        foreach (var pat in m_spec.m_firePattern)
        { 
            m_maxRecoilTime = Mathf.Max(m_maxRecoilTime, pat + 1.0f);
        }
	}
	
	void Start() {
		m_playerState = GameObjectUtils.FindComponentInParents( transform, typeof(PlayerState) ) as PlayerState;
		m_canBeAttackedByEnemyBehaviour = GameObjectUtils.FindComponentInParents( transform, typeof(CanBeAttackedByEnemy) ) as CanBeAttackedByEnemy;
		// The owner is the parent object carrying CanBeAttackedByEnemy; its position and facing
		// decide whether the target is in line.
		m_owningGameObject = GameObjectUtils.FindComponentInParents( transform, typeof(CanBeAttackedByEnemy) ).gameObject;

		m_effect.m_layerMask = (int)LayerManager.m_playerBulletCollisionLayers;
	}
	
	
	void OnEnable() {
		// Each re-enable restarts the count toward the next accurate shot.
		m_bulletsToNextForcedAccurateShot = m_spec.m_bulletsFiredToForceAccurateShot;
	}
	
	public void ApplySpec() {
		m_effect.m_range = m_spec.m_range;
		m_effect.m_bulletSpeed = m_spec.m_bulletSpeed;
		m_bulletsToNextForcedAccurateShot = m_spec.m_bulletsFiredToForceAccurateShot;
		PlayerGunBase playerGunBase = gameObject.GetComponent( typeof(PlayerGunBase) ) as PlayerGunBase;
		playerGunBase.m_skillShotThreshold = m_spec.m_skillShotThreshold;
		SetupGunAmmoFromSpec();
	}

	public void RemoveAllAmmo() {
		m_gunAmmo.RemoveAllAmmo();
	}
	
	public void ManualReload() {
		m_gunAmmo.ManualReload();
	}
	
	
	void Update() {
		Vector3 	shootPosition = Vector3.zero; // local
		bool		overrideBulletSpray = false;
		bool		targetIsInline = false;
		
		// While reloading, the pattern restarts, and neither the shot cooldown nor firing
		// advances.
		if( m_gunAmmo.IsReloading() )
		{
			m_recoilIndex = 0;
		}
		else
		{
			m_currentRecoil -= Time.deltaTime;
			
			if ( m_playerState.HasTarget() && m_owningGameObject.activeInHierarchy) {
				shootPosition = m_playerState.GetTargetPosition();
				
				Vector3 difference = shootPosition - m_owningGameObject.transform.position;
				Vector3 differenceNormal = difference.normalized;
				// The dot of a vector with its own unit vector is its length, so this is the
				// straight-line distance from owner to target.
				float distance = Vector3.Dot(difference, differenceNormal);
				
				// A cosine above 0.95 means the target lies within roughly 18 degrees of the
				// owner's forward direction.
				targetIsInline = Vector3.Dot(differenceNormal, m_owningGameObject.transform.forward) > 0.95f;
	
				// Fires only when every gate holds: facing the target, cooldown elapsed, a round
				// in the clip, shooting allowed, target within range and a clear line to a
				// shootable collider.
				if ( targetIsInline && m_currentRecoil < 0 && m_gunAmmo.GetAmmo() > 0 && m_playerState.m_allowShooting && distance < m_spec.m_range && m_playerState.CanSeeTarget()) {
					// do recoild
					m_currentRecoil = m_spec.m_firePattern[m_recoilIndex];
                    m_recoilIndex++;
                    // Wraps back to the first entry after the last, so the pattern repeats.
                    if (m_recoilIndex > m_spec.m_firePattern.Length-1)
                        m_recoilIndex = 0;

					// inverted falloff.
					float bulletDispersionBlend = Mathf.Min( distance / 30.0f, 1.0f);
					float travelTime = distance / m_spec.m_bulletSpeed;
					Vector3 factoredVelocity = m_playerState.GetTargetVelocity();
					// Leads a moving target to where it will be when the bullet arrives; at 20
					// units and speed 20 that is one second of its velocity.
					shootPosition += factoredVelocity * travelTime;
	
					// If we havent spat out enough shots since last forced we force it.
					if (m_bulletsToNextForcedAccurateShot == 0) {
						m_bulletsToNextForcedAccurateShot = m_spec.m_bulletsFiredToForceAccurateShot;
					}
					// With a count of 3 the counter runs 2, 1, then 0 on the accurate shot, and is
					// refilled before the next decrement.
					m_bulletsToNextForcedAccurateShot--;
					
					// Scatter goes sideways only, along the horizontal line at right angles to the
					// line of fire.
					if ( !m_playerState.IsAccurateShotForced() && m_bulletsToNextForcedAccurateShot != 0) {
						Vector3 sideVector = Vector3.Cross( Vector3.up, differenceNormal );
						shootPosition += sideVector * ( Random.Range(-m_spec.m_bulletSprayRange, m_spec.m_bulletSprayRange) * bulletDispersionBlend);
					}
					
					// Raises the aim point above the target's origin; the sight code below uses
					// the same 1.5 offset.
					shootPosition.y += 1.5f;
	
					Vector3 startPosition = m_muzzle.transform.position;
					m_effect.Shoot(startPosition, m_owningGameObject.transform.position, shootPosition, OnBulletHitCallback );
					
					// Extra pellets aim at the target's raw position with half the spray range,
					// with no lead, no height offset and no forced-accuracy check.
					if ( m_spec.m_shotgunSprayBullets > 0) {
						Vector3 sideVector = Vector3.Cross( Vector3.up, differenceNormal );
						for ( int i = 0; i < m_spec.m_shotgunSprayBullets; ++i ) {
							shootPosition = m_playerState.GetTargetPosition();
							shootPosition += sideVector * ( Random.Range(-m_spec.m_bulletSprayRange, m_spec.m_bulletSprayRange) * 0.5f);
							m_effect.Shoot(startPosition, m_owningGameObject.transform.position, shootPosition, OnBulletHitCallback );
						}
					}
					
					// Restarts the shot sound only when it has stopped or played past half its
					// clip, unless the spec asks for a replay on every shot.
					if ( ( !m_fireAudioSource.isPlaying || m_fireAudioSource.time > m_fireAudioSource.clip.length * 0.5f ) || m_spec.m_replayAudioOnEveryShot ) {
						m_fireAudioSource.volume = AudioManager.Instance().GetMasterSFXVolume() * 0.9f;
						m_fireAudioSource.pitch = Random.Range(0.97f, 1.03f ); 
						m_fireAudioSource.Play();
					}
					
					m_muzzle.PlayAnimation();
					// Passes the squared distance, not the distance.
					m_canBeAttackedByEnemyBehaviour.OnSpotted( distance * distance);
					
					// Keeps the pattern index alive for the reset window after this shot.
					m_resetRecoilIndexTimer = m_maxRecoilTime + 1.0f;
					overrideBulletSpray = true;

					// Ammo is spent after the bullets are spawned; emptying the clip here starts
					// an automatic reload if spare ammo remains.
					m_gunAmmo.FireShot();
				}
			}
		}
		
		m_resetRecoilIndexTimer -= Time.deltaTime;
		if (m_resetRecoilIndexTimer < 0 )
			m_recoilIndex = 0;

		// The sight and the shooting flag follow the target and loaded ammo, not whether a shot
		// was fired this frame; melee suppresses both.
		if ( m_playerState.HasTarget() && m_gunAmmo.GetAmmo() > 0 && m_owningGameObject.activeInHierarchy && !m_playerState.m_isActuallyPerformingMelee) {
			m_playerState.m_isActuallyShooting = true;
			m_playerState.m_actualShootingTarget = m_playerState.GetTargetPosition();
			
			if ( targetIsInline ) {
				// Without a shot this frame, shootPosition is still zero, so it is rebuilt from
				// the target position.
				if ( !overrideBulletSpray ) {
					// Deal with off angle shots. Target the target but with a correction factor set to close the angle.
					shootPosition = m_playerState.GetTargetPosition() + Vector3.up * 1.5f;
				}
				
				// horizontal check.
				Vector3 turretPosition = shootPosition;
				// The ray runs in the y = 0 plane, so height differences between muzzle and target
				// cannot block it.
				turretPosition.y = 0;
				Vector3 gunPosition = m_muzzle.transform.position;
				gunPosition.y = 0;
				Vector3 directionToShootPoint = turretPosition - gunPosition;
				Vector3 directionNormal = directionToShootPoint.normalized;

				RaycastHit hitDetails;

				// The ray's length is the horizontal distance to the aim point. Hitting something
				// other than the target ends the sight at that obstacle. Hitting nothing sends the
				// line out to full range on the same heading. Hitting the target leaves the aim
				// point unchanged.
				if ( Physics.Raycast( gunPosition, directionNormal, out hitDetails, Vector3.Dot( directionNormal, directionToShootPoint ), (int)LayerManager.m_playerBulletCollisionLayers ) ) {
					if ( hitDetails.collider != m_playerState.m_target.collider ) {
						shootPosition = hitDetails.point + Vector3.up * 1.5f;
					}
				} else {
					shootPosition = m_muzzle.transform.position + directionNormal * m_spec.m_range;
				}
				
				// Caps the drawn line at the gun's range, measured from the muzzle.
				Vector3 finalShootPosition = Vector3.ClampMagnitude(shootPosition - m_muzzle.transform.position, m_spec.m_range);
				
				m_sightLineRenderer.SetVertexCount(2);
				m_sightLineRenderer.SetPosition(0, m_muzzle.transform.position);
				m_sightLineRenderer.SetPosition(1, m_muzzle.transform.position + finalShootPosition);
				m_sightLineRenderer.SetWidth(m_laserPointerNormalWidth, m_laserPointerNormalWidth);
				
			} else {
				TurnOffSight();
			}
		} else {
			TurnOffSight();
			m_playerState.m_isActuallyShooting = false;
			m_recoilIndex = 0;
		}
	}
	
    /// <summary>
    /// Idle sight: a short stub straight out of the muzzle, drawn at the idle width.
    /// </summary>
    void TurnOffSight() {
		m_sightLineRenderer.SetVertexCount(2);
		m_sightLineRenderer.SetPosition(0, m_muzzle.transform.position);
		m_sightLineRenderer.SetPosition(1, m_muzzle.transform.position + m_muzzle.transform.forward * m_laserPointerIdleLength);
		m_sightLineRenderer.SetWidth(m_laserPointerIdleWidth, m_laserPointerIdleWidth);
	}
	
	/// <summary>
	/// Runs for each bullet hit the BulletManager reports; hit objects without CanBeShotByPlayer
	/// are ignored.
	/// </summary>
	void OnBulletHitCallback( GameObject hitObject, Vector3 hitPoint ) {
		// guaranteed this will be an enemy
		CanBeShotByPlayer playeableTarget = hitObject.GetComponent<CanBeShotByPlayer>();
		if ( (bool)playeableTarget ) {	// cast to bool might not be needed
			float damage = m_spec.m_damage;

			// The owner is told the damage returned by Damage, which may differ from the spec
			// value.
			float damageOutput = playeableTarget.Damage( m_owningGameObject, damage, true );
			m_owningGameObject.SendMessage( "OnCausedEnemyDamage", damageOutput, SendMessageOptions.DontRequireReceiver );
			
			if ( playeableTarget.IsDead() ) {

				// Credits the kill to the gun by its GameObject name.
				StatsData.Instance().OnGunKill(name);

				m_owningGameObject.SendMessage( "OnKilledEnemy", SendMessageOptions.DontRequireReceiver );
			}
		}
	}
}

/// <summary>
/// Data holder added by LocalAutomaticGun; PlayerGunManager reads the hand-gun flag to choose
/// animation sets and also reads the skill-shot threshold.
/// </summary>
class PlayerGunBase : MonoBehaviour {
	public bool		m_isHandGun = false;
	public float	m_skillShotThreshold = 0;
}
