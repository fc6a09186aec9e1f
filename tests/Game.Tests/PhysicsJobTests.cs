using System;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// Jobs that rest on the physics queries: the squad's gun firing at what it can see and not through
/// a wall, and a grenade's blast reaching those inside its radius.
/// </summary>
public class PhysicsJobTests : IDisposable
{
	private static readonly string[] g_gameLayers =
	{
		"World", "WorldNoBullets", "Enemy", "Player", "DefectedEnemy", "PlayerTrigger",
		"DoorHelperTrigger", "Door", "Scenery", "ShootableWorld"
	};

	public PhysicsJobTests()
	{
		Engine.Reset();
		for (int i = 0; i < g_gameLayers.Length; i++)
		{
			LayerMask.SetLayerName(8 + i, g_gameLayers[i]);
		}
		new GameObject("LayerManager").AddComponent<LayerManager>();
	}

	public void Dispose()
	{
		for (int i = 0; i < g_gameLayers.Length; i++)
		{
			LayerMask.SetLayerName(8 + i, null);
		}
	}

	/// <summary>
	/// A body on a layer with a unit box collider about its feet, as the prefabs have them.
	/// </summary>
	private static GameObject MakeBody(string name, string layer, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.position = position;
		go.AddComponent<Health>();
		go.AddComponent<BoxCollider>();
		return go;
	}

	[Fact]
	public void SquadGunHoldsFireBehindAWallThenShootsThePodDead()
	{
		new GameObject("WorldGrid").AddComponent<WorldGrid>();
		new GameObject("StatsData").AddComponent<StatsData>();
		// The sound manager with the clips its Awake reads, as the inspector sets them.
		GameObject audioGO = new GameObject("AudioManager");
		audioGO.SetActive(false);
		AudioManager audio = audioGO.AddComponent<AudioManager>();
		audio.m_blenderMovement = new SFXClip();
		audio.m_droneMovement = new SFXClip();
		audio.m_sentryFiring = new SFXClip();
		audioGO.SetActive(true);
		GameObject pod = MakeBody("ZomPod", "Enemy", new Vector3(0.0f, 0.0f, 10.0f));
		pod.AddComponent<Rigidbody>();
		pod.AddComponent<CanBeShotByPlayer>();
		pod.AddComponent<ZomPod>();
		new GameObject("ZomPodController").AddComponent<ZomPodController>();
		// A wall halfway to the pod.
		GameObject wall = new GameObject("Wall");
		wall.layer = LayerMask.NameToLayer("World");
		wall.transform.position = new Vector3(0.0f, 0.0f, 5.0f);
		wall.AddComponent<BoxCollider>().size = new Vector3(4.0f, 3.0f, 0.5f);

		// The squad of one soldier.
		GameObject squadGO = new GameObject("LocalPlayerController");
		squadGO.SetActive(false);
		PlayerControls controls = squadGO.AddComponent<PlayerControls>();
		squadGO.AddComponent<SelectedTargetRotaryList>();
		LocalSoldierController squad = squadGO.AddComponent<LocalSoldierController>();
		squadGO.SetActive(true);
		GameObject soldier = new GameObject("PlayerSoldier");
		soldier.layer = LayerMask.NameToLayer("Player");
		soldier.transform.parent = squadGO.transform;
		soldier.SetActive(false);
		soldier.AddComponent<Rigidbody>();
		soldier.AddComponent<Health>();
		soldier.AddComponent<PlayerState>();
		soldier.AddComponent<LocalPlayer>();
		soldier.AddComponent<LocalPlayerMovement>();
		soldier.AddComponent<CanBeAttackedByEnemy>();
		GameObject rifle = TestScene.AddRifle(soldier);
		rifle.transform.Find("Muzzle").localPosition = new Vector3(0.0f, 1.2f, 0.5f);
		rifle.SetActive(true);
		soldier.SetActive(true);
		squad.AddSoldier(soldier.GetComponent<LocalPlayer>());
		squad.SetLeader(0);
		GunAmmo ammo = rifle.GetComponent<GunAmmo>();

		// Aimed at the pod behind the wall, the gun holds its fire; with the wall gone it shoots the pod
		// dead and stops.
		controls.m_wantsToShoot = true;
		controls.m_shootTargetPosition = pod.transform.position;
		Engine.Run(5);
		controls.m_wantsToShoot = false;
		Engine.Run(55);
		Assert.Equal(pod, soldier.GetComponent<PlayerState>().m_target);
		Assert.Equal(30, ammo.GetAmmo());
		Assert.Equal(1.0f, pod.GetComponent<Health>().GetHealth());

		wall.SetActive(false);
		Engine.Run(90);
		Assert.True(pod.GetComponent<Health>().IsDead());
		Assert.Equal(0, ZomPodController.Instance().GetNumZomPodsRemaining());
		int left = ammo.GetAmmo();
		Assert.True(left < 30);
		Engine.Run(30);
		Assert.Equal(left, ammo.GetAmmo());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void GrenadeBlastHurtsTheEnemyInsideItsRadiusOnly()
	{
		// The grenade and its explosion as prefabs: kept under an inactive holder, so only copies run.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject explosion = new GameObject("Explosion");
		explosion.transform.parent = prefabs.transform;
		GameObject grenadePrefab = new GameObject("Grenade");
		grenadePrefab.transform.parent = prefabs.transform;
		grenadePrefab.AddComponent<Rigidbody>().isKinematic = true;
		grenadePrefab.AddComponent<BounceOnYPlane>();
		Grenade grenade = grenadePrefab.AddComponent<Grenade>();
		grenade.m_explosion = explosion;
		grenade.m_damage = 0.5f;

		Health inside = MakeBody("ZombieNear", "Enemy", new Vector3(3.0f, 0.0f, 10.0f)).GetComponent<Health>();
		inside.gameObject.AddComponent<CanBeDamagedByExplosion>();
		Health outside = MakeBody("ZombieFar", "Enemy", new Vector3(0.0f, 0.0f, 16.0f)).GetComponent<Health>();
		outside.gameObject.AddComponent<CanBeDamagedByExplosion>();

		GameObject launcherGO = new GameObject("GrenadeLauncher");
		launcherGO.transform.position = new Vector3(0.0f, 1.0f, 0.0f);
		LocalGrenadeLauncher launcher = launcherGO.AddComponent<LocalGrenadeLauncher>();
		launcher.m_grenadePrefab = grenadePrefab;
		launcher.SetAmmo(1);
		launcher.ShootGrenade(new Vector3(0.0f, 0.0f, 10.0f));

		// A second in the air, half a second's fuse.
		Engine.Run(40);
		Assert.Equal(1.0f, inside.GetHealth());
		Engine.Run(10);
		Assert.Equal(0.5f, inside.GetHealth(), 4);
		Assert.Equal(1.0f, outside.GetHealth());
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
