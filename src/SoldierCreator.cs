/*
 * Builds a local player soldier from SoldierData. CreateSoldier instantiates the LocalPlayer
 * prefab, switches off the children it already has, and attaches a head model picked by model ID
 * and level. It then turns stat levels into level-over-max ratios, blends strength into them and
 * feeds them through the curves to set the damage scale, run speed and melee damage. It finishes
 * by setting health and animation, adding the primary and secondary guns through AddGun, and
 * always adding a grenade launcher.
 */
using UnityEngine;

public class SoldierCreator : MonoBehaviour
{
	/// <summary>
	/// Head prefabs for model IDs 1 to 8. The model level picks the element, capped at the array's
	/// last entry.
	/// </summary>
	public GameObject[] m_character1Prefabs;
	public GameObject[] m_character2Prefabs;
	public GameObject[] m_character3Prefabs;
	public GameObject[] m_character4Prefabs;
	public GameObject[] m_character5Prefabs;
	public GameObject[] m_character6Prefabs;
	public GameObject[] m_character7Prefabs;
	public GameObject[] m_character8Prefabs;

	/// <summary>
	/// Each curve maps a blended stat ratio to the game value that is set from it below.
	/// </summary>
	public NormalisedAnimationCurve m_armourStatCurve = new NormalisedAnimationCurve();
	public NormalisedAnimationCurve m_meleeStatCurve = new NormalisedAnimationCurve();
	public NormalisedAnimationCurve m_speedStatCurve = new NormalisedAnimationCurve();
	
	public GameObject CreateSoldier(SoldierData data, Vector3 spawnPosition, Quaternion spawnRotation)
	{
		GameObject prefab = Resources.Load("Gameplay/LocalPlayer", typeof(GameObject)) as GameObject;
		GameObject player = Instantiate(prefab, spawnPosition, spawnRotation) as GameObject;
		player.name = "PlayerSoldier " + data.GetName();
		
		// Switches off every child the prefab already has. The head added below is not affected.
		for (int i = player.transform.childCount - 1; i >= 0; --i)
		{
			GameObjectUtils.SetActiveRecursively(player.transform.GetChild(i).gameObject, false);
		}
		
		GameObject head = null;
		switch (data.GetModelID())
		{
			case 1:
				// Levels count from 1: level 1 picks element 0, and level 5 with three prefabs is
				// capped to element 2.
				int index1 = Mathf.Min(data.GetModelLevel(), m_character1Prefabs.Length) - 1;
				head = Instantiate(m_character1Prefabs[index1]) as GameObject;
				break;
			
			case 2:
				int index2 = Mathf.Min(data.GetModelLevel(), m_character2Prefabs.Length) - 1;
				head = Instantiate(m_character2Prefabs[index2]) as GameObject;
				break;
			
			case 3:
				int index3 = Mathf.Min(data.GetModelLevel(), m_character3Prefabs.Length) - 1;
				head = Instantiate(m_character3Prefabs[index3]) as GameObject;
				break;
			
			case 4:
				int index4 = Mathf.Min(data.GetModelLevel(), m_character4Prefabs.Length) - 1;
				head = Instantiate(m_character4Prefabs[index4]) as GameObject;
				break;
			
			case 5:
				int index5 = Mathf.Min(data.GetModelLevel(), m_character5Prefabs.Length) - 1;
				head = Instantiate(m_character5Prefabs[index5]) as GameObject;
				break;
			
			case 6:
				int index6 = Mathf.Min(data.GetModelLevel(), m_character6Prefabs.Length) - 1;
				head = Instantiate(m_character6Prefabs[index6]) as GameObject;
				break;
			
			case 7:
				int index7 = Mathf.Min(data.GetModelLevel(), m_character7Prefabs.Length) - 1;
				head = Instantiate(m_character7Prefabs[index7]) as GameObject;
				break;
			
			case 8:
				int index8 = Mathf.Min(data.GetModelLevel(), m_character8Prefabs.Length) - 1;
				head = Instantiate(m_character8Prefabs[index8]) as GameObject;
				break;
				
			default:
				Debug.LogError("Invalid soldier model ID");
				break;
		}
	
		head.transform.parent = player.transform;
		head.transform.localPosition = Vector3.zero;
		// Places the head at the player's origin, turned 180 degrees about Y.
		head.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);

		Player playerScript = player.GetComponent<Player>();
		playerScript.m_playerName = "Local Player";
		
		// Stats
		float normalisedArmourStat = (float)data.GetStatLevel(eSoldierStat.ARMOR) / (float)data.GetMaxStatLevel(eSoldierStat.ARMOR);
		float normalisedSpeedStat = (float)data.GetStatLevel(eSoldierStat.SPEED) / (float)data.GetMaxStatLevel(eSoldierStat.SPEED);
		float normalisedMeleeStat = (float)data.GetStatLevel(eSoldierStat.MELEE) / (float)data.GetMaxStatLevel(eSoldierStat.MELEE);
		float normalisedFireArmsStat = (float)data.GetStatLevel(eSoldierStat.GUN_SKILL) / (float)data.GetMaxStatLevel(eSoldierStat.GUN_SKILL);
		float normalisedStrengthStat = (float)data.GetStatLevel(eSoldierStat.STRENGTH) / (float)data.GetMaxStatLevel(eSoldierStat.STRENGTH);
		
