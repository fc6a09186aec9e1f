/*
 * Holds the player's two guns and tracks which one is armed. It switches between them by
 * activating one object tree and deactivating the other, then picks a one- or two-handed animation
 * set from the newly armed gun's PlayerGunBase. Most members forward ammo queries and commands to
 * each gun's GunAmmo, returning 0 or false when that gun is not set. SetPrimary and SetSecondary
 * must both run before the arm calls, Update, RemoveAllAmmo, PickupAmmo, AddAmmoIntoClip and
 * HasAmmo, which use both guns without checks.
 */
using UnityEngine;

class PlayerGunManager : MonoBehaviour {
	PlayerGunBase       m_primaryWeapon = null;
	PlayerGunBase       m_secondaryWeapon = null;
	string              m_primaryName = string.Empty;
	string              m_secondaryName = string.Empty;
	GunAmmo             m_primaryAmmo = null;
	GunAmmo             m_secondaryAmmo = null;
	/// <summary>
	/// Starts true, so the primary counts as armed until ArmSecondary runs.
	/// </summary>
	bool                m_primaryWeaponArmed = true;
	PlayerAnimator      m_playerAnimator;
	
	void Start(){
		m_playerAnimator = gameObject.GetComponent<PlayerAnimator>();
	}
	
	void OnEnable() {
        // Re-enabling deactivates whichever gun is not armed, so only one stays active.
        if (m_primaryWeaponArmed) {
            if (m_secondaryWeapon != null) {
                GameObjectUtils.SetActiveRecursively(m_secondaryWeapon.gameObject, false);
            }
        } else {
            if (m_primaryWeapon != null) {
                GameObjectUtils.SetActiveRecursively(m_primaryWeapon.gameObject, false);
            }

        }
    }

	/// <summary>
	/// If the gun object has no GunAmmo, the ammo getters for this slot return 0.
	/// </summary>
	public void SetPrimary(GameObject gun, string gunName) {
        m_primaryWeapon = gun.GetComponent<PlayerGunBase>();
        m_primaryAmmo = gun.GetComponent<GunAmmo>();
        m_primaryName = gunName;
    }

    public void SetSecondary(GameObject gun, string gunName) {
		m_secondaryWeapon = gun.GetComponent<PlayerGunBase>();
		m_secondaryAmmo = gun.GetComponent<GunAmmo>();
        // The secondary starts hidden because the primary is armed by default.
        GameObjectUtils.SetActiveRecursively(m_secondaryWeapon.gameObject, false);
        m_secondaryName = gunName;
    }

    public string GetPrimaryName() {
        return m_primaryName;
    }

    public string GetSecondaryName() {
        return m_secondaryName;
    }

    public void ArmPrimary() {
		// Does nothing when the primary is already armed, so repeated calls leave the animation
		// set alone.
		if ( !m_primaryWeaponArmed) {
			GameObjectUtils.SetActiveRecursively( m_primaryWeapon.gameObject, true );
			GameObjectUtils.SetActiveRecursively( m_secondaryWeapon.gameObject, false );
			m_primaryWeaponArmed = true;
			if(m_primaryWeapon.m_isHandGun){
				m_playerAnimator.SetAnimationSet(PlayerAnimator.eSetType.HAND_GUN);
			}else{
				m_playerAnimator.SetAnimationSet(PlayerAnimator.eSetType.TWO_HANDED_GUN);
			}
		}
	}
		
	 
	public void ArmSecondary() {
		if ( m_primaryWeaponArmed ) {
			GameObjectUtils.SetActiveRecursively( m_primaryWeapon.gameObject, false );
			GameObjectUtils.SetActiveRecursively( m_secondaryWeapon.gameObject, true );
			m_primaryWeaponArmed = false;
			if(m_secondaryWeapon.m_isHandGun){
				m_playerAnimator.SetAnimationSet(PlayerAnimator.eSetType.HAND_GUN);
			}else{
				m_playerAnimator.SetAnimationSet(PlayerAnimator.eSetType.TWO_HANDED_GUN);
			}
		}
	}
	
	public bool IsPrimaryArmed(){
		return m_primaryWeaponArmed;
	}
	