		// Add strength into armour, melee and speed
		normalisedArmourStat = normalisedArmourStat * 0.9f + normalisedStrengthStat * 0.1f;
		normalisedMeleeStat = normalisedMeleeStat * 0.7f + normalisedStrengthStat * 0.3f;
		normalisedSpeedStat = normalisedSpeedStat * 0.8f + normalisedStrengthStat * 0.2f;
		
		// Add strength into 10% of fire arms skill
		normalisedFireArmsStat = normalisedFireArmsStat * 0.9f + normalisedStrengthStat * 0.1f;
		
		// Stat: Armour
		float damageScale = m_armourStatCurve.Evaluate(normalisedArmourStat);
		CanBeAttackedByEnemy canBeAttackedByEnemy = player.GetComponentInChildren<CanBeAttackedByEnemy>();
		canBeAttackedByEnemy.m_damageScale = damageScale;
		
		CanBeDamagedByExplosion explosiveDamageComponent = player.GetComponentInChildren<CanBeDamagedByExplosion>();
		explosiveDamageComponent.m_damagedByEnemyScale *= damageScale;
		explosiveDamageComponent.m_damagedByPlayerScale *= damageScale;
		
		// Stat: Speed
		LocalPlayerMovement localPlayerMovement = player.GetComponentInChildren<LocalPlayerMovement>();
		localPlayerMovement.m_runSpeed = m_speedStatCurve.Evaluate(normalisedSpeedStat);
		
		// Stat: Melee
		LocalPlayerMelee localPlayerMelee = player.GetComponentInChildren<LocalPlayerMelee>();
		localPlayerMelee.m_damage = m_meleeStatCurve.Evaluate(normalisedMeleeStat);
		
		Health health = player.GetComponent<Health>();
		// Health comes straight from the saved data, not from a stat curve.
		health.SetHealth(data.GetHealth());
		
		PlayerAnimator playerAnimator = player.GetComponent<PlayerAnimator>();
		// Points the player's animator at the Animation found under the newly attached head.
		playerAnimator.SetAnimatedChild(head.GetComponentInChildren<Animation>());
		
		PlayerGunManager playerGunManager = player.GetComponent<PlayerGunManager>();
		// Weapons are looked up by the IDs stored in the data. An ID the database cannot find
		// leaves that slot unset.
		Equipment primaryEquipment = EquipmentDatabase.Instance().FindEquipment(data.GetPrimaryWeapon());
		if (primaryEquipment != null)
		{
			GameObject primaryGun = AddGun(player, primaryEquipment, normalisedFireArmsStat);
			playerGunManager.SetPrimary(primaryGun, primaryEquipment.GetNiceName());
        }
		Equipment secondaryEquipment = EquipmentDatabase.Instance().FindEquipment(data.GetSecondaryWeapon());
		if (secondaryEquipment != null)
		{
			GameObject secondaryGun = AddGun(player, secondaryEquipment, normalisedFireArmsStat);
			playerGunManager.SetSecondary(secondaryGun, secondaryEquipment.GetNiceName());
        }
		
        {
            // Every soldier gets a grenade launcher at a fixed local offset, with its ammo set to
            // the data's grenade count.
            GameObject prefabGunGrenadeLauncher = Resources.Load("Weapons/GrenadeLauncher", typeof(GameObject)) as GameObject;
            GameObject gunGrenadeLauncher = Instantiate(prefabGunGrenadeLauncher) as GameObject;
            gunGrenadeLauncher.transform.parent = player.transform;
            gunGrenadeLauncher.transform.localPosition = new Vector3(0.4f, 0.6f, 0.2f);
            LocalGrenadeLauncher script = gunGrenadeLauncher.GetComponent<LocalGrenadeLauncher>();
            script.SetAmmo(data.GetNumGrenades());
        }

        return player;
    }
	
	/// <summary>
	/// Loads the gun prefab named after the equipment from Weapons/ and mounts it on the player's
	/// GunBone with zero local offset and rotation. It names the gun after the player plus the
	/// prefab and lets the equipment's GunStats apply upgrades scaled by the blended gun skill.
	/// </summary>
	private GameObject AddGun(GameObject playerGO, Equipment equipment, float gunSkillFactor)
	{
		GameObject prefabGun = Resources.Load("Weapons/" + equipment.name, typeof(GameObject)) as GameObject;
		GameObject gun = Instantiate(prefabGun, Vector3.zero, Quaternion.identity) as GameObject;
		Transform gunBone = GameObjectUtils.FindChildTransform(playerGO.transform, "GunBone");
		gun.transform.parent = gunBone;
		gun.transform.localPosition = Vector3.zero;
		gun.transform.localRotation = Quaternion.identity;
		gun.name = playerGO.name + prefabGun.name;

        // GunStats is read from the equipment object, not from the new gun; the gun is passed to
        // it as an argument.
        GunStats gunStats = equipment.GetComponent<GunStats>();
		gunStats.ApplyUpgrades(gun, equipment, gunSkillFactor);
		
		return gun;
	}
}