	public int GetPrimaryAmmo() {
		if ( m_primaryAmmo != null ) {
			return m_primaryAmmo.GetAmmo();
		}

		return 0;
	}

	public int GetPrimarySpareAmmo() {
		if ( m_primaryAmmo != null ) {
			return m_primaryAmmo.GetSpareAmmoRemaining();
		}

		return 0;
	}
	
	public int GetSecondaryAmmo() {
		if ( m_secondaryAmmo != null ) {
			return m_secondaryAmmo.GetAmmo();
		}
		
		return 0;
	}

	public int GetSecondarySpareAmmo() {
		if ( m_secondaryAmmo != null ) {
			return m_secondaryAmmo.GetSpareAmmoRemaining();
		}

		return 0;
	}

	public int GetSecondaryStartAmmo() {
		if ( m_secondaryAmmo != null ) {
			return m_secondaryAmmo.GetStartAmmo();
		}
		
		return 0;
    }

	public int GetPrimaryStartAmmo() {
		if ( m_primaryAmmo != null ) {
			return m_primaryAmmo.GetStartAmmo();
		}
		
		return 0;
	}

	public int GetSecondaryClipSize() {
		if ( m_secondaryAmmo != null ) {
			return m_secondaryAmmo.m_clipSize;
		}
		
		return 0;
	}

	public int GetPrimaryClipSize() {
		if ( m_primaryAmmo != null ) {
			return m_primaryAmmo.m_clipSize;
		}
		
		return 0;
	}


	public void PrimaryReload() {
		if ( m_primaryAmmo != null ) {
			m_primaryAmmo.ManualReload();
		}
	}

	public bool IsPrimaryReloading() {
		if ( m_primaryAmmo != null ) {
			return m_primaryAmmo.IsReloading();
		}

		return false;
	}

	public void SecondaryReload() {
		if ( m_secondaryAmmo != null ) {
			m_secondaryAmmo.ManualReload();
		}
	}
	
	public bool IsSecondaryReloading() {
		if ( m_secondaryAmmo != null ) {
			return m_secondaryAmmo.IsReloading();
		}
		
		return false;
	}


	public void RemoveAllAmmo() {
		m_primaryAmmo.RemoveAllAmmo();
		m_secondaryAmmo.RemoveAllAmmo();
    }

	public void PickupAmmo() {
		// Only the armed gun gets the flag that lets a fully empty gun start reloading; both guns
		// gain spare ammo.
		m_primaryAmmo.OnPickupAmmo( 1, IsPrimaryArmed() );
        m_secondaryAmmo.OnPickupAmmo( 1, IsPrimaryArmed() == false);
    }

	public void AddAmmoIntoClip(int ammount){
		m_primaryAmmo.AddAmmoIntoClip(ammount);
		// Both clips receive the same amount, whichever gun is armed.
		m_secondaryAmmo.AddAmmoIntoClip(ammount);
	}

	public void RefillAmmo( bool primary ) {	
		if ( primary ) {
			m_primaryAmmo.RefillAmmo();
		} else {
			m_secondaryAmmo.RefillAmmo();
		}
	}

	public bool HasAmmo() {
		// True if either gun has any round, loaded or spare.
		return ( m_primaryAmmo.GetSpareAmmoRemaining() > 0 || m_primaryAmmo.GetAmmo() > 0 || 
				 m_secondaryAmmo.GetSpareAmmoRemaining() > 0 || m_secondaryAmmo.GetAmmo() > 0) ;
	}

	void Update() {
		if ( m_primaryWeaponArmed ) {
			// Switches only when the other gun still has ammo; with both empty, the current gun
			// stays armed.
			if ( m_primaryAmmo.IsOutOfAmmo() && !m_secondaryAmmo.IsOutOfAmmo() ) {
				ArmSecondary();
			}
		} else {
			if ( m_secondaryAmmo.IsOutOfAmmo() && !m_primaryAmmo.IsOutOfAmmo() ) {
				ArmPrimary();
			}
		}
	}
	
	public float GetPrimarySkillShotThreshold() {
		return m_primaryWeapon.m_skillShotThreshold;
	}
	
	public float GetSecondarySkillShotThreshold() {
		return m_secondaryWeapon.m_skillShotThreshold;
	}
}
